/*
 * Builds the flat, display-ordered row list for an examination result grid, for one examinee
 * number tm and a list of department codes. For each department it emits one flag 2 row per
 * package, sorted by xssx. Each package row is followed by its flag 1 item rows, and the
 * department ends with a flag 3 conclusion row and a flag 4 physician row. Item values come from
 * recorded results when one exists, otherwise from the item's default zcjg. A single DbEntities
 * context serves every query and is disposed when the method returns or throws.
 */
using EAS.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.Linq;
using RENRABEX.Entities;
using EAS.Data.Linq;
using Newtonsoft.Json;

namespace RENRABEX.BLL
{
    public partial class ZongJianBll : IZongJian
    {
        
        /// <summary>
        /// An empty ksbms returns an empty list. For example, one department with one package of
        /// two items gives five rows: the package header (jcbm -1), two items, the conclusion row
        /// (jcbm -2), then the physician row.
        /// </summary>
        public List<t_jglr> getjcjgs(int tm,List<int> ksbms,int xb)
        {
            //获取体检结果数据
            var db = new DbEntities();
            // The finally block disposes the context even when a First call below throws.
            try
            {
                List<t_jglr> wjcjg = new List<t_jglr>();
                // Departments are emitted in the order of ksbms, so a code that appears twice
                // produces its whole block twice.
                for (int i = 0; i < ksbms.Count; i++)
                {
                    // Both branches build the same rows. xb equal to 0 reads the reference columns
                    // cksx and ckxx; any other value reads cksx1 and ckxx1.
                    if (xb == 0)
                    {
                        int ksbm = ksbms[i];
                        //获取体检项目 
                        var packages = (from t in db.t_tempdjxms
                                        join p in db.t_zhxms on t.zhbm equals p.zhbm
                                        select new
                                        {
                                            zhbm = t.zhbm,
                                            zhmc = p.zhmc,
                                            tm = t.tm,
                                            ksbm = t.ksbm,
                                            xssx = p.xssx,
                                            cksx = "",
                                            ckxx = ""
                                        }).OrderBy(t => t.xssx);
                        // Here jcbm briefly holds the package code zhbm, so the item query below
                        // can match items to this package. Convert.ToInt32 on an int leaves the
                        // value unchanged.
                        var zhxmdata = packages.Where(t => t.tm == Convert.ToInt32(tm) && t.ksbm == ksbm)
                            .Select(t => new t_jglr
                            {
                                jcbm = t.zhbm,
                                dw = "",
                                xmmc = t.zhmc,
                                flag = 2,
                                ksbm = t.ksbm
                            });
                        // Materialized so the rows can be indexed and later changed in place.
                        var zhxmdataArray = zhxmdata.ToList();
                        for (int j = 0; j < zhxmdataArray.Count; j++)
                        {
                            // These queries are only composed here; nothing reaches the database
                            // until ToList runs on the filtered projection.
                            var zhxmmxdata = (from t in db.t_tempdjxms
                                              join p in db.t_zhxmmxs on t.zhbm equals p.zhbm
                                              select new { xmbm = p.xmbm, zhbm = t.zhbm, ksbm = t.ksbm, tm = t.tm });
                            var jcxmdata = (from t in zhxmmxdata
                                            join p in db.t_jcxms on t.xmbm equals p.jcxmbm
                                            select new
                                            {
                                                p.jcxmmc,
                                                jcbm = p.jcxmbm,
                                                ksbm = t.ksbm,
                                                zhbm = t.zhbm,
                                                tm = t.tm,
                                                p.zcjg,
                                                p.dw,
                                                p.cksx,
                                                p.ckxx
                                            });

                            // The filter reads zhxmdataArray[j] when the query executes, not when
                            // it is declared. At that point jcbm still holds the package code.
                            var items = jcxmdata.Where(t => t.tm == Convert.ToInt32(tm) && t.ksbm == zhxmdataArray[j].ksbm && t.zhbm == zhxmdataArray[j].jcbm);

                            // zcjg takes jg from the first t_tjjgs row for this tm and item code,
                            // and falls back to the item's default zcjg when no such row exists. A
                            // reference bound of -1 becomes an empty string, and any other value
                            // becomes its text.
                            var itemRows = items.Select(t => new t_jglr
                            {
                                xmmc = t.jcxmmc,
                                zhbm = t.zhbm,
                                jcbm = t.jcbm,
                                zcjg = (from pp in db.t_tjjgs where pp.tm == Convert.ToInt32(tm) && pp.xmbm == t.jcbm select pp).Count() > 0 ? (from pp in db.t_tjjgs where pp.tm == Convert.ToInt32(tm) && pp.xmbm == t.jcbm select pp).First().jg : t.zcjg,
                                dw = t.dw,
                                flag = 1,
                                cksx = t.cksx == -1 ? "" : t.cksx.ToString(),
                                ckxx = t.ckxx == -1 ? "" : t.ckxx.ToString(),
                            });
                            // This must run before jcbm is overwritten on the next line. If it ran
                            // later, the deferred filter would compare zhbm against -1 and return
                            // no items.
                            var itemRowList = itemRows.ToList();
                            // -1 marks the row as a package header. The package code is not kept
                            // in this row, because zhbm is never set on it.
                            zhxmdataArray[j].jcbm = -1;
                            // The header goes in before its items, so the grid shows each package
                            // directly above its own items.
                            wjcjg.Add(zhxmdataArray[j]);
                            wjcjg.AddRange(itemRowList);
                        }

                        //添加科室
                        string ksmc = (from t in db.t_kss where t.ksbm == ksbm select t).Select(t => t.ksmc).First();
                        // The ksmc lookup above throws if t_kss has no row for this ksbm. The
                        // conclusion row is marked with jcbm -2 and is labelled with the quoted
                        // department name.
                        t_jglr ksr = new t_jglr();
                        ksr.xmmc = "\"" + ksmc + "\"体检结果";
                        ksr.dw = "";
                        ksr.zcjg = "";
                        ksr.flag = 3;
                        ksr.jcbm = -2;

                        // The physician row gets no jcbm value. Its zcjg defaults to an empty
                        // string when no conclusion record exists.
                        t_jglr ysr = new t_jglr();
                        ysr.zcjg = "";
                        // Only the first matching t_tjjds row is used, for both the conclusion
                        // text zdjg and the physician zdys.
                        var zcpdata = (from t in db.t_tjjds where t.tm == tm && t.ksbm == ksbm select t);

                        if (zcpdata.Any())
                        {
                            var zj = zcpdata.First();
                            ksr.zcjg = zj.zdjg;//科室体检结果，科室总结论
                            ysr.zcjg = zj.zdys; //科室体检医生，
                        }

                        ysr.xmmc = "\"" + ksmc + "\"体检医师";
                        ysr.dw = "";
                        ysr.flag = 4;

                        // The conclusion and physician rows come after all package blocks of the
                        // department, so they close it.
                        wjcjg.Add(ksr);
                        wjcjg.Add(ysr);
                    }
                    else
                    {
                        // This branch follows the same steps as the xb equal to 0 branch; only the
                        // reference range source differs.
                        int ksbm = ksbms[i];
                        //获取体检项目                                      
                        var packages = (from t in db.t_tempdjxms
                                        join p in db.t_zhxms on t.zhbm equals p.zhbm
                                        select new
                                        {
                                            zhbm = t.zhbm,
                                            zhmc = p.zhmc,
                                            tm = t.tm,
                                            ksbm = t.ksbm,
                                            xssx = p.xssx,
                                            cksx = "",
                                            ckxx = ""
                                        }).OrderBy(t => t.xssx);
                        var zhxmdata = packages.Where(t => t.tm == Convert.ToInt32(tm) && t.ksbm == ksbm)
                            .Select(t => new t_jglr
                            {
                                jcbm = t.zhbm,
                                dw = "",
                                xmmc = t.zhmc,
                                flag = 2,
                                ksbm = t.ksbm
                            });
                        var zhxmdataArray = zhxmdata.ToList();

                        for (int j = 0; j < zhxmdataArray.Count; j++)
                        {

                            var zhxmmxdata = (from t in db.t_tempdjxms
                                              join p in db.t_zhxmmxs on t.zhbm equals p.zhbm
                                              select new { xmbm = p.xmbm, zhbm = t.zhbm, ksbm = t.ksbm, tm = t.tm });

                            var jcxmdata = (from t in zhxmmxdata
                                            join p in db.t_jcxms on t.xmbm equals p.jcxmbm
                                            select new
                                            {
                                                // cksx1 and ckxx1 are renamed to cksx and ckxx here,
                                                // so the row mapping below matches the other branch.
                                                p.jcxmmc,
                                                p.jcxmbm,
                                                ksbm = t.ksbm,
                                                zhbm = t.zhbm,
                                                tm = t.tm,
                                                p.zcjg,
                                                p.dw,
                                                cksx = p.cksx1,
                                                ckxx = p.ckxx1
                                            });

                            var itemRows = jcxmdata.Where(t => t.tm == Convert.ToInt32(tm) && t.ksbm == zhxmdataArray[j].ksbm && t.zhbm == zhxmdataArray[j].jcbm)
                                .Select(t => new t_jglr
                                {
                                    xmmc = t.jcxmmc,
                                    zhbm = t.zhbm,
                                    jcbm = t.jcxmbm,
                                    zcjg = (from pp in db.t_tjjgs where pp.tm == Convert.ToInt32(tm) && pp.xmbm == t.jcxmbm select pp).Count() > 0 ? (from pp in db.t_tjjgs where pp.tm == Convert.ToInt32(tm) && pp.xmbm == t.jcxmbm select pp).First().jg : t.zcjg,
                                    dw = t.dw,
                                    flag = 1,
                                    cksx = t.cksx == -1 ? "" : t.cksx.ToString(),
                                    ckxx = t.ckxx == -1 ? "" : t.ckxx.ToString()
                                });
                            // As in the other branch, the items are materialized before the
                            // header's jcbm is overwritten, because the filter still depends on
                            // it.
                            var itemRowList = itemRows.ToList();
                            
                            zhxmdataArray[j].jcbm = -1;
                            wjcjg.Add(zhxmdataArray[j]);
                            wjcjg.AddRange(itemRowList);
                        }

                        //添加科室
                        string ksmc = (from t in db.t_kss where t.ksbm == ksbm select t).Select(t => t.ksmc).First();
                        t_jglr ksr = new t_jglr();
                        ksr.xmmc = "\"" + ksmc + "\"体检结果";
                        ksr.dw = "";
                        ksr.zcjg = "";
                        ksr.flag = 3;
                        ksr.jcbm = -2;

                        t_jglr ysr = new t_jglr();
                        ysr.zcjg = "";
                        // If no conclusion record exists, both the conclusion and physician rows
                        // keep empty zcjg values.
                        var zcpdata = (from t in db.t_tjjds where t.tm == tm && t.ksbm == ksbm select t);

                        if (zcpdata.Any())
                        {
                            var zj = zcpdata.First();
                            ksr.zcjg = zj.zdjg;//科室体检结果，科室总结论
                            ysr.zcjg = zj.zdys; //科室体检医生，
                        }

                        ysr.xmmc = "\"" + ksmc + "\"体检医师";
                        ysr.dw = "";
                        ysr.flag = 4;

                        wjcjg.Add(ksr);
                        wjcjg.Add(ysr);
                    }
                    
                }
                // The list is returned before the finally block disposes the context. Every query
                // has already been materialized by then.
                return wjcjg;
            }
            finally
            {
                // Disposal happens on success and also on any exception raised by the queries.
                if (db != null) db.Dispose();
            }
        }


    }
}
