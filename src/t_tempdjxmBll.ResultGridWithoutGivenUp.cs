/*
 * Builds a flat result list for one entry and section: each combination row is followed by its
 * detail items. A first query reads the combination rows. Then, for each one, a second query reads
 * the detail items joined through t_zhxmmxs and t_jcxms. The xb argument only decides which pair
 * of reference-range columns is read. One DbEntities context serves every query and is disposed
 * when the method exits.
 */
namespace RENRABEX.BLL
{
    using System;
    using System.Web;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Transactions;
    using System.Collections.Generic;
    using EAS.Services;
    using EAS.Data;
    using EAS.Data.Linq;
    using Newtonsoft.Json.Linq;

    using RENRABEX.Entities;
    using RENRABEX.BLL;

	public partial class t_tempdjxmBll:It_tempdjxm
	{
        
        /// <summary>
        /// Returns headers with flag 2 and jcbm set to -1, each followed by its detail rows with
        /// flag 1. For example, two combinations with 3 and 2 items give 7 rows in that order. The
        /// tm argument must hold whole-number text, because every filter compares it through
        /// Convert.ToInt32. When no row matches, the result is an empty list.
        /// </summary>
        public List<t_jglr> getZhxm2(int ksbm, string tm, int xb)
        {
            // Every query below, including the nested t_tjjgs lookups, runs on this one context,
            // so it must stay open until the last ToList.
            var db = new DbEntities();
            try
            {
                // Header query: rows whose ztz is 2 are dropped, and the rest are sorted by the
                // combination's xssx. Their zhbm is carried in jcbm, which the detail queries
                // below read back as the combination key.
                var zhxmdataArray = (from t in db.t_tempdjxms
                                     join p in db.t_zhxms on t.zhbm equals p.zhbm
                                     select new
                                     {
                                         t.ztz,
                                         t.zhbm,
                                         p.zhmc,
                                         t.tm,
                                        t.ksbm,
                                        p.xssx,
                                        cksx="",
                                        ckxx=""
                                     }
                                       ).OrderBy(t => t.xssx).Where(t => t.ztz != 2 && t.tm == Convert.ToInt32(tm) && t.ksbm == ksbm).Select(t => new t_jglr
                                       {
                                           jcbm = t.zhbm,
                                           dw = "",
                                           xmmc = t.zhmc,
                                           flag = 2
                                       }).ToList();
                // Output list; each header is added just before its detail rows, so the order of
                // this list is the display grouping.
                List<t_jglr> zhxmdata = new List<t_jglr>();

                // One detail query runs per header, so the number of database round trips grows
                // with the number of combinations.
                for (int i = 0; i < zhxmdataArray.Count; i++)
                {
                    // The two branches are the same except for the reference-range source: xb 0
                    // reads cksx/ckxx, and any other value reads cksx1/ckxx1.
                    if (xb == 0)
                    {
                        // Detail rows for the current header: the same ztz, tm and ksbm filters
                        // apply, and zhbm must equal the header's jcbm, which at this point still
                        // holds the combination code. Rows are ordered by the item's own xssx.
                        var dataArray = (from t in db.t_tempdjxms
                                         join p in db.t_zhxmmxs on t.zhbm equals p.zhbm
                                         select new
                                         {
                                             t.ztz,
                                             p.xmbm,
                                             t.zhbm,
                                             t.ksbm,
                                             t.tm
                                         }).Join(db.t_jcxms, t => t.xmbm, p => p.jcxmbm, (t, p) => new
                                         {
                                             t.ztz,
                                             p.jcxmmc,
                                             jcbm = p.jcxmbm,
                                             t.ksbm,
                                             t.zhbm,
                                             t.tm,
                                             p.zcjg,
                                             p.dw,
                                             p.cksx,
                                             p.ckxx,
                                             p.xssx
                                         }).OrderBy(t => t.xssx).Where(t => t.ztz != 2 && t.tm == Convert.ToInt32(tm) && t.ksbm == ksbm && t.zhbm == zhxmdataArray[i].jcbm);
                        // zcjg takes jg from the first t_tjjgs row for this tm and item code when
                        // one exists; otherwise it falls back to the item's zcjg. The second
                        // projection copies that resolved value into defzcjg as well, so both
                        // fields start out equal.
                        var data = dataArray.Select(t => new t_jglr
                                         {
                                             xmmc = t.jcxmmc,
                                             zhbm = t.zhbm,
                                             jcbm = t.jcbm,
                                             zcjg = db.t_tjjgs.Where(p => p.tm == Convert.ToInt32(tm) && p.xmbm == t.jcbm).Count() > 0 ? db.t_tjjgs.Where(p => p.tm == Convert.ToInt32(tm) && p.xmbm == t.jcbm).First().jg : t.zcjg,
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
                        // This runs only after ToList has run the query that read jcbm as the
                        // filter key. Setting it earlier would make the filter match zhbm -1 and
                        // return no items.
                        zhxmdataArray[i].jcbm = -1;
                        // The header goes in before its items so that each group starts with its
                        // flag-2 row.
                        zhxmdata.Add(zhxmdataArray[i]);
                        zhxmdata.AddRange(data);
                    }
                    else
                    {
                        // Same detail query as the xb 0 branch, but cksx and ckxx are taken from
                        // cksx1 and ckxx1.
                        var dataArray = (from t in db.t_tempdjxms
                                         join p in db.t_zhxmmxs on t.zhbm equals p.zhbm
                                         select new
                                         {
                                             t.ztz,
                                             p.xmbm,
                                             t.zhbm,
                                             t.ksbm,
                                             t.tm
                                         }).Join(db.t_jcxms, t => t.xmbm, p => p.jcxmbm, (t, p) => new
                                         {
                                             t.ztz,
                                             p.jcxmmc,
                                             jcbm = p.jcxmbm,
                                             t.ksbm,
                                             t.zhbm,
                                             t.tm,
                                             p.zcjg,
                                             p.dw,
                                             cksx = p.cksx1,
                                             ckxx = p.ckxx1,
                                             p.xssx
                                         }).OrderBy(t => t.xssx).Where(t => t.ztz != 2 && t.tm == Convert.ToInt32(tm) && t.ksbm == ksbm && t.zhbm == zhxmdataArray[i].jcbm);
                        // Same lookup as above: a stored t_tjjgs result wins over the item
                        // default, and defzcjg receives the same resolved value.
                        var data = dataArray.Select(t => new t_jglr
                        {
                            xmmc = t.jcxmmc,
                            zhbm = t.zhbm,
                            jcbm = t.jcbm,
                            zcjg = db.t_tjjgs.Where(p => p.tm == Convert.ToInt32(tm) && p.xmbm == t.jcbm).Count() > 0 ? db.t_tjjgs.Where(p => p.tm == Convert.ToInt32(tm) && p.xmbm == t.jcbm).First().jg : t.zcjg,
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
                        // As in the other branch, the key is cleared only after the detail list
                        // has been materialized.
                        zhxmdataArray[i].jcbm = -1;
                        zhxmdata.Add(zhxmdataArray[i]);
                        zhxmdata.AddRange(data);
                    } 
                }
                // The list is fully built from materialized lists, so it stays usable after the
                // context is disposed.
                return zhxmdata;
            }
            finally
            {
                // Disposal runs on both a normal return and an exception, so the context never
                // outlives the call.
                if (db != null) db.Dispose();
            }
            
        }
	}
}
