/*
 * Builds a flat result-entry list for one tm and ksbm. Each zhbm group registered in t_tempdjxms,
 * except those with ztz equal to 2, becomes a header row (flag 2) followed by its detail items
 * (flag 1), which are pulled through t_zhxmmxs and t_jcxms. For every item, an existing t_tjjgs
 * value for the same tm and item code replaces the item's stored zcjg. The xb argument only
 * chooses which pair of columns fills cksx and ckxx on the detail rows. All queries share one
 * DbEntities context that lives for the whole call.
 */
using System;
using System.Collections.Generic;
using EAS.Services;
using RENRABEX.Entities;
using System.Linq;


namespace RENRABEX.BLL
{
    public partial class t_tempdjxmBll : It_tempdjxm
    {
        /// <summary>
        /// tm arrives as text and is converted to an int inside every comparison. xb equal to 0
        /// selects cksx and ckxx; any other value selects cksx1 and ckxx1.
        /// </summary>
        public List<t_jglr> getZhxm(int ksbm,string tm,int xb)
        {
            // The context is disposed when the method returns, so every query below, including the
            // nested ones, must be materialised with ToList before then.
            using (DbEntities db = new DbEntities())
            {
               // Header query: rows with ztz equal to 2 are dropped (the condition appears twice),
               // the rest are ordered by the group's xssx, and the zhbm is held in jcbm so the
               // loop can read it.
               var zhxmdataArray = (from t in db.t_tempdjxms.Join(
                            db.t_zhxms,
                            t => t.zhbm,
                            p => p.zhbm,
                            (t, p) => new { zhbm = t.zhbm, zhmc = p.zhmc, tm = t.tm, ksbm = t.ksbm, xssx = p.xssx, cksx = "", ckxx = "", ztz = t.ztz })
                                    where t.ztz!=2
                                    orderby t.xssx
                                    where t.tm == Convert.ToInt32(tm) && t.ksbm == ksbm && t.ztz != 2
                                    select new t_jglr
                                    {
                                        // jcbm here holds the group code, not an item code, until
                                        // it is overwritten with -1 further down.
                                        jcbm  = t.zhbm,
                                        dw    = "",
                                        xmmc  = t.zhmc,
                                        flag  =2
                                    }

                                  ).ToList();

               // Output order is header, its items, next header, its items. For group A with three
               // items and group B with one, the list holds six rows: A, its three items, B, its
               // one item.
               List<t_jglr> newzhxmdataArray = new List<t_jglr>(); 
                for (int i = 0; i < zhxmdataArray.Count; i++)
                {
                    // Both branches are identical except for the t_jcxms columns that feed cksx
                    // and ckxx.
                    if (xb == 0)
                    {
                        // Items of the current group are found by the group code stored in the
                        // header's jcbm and ordered by each item's xssx.
                        var jcxmbmArray = (
                            from t in db.t_tempdjxms.Join(
                                db.t_zhxmmxs,
                                t => t.zhbm,
                                p => p.zhbm,
                                (t, p) => new { xmbm = p.xmbm, zhbm = t.zhbm, ksbm = t.ksbm, tm = t.tm, })
                                .Join(
                                db.t_jcxms,
                                t => t.xmbm,
                                p => p.jcxmbm,
                                (t, p) => new
                                {
                                    jcxmmc = p.jcxmmc,
                                    jcbm = p.jcxmbm,
                                    ksbm = t.ksbm,
                                    zhbm = t.zhbm,
                                    tm = t.tm,
                                    zcjg = p.zcjg,
                                    dw = p.dw,
                                    cksx = p.cksx,
                                    ckxx = p.ckxx,
                                    xssx = p.xssx
                                })
                            orderby t.xssx
                            where t.tm == Convert.ToInt32(tm) && t.ksbm == ksbm && t.zhbm == zhxmdataArray[i].jcbm
                            select t
                                );
                        // zcjg is the first t_tjjgs jg recorded for this tm and item code, or the
                        // item's default zcjg when none exists. The second projection copies that
                        // chosen value into defzcjg as well, so both fields start equal.
                        var zhxmlrResult = jcxmbmArray.Select(t => new t_jglr
                        {
                            xmmc = t.jcxmmc,
                            zhbm = t.zhbm,
                            jcbm = t.jcbm,
                            zcjg = (db.t_tjjgs.Where(p => p.tm == Convert.ToInt32(tm) && p.xmbm == t.jcbm).Count()) > 0 ? db.t_tjjgs.Where(p => p.tm == Convert.ToInt32(tm) && p.xmbm == t.jcbm).First().jg : t.zcjg,
                            dw = t.dw,
                            flag = 1,
                            cksx = t.cksx.ToString(),
                            ckxx = t.ckxx.ToString()

                        }).Select(t => new t_jglr
                        {
                            xmmc = t.xmmc,
                            zhbm = t.zhbm,
                            jcbm = t.jcbm,
                            zcjg = t.zcjg,
                            defzcjg = t.zcjg,
                            dw = t.dw,
                            flag = 1,
                            cksx = t.cksx.ToString(),
                            ckxx = t.ckxx.ToString()
                        }).ToList();

                       

                        // This must run after the ToList above, because the detail query reads
                        // this header's jcbm. The -1 then marks the row as a header rather than a
                        // real item code.
                        zhxmdataArray[i].jcbm = -1;
                        newzhxmdataArray.Add(zhxmdataArray[i]);
                        // A group with no matching items still contributes its header row alone.
                        newzhxmdataArray.AddRange(zhxmlrResult);
                    }
                    else
                    {
                        // Same lookup as the xb equal to 0 branch, but cksx and ckxx come from
                        // cksx1 and ckxx1.
                        var jcxmbmArray = (
                            from t in db.t_tempdjxms.Join(
                                db.t_zhxmmxs,
                                t => t.zhbm,
                                p => p.zhbm,
                                (t, p) => new { xmbm = p.xmbm, zhbm = t.zhbm, ksbm = t.ksbm, tm = t.tm, })
                                .Join(
                                db.t_jcxms,
                                t => t.xmbm,
                                p => p.jcxmbm,
                                (t, p) => new
                                {
                                    jcxmmc = p.jcxmmc,
                                    jcbm = p.jcxmbm,
                                    ksbm = t.ksbm,
                                    zhbm = t.zhbm,
                                    tm = t.tm,
                                    zcjg = p.zcjg,
                                    dw = p.dw,
                                    cksx = p.cksx1,
                                    ckxx = p.ckxx1,
                                    xssx = p.xssx
                                })
                            orderby t.xssx
                            where t.tm == Convert.ToInt32(tm) && t.ksbm == ksbm && t.zhbm == zhxmdataArray[i].jcbm
                            select t
                                );
                        // Same result-or-default rule for zcjg and the same copy into defzcjg as
                        // the other branch.
                        var zhxmlrResult = jcxmbmArray.Select(t => new t_jglr
                        {
                            xmmc = t.jcxmmc,
                            zhbm = t.zhbm,
                            jcbm = t.jcbm,
                            zcjg = (db.t_tjjgs.Where(p => p.tm == Convert.ToInt32(tm) && p.xmbm == t.jcbm).Count()) > 0 ? db.t_tjjgs.Where(p => p.tm == Convert.ToInt32(tm) && p.xmbm == t.jcbm).First().jg : t.zcjg,
                            dw = t.dw,
                            flag = 1,
                            cksx = t.cksx.ToString(),
                            ckxx = t.ckxx.ToString()

                        }).Select(t => new t_jglr
                        {
                            xmmc = t.xmmc,
                            zhbm = t.zhbm,
                            jcbm = t.jcbm,
                            zcjg = t.zcjg,
                            defzcjg = t.zcjg,
                            dw = t.dw,
                            flag = 1,
                            cksx = t.cksx.ToString(),
                            ckxx = t.ckxx.ToString()
                        }).ToList();

                        

                        // Again set only after the detail list is materialised, since the query
                        // depends on the original group code.
                        zhxmdataArray[i].jcbm = -1;
                        newzhxmdataArray.Add(zhxmdataArray[i]);
                        newzhxmdataArray.AddRange(zhxmlrResult);
                    }
                    
                    

                }
                // The list is empty when no header rows match, because the loop then never runs.
                return newzhxmdataArray;
            }
        }

    }
}
