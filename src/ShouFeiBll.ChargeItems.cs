/*
 * Builds a JSON list of items still to charge for one barcode, trying the individual registrations
 * first and the group registrations second. Each branch joins t_zhxms for names, ksbm and jg,
 * divides jg by 100 and computes jjxje from jg and a zl ratio. Rows built from a package or group
 * get jjx -1, while rows from t_jjxbs keep their stored jjx. The confirmed flag only decides which
 * branch runs, as nothing here saves it.
 */
using System.Linq;
using Newtonsoft.Json;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public partial class ShouFeiBll : IShouFei
    {
        /// <summary>
        /// Returns a JSON array of the items still to be charged for barcode tm. confirmed == 1 sends the
        /// registration down the confirmed branch whatever its stored tmztz.
        /// </summary>
        private string getjjxmxbytm(int tm, int confirmed)
        {
            // Every query is run with ToList or serialized before returning, so no deferred query
            // outlives this context.
            using (DbEntities dbcontext = new DbEntities())
            {
                // A match means an individual registration; otherwise the group table t_ttgzbs is
                // tried below.
                var dtg = dbcontext.t_grgzbs.FirstOrDefault(t => t.tm == tm);

                if (dtg != null)
                {
                    // This changes only the loaded entity and is never saved here, so it just
                    // forces the branch below.
                    if (confirmed == 1) dtg.tmztz = 1;

                    if (dtg.tmztz == 1)
                    {
                        // Takes every t_jjxbs row for the barcode with ysfbz 0, whatever its jjx.
                        // Example: jg 12000 and zl 80 give jg 120.0, zl 0.8 and jjxje 120.0 * 80 /
                        // 100 = 96.0.
                        var df = from o in dbcontext.t_jjxbs
                                 join p in dbcontext.t_zhxms on o.zhbm equals p.zhbm
                                 where o.tm == tm
                                 && o.ysfbz == 0
                                 select new
                                 {
                                     zhmc = p.zhmc,
                                     zl = (o.zl / 100.0),
                                     jjxje = (p.jg / 100.0) * o.zl / 100.0,
                                     jg = p.jg / 100.0,
                                     jjx = o.jjx,
                                     zhbm = o.zhbm,
                                     ksbm = p.ksbm
                                 };

                        // Lists the package items of the registration's tcbm, each carrying the
                        // registration's tczl.
                        var ds = from o in dbcontext.t_grgzbs
                                 join p in dbcontext.t_tcxmmxs on o.tcbm equals p.tcbm
                                 where o.tm == tm
                                 select new
                                 {
                                     tczl = o.tczl,
                                     zhbm = p.zhbm,

                                 };
                        // Prices each package item; for example, jg 5000 and tczl 90 give zl 0.9,
                        // jg 50.0 and jjxje 5000 * 90 / 100 / 100 = 45.0.
                        var dx = from t in ds
                                 join p in dbcontext.t_zhxms on t.zhbm equals p.zhbm
                                 select new
                                 {
                                     zhmc = p.zhmc,
                                     zl = t.tczl / 100.0,
                                     jjxje = (p.jg * t.tczl) / 100.0 / 100.0,
                                     jg = p.jg / 100.0,
                                     jjx = (short)-1,
                                     zhbm = p.zhbm,
                                     ksbm = p.ksbm
                                 };
                        // Both projections use the same member names, types and order, so they
                        // share one anonymous type and Concat can join them.
                        return JsonConvert.SerializeObject(df.ToList().Concat(dx.ToList()));
                    }
                    else
                    {
                        // When tmztz is not 1, only t_jjxbs rows with ysfbz 0 and jjx 0 are
                        // returned, with no package items.
                        var df = from o in dbcontext.t_jjxbs
                                 join p in dbcontext.t_zhxms on o.zhbm equals p.zhbm
                                 where o.tm == tm
                                 && o.ysfbz == 0
                                 && o.jjx == 0
                                 select new
                                 {
                                     zhmc = p.zhmc,
                                     zl = (o.zl / 100.0),
                                     jjxje = (p.jg / 100.0) * o.zl / 100.0,
                                     jg = p.jg / 100.0,
                                     jjx = o.jjx,
                                     zhbm = o.zhbm,
                                     ksbm = p.ksbm
                                 };
                        return JsonConvert.SerializeObject(df.ToList());
                    }


                }
                else
                {
                    var gggz = dbcontext.t_ttgzbs.FirstOrDefault(t => t.tm == tm);
                    // A barcode found in neither table yields an empty JSON array.
                    if (gggz == null) return "[]";
                    if (confirmed == 1) gggz.tmztz = 1;


                    if (gggz.tmztz == 1)
                    {
                        // Takes the items of the registration's htfzbm group, with the full price
                        // as a provisional jjxje that ds replaces.
                        var df = from o in dbcontext.t_htxmbs
                                 join p in dbcontext.t_zhxms on o.zhbm equals p.zhbm
                                 where o.htfzbm == gggz.htfzbm
                                 select new
                                 {
                                     zhmc = p.zhmc,
                                     htfzbm = o.htfzbm,
                                     jg = p.jg / 100.0,
                                     jjxje = p.jg / 100.0,
                                     jjx = (short)-1,
                                     zhbm = o.zhbm,
                                     ksbm = p.ksbm
                                 };
                        // Joins each group item to its t_htfzbs row and passes fzzl through
                        // unscaled as zl; for example, jg 120.0 and fzzl 85 give zl 85 and jjxje
                        // 120.0 * 85 / 100 = 102.0.
                        var ds = from o in df
                                 join p in dbcontext.t_htfzbs on o.htfzbm equals p.htfzbm
                                 select new
                                 {
                                     zl = p.fzzl,
                                     jjxje = (o.jg * p.fzzl) / 100.0,
                                     jg = o.jg,
                                     zhmc = o.zhmc,
                                     zhbm = o.zhbm,
                                     ksbm = o.ksbm,
                                     jjx = o.jjx
                                 };
                        // Adds the barcode's own t_jjxbs rows with ysfbz 0 and jjx 0, with zl left
                        // unscaled; for example, zl 80 with stored jg 12000 gives zl 80 and jjxje
                        // 96.0.
                        var dx = from o in dbcontext.t_jjxbs
                                 join p in dbcontext.t_zhxms on o.zhbm equals p.zhbm
                                 where o.tm == tm
                                   && o.ysfbz == 0
                                   && o.jjx == 0
                                 select new
                                 {
                                     zl = o.zl,
                                     jjxje = (p.jg / 100.0) * o.zl / 100.0,
                                     jg = p.jg / 100.0,
                                     zhmc = p.zhmc,
                                     zhbm = o.zhbm,
                                     ksbm = p.ksbm,
                                     jjx = o.jjx
                                 };
                        // ds and dx list the same members in the same order, so Concat works on
                        // one anonymous type.
                        return JsonConvert.SerializeObject((ds.ToList().Concat(dx.ToList())).ToList());
                    }
                    else
                    {
                        // This uses the same query and scaling as the unconfirmed individual
                        // branch, applied to the group barcode.
                        var df = from o in dbcontext.t_jjxbs
                                 join p in dbcontext.t_zhxms on o.zhbm equals p.zhbm
                                 where o.tm == tm
                                 && o.ysfbz == 0
                                 && o.jjx == 0
                                 select new
                                 {
                                     zhmc = p.zhmc,
                                     zl = (o.zl / 100.0),
                                     jjxje = (p.jg / 100.0) * o.zl / 100.0,
                                     jg = p.jg / 100.0,
                                     jjx = o.jjx,
                                     zhbm = o.zhbm,
                                     ksbm = p.ksbm
                                 };
                        return JsonConvert.SerializeObject(df.ToList());
                    }
                }
            }
        }
    }
}
