/*
 * Looks up contract rows (t_hts) together with their customer rows (t_khs), filtered by a 销售员 code
 * and a search string, and returns them as entity lists, JSON text or a title string. Each method
 * opens its own DbEntities in a using block and fully loads its results before that context is
 * disposed. No state is shared between calls, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Data;
using EAS.Data.Linq;
using EAS.Services;
using System.Transactions;
using RENRABEX.Entities;
using RENRABEX.BLL;
using Newtonsoft.Json;
using System.Web;

namespace RENRABEX.BLL
{
    /// <summary>
    /// The class holds no fields. Through ServiceBind it serves as the implementation of It_ht.
    /// </summary>
    [ServiceObject("合同表"), ServiceBind(typeof(RENRABEX.BLL.It_ht))]
    public class t_htBll : RENRABEX.BLL.It_ht
    {

        /// <summary>
        /// Finds customers whose zjm or khmc contains param, then joins them to contracts on khbm
        /// and returns the contracts. A matching customer with three contracts contributes three
        /// rows.
        /// </summary>
        public List<RENRABEX.Entities.t_ht> GetListByparam(string param)
        {
            using (RENRABEX.Entities.DbEntities db = new RENRABEX.Entities.DbEntities())
            {
                return (from t in db.t_khs
                           where t.zjm.Contains(param) || t.khmc.Contains(param)
                           join p in db.t_hts on t.khbm equals p.khbm
                           select p).ToList();
            }
        }
        public List<RENRABEX.Entities.t_ht> GetListByxsy(string xsy, string param)
        {
            List<RENRABEX.Entities.t_ht> list;
            using (RENRABEX.Entities.DbEntities db = new RENRABEX.Entities.DbEntities())
            {
                // Only the exact empty string skips the ywdbdm filter. A null xsy takes the else
                // branch and is compared to ywdbdm.
                if (xsy == "")
                {
                    list =
                        db.t_hts.Where(t => t.khbianma.khmc.Contains(param) || t.khbianma.zjm.Contains(param)).OrderByDescending(t => t.htqsrq).ToList();
                }
                else
                {
                    // Both branches sort by htqsrq descending, so the latest start date comes
                    // first.
                    list= db.t_hts.Where(t => t.ywdbdm==xsy && (t.khbianma.khmc.Contains(param) || t.khbianma.zjm.Contains(param))).OrderByDescending(t => t.htqsrq).ToList();
                }
            }

            // The list was materialized inside the using block, so it stays usable after the
            // context is disposed.
            return list;
        }

        public string GetListByxsy2(string xsy, string param)
        {
            using (RENRABEX.Entities.DbEntities db = new RENRABEX.Entities.DbEntities())
            {
                // The whole customer–contract join is loaded with ToList, so the filters below run
                // in memory on the full result.
                var list=(from kh in db.t_khs join ht in db.t_hts on kh.khbm equals ht.khbm select new {
                    客户编码=kh.khbm,
                    客户名称=kh.khmc,
                    合同编码=ht.htbm,
                    体检年度=ht.nd,
                    合同标记=ht.htbj,
                    预计体检人数=ht.yjtjrs,
                    开始日期=ht.htqsrq.ToString("yyyy-MM-dd"),
                    结束日期=ht.htjzrq.ToString("yyyy-MM-dd"),
                    客户电话=kh.khgddh,
                    客户经理=kh.khlxr,
                    销售员=ht.ywdbdm
                }).ToList();

                if (!string.IsNullOrEmpty(xsy))
                {
                    // An empty, null or "admin" xsy leaves every row in, while any other value
                    // keeps only rows whose 销售员 equals it.
                    if (xsy!= "admin")
                    {
                        list = list.Where(t => t.销售员.Equals(xsy)).ToList();
                    }
                }
                if (!string.IsNullOrEmpty(param))
                {
                    // This search matches only 客户名称, whereas GetListByxsy also matches zjm.
                    list = list.Where(t => t.客户名称.Contains(param)).ToList();
                }
                return JsonConvert.SerializeObject(list);
            }
        }

        public string GetListByxsyWjrs(string xsy, string param)
        {
            using (RENRABEX.Entities.DbEntities db = new RENRABEX.Entities.DbEntities())
            {
                // Inner joins on khbm and htbm drop any contract that has no t_ttgzbs rows.
                var list = (from kh in db.t_khs
                            join ht in db.t_hts on kh.khbm equals ht.khbm
                            join tt in db.t_ttgzbs on ht.htbm equals tt.htbm
                            select new
                            {
                                客户编码 = kh.khbm,
                                客户名称 = kh.khmc,
                                合同编码 = ht.htbm,
                                体检年度 = ht.nd,
                                合同标记 = ht.htbj,
                                预计体检人数 = ht.yjtjrs,
                                开始日期 = ht.htqsrq.ToString("yyyy-MM-dd"),
                                结束日期 = ht.htjzrq.ToString("yyyy-MM-dd"),
                                客户电话 = kh.khgddh,
                                客户经理 = kh.khlxr,
                                销售员 = ht.ywdbdm,
                                tmztz=tt.tmztz,
                                sjje=tt.tjzje
                            }).
                    GroupBy(t=>new { 
                        客户编码=t.客户编码,客户名称=t.客户名称,合同编码=t.合同编码,体检年度=t.体检年度,合同标记=t.合同标记,预计体检人数=t.预计体检人数,开始日期=t.开始日期,结束日期=t.结束日期,
                        客户电话=t.客户电话,客户经理=t.客户经理,销售员=t.销售员
                    }).
                    Select(t => new {
                        客户编码 = t.Key.客户编码,
                        客户名称 = t.Key.客户名称,
                        合同编码 = t.Key.合同编码,
                        体检年度 = t.Key.体检年度,
                        合同标记 = t.Key.合同标记,
                        预计体检人数 = t.Key.预计体检人数,
                        开始日期 = t.Key.开始日期,
                        结束日期 = t.Key.结束日期,
                        客户电话 = t.Key.客户电话,
                        客户经理 = t.Key.客户经理,
                        销售员 = t.Key.销售员,
                        未检人数 = t.Where(w => w.tmztz == 0).Count(),
                        未检金额 = (t.Where(w => w.tmztz == 0).Sum(e => e.sjje)) / 100,
                        录入人数 = t.Where(w => w.tmztz != 22).Count(),
                        到检人数 = t.Where(w => w.tmztz != 0).Count(),
                        到检金额 = (t.Where(w => w.tmztz != 0).Sum(e => e.sjje)) / 100,

                    }).ToList();

                // Same 销售员 and 客户名称 filtering as GetListByxsy2, applied after the aggregation.
                if (!string.IsNullOrEmpty(xsy))
                {
                    if (xsy != "admin")
                    {
                        list = list.Where(t => t.销售员.Equals(xsy)).ToList();
                    }
                }
                if (!string.IsNullOrEmpty(param))
                {
                    list = list.Where(t => t.客户名称.Contains(param)).ToList();
                }
                return JsonConvert.SerializeObject(list);
            }
        }

        /// <summary>
        /// Builds the title by concatenating khmc and nd with a fixed suffix for the contract whose
        /// htbm matches.
        /// </summary>
        public string GetTitleByHtbm(int htbm) {
            using (RENRABEX.Entities.DbEntities db = new RENRABEX.Entities.DbEntities()) {
                var tmp = db.t_hts.Join(db.t_khs, a => a.khbm, b => b.khbm, (a, b) => new { a, b }).Where(t => t.a.htbm==htbm).Select(t=> t.b.khmc+t.a.nd+"年度团检合同结算");

                // Any and FirstOrDefault each run the query separately. When no contract matches,
                // the method returns "".
                if (tmp.Any()){
                    return tmp.FirstOrDefault();
                }
                else
                {
                    return "";
                }
            }
        }
    }
}
