/*
 * Builds the JSON result sheet for one sample. It finds the patient record by instrument code,
 * sample number and day, then picks the reference limits by sex. It gathers the instrument's own
 * items and its calculated items, each ordered by dysx. When the sample's barcode has ordered
 * tests, only items matching their lis codes are kept. Each remaining item is left-joined to the
 * raw results for that instrument, day and sample number, then serialized with Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Services;
using RENRABEX.Entities;
using Newtonsoft.Json;
using RENRABEX.BLL;
using System.Web;


namespace RENRABEX.BLL
{
    #region 病人信息处理
    public partial class JianYanBll : IJianYan
    {
        //获取检验信息
        public string getjyxm(string text, DateTime jyrq, string bbh)
        {
            int sex = 0;
            string json = "";
            // Throws FormatException when bbh is not an integer; the original string, not this
            // number, is echoed into every output row.
            int ibbh = int.Parse(bbh);
            //去时分秒
            jyrq = new DateTime(jyrq.Year, jyrq.Month, jyrq.Day);

            // jyrq has lost its time of day by here, so the equality filters on jyrq below match
            // on the day alone.
            using (DbEntities context = new DbEntities())
            {

                jy_yiqi yiqi = context.jy_yiqis.Where(t => t.yq == text).FirstOrDefault();

                // First throws InvalidOperationException when no patient record matches, so a
                // missing record ends the call rather than yielding empty JSON.
                jy_yhxx yhxx = context.jy_yhxxs.Where(p => p.yqbh == text && p.bbh == ibbh && p.jyrq == jyrq).First();

                //性别处理
                if (!string.IsNullOrEmpty(yhxx.xb))
                {
                    // Only an exact 女 sets sex to 1; null, empty or any other value leaves 0 and
                    // takes the first branch.
                    if ("女".Equals(yhxx.xb))
                    {
                        sex = 1;
                    }
                }
                // The two branches differ only in the reference limits: sex 0 reads cksx and ckxx,
                // sex 1 reads cksx1 and ckxx1 from both item tables.
                if (sex == 0)
                {
                    // Walks requisition detail by barcode to combos, then combo detail, then test
                    // items, so a test shared by two combos appears here twice.
                    System.Collections.Generic.List<t_jcxm> orderedTests =
                       (from t in context.jy_sqd_mxs
                        where t.jytm == yhxx.jytm
                        join p in context.t_zhxms on t.zhxmbm equals p.zhbm
                        join pp in context.t_zhxmmxs on p.zhbm equals pp.zhbm
                        join q in context.t_jcxms on pp.xmbm equals q.jcxmbm
                        select q).ToList();

                    // Raw results are matched on the same day, instrument and sample number as the
                    // patient record.
                    System.Collections.Generic.List<jy_yssj> list = (from t in context.jy_yssjs
                                                                     where t.jyrq == yhxx.jyrq && t.yqbh == yhxx.yqbh && t.bbh == yhxx.bbh
                                                                     select t).ToList();

                    var xmQuery = from p in context.jy_yiqi_xms where p.yq == text orderby p.dysx select p;
                    // zt marks the source of a row: 1 for instrument items, 2 for calculated
                    // items.
                    var xmList = (from p in xmQuery select new { xmdm = p.xmdm, cksx = p.cksx, ckxx = p.ckxx, dysx = p.dysx, zt = 1, xmmc = p.xmmc, dw = p.dw }).ToList();

                    var calcQuery = from p in context.jy_yiqi_xm_calcs where p.yq == text orderby p.dysx select p;

                    var calcList = (from p in calcQuery select new { xmdm = p.jsxm, cksx = p.cksx, ckxx = p.ckxx, dysx = p.dysx, zt = 2, xmmc = p.xmmc, dw = p.dw }).ToList();

                    // Calculated items go after all instrument items; the combined list is not
                    // re-sorted by dysx across the two.
                    xmList = xmList.Concat(calcList).ToList();

                    // With no ordered tests for the barcode, every item is kept.
                    if (orderedTests.Any())
                    {
                        // Each item whose code is the lis of an ordered test is kept once, even when
                        // two ordered combos share that test.
                        xmList = (from t in xmList where orderedTests.Any(p => t.xmdm == p.lis) select t).ToList();
                    }

                    // Left join: an item with no raw result gets an empty jg, and an item with two
                    // raw rows for its code yields two output rows.
                    var rows = from xm in xmList
                               join l in list on xm.xmdm equals l.xmbm into temp
                               from tt in temp.DefaultIfEmpty()
                               select new { xmdm = xm.xmdm, jg = tt == null ? "" : tt.jg, cksx = xm.cksx, ckxx = xm.ckxx, dysx = xm.dysx, zt = xm.zt, xmmc = xm.xmmc, dw = xm.dw, yq = text, jyrq = jyrq, bbh = bbh };
                    json = JsonConvert.SerializeObject(rows.ToList());
                }
                else
                {
                    System.Collections.Generic.List<t_jcxm> orderedTests =
                        (from t in context.jy_sqd_mxs
                         where t.jytm == yhxx.jytm
                         join p in context.t_zhxms on t.zhxmbm equals p.zhbm
                         join pp in context.t_zhxmmxs on p.zhbm equals pp.zhbm
                         join q in context.t_jcxms on pp.xmbm equals q.jcxmbm
                         select q).ToList();

                    System.Collections.Generic.List<jy_yssj> list = (from t in context.jy_yssjs
                                                                     where t.jyrq == yhxx.jyrq && t.yqbh == yhxx.yqbh && t.bbh == yhxx.bbh
                                                                     select t).ToList();

                    var xmQuery = from p in context.jy_yiqi_xms where p.yq == text orderby p.dysx select p;
                    var xmList = (from p in xmQuery select new { xmdm = p.xmdm, cksx = p.cksx1, ckxx = p.ckxx1, dysx = p.dysx, zt = 1, xmmc = p.xmmc, dw = p.dw }).ToList();

                    var calcQuery = from p in context.jy_yiqi_xm_calcs where p.yq == text orderby p.dysx select p;
                    var calcList = (from p in calcQuery select new { xmdm = p.jsxm, cksx = p.cksx1, ckxx = p.ckxx1, dysx = p.dysx, zt = 2, xmmc = p.xmmc, dw = p.dw }).ToList();

                    xmList = xmList.Concat(calcList).ToList();

                    if (orderedTests.Any())
                    {
                        xmList = (from t in xmList where orderedTests.Any(p => t.xmdm == p.lis) select t).ToList();
                    }

                    var rows = from xm in xmList
                               join l in list on xm.xmdm equals l.xmbm into temp
                               from tt in temp.DefaultIfEmpty()
                               select new { xmdm = xm.xmdm, jg = tt == null ? "" : tt.jg, cksx = xm.cksx, ckxx = xm.ckxx, dysx = xm.dysx, zt = xm.zt, xmmc = xm.xmmc, dw = xm.dw, yq = text, jyrq = jyrq, bbh = bbh };

                    // The row shape matches the other branch, so callers get one format whichever
                    // limits were used.
                    json = JsonConvert.SerializeObject(rows.ToList());
                }
            }
            return json;

        }

    }
    #endregion
}
