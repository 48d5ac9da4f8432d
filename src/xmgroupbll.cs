using System.Linq;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    /// <summary>The group (combined item, t_zhxm) of a requested test item, as the lab review
    /// names its department finding.</summary>
    public class xmgroup
    {
        public string groupname { get; set; }
        /// <summary>The item is the last (highest numbered) item of its group.</summary>
        public bool islast { get; set; }
        /// <summary>The department of the group.</summary>
        public int wzks { get; set; }
    }

    public static class xmgroupbll
    {
        /// <summary>The group of the test item named sqxm (t_jcxm.jcxmmc), or null when the
        /// item is in no group.</summary>
        public static xmgroup getxmgroup(string sqxm)
        {
            using (var db = new DbEntities())
            {
                var g = (from j in db.t_jcxms
                         where j.jcxmmc == sqxm
                         join m in db.t_zhxmmxs on j.jcxmbm equals m.xmbm
                         join z in db.t_zhxms on m.zhbm equals z.zhbm
                         select new { j.jcxmbm, z.zhbm, z.zhmc, z.ksbm }).FirstOrDefault();
                if (g == null)
                    return null;
                int last = db.t_zhxmmxs.Where(m => m.zhbm == g.zhbm).Max(m => m.xmbm);
                return new xmgroup { groupname = g.zhmc, islast = g.jcxmbm == last, wzks = g.ksbm };
            }
        }
    }
}
