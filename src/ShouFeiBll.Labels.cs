/*
 * Builds the list of labels to print for one exam barcode and returns it as JSON in an
 * OperationResult. For a first print (xb 0) it takes the lab items registered for the barcode, or
 * the group contract's items when the barcode's group record has tmztz 0. It gives each group of
 * items without a lab request a new 18-digit lab barcode. For contract barcodes it passes items
 * that already have requests to RisAdapter inside a transaction, and it adds one label per non-lab
 * item that has a copy count. For a reprint it rebuilds labels from lab barcodes already stored in
 * jy_sqds plus the non-lab labels, optionally narrowed to one item code. Lab labels come first in
 * the returned list, non-lab labels after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Services;
using RENRABEX.Entities;
using RENRABEX.Entities.DTO;
using Newtonsoft.Json;
using EAS.Data.Access;
using System.Data.SqlClient;
using RENRABEX.BLL.Common;

namespace RENRABEX.BLL
{
    [ServiceObject("收费功能")]
    [ServiceBind(typeof(IShouFei))]
    public partial class ShouFeiBll : IShouFei
    {
        /// <summary>
        /// 获取条码打印信息
        /// </summary>
        /// <param name="tm">体检条码</param>
        /// <param name="xb">0首次打印，其他为补打</param>
        /// <param name="zhbm">组合编码，0或8888为全部</param>
        /// <returns></returns>
        public RENRABEX.Data.OperationResult gettm(int tm, int xb, int zhbm)
        {
            // The context is disposed when the method returns from either branch, including the
            // return in the catch.
            using (DbEntities db = new DbEntities())
            {
                RENRABEX.Data.OperationResult oper = new RENRABEX.Data.OperationResult();
                var gzb = getgzbbytm(tm.ToString());
                if (xb == 0)
                {
                    // Passed to RisAdapter below so its saves are committed or rolled back
                    // together with this call.
                    DbTransaction tran = db.CreateTransaction();

                    try
                    {
                        // Lab items (jclb 1) registered for this barcode with ztz 0, joined to the
                        // item table for name, lab category, copy count, tube color and wsbj flag.
                        // The list is materialised so it can be split in memory.
                        var cn = db.t_tempdjxms.Where(t => t.tm == tm && t.ztz == 0).Join(db.t_zhxms.Where(t => t.jclb == 1), t => t.zhbm, p => p.zhbm, (t, p) => new { t.tm, t.zhbm, p.zhmc, p.jydl, cxsl = p.dytmsl, p.color, p.wsbj }).ToList();
                        var ttgzb = db.t_ttgzbs.FirstOrDefault(t => t.tm == tm);
                        // A group record with tmztz 0 makes the contract's item list replace the
                        // individual registration entirely rather than add to it, and the barcode
                        // is taken from the group record.
                        if (ttgzb != null && ttgzb.tmztz == 0)
                        {
                            cn = db.t_htxmbs.Where(t => t.htfzbm == ttgzb.htfzbm).Join(db.t_zhxms.Where(t => t.jclb == 1), t => t.zhbm, p => p.zhbm, (t, p) => new { ttgzb.tm, t.zhbm, p.zhmc, p.jydl, cxsl = p.dytmsl, p.color, p.wsbj }).ToList();
                        }

                        // Every stored request line for this barcode, pairing an item code with
                        // its lab barcode. One item may appear under more than one jytm.
                        var y = db.jy_sqds.Where(t => t.tm == tm).Join(db.jy_sqd_mxs, t => t.jytm, p => p.jytm, (t, p) => new { p.zhxmbm, p.jytm }).ToList();
                        // notin and inxm split cn by whether the item code already has a request
                        // line, so each row of cn lands in exactly one of them.
                        var notin = cn.Where(t => !y.Select(p => p.zhxmbm).Contains(t.zhbm)).ToList();

                        var inxm = cn.Where(t => y.Select(p => p.zhxmbm).Contains(t.zhbm)).ToList();
                        // Joining back to y yields one row per item and existing lab barcode, so
                        // an item with two request lines appears twice.
                        var inxms = inxm.Join(y, t => t.zhbm, p => p.zhxmbm, (t, p) => new { t.zhbm, t.zhmc, t.tm, t.jydl, p.jytm, t.cxsl, t.color });

                        var tms = new List<dto_tmdy>();
                        var sqdi = 0;
                        // Lab barcodes are the exam barcode padded to 10 digits followed by an
                        // 8-digit sequence. Because all matches share the prefix and the suffix is
                        // zero-padded, ordering the strings descending gives the highest sequence.
                        var sqdj = db.jy_sqds.Where(jy => jy.tm == tm && jy.jytm.StartsWith(tm.ToString("0000000000"))).OrderByDescending(jy => jy.jytm).Select(jy => jy.jytm).FirstOrDefault();
                        if (sqdj == null)
                        {
                            // With no stored request for this barcode, numbering starts at 1.
                            sqdi = 1;
                        }
                        else
                        {
                            // Strips the prefix and increments the suffix. For example, tm 123
                            // gives the prefix 0000000123, and a highest value of
                            // 000000012300000004 leaves 00000004, so sqdi becomes 5.
                            sqdi = int.Parse(sqdj.Replace(tm.ToString("0000000000"), "")) + 1;
                        }

                        // Builds one label per distinct combination of lab category, tube color
                        // and wsbj among items without requests. For example, three items sharing
                        // category and color, one of them with a different wsbj, give two labels.
                        notin.GroupBy(t => new { t.jydl, t.color, t.wsbj }).ToList().ForEach(t =>
                        {
                            var x = new dto_json
                            {
                                s = 1,
                                message = "",
                                needqd = t.Key.wsbj,
                                tj = t.Key.color,
                                tag = new List<dto_tmdy>
                                    {
                                        new dto_tmdy
                                        {
                                            // jytm and jytms both carry the new lab barcode. web
                                            // carries the group's wsbj flag, and xb is 1 on lab
                                            // labels.
                                            age="",amk="",bamk="",bf="0",brzt=13,bv="0",bx="0",caoshouyisheng="",zhuguanys="",dytm=tm.ToString(),fbzms=0,groupCode="",jjhp="",kdys="",kdsj=DateTime.Now,qyhm="",sheng="",jytm=tm.ToString("0000000000")+sqdi.ToString("00000000"),dw="",je="",value="",jcyq="",jcyy="",type="0",xb=1,field1="",web=t.Key.wsbj.ToString(),jytms=tm.ToString("0000000000")+sqdi.ToString("00000000"),pname="",sexdm=0,sqdh="",bed="",bedname="",username="",userage="",hmtj="",tscode="",pumpid="",qdsj=DateTime.Now,rgnum="",note="",jymx=new List<dto_tmmx>
                                            {
                                                new dto_tmmx
                                                {
                                                    // All items of the group go on one label, each with
                                                    // its configured copy count dytmsl as bs.
                                                    jydl=t.Key.jydl,
                                                    note="",
                                                    type=2,
                                                    value="",
                                                    xmlist=t.Select(p=>new dto_item
                                                    {
                                                        zhmc=p.zhmc,
                                                        name=p.zhmc,
                                                        jydl=p.jydl,
                                                        note="",
                                                        bs=p.cxsl,
                                                        zhbm=p.zhbm
                                                    }).ToList()
                                                }
                                            }
                                        }
                                    }
                            };
                            // Only the label object in the wrapper's tag list is collected, so the
                            // wrapper's s, message, needqd and tj fields do not reach the result.
                            tms.Add(x.tag[0]);
                            // Advanced once per group so each new label in this call gets its own
                            // suffix, e.g. 00000005, then 00000006.
                            sqdi++;
                        });

                        // Items that already have request lines get no label in this branch. They
                        // are handed to RisAdapter only when the barcode belongs to a contract
                        // group with tmztz 0.
                        if (ttgzb != null && ttgzb.tmztz == 0)
                        {
                            inxms.GroupBy(t => new { t.jytm, t.color }).ToList().ForEach(t =>
                            {
                                // Makes one call per distinct lab barcode and color pair. The call
                                // uses the shared context and transaction, so the rollback in the
                                // catch undoes it.
                                new RisAdapter { Info = "(收费)新增" }.RisYyysqSave(t.Key.jytm, 1, 1, db, tran);
                            });
                        }
                        // The commit comes before the non-lab queries, so only the RisAdapter work
                        // runs inside the transaction.
                        tran.Commit();

                        // Non-lab items (jclb not 1) with a positive copy count, which print on
                        // the exam barcode rather than on a lab barcode. This stays a deferred
                        // query, so Any() and ToList() below each run it.
                        var cm = db.t_tempdjxms.Where(t => t.ztz == 0 && t.tm == tm).Join(db.t_zhxms.Where(t => t.jclb != 1 && t.dytmsl > 0), t => t.zhbm, p => p.zhbm, (t, p) => new { t.tm, p.zhmc, p.dytmsl, p.color });
                        if (ttgzb != null && ttgzb.tmztz == 0)
                        {
                            // Applies the same contract override as for the lab items.
                            cm = db.t_htxmbs.Where(t => t.htfzbm == ttgzb.htfzbm).Join(db.t_zhxms.Where(t => t.jclb != 1 && t.dytmsl > 0), t => t.zhbm, p => p.zhbm, (t, p) => new { ttgzb.tm, p.zhmc, p.dytmsl, p.color });
                        }
                        if (cm.Any())
                        {
                            // Builds one label per item row, with no grouping and no use of sqdi.
                            cm.ToList().ForEach(t =>
                            {
                                var x = new dto_json
                                {
                                    s = 1,
                                    message = "",
                                    needqd = 0,
                                    tj = t.color,
                                    tag = new List<dto_tmdy>
                                    {
                                        new dto_tmdy
                                        {
                                            // jytm here is the exam barcode padded to 10 digits
                                            // with no sequence suffix. xb 0 and web "0"
                                            // distinguish these labels from lab labels.
                                            age="",amk="",bamk="",bf="0",brzt=13,bv="0",bx="0",caoshouyisheng="",zhuguanys="",dytm=tm.ToString(),fbzms=0,groupCode="",jjhp="",kdys="",kdsj=DateTime.Now,qyhm="",sheng="",jytm=t.tm.ToString("0000000000"),dw="",je="",value="",jcyq="",jcyy="",type="0",xb=0,field1="",web="0",pname="",sexdm=0,sqdh="",bed="",bedname="",username="",userage="",hmtj="",tscode="",pumpid="",qdsj=DateTime.Now,rgnum="",note="",jymx=new List<dto_tmmx>
                                            {
                                                new dto_tmmx
                                                {
                                                    // Category and zhbm are 0, so only the item name and
                                                    // its copy count carry data on this label.
                                                    jydl=0,
                                                    note="",
                                                    type=0,
                                                    value="",
                                                    xmlist=new List<dto_item>
                                                    {
                                                        new dto_item
                                                        {
                                                            zhmc=t.zhmc,
                                                            name=t.zhmc,
                                                            jydl=0,
                                                            note="",
                                                            bs=t.dytmsl,
                                                            zhbm=0
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                };
                                tms.Add(x.tag[0]);
                            });
                        }

                        oper.State = 1;
                        oper.Message = "成功！";
                        // Tag holds the serialized label list as a JSON string, not as objects.
                        oper.Tag = JsonConvert.SerializeObject(tms);
                        return oper;
                    }
                    catch (Exception ex)
                    {
                        // Undoes any RisAdapter saves made through tran. The error comes back as
                        // State 0 with the exception text instead of being thrown.
                        tran.Rollback();

                        oper.State = 0;
                        oper.Message = ex.Message;
                        return oper;
                    }
                }
                else    //补打
                {
                    // The reprint uses no ztz filter and no contract override, so every
                    // registration row for the barcode counts.
                    var cn = db.t_tempdjxms.Where(t => t.tm == tm);
                    // 0 and 8888 both mean all items, and any other value narrows the list to that
                    // item code. For example, zhbm 8888 leaves cn unfiltered, while zhbm 15 keeps
                    // only rows with item code 15.
                    if (zhbm != 0 && zhbm != 8888)
                    {
                        cn = cn.Where(t => t.zhbm == zhbm);
                    }
                    // Keeps lab items only, with name, category, copy count and color.
                    var zh = cn.Join(db.t_zhxms.Where(t => t.jclb == 1), t => t.zhbm, p => p.zhbm, (t, p) => new { t.tm, t.zhbm, p.zhmc, p.jydl, p.dytmsl, p.color }).ToList();
                            var y = db.jy_sqds.Where(t => t.tm == tm).Join(db.jy_sqd_mxs, t => t.jytm, p => p.jytm, (t, p) => new { t.jytm, p.zhxmbm }).ToList();
                            // This is an inner join, so a lab item with no stored request line
                            // gets no reprint label. Reprints reuse existing lab barcodes and
                            // never number new ones.
                            var xms = zh.Join(y, t => t.zhbm, p => p.zhxmbm, (t, p) => new { p.jytm, t.zhmc, t.dytmsl, t.color }).ToList();
                            var tms = new List<dto_tmdy>();
                            // Builds one label per stored lab barcode and color. For example, two
                            // items both under one jytm with the same color give a single label
                            // listing both names.
                            xms.GroupBy(t => new { t.jytm, t.color }).ToList().ForEach(t =>
                            {
                                // Each item name appears once per label with a copy count of 1,
                                // not its dytmsl, also when it stands on the barcode more than once.
                                var txm = t.Select(tt => tt.zhmc).Distinct().ToDictionary(tt => tt, tt => 1);

                        // This label fills more fields than the first-print form, most of them
                        // with "0" or empty strings.
                        var x = new dto_json
                        {
                            s = 1,
                            message = "",
                            needqd = 0,
                            tj = t.Key.color,
                            tag = new List<dto_tmdy>
                            {
                                new dto_tmdy
                                {
                                    // jytm is the stored lab barcode reused unchanged, while dytm
                                    // is the plain exam barcode.
                                    age="",
                                    amk="0",
                                    bamk="0",
                                    bf="0",
                                    brzt=13,
                                    bv="0",
                                    bx="0",
                                    caoshouyisheng="",
                                    dytm=tm.ToString(),
                                    fbzms=0,
                                    groupCode="0",
                                    jjhp="0",
                                    kdys="0",
                                    amksl="0",
                                    kdsj=DateTime.Now,
                                    qyhm="0",
                                    sheng="0",
                                    jytm=t.Key.jytm,
                                    dw="",
                                    je="0",
                                    value="0",
                                    jcyq="",
                                    jcyy="",
                                    type="0",
                                    srg="0",
                                    ts="0",
                                    xb=1,
                                    x="0",
                                    y="0",
                                    field1="",
                                    abo="0",
                                    pname="",
                                    nl="0",
                                    sex="0",
                                    sqdh="",
                                    bed="",
                                    bedname="",
                                    username="",
                                    userage="",
                                    hmtj="0",
                                    rg="0",
                                    zqpxq="0",
                                    tscode="0",
                                    web="",
                                    pumpid="",
                                    qdsj=DateTime.Now,
                                    rgnum="",
                                    ame="",
                                    mz="",
                                    yc="",
                                    bc="",
                                    rc="",
                                    bz="",
                                    tw="",
                                    xueya1="",
                                    xueya0="",
                                    xutang="",
                                    ps="",
                                    hxpl="",
                                    hgxa="",
                                    crp="",
                                    prot="",
                                    ag="",
                                    atp="",
                                    map="",
                                    usg="",
                                    xyg="0",
                                    jyg="",
                                    sg="",
                                    sqzd="",
                                    note="",yqcs="",
                                    jymx=new List<dto_tmmx>
                                    {
                                        new dto_tmmx
                                        {
                                            // Category is 0 here, unlike first-print lab labels,
                                            // which carry the group's jydl.
                                            jydl=0,
                                            note="",
                                            type=0,
                                            value="",
                                            xmlist=txm.Select(p=>new dto_item
                                            {
                                                zhmc=p.Key,
                                                name=p.Key,
                                                jydl=0,
                                                note="",
                                                bs=p.Value,
                                                zhbm=0
                                            }).ToList()
                                        }
                                    }
                                }
                            }
                        };
                                // txmgs is derived from amksl, which is set to "0" above, so
                                // getEnCount receives 0.
                                x.tag[0].txmgs = DataHelper.getEnCount(Convert.ToInt32(x.tag[0].amksl));
                                tms.Add(x.tag[0]);
                    });

                    // Applies the same zhbm filter separately to the non-lab query, so a
                    // single-item reprint yields at most the labels for that item.
                    var cl = db.t_tempdjxms.Where(t => t.tm == tm);
                    if (zhbm != 0 && zhbm != 8888)
                    {
                        cl = cl.Where(t => t.zhbm == zhbm);
                    }
                    // Follows the same non-lab rule as the first print (jclb not 1 and a positive
                    // copy count), but without the ztz filter.
                    var cm = cl.Join(db.t_zhxms.Where(t => t.jclb != 1 && t.dytmsl > 0), t => t.zhbm, p => p.zhbm, (t, p) => new { t.tm, p.zhmc, p.dytmsl, p.color });
                    if (cm.Any())
                    {
                        cm.ToList().ForEach(t =>
                        {
                            var x = new dto_json
                            {
                                s = 1,
                                message = "",
                                needqd = 0,
                                tj = t.color,
                                tag = new List<dto_tmdy>
                                {
                                    new dto_tmdy
                                    {
                                        // This is built the same way as the first-print non-lab
                                        // label: the padded exam barcode, xb 0 and web "0".
                                        age="",amk="",bamk="",bf="0",brzt=13,bv="0",bx="0",caoshouyisheng="",zhuguanys="",dytm=tm.ToString(),fbzms=0,groupCode="",jjhp="",kdys="",kdsj=DateTime.Now,qyhm="",sheng="",jytm=t.tm.ToString("0000000000"),dw="",je="",value="",jcyq="",jcyy="",type="0",xb=0,field1="",web="0",pname="",sexdm=0,sqdh="",bed="",bedname="",username="",userage="",hmtj="",tscode="",pumpid="",qdsj=DateTime.Now,rgnum="",note="",jymx=new List<dto_tmmx>
                                        {
                                            new dto_tmmx
                                            {
                                                jydl=0,
                                                note="",
                                                type=0,
                                                value="",
                                                xmlist=new List<dto_item>
                                                {
                                                    new dto_item
                                                    {
                                                        zhmc=t.zhmc,
                                                        name=t.zhmc,
                                                        jydl=0,
                                                        note="",
                                                        bs=t.dytmsl,
                                                        zhbm=0
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            };
                            // Non-lab labels are appended after all lab labels, keeping the same
                            // order as the first print.
                            tms.Add(x.tag[0]);
                        });
                    }

                    // The reprint branch has no try/catch, so any exception goes to the caller
                    // instead of coming back as State 0.
                    oper.State = 1;
                    oper.Message = "成功！";
                    oper.Tag = JsonConvert.SerializeObject(tms);
                    return oper;
                }
            }
        }
    }
}
