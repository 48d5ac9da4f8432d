/*
 * Each of the three read-only lookups opens its own DbEntities context, runs one LINQ join and
 * serializes the result list to compact JSON, so calls share no state and need no particular
 * order.
 */
using System.Linq;
using System.Web;
using System.Linq.Expressions;
using System.ServiceModel;
using Newtonsoft.Json;
using EAS.Services;
using RENRABEX.Entities;
using EAS.Data.Linq;

namespace RENRABEX.BLL
{   
    public partial class ZongJianBll : IZongJian
    {
        #region 总检职员管理

        public string GetZjysXm2(string czy)
        {
            using (DbEntities db = new DbEntities())
            {
                // Filters on the employee name from t_ygzds rather than on an operator key, so
                // every operator row linked to an employee of that name is returned, and no match
                // yields "[]".
                var q = from c in db.t_czygls
                        join y in db.t_ygzds on c.ygbm equals y.bm
                        where y.xm == czy
                        select new { xm = y.xm, czym = c.czym, image1 = c.image };
                return JsonConvert.SerializeObject(q.ToList(), Formatting.None);
            }
        }

        #endregion

        #region 一干综合查询

        public string GetYiGanZhxm(int tm)
        {
            using (DbEntities db = new DbEntities())
            {
                // A combined item is kept only when a temp row for this tm has ztz 4 and the item
                // itself has jclb 1 and zhuxiao exactly "0".
                var q = from z in db.t_zhxms
                        join t in db.t_tempdjxms on z.zhbm equals t.zhbm
                        where t.tm == tm && t.ztz == 4 && z.jclb == 1 && z.zhuxiao == "0"
                        select new { zhbm = z.zhbm, zhmc = z.zhmc, ksbm = z.ksbm };

                return JsonConvert.SerializeObject(q.ToList(), Formatting.None);
            }
        }

        public string GetYiGanTjjdString(int tm, int ksbm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Since k.ksbm equals the argument, every row belongs to one department, and none
                // appear unless that department has lx 1.
                var q = from t in db.t_tjjds
                        join k in db.t_kss on t.ksbm equals k.ksbm
                        where t.tm == tm && k.lx == 1 && k.ksbm == ksbm
                        orderby k.ksbm
                        select new { tm = t.tm, ksbm = t.ksbm, zdjg = t.zdjg, zdys = t.zdys, czy = t.czy, czys = t.czys, ksmc = k.ksmc, bglk = k.bglk, zdmc = k.zdmc };

                return JsonConvert.SerializeObject(q.ToList(), Formatting.None);
            }
        }

        #endregion
    }
}
