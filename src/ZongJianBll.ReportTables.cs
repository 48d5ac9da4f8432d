/*
 * Reads the check-up report data for a barcode tm, and also for a set of barcodes, an employee
 * name or an operator, and returns it as JSON strings, with one method returning a DataTable. Each
 * query opens its own DbEntities in a using block and disposes it before returning, so calls share
 * no state and their order does not matter. The private helpers TjjdString and TjjgString build
 * SQL with ? parameters. The public report methods call them with a fixed department type lx and,
 * for item results, a combination filter; the other methods run LINQ queries and serialize them
 * with ToList.
 */
using System.Linq;
using RENRABEX.BLL;
using RENRABEX.Entities;
using EAS.Services;

using Newtonsoft.Json;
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
                // ToList runs the query while db is still open and hands the serializer a list of
                // t_tjjd entities.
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
                // The inner join on t_czygl keeps only findings whose czy matches an operator,
                // unlike the left join in TjjdString; only departments of lx 0 are read.
                string sql = "select t.tm,t.ksbm,t.zdjg,t.zdys,t.czy,t.czys,k.ksmc,k.bglk,k.zdmc,t.djsj,k.fxsx,c.image from t_tjjd t inner join " +
                              " t_ks k on t.ksbm=k.ksbm inner join t_czygl c on t.czy=c.czym where t.tm=" + tm.ToString() + " and k.lx = 0 order by k.ksbm";

                return db.DataAccessor.QueryDataTable(sql);
            }
        }

        /// <summary>
        /// The findings of the departments of type lx (0 the doctors', 1 the lab's) for the report,
        /// as JSON: the columns of GetTjjdStringByTm2, with the doctor's two signatures (image1,
        /// image2); a finding whose czy is no operator keeps its row without them.
        /// </summary>
        string TjjdString(int tm, int lx)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                string sql = "select t.tm,t.ksbm,t.zdjg,t.zdys,t.czy,t.czys,k.ksmc,k.bglk,k.zdmc,t.djsj,k.fxsx,c.image as image1,c.image1 as image2 from t_tjjd t inner join " +
                              " t_ks k on t.ksbm=k.ksbm left join t_czygl c on t.czy=c.czym where t.tm=? and k.lx=? order by k.ksbm";
                // Values are added in the order of the ? placeholders: tm, then lx.
                ParameterCollection parameters = new ParameterCollection();
                parameters.Add("tm", tm);
                parameters.Add("lx", lx);
                return JsonConvert.SerializeObject(db.DataAccessor.QueryDataTable(sql, parameters));
            }
        }

        public string GetTjjdStringByTm(int tm)
        {
            // Doctors' departments, lx 0.
            return TjjdString(tm, 0);
        }

        public string GetHyTjjdStringByTm(int tm, int fddm)
        {
            // Lab departments, lx 1; the query reads only tm and lx.
            return TjjdString(tm, 1);
        }

        /// <summary>
        /// The item results of the departments of type lx for the report, as JSON, with the
        /// reference range of the sex (xb 0 cksx/ckxx, else cksx1/ckxx1), the normal result zcjg,
        /// an empty bz and the orders fxsx (department) and xssx (item). ws picks the items of
        /// the registered combinations marked wsbj 1 (true), the others (false) or all (null).
        /// </summary>
        string TjjgString(int tm, int xb, int lx, bool? ws)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                // For example, xb 0 picks cksx/ckxx, while xb 1 or any other value picks
                // cksx1/ckxx1; both are aliased to cksx/ckxx, so the JSON keys are the same for
                // either sex.
                string range = xb == 0 ? "a.cksx as cksx,a.ckxx as ckxx" : "a.cksx1 as cksx,a.ckxx1 as ckxx";
                string sql = "select a.jcxmmc,a.ksbm," + range + ",a.dw,b.jg,a.zcjg,'' as bz,k.fxsx,a.xssx from t_tjjg b inner join t_jcxm a on a.jcxmbm=b.xmbm" +
                             " inner join t_ks k on a.ksbm=k.ksbm where b.tm=? and k.lx=?";
                ParameterCollection parameters = new ParameterCollection();
                parameters.Add("tm", tm);
                parameters.Add("lx", lx);
                // With ws null no clause is added, so every item of the department type is
                // returned.
                if (ws != null)
                {
                    // For true, this keeps items in some combination registered for tm with wsbj
                    // 1; for false, it keeps items in none of them.
                    sql += " and a.jcxmbm " + (ws.Value ? "in" : "not in") + " (select m.xmbm from t_zhxmmx m inner join t_tempdjxm d on m.zhbm=d.zhbm" +
                           " inner join t_zhxm z on z.zhbm=m.zhbm where d.tm=? and z.wsbj=1)";
                    // The subquery brings a third ?, so tm is added again after tm and lx.
                    parameters.Add("tm", tm);
                }
                return JsonConvert.SerializeObject(db.DataAccessor.QueryDataTable(sql, parameters));
            }
        }

        public string GetTjjgStringByTm(int tm, int xb)
        {
            // Doctors' items outside the wsbj 1 combinations.
            return TjjgString(tm, xb, 0, false);
        }

        public string GetTjjgWSStringByTm(int tm, int xb)
        {
            // Doctors' items inside the wsbj 1 combinations only.
            return TjjgString(tm, xb, 0, true);
        }

        public string GetHyTjjgStringByTm(int tm, int fddm, int xb)
        {
            // All lab items, with no combination filter.
            return TjjgString(tm, xb, 1, null);
        }

        /// <summary>
        /// The department findings of earlier check-ups (the barcodes of GetHisTmList), as JSON
        /// rows ksmc, kszd (the finding) and tjrq (the check-up date), the latest first.
        /// </summary>
        public string GetHisTable(int[] tms)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                // Each part is fetched with ToList and joined in memory; a barcode found in both
                // t_ttgzbs and t_grgzbs gives two date rows.
                var rq = db.t_ttgzbs.Where(t => tms.Contains(t.tm)).Select(t => new { t.tm, t.tjrq }).ToList()
                    .Concat(db.t_grgzbs.Where(t => tms.Contains(t.tm)).Select(t => new { t.tm, t.tjrq }).ToList());
                // Within each barcode, findings come in department xssx order; that order survives
                // the later date sort because LINQ to Objects sorting is stable.
                var jd = (from t in db.t_tjjds
                          join k in db.t_kss on t.ksbm equals k.ksbm
                          where tms.Contains(t.tm)
                          orderby k.xssx
                          select new { t.tm, k.ksmc, kszd = t.zdjg }).ToList();
                // The inner join drops findings whose barcode has no date row and repeats them
                // once per date row; descending tjrq puts the latest check-up first.
                var q = from t in jd
                        join r in rq on t.tm equals r.tm
                        orderby r.tjrq descending
                        select new { t.ksmc, t.kszd, tjrq = r.tjrq.ToString("yyyy-MM-dd") };
                return JsonConvert.SerializeObject(q.ToList());
            }
        }

        public string GetTjjdZdysStringByXm(string xm)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                // Gives one signature image per employee named xm that has an operator account; an
                // empty list if none.
                var q = from t in db.t_ygzds join k in db.t_czygls on t.bm equals k.ygbm where t.xm == xm select new { imageZdys = k.image };
                return JsonConvert.SerializeObject(q.ToList());
            }
        }


        public string GetTjhzByTm(int tm, int fddm)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                // Each finding of tm is paired with its department, in fxsx order.
                var q = from d in db.t_kss.Join(db.t_tjjds, k => k.ksbm, d => d.ksbm, 
                    (k,d) => new {k,d})
                        where d.d.tm == tm
                        orderby d.k.fxsx
                        select new {ksmc= d.k.ksmc,zdjg= d.d.zdjg};

                // Rows of the department whose ksmc equals this literal are left out.
                var r = q.Where(t=>t.ksmc!="乙肝").ToList();
                return JsonConvert.SerializeObject(r);
            }
        }

        public string GetFqStringByTm(int tm)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                // Lists the combination names (zhmc) of the t_fqs rows of tm.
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
                // Looks up operator czy's employee through ygbm = bm and returns the name xm, the
                // czym and the operator's image as image1; an empty list if there is no match.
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
                // Runs the same query and gives the same JSON shape as GetZjysXm.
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
