/*
 * Reads registration items and examinee lists for the fee-collection side of ShouFeiBll, and each
 * method opens its own DbEntities context and disposes it before returning. The item lookups take
 * a barcode tm and pull item codes from t_htxmbs (through the htfzbm of the matching t_ttgzbs row)
 * or from t_tempdjxms. They inner-join those codes to t_zhxms, leave out rows with jclb 2 and
 * project the result to dto_dxjm. The examinee searches filter t_grgzbs or t_ttgzbs on tmztz 2
 * plus an optional name fragment and project to dto_gzb. Every method returns null rather than an
 * empty list when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;
using EAS.Data.Linq;
using EAS.Data;

using RENRABEX.Entities.DTO;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 收费功能的实现类
    /// </summary>
    public partial class ShouFeiBll :IShouFei
    {
        /// <summary>
        /// 根据条码得到登记项目
        /// Iphone、ASP收费调用
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public List<dto_dxjm> getdjxmbytm(int tm)
        {
            // Results are turned into lists with ToList inside this block, so they are read while
            // the context is still open.
            using (DbEntities db = new DbEntities())
            {
                // FirstOrDefault gives null when no t_ttgzbs row has this tm, and that sends the
                // call to the t_tempdjxms branch.
                t_ttgzb ttgzb = db.t_ttgzbs.Where(t => t.tm == tm).FirstOrDefault();
                // The htfzbm branch runs only when the row exists and its tmztz is 0. For example,
                // a row with tmztz 2, or no row at all, falls through to the per-barcode
                // t_tempdjxms items.
                if (ttgzb != null&&ttgzb.tmztz==0)
                {
                    // Items are the t_htxmbs rows that share the row's htfzbm, joined to t_zhxms
                    // on zhbm, so codes with no t_zhxms entry are dropped. cqxm turns 0 into the
                    // 餐后 label and any other value into the 餐前 label, and ztz is left unset in
                    // this projection.
                    var data = db.t_htxmbs.Where(t => t.htfzbm == ttgzb.htfzbm).Join(db.t_zhxms.Where(p => p.jclb != 2), t => t.zhbm, p => p.zhbm, (t, p) =>
                                        new dto_dxjm
                                        {
                                            tm= ttgzb.tm,
                                            zhbm = t.zhbm,
                                            zhmc = p.zhmc,
                                            jclb = p.jclb,
                                            cqxm = ((p.cqxm == 0) ? "餐后检查项目" : "餐前检查项目"),
                                            quyu = p.quyu,
                                            wlks = p.wlks
                                        });
                    // Any and ToList each run the query, and an empty result comes back as null,
                    // which callers must check for.
                    if (data.Any())
                        return data.ToList();
                    else
                        return null;
                }
                else
                {
                    // Here both tm and ztz are taken from the t_tempdjxms row itself, so ztz is
                    // filled in this branch.
                    var data = db.t_tempdjxms.Where(t => t.tm == tm).Join(db.t_zhxms.Where(p => p.jclb != 2), t => t.zhbm, p => p.zhbm, (t, p) =>
                                     new dto_dxjm
                                     {
                                         tm =t.tm,
                                         zhbm = t.zhbm,
                                         zhmc = p.zhmc,
                                         jclb = p.jclb,
                                         ztz=t.ztz,
                                         cqxm = ((p.cqxm == 0) ? "餐后检查项目" : "餐前检查项目"),
                                         quyu=p.quyu,
                                         wlks=p.wlks
                                     });
                    if (data.Any())
                        return data.ToList();
                    else
                        return null;
                }
               
            }
        }
        /// <summary>
        /// 根据条码获取登记项目
        /// 查询项目在未收费状态下，才可以进行收费操作
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public List<dto_dxjm> getdjxmbytm2(int tm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Only items whose ztz, cast to int, is 0, 1 or 3 are kept, so items with any
                // other ztz value are left out of the result.
                int[] ztz = { 0, 1,3 };
                // This row only supplies the returned tm, and its tmztz is not checked, unlike in
                // getdjxmbytm.
                t_ttgzb ttgzb = db.t_ttgzbs.Where(t => t.tm == tm).FirstOrDefault();
                // Both branches run the same t_tempdjxms query. The t_ttgzbs row only decides
                // where the returned tm comes from.
                if (ttgzb != null)
                {

                    // The row was found by this same tm and the items are filtered on it too, so
                    // ttgzb.tm equals the tm set in the other branch.
                    var data = db.t_tempdjxms.Where(t => t.tm == tm&&ztz.Contains((int)t.ztz)).Join(db.t_zhxms.Where(p => p.jclb != 2), t => t.zhbm, p => p.zhbm, (t, p) =>
                                     new dto_dxjm
                                     {
                                         tm = ttgzb.tm,
                                         zhbm = t.zhbm,
                                         zhmc = p.zhmc,
                                         jclb = p.jclb,
                                         ztz = t.ztz,
                                         cqxm = ((p.cqxm == 0) ? "餐后检查项目" : "餐前检查项目"),
                                         quyu = p.quyu,
                                         wlks = p.wlks
                                     });
                    if (data.Any())
                        return data.ToList();
                    else
                        return null;
                }
                else
                {
                    var data = db.t_tempdjxms.Where(t => t.tm == tm&&ztz.Contains((int)t.ztz)).Join(db.t_zhxms.Where(p => p.jclb != 2), t => t.zhbm, p => p.zhbm, (t, p) =>
                                     new dto_dxjm
                                     {
                                         tm = t.tm,
                                         zhbm = t.zhbm,
                                         zhmc = p.zhmc,
                                         jclb = p.jclb,
                                         ztz = t.ztz,
                                         cqxm = ((p.cqxm == 0) ? "餐后检查项目" : "餐前检查项目"),
                                         quyu = p.quyu,
                                         wlks = p.wlks
                                     });
                    if (data.Any())
                        return data.ToList();
                    else
                        return null;
                }

            }
        }
        /// <summary>
        /// 根据普通分公司得到部门人员
        /// Iphone、ASP收费调用
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public List<dto_gzb> findgrbd(string text)
        {
            using (DbEntities db = new DbEntities())
            {
                // The query starts from all t_grgzbs rows with tmztz 2, and the name filter below
                // narrows this same query.
                var data = db.t_grgzbs.Where(t => t.tmztz == 2);
                // Trim is called on text directly, so a null text throws, and callers must pass at
                // least an empty string. Text made only of blanks, such as "  ", applies no name
                // filter and returns every tmztz 2 row.
                if (text.Trim() != "")
                {
                    // The trimmed text is matched as a substring anywhere in xm.
                    data = data.Where(t => t.xm.Contains(text.Trim()));
                }
                if (data.Any())
                {
                    // lx is fixed at 1, tcbm is taken from tcbm and ygdh is taken from dh.
                    return data.Select(t => new dto_gzb
                    {
                        tmztz = t.tmztz,
                        tcbm = t.tcbm,
                        tm = t.tm,
                        hyzk = t.hyzk,
                        hyh = t.hyh,
                        xb = t.xb,
                        tjrq = t.tjrq,
                        sfzh = t.sfzh,
                        xm = t.xm,
                        nl = t.nl,
                        csrq = t.csrq,
                        lx = 1,
                        ygdh = t.dh
                    }).ToList();
                }
                else
                    return null;
            }
        }
        /// <summary>
        /// 根据条形分公司查询人员
        /// Iphone、ASP收费调用
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public List<dto_gzb> findttbd(string text)
        {
            using (DbEntities db = new DbEntities())
            {
                // This works like findgrbd but reads t_ttgzbs. Here tcbm is filled from htfzbm and
                // ygdh from tel, and lx is also 1, so both searches return lists of the same
                // shape.
                var data = db.t_ttgzbs.Where(t => t.tmztz == 2);
                if (text.Trim() != "")
                {
                    data = data.Where(t => t.xm.Contains(text.Trim()));
                }
                if (data.Any())
                {
                    return data.Select(t => new dto_gzb
                    {
                        tmztz = t.tmztz,
                        tcbm = t.htfzbm,
                        tm = t.tm,
                        hyzk = t.hyzk,
                        hyh = t.hyh,
                        xb = t.xb,
                        tjrq = t.tjrq,
                        sfzh = t.sfzh,
                        xm = t.xm,
                        nl = t.nl,
                        csrq = t.csrq,
                        lx = 1,
                        ygdh = t.tel
                    }).ToList();
                }
                else
                    return null;
            }

        }
    }

}
