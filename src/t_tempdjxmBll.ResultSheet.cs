/*
 * Builds a flat, display-ordered list of result rows for one examination record tm across several
 * departments, querying the DbEntities context once per group and per department. For each
 * department code, in the order given, it adds each group header followed by that group's detail
 * items. It then adds a department summary row and a department doctor row. The argument xb only
 * decides which pair of reference-bound columns fills the detail rows.
 */
using RENRABEX.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using EAS.Data.Access;
using EAS.Services;
using EAS.Data.ORM;

namespace RENRABEX.BLL
{
	/// <summary>
	/// t_tempdjxm业务逻辑类。
	/// </summary>
	public partial class t_tempdjxmBll : It_tempdjxm
	{
		#region It_tempdjxmMembers

        /// <summary>
        /// Returns rows whose flag marks their kind: 2 group header, 1 detail item, 3 department
        /// summary, 4 department doctor. An empty ksbms list gives an empty list.
        /// </summary>
        public List<RENRABEX.Entities.t_jglr> getjcjg(int tm, List<int> ksbms, int xb)
        {
            // One context serves every query in the loop and is disposed when the method returns.
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                // Accumulates rows for all departments in output order; nothing is sorted
                // afterwards.
                List<t_jglr> zhxmdata = new List<t_jglr>();
                for (int i = 0; i < ksbms.Count; i++)
                {
                    int ksbm = ksbms[i];
                    // Group headers for this department, ordered by the group's xssx; jcbm briefly
                    // holds the group code zhbm so the detail query can filter on it.
                    var zhxmdataArray = (from t in db.t_tempdjxms
                                        join p in db.t_zhxms on t.zhbm equals p.zhbm
                                        orderby p.xssx
                                        where t.tm == tm && t.ksbm == ksbm
                                        select new t_jglr(){
                                            jcbm = t.zhbm,                                         
                                            dw = "",
                                            xmmc = p.zhmc,
                                            flag = 2,
                                            ksbm = t.ksbm
                                        }).ToList();
                    for (int j = 0; j < zhxmdataArray.Count; j++)
                    {
                        // xb equal to 0 reads cksx/ckxx; any other value reads cksx1/ckxx1, and
                        // the two branches differ only there.
                        if (xb == 0)
                        {
                            var zhmxdataArray1 = from t in db.t_tempdjxms
                                                 join p in db.t_zhxmmxs on t.zhbm equals p.zhbm
                                                 join p1 in db.t_jcxms on p.xmbm equals p1.jcxmbm
                                                 where t.tm == tm && t.ksbm == ksbm && t.zhbm == zhxmdataArray[j].jcbm
                                                 select new t_jglr()
                                                   {
                                                       // zcjg is the first t_tjjgs result recorded for this
                                                       // tm and item; with none, the item's own zcjg is
                                                       // used. A bound stored as -1 becomes an empty
                                                       // string.
                                                       xmmc = p1.jcxmmc,
                                                       zhbm = t.zhbm,
                                                       jcbm = p1.jcxmbm,
                                                       dw = p1.dw,
                                                       zcjg = db.t_tjjgs.Where(r => r.tm == tm && r.xmbm == p1.jcxmbm).Count() > 0 ? db.t_tjjgs.Where(r => r.tm == tm && r.xmbm == p1.jcxmbm).First().jg : p1.zcjg,
                                                       flag = 1,
                                                       cksx = p1.cksx == -1 ? "" : p1.cksx.ToString(),
                                                       ckxx = p1.ckxx == -1 ? "" : p1.ckxx.ToString()
                                                   };
                            // The query is run here, while the header's jcbm still holds the group
                            // code. Running it after the overwrite below would filter on -1 and
                            // return no details.
                            List<t_jglr> zhmxdata1 = zhmxdataArray1.ToList();
                            t_jglr model0 = zhxmdataArray[j];
                            // The header's code is replaced with -1 once its details are fetched,
                            // so header rows carry -1 in jcbm.
                            model0.jcbm = -1;
                            zhxmdata.Add(model0);
                            zhxmdata.AddRange(zhmxdata1);
                        }
                        else
                        {
                            var zhmxdataArray1 = from t in db.t_tempdjxms
                                                 join p in db.t_zhxmmxs on t.zhbm equals p.zhbm
                                                 join p1 in db.t_jcxms on p.xmbm equals p1.jcxmbm
                                                 where t.tm == tm && t.ksbm == ksbm && t.zhbm == zhxmdataArray[j].jcbm
                                                 select new t_jglr()
                                                 {
                                                     xmmc = p1.jcxmmc,
                                                     zhbm = t.zhbm,
                                                     jcbm = p1.jcxmbm,
                                                     dw = p1.dw,
                                                     zcjg = db.t_tjjgs.Where(r => r.tm == tm && r.xmbm == p1.jcxmbm).Count() > 0 ? db.t_tjjgs.Where(r => r.tm == tm && r.xmbm == p1.jcxmbm).First().jg : p1.zcjg,
                                                     flag = 1,
                                                     cksx = p1.cksx1 == -1 ? "" : p1.cksx1.ToString(),
                                                     ckxx = p1.ckxx1 == -1 ? "" : p1.ckxx1.ToString()
                                                 };
                            List<t_jglr> zhmxdata1 = zhmxdataArray1.ToList();
                            t_jglr model0 = zhxmdataArray[j];
                            model0.jcbm = -1;
                            zhxmdata.Add(model0);
                            zhxmdata.AddRange(zhmxdata1);
                        }
                    }
                    //选择科室名称 科室名称是第一个
                    var ksname=(from t in db.t_kss
                                where t.ksbm == ksbm
                                select t.ksmc).First();
                    // Summary row with jcbm -2. Its text is the department name in quotes plus a
                    // fixed suffix, and zcjg stays empty unless a t_tjjds record exists.
                    t_jglr model = new t_jglr();
                    model.xmmc = "\"" + ksname + "\"体检结果";
                    model.dw = "";
                    model.zcjg = "";
                    model.flag = 3;
                    model.jcbm = -2;
                    t_jglr model1 = new t_jglr();
                    model1.zcjg = "";

                    var tjjd = from t in db.t_tjjds
                               where t.tm == tm && t.ksbm == ksbm
                               select t;
                    // Only the first matching t_tjjds record is used. Its zdjg goes to the summary
                    // row and its zdys to the doctor row.
                    if (tjjd.Any()){
                        var rs = tjjd.First();
                        model.zcjg = rs.zdjg;
                        model1.zcjg = rs.zdys;
                    } 
                    model1.xmmc = "\"" + ksname + "\"体检医师";
                    model1.dw = "";
                    model1.flag = 4;
                    // The summary and doctor rows always close each department's block, even when
                    // it has no groups.
                    zhxmdata.Add(model);
                    zhxmdata.Add(model1);
                }
                return zhxmdata;
            }
        }
		#endregion
	}
}
