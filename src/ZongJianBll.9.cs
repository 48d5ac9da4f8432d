using System.Linq;
using RENRABEX.BLL;
using RENRABEX.Entities;
using EAS.Services;

using Newtonsoft.Json;
using Apache.NMS;
using Apache.NMS.ActiveMQ;
using EAS.Data.Linq;
using System.Data;
using EAS.Data.Access;

namespace RENRABEX.BLL
{
    public partial class ZongJianBll : IZongJian
    {
        public string GetTjjdBytm(int tm)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                var q = from p in db.t_tjjds
                        where p.tm == tm
                        select p;
                // ToList runs the query before the context is disposed. Serializing the deferred
                // query after the using block would fail.
                return JsonConvert.SerializeObject(q.ToList());
            }
        }

        public string GetTtgzbBySfzh(string sfzh)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                var q = from p in db.t_ttgzbs
                        where p.sfzh == sfzh
                        select p;
                return JsonConvert.SerializeObject(q.ToList());
            }
        }

        public DataTable GetTjjdStringByTm2(int tm)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                // Inner joins drop any finding whose department has no t_ks row or whose czy
                // matches no t_czygl.czym. Only departments with lx = 0 are kept.
                string sql = "select t.tm,t.ksbm,t.zdjg,t.zdys,t.czy,t.czys,k.ksmc,k.bglk,k.zdmc,t.djsj,k.fxsx,c.image from t_tjjd t inner join " +
                              " t_ks k on t.ksbm=k.ksbm inner join t_czygl c on t.czy=c.czym where t.tm=" + tm.ToString() + " and k.lx = 0 order by k.ksbm";

                DataTable FilterdTable = db.DataAccessor.QueryDataTable(sql);

                return FilterdTable;
            }
        }

        public string GetTjjdZdysStringByXm(string xm)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                // There is one entry per matching row, so staff sharing a name yield several
                // images. No match gives "[]".
                var q = from t in db.t_ygzds join k in db.t_czygls on t.bm equals k.ygbm where t.xm == xm select new { imageZdys = k.image };
                return JsonConvert.SerializeObject(q.ToList());
            }
        }


        public string GetTjhzByTm(int tm, int fddm)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                // This is an inner join, so departments with no finding for tm are absent. Rows
                // are ordered by t_ks.fxsx.
                var q = from d in db.t_kss.Join(db.t_tjjds, k => k.ksbm, d => d.ksbm, 
                    (k,d) => new {k,d})
                        where d.d.tm == tm
                        orderby d.k.fxsx
                        select new {ksmc= d.k.ksmc,zdjg= d.d.zdjg};

                // The name match is exact and is added to the query before it runs, so only the
                // department named exactly 乙肝 is left out.
                var r = q.Where(t=>t.ksmc!="乙肝").ToList();
                return JsonConvert.SerializeObject(r);
            }
        }

        public string GetFqStringByTm(int tm)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                var q = from f in db.t_fqs.Join(
                    db.t_zhxms,
                    f => f.zhbm,
                    z => z.zhbm,
                    (f, z) => new { f, z }
                        ) where f.f.tm == tm
                        select new { zhmc = f.z.zhmc };

                return JsonConvert.SerializeObject(q.ToList());
            }
        }

        public string GetZjysXm(string czy)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                // Each operator-to-staff match gives one entry with the name, operator code and
                // image.
                var q = from c in db.t_czygls.Join(
                    db.t_ygzds,
                    c => c.ygbm,
                    y => y.bm,
                    (c, y) => new { c, y }
                        ) where c.c.czym == czy
                        select new { xm = c.y.xm, czym = c.c.czym, image1 = c.c.image };

                return JsonConvert.SerializeObject(q.ToList());
            }
        }

        public string GetZjysXm3(string czy)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                var q = from c in db.t_czygls.Join(
                    db.t_ygzds,
                    c => c.ygbm,
                    y => y.bm,
                    (c, y) => new { c, y }
                        ) where c.c.czym == czy
                        select new { xm = c.y.xm, czym = c.c.czym, image1 = c.c.image };

                return JsonConvert.SerializeObject(q.ToList());
            }
        }
    }
}
