/*
 * Handles the barcode (tm) lifecycle of a checkup: looking a barcode up, adding extra items,
 * recovering the booklet, undoing a recovery and reopening results. Each barcode lives in t_grgzbs
 * (lx 1) or t_ttgzbs (lx 2), with its items in t_tempdjxms and its extras in t_jjxbs. The usual
 * path runs through a few status values. LSJX sets tmztz to 3 or 2, gettmstate decides from tmztz
 * whether recovery may go ahead, tijianshouchehuishou moves the barcode to 4 or 5, and
 * chexiaohuishou puts it back to 2. Each method opens its own DbEntities, and the writing methods
 * wrap their changes in one transaction. Most results come back as an OperationResult whose State
 * and Message carry the outcome, and some as JSON strings.
 */
using System;
using System.Linq.Expressions;
using System.Linq;

using System.ServiceModel;
using System.Collections.Generic;

using EAS.Data;
using EAS.Data.Access;
using EAS.Data.Linq;
using EAS.Data.ORM;
using EAS.Services;

using RENRABEX.Entities;
using RENRABEX.Data;
using RENRABEX.Entities.DTO;

using Newtonsoft.Json;
using System.Data;

namespace RENRABEX.BLL
{
    /// <summary>
    /// The class has no fields, and every method creates and disposes its own DbEntities, so
    /// nothing is kept between calls and the methods can be called in any order.
    /// </summary>
    [ServiceBind(typeof(IQianTai))]
    [ServiceObject("前台业务")]
    public class QianTaiBLL : IQianTai
    {
        /// <summary>
        /// Holds one pair of status code and display text. Only gettjxmbytm uses it, for a join
        /// done in memory.
        /// </summary>
        private class zt
        {
            public short bm { get; set; }
            public string ztz { get; set; }
        }

        /// <summary>
        /// 体检手册回收，根据条码回收
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public OperationResult gettmstate(string tm)
        {
            // Possible State values are 2 (unpaid extras), 3 (barcode not found), 1 (can recover),
            // 4 (already handed in) and 0 (any other status). Only 1 and 4 also fill Tag, with the
            // record serialized as JSON.
            OperationResult res = new OperationResult();
            using (DbEntities db=new DbEntities())
            {
                // The parse is outside any try, so a tm that is not a number throws to the caller
                // instead of returning a State.
                int itm=int.Parse(tm);

                // Matches the t_jjxbs rows that LSJX inserts when jffs is 1, which get jjx 0 and
                // ysfbz 0. Paying for them must change one of these flags before this check
                // passes.
                if (db.t_jjxbs.Where(t=>t.tm==itm && t.jjx==0 && t.ysfbz==0).Any())
                {
                    res.State = 2;
                    res.Message = "当前客户有未收费的加项不能回收!";
                    return res;
                }
                var grSet = db.t_grgzbs.Where(t => t.tm == itm);
                var ttSet = db.t_ttgzbs.Where(t => t.tm == itm);
                // Any and the later First each run a separate query against the same filter.
                bool hasgr = grSet.Any();
                bool hastt = ttSet.Any();
                dto_gzb dr = null;
                // Both tables are queried. If the barcode is in both, the team row read below
                // replaces the personal one, because it is assigned second.
                if (hasgr || hastt)
                {
                    if (hasgr)
                    {
                        // The t_grgzbs record yields lx 1 and leaves image, ygbh, ygbm and ygdh
                        // empty.
                        dr = grSet.Select(t => new dto_gzb
                        {
                            tm = itm,
                            tmztz = t.tmztz,
                            hyh = t.hyh,
                            xm = t.xm,
                            xb = t.xb,
                            nl = t.nl,
                            hyzk = t.hyzk,
                            sfzh = t.sfzh,
                            csrq = t.csrq,
                            lx = 1,
                        }).First();
                    }
                    if (hastt)
                    {
                        // The t_ttgzbs record yields lx 2 and also fills image and the ygbh, ygbm
                        // and ygdh fields from ygh, ssbm and tel.
                        dr = ttSet.Select(t => new dto_gzb
                        {
                            tm = itm,
                            tmztz = t.tmztz,
                            hyh = t.hyh,
                            xm = t.xm,
                            xb = t.xb,
                            nl = t.nl,
                            hyzk = t.hyzk,
                            sfzh = t.sfzh,
                            csrq = t.csrq,
                            image = t.image,
                            lx = 2,
                            ygbh=t.ygh,
                            ygbm=t.ssbm,
                            ygdh=t.tel
                        }).First();
                    }
                }
                else
                {
                    res.State = 3;
                    res.Message = "当前条码不存在!";
                    return res;
                }
                // Status 3 is what LSJX sets after adding extras, so it gives the same unpaid
                // answer as the check of unpaid extras above.
                if (dr.tmztz == 3)
                {
                    res.State = 2;
                    res.Message = "当前客户有未收费的加项不能回收!";
                    return res;
                }
                else if (dr.tmztz == 2)
                {
                    // Status 2 is also the value chexiaohuishou restores, so a barcode whose
                    // recovery was undone passes this check again.
                    res.State = 1;
                    res.Message = "当前条码可以回收！";
                    res.Tag = JsonConvert.SerializeObject(dr);
                    return res;
                }else if(dr.tmztz == 4 || dr.tmztz==5)
                {
                    // Status 4 and 5 are the two values tijianshouchehuishou writes, so a barcode
                    // already recovered lands here and its record is still returned in Tag.
                    res.State = 4;
                    res.Message = "当前体检人员已经交本！";
                    res.Tag = JsonConvert.SerializeObject(dr);
                    return res;
                }
                // Any other tmztz, for example 0 or 1, reaches this point and gives State 0 with
                // no Tag.
                res.State = 0;
                res.Message = "条码其他状态，不能回收！";
            }
            return res;
        }

        /// <summary>
        /// 取得检查项目
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public string gettjxmbytm(string tm)
        {
            // Status code to display text for 0 to 4, joined in memory below.
            List<zt> zts = new List<zt>();
            // The codes are compared against t_tempdjxms.ztz. Any item whose code is not among
            // these five is dropped from the result.
            zts.Add(new zt() { bm = 0, ztz = "未检查" });//未检查
            zts.Add(new zt() { bm = 1, ztz = "临时保存" });
            zts.Add(new zt() { bm = 2, ztz = "放弃" });
            zts.Add(new zt() { bm = 3, ztz = "带查" });
            zts.Add(new zt() { bm = 4, ztz = "完成" });
            using (DbEntities db=new DbEntities())
            {
                // tm is trimmed before parsing. A value that is not a number throws, because there
                // is no handler here.
                int itm = int.Parse(tm.Trim());
                // This is an inner join, so items without a matching t_zhxms row, or whose jclb is
                // 2, are left out. ToList runs the query before the join with zts, which is done
                // in memory.
                var names = db.t_tempdjxms.Where(t => t.tm == itm).Join(db.t_zhxms.Where(t=>t.jclb != 2).OrderBy(t=>t.xssx), t => t.zhbm, p => p.zhbm,(a,b)=>new {zhmc=b.zhmc,ztz=a.ztz}).ToList();
                // An item with ztz 4 gets the text listed for 4 above as ztz_v. An item with ztz 7
                // has no partner in zts and disappears.
                var pjs = names.Join(zts, t => t.ztz, p => p.bm, (t, p) => new { ztz = t.ztz, zhmc = t.zhmc, ztz_v = p.ztz }).ToList();
                // Returns a JSON array of objects with ztz, zhmc and ztz_v, or an empty array when
                // nothing matches.
                return JsonConvert.SerializeObject(pjs);
            }
        }

        /// <summary>
        /// 体检手册回收，根据条码回收
        /// </summary>
        /// <param name="tm"></param>
        /// <param name="czy"></param>
        /// <returns></returns>
        public OperationResult tijianshouchehuishou(string tm, string czy, short fddm)
        {
            OperationResult res = new OperationResult();
            using (DbEntities db=new DbEntities())
            {
                // Every exit path either commits this transaction or rolls it back, so the item
                // changes and the barcode status are written together or not at all.
                DbTransaction tran = db.CreateTransaction();
                try
                {
                     // The parse is inside the try here, so a tm that is not a number comes back
                     // as State 0 with the exception text.
                     var itm = int.Parse(tm.Trim());
                     // The join supplies each item's jclb. Items of the barcode without a t_zhxms
                     // row are neither changed nor counted in the loop.
                     var items = db.t_zhxms.Join(db.t_tempdjxms.Where(t => t.tm == itm), t => t.zhbm, p => p.zhbm, (t, p) => new { t = t, p = p }).ToList();

                     items.ForEach(t =>
                     {
                         // Items never examined (ztz 0) become given up (2). Items at 2, 3 or 4
                         // are left as they are.
                         if (t.p.ztz == 0)
                         {
                             t.p.upflag = 1;
                             t.p.ztz = 2;
                             db.t_tempdjxms.Update(t.p);
                             // Deleting before inserting keeps at most one t_fqs row per tm, zhbm
                             // and fddm when recovery runs twice. Only this record is scoped by
                             // fddm.
                             db.t_fqs.Delete(fq => fq.tm == itm && fq.zhbm == t.p.zhbm && fq.fddm==fddm);
                             var fqdr = new t_fq() { tm = itm, czy = czy,fddm=fddm,zhbm=t.p.zhbm};
                             db.t_fqs.Insert(fqdr);
                         }
                         else if (t.p.ztz == 1 && t.t.jclb!=1)
                         {
                             //如果是临时保存的，回收的时候还原到完成
                             //增加 非医疗项目的临时保存不修改为完成
                             t.p.ztz = 4;
                             // Items with jclb 1 that were temp-saved stay at 1. They then still
                             // count as outstanding in the check below.
                             t.p.upflag = 1;
                             // Moving temp-saved items to 4 is also how items reopened by sqxg
                             // (set to 1) get closed again on the next recovery.
                             db.t_tempdjxms.Update(t.p);
                         }
                     });

                     bool noneOutstanding = false;
                     // Outstanding means neither complete (4) nor given up (2). Only items whose
                     // jclb is not 2 are counted. If none are left, the barcode goes to 5,
                     // otherwise to 4.
                     var wzs = db.t_tempdjxms.Where(t => t.tm == itm && t.ztz != 4 && t.ztz != 2).Join(db.t_zhxms, t => t.zhbm, p => p.zhbm, (a, b) => new { a = a, b = b }).ToList();
                     // Example: item A at 0 becomes 2, item B at 1 with jclb 0 becomes 4, and item
                     // C at 1 with jclb 1 stays 1. C is counted, so the barcode gets 4. Without C
                     // it would get 5. This query runs after the loop's updates, inside the same
                     // transaction.
                     if (wzs.Count(t => t.b.jclb != 2) == 0)
                     {
                         noneOutstanding = true;
                     }
                     // Both tables are read. When both hold the barcode, the t_grgzbs record is
                     // the one updated, while gettmstate shows the t_ttgzbs record in that case.
                     t_grgzb grdr = db.t_grgzbs.FirstOrDefault(t => t.tm == itm);
                     t_ttgzb ttdr = db.t_ttgzbs.FirstOrDefault(t => t.tm == itm);
                     if (noneOutstanding == true)
                     {
                         if (grdr != null)
                         {
                             // dyrq gets the same fixed value that chexiaohuishou writes.
                             grdr.dyrq = new DateTime(1900, 1, 1);
                             grdr.tmztz = 5;//交本才是5
                             db.t_grgzbs.Update(grdr);
                         }
                         else if (ttdr != null)
                         {
                             ttdr.dyrq = new DateTime(1900, 1, 1);
                             ttdr.tmztz = 5;//交本才是5
                             db.t_ttgzbs.Update(ttdr);
                         }
                         else
                         {
                             // The rollback also undoes the item updates and t_fqs changes the
                             // loop already made.
                             tran.Rollback();
                             res.State = 0;
                             res.Message = "在团检记录和个检记录里都找不到当前条码";
                             return res;
                         }
                     }
                     else//这样回收出来的应该是完成
                     {
                         if (grdr != null)
                         {
                             grdr.dyrq = new DateTime(1900, 1, 1);
                             grdr.tmztz = 4;
                             db.t_grgzbs.Update(grdr);
                         }
                         else if (ttdr != null)
                         {
                             ttdr.dyrq = new DateTime(1900, 1, 1);
                             ttdr.tmztz =4;
                             db.t_ttgzbs.Update(ttdr);
                         }
                         else
                         {
                             tran.Rollback();
                             res.State = 0;
                             res.Message = "在团检记录和个检记录里都找不到当前条码";
                             return res;
                         }
                     }

                    // The success State and Message are set after the using block and reached only
                    // through this commit.
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    // Any failure in the steps above, including the parse, rolls back everything
                    // and reports the exception message as State 0.
                    tran.Rollback();
                    res.State = 0;
                    res.Message = ex.Message;
                    return res;
                }
            }
            res.State = 1;
            res.Message = "体检手册回收成功！";
            return res;
        }
        /// <summary>
        /// 撤销登记回收，根据条码回收，还原状态为未登记
        /// </summary>
        /// <param name="cx_gzb"></param>
        /// <returns></returns>
        public OperationResult chexiaohuishou(dto_gzb cx_gzb)
        {
            // Reverses a recovery. It resets the barcode record to 2, clears the review row,
            // removes give-up records and reopens given-up items, all in one transaction.
            OperationResult res = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                DbTransaction tran = db.CreateTransaction();

                try
                {
                    // Only lx 1 or 2 updates a registration record. Any other lx skips that step
                    // but still runs the resets that follow.
                    if (cx_gzb.lx == 1)
                    {
                        // lx decides which table is updated. The dto returned in gettmstate's Tag
                        // carries lx 1 or 2, matching the table its record came from.
                        var gr_gzb = db.t_grgzbs.FirstOrDefault(t => t.tm == cx_gzb.tm);
                        if (gr_gzb == null)
                        {
                            res.State = 0;
                            res.Message = "没有找到当前条码！";
                            tran.Rollback();
                            return res;
                        }
                        // Status 2 is the value gettmstate treats as recoverable, so the barcode
                        // can go through tijianshouchehuishou again.
                        gr_gzb.tmztz = 2;
                        gr_gzb.upflag = 1;
                        gr_gzb.dyrq = new DateTime(1900, 1, 1);
                        db.t_grgzbs.Update(gr_gzb);
                    }
                    else if (cx_gzb.lx == 2)
                    {
                        var tt_gzb = db.t_ttgzbs.FirstOrDefault(t => t.tm == cx_gzb.tm);
                        if (tt_gzb == null)
                        {
                            res.State = 0;
                            res.Message = "没有找到当前条码！";
                            tran.Rollback();
                            return res;
                        }
                        tt_gzb.tmztz = 2;
                        tt_gzb.dyrq = new DateTime(1900, 1, 1);
                        tt_gzb.upflag = 1;
                        db.t_ttgzbs.Update(tt_gzb);
                    }

                    // Only the first t_hzfxs row for the barcode is reset. If there is none, the
                    // step is skipped without error.
                    var fx = db.t_hzfxs.FirstOrDefault(t => t.tm == cx_gzb.tm);
                    if (fx != null)
                    {
                        fx.zt = 0;
                        fx.shtg = 0;
                        fx.upflag = 1;
                        db.t_hzfxs.Update(fx);
                    }
                    // Removes the barcode's t_fqs rows in every fddm, while tijianshouchehuishou
                    // removes and writes them only for its own fddm.
                    db.t_fqs.Delete(t => t.tm == cx_gzb.tm);
                    // Items the recovery marked given up (2) return to 0. Items it moved from 1 to
                    // 4 stay at 4.
                    db.DataAccessor.Execute("update t_tempdjxm set ztz=0,upflag=1 where ztz=2 and  tm="+cx_gzb.tm.ToString());
                    // tm is numeric and is written into the SQL text as its decimal digits. The
                    // t_jjdtx rows for the barcode are deleted inside the same transaction.
                    db.DataAccessor.Execute("delete from t_jjdtx where tm=" + cx_gzb.tm.ToString());
                    tran.Commit();

                }
                catch (Exception ex)
                {
                    // Any failure, including a null cx_gzb, rolls back every step above and
                    // returns State 0 with the exception message.
                    res.State = 0;
                    res.Message = ex.Message;
                    tran.Rollback();
                    return res;
                }
            }
            res.State = 1;
            res.Message = "操作成功！";
            return res;
        }

        //加项业务办理

        #region 加项业务办理

        /// <summary>
        /// 根据条码获取客人的信息
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public dto_gzb GetInfoByTm(int tm)
        {
            // This first instance is always replaced. The caller gets either the first matching
            // record or null.
            dto_gzb n_dr = new dto_gzb();
            using (var db=new DbEntities())
            {
                // The number is padded to ten digits before the check. For example, 1234567890
                // starts with 1 and is read from t_ttgzbs, while 123456789 becomes 0123456789 and
                // is read from t_grgzbs.
                bool isttm=tm.ToString("0000000000").StartsWith("1");
                if (!isttm)
                {
                    // An inner join with t_tcs, so a record whose tcbm has no t_tcs row comes back
                    // as null, as if the barcode were missing. jxgzfbj and gzfbj are fixed at 1
                    // for this table.
                    var anws = db.t_grgzbs
                        .Join(db.t_tcs, a => a.tcbm, b => b.tcbm, (a, b) => new { a = a, b = b })
                        .Where(h => h.a.tm == tm)
                        .Select(h => new dto_gzb
                        {
                            tmztz = h.a.tmztz,
                            hyh = h.a.hyh,
                            xm = h.a.xm,
                            xb = h.a.xb,
                            nl = h.a.nl,
                            hyzk = h.a.hyzk,
                            sfzh = h.a.sfzh,
                            csrq = h.a.csrq,
                            tm = h.a.tm,
                            lx = 1,
                            ygdh = h.a.dh,
                            tcbm = h.a.tcbm,
                            tcmc = h.b.tcmc,
                            tczl =(int)h.a.tczl,
                            jxgzfbj=1,
                            fddm=h.a.fddm,
                            gzfbj=1
                        });
                    // Any and First each run the query, so it executes twice when there is a
                    // match.
                    if (anws.Any())
                    {
                        n_dr = anws.First();
                    }
                    else
                    {
                        n_dr = null;
                    }
                    
                }
                else
                {
                    
                    // Joined to t_htfzbs through htfzbm. tcbm and tcmc carry htfzbm and htfzmc,
                    // and jxzl, jxgzfbj and gzfbj come from the joined t_htfzbs row.
                    var anws=db.t_ttgzbs
                        .Join(db.t_htfzbs, a => a.htfzbm, b => b.htfzbm, (a, b) => new { a = a, b = b })
                        .Where(h => h.a.tm == tm)
                        .Select(h => new dto_gzb
                        {
                            tmztz = h.a.tmztz,
                            hyh = h.a.hyh,
                            xm = h.a.xm,
                            xb = h.a.xb,
                            nl = h.a.nl,
                            hyzk = h.a.hyzk,
                            sfzh = h.a.sfzh,
                            csrq = h.a.csrq,
                            tm = h.a.tm,
                            lx = 2,
                            ygdh = h.a.tel,
                            tcbm = h.a.htfzbm,
                            tcmc = h.b.htfzmc,
                            jxzl=h.b.jxzl,
                            jxgzfbj=h.b.jxgzfbj,
                            fddm=h.a.fddm,
                            gzfbj=h.b.gzfbj
                        });
                    if (anws.Any())
                    {
                        n_dr = anws.First();
  
                    }
                    else
                    {
                        n_dr = null;
                    }
                }
            }
            return n_dr;
        }
        /// <summary>
        /// 获取条码登记的所有组合项目
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public List<dto_zhxm> GetZhxm_YJF_JJX(int tm)
        {
            using (var db=new DbEntities())
            {
                // Includes every item of the barcode whatever its ztz, priced from the t_zhxms
                // jg_v column. Items without a t_zhxms row are left out by the inner join.
                var anws = db.t_tempdjxms
                    .Join(db.t_zhxms, a => a.zhbm, b => b.zhbm, (a, b) => new { a = a, b = b })
                    .Where(h => h.a.tm == tm)
                    .Select(h => new dto_zhxm
                    {
                        zhmc=h.b.zhmc,
                        zhbm=h.a.zhbm,
                        jg=h.b.jg_v
                    });
                // Returns null, not an empty list, when the barcode has no items, so callers must
                // check for null.
                if (anws.Any())
                {
                    return anws.ToList();
                }else
                {
                    return null;
                }
            }
        }


        /// <summary>
        /// 临时加项
        /// </summary>
        /// <param name="ldl"></param>
        /// <param name="tm"></param>
        /// <param name="jffs"></param>
        /// <param name="lx"></param>
        /// <param name="fddm"></param>
        /// <param name="uname"></param>
        /// <param name="isOpen">是否开启叫号系统1开启，0关闭系统</param>
        /// <returns></returns>
        public OperationResult LSJX(List<dto_lsjx> ldl, int tm, short jffs, short lx, short fddm, string uname,string isOpen)
        {
            
            // Inserts one t_jjxb row and one t_jxysjl row per extra, and for jffs 0 also a
            // t_tempdjxm item. It then sets the barcode status, all in one transaction.
            OperationResult res = new OperationResult();
            using (var db=new DbEntities())
            {
                DateTime dt = DateTime.Now;
                int jfmoney = 0;//加项的金额
                // A null list is refused before any transaction starts. An empty list goes on and
                // still runs the status updates below.
                if (ldl == null)
                {
                    res.State = 0;
                    res.Message = "没有加项信息";
                    return res;
                }
                var trans = db.CreateTransaction();
                try
                {
                    var bll = new BasicBll();
                    // xh values are handed out in sequence from the number GetMax returns. If it
                    // returns 100 for three extras, the rows get 100, 101 and 102.
                    int xh = bll.GetMax("dbo.jjx", ldl.Count);

                    for (int i = 0; i < ldl.Count; i++)
                    {
                        var lsjx = ldl[i];
                        var jfxx = new t_jjxb();
                        jfxx.xh = xh;
                        xh += 1;
                        jfxx.tm = tm;
                        jfxx.zhbm = lsjx.zhbm;
                        jfxx.jjx = 0;
                        // jffs 1 stores the flags that gettmstate reads as unpaid. Any other jffs
                        // value is stored with ysfbz 1.
                        if (jffs == 1)
                        {
                            jfxx.ysfbz = 0;
                            jfxx.jjxlx = 1;
                        }
                        else
                        {
                            jfxx.ysfbz = 1;
                            jfxx.jjxlx = 0;
                        }
                        // zl and jg are copied from the request. jjxje holds jg, not the zhj value
                        // summed into jfmoney.
                        jfxx.zl = lsjx.zl;
                        jfxx.jjxje = lsjx.jg;
                        jfxx.jglx = 1;
                        jfxx.czy = uname;
                        jfxx.fddm = fddm;
                        db.t_jjxbs.Insert(jfxx);
                        // The total adds zhj, while each row stores jg as jjxje. Only the team
                        // pay-now branch below uses this total.
                        jfmoney += lsjx.zhj;

                        //插入加项的时候插入加项体检医生记录表
                        var jxysjldr = new t_jxysjl();
                        jxysjldr.tm = tm;
                        jxysjldr.zhbm = lsjx.zhbm;
                        jxysjldr.ysbm = lsjx.jyysbm;
                        jxysjldr.upflag = 1;
                        jxysjldr.fddm = fddm;
                        jxysjldr.rq = dt;
                        jxysjldr.ywdb = lsjx.jyys;
                        db.t_jxysjls.Insert(jxysjldr);

                        // Only jffs 0 adds the extra as a t_tempdjxm item at ztz 0, which makes it
                        // visible to gettjxmbytm and to recovery. With any other jffs the extra
                        // exists only in t_jjxbs.
                        if (jffs == 0)
                        {
                            var jsjx = new t_tempdjxm();
                            jsjx.tm = tm;
                            jsjx.zhbm = lsjx.zhbm;
                            jsjx.ksbm = lsjx.ksbm;
                            jsjx.djrq = dt;
                            jsjx.ztz = 0;
                            jsjx.fddm = fddm;
                            db.t_tempdjxms.Insert(jsjx);
                        }
                    }
                    #region 手动更改组合项目的组合状态为4
                    
                    // Every item of this barcode whose combination has jclb 2 is forced to 4,
                    // whether it is old or was just added. gettjxmbytm hides jclb 2 items, and
                    // recovery does not count them as outstanding.
                    string updatestring = "update t_tempdjxm set ztz=4 ,upflag=1 from t_tempdjxm,t_zhxm  where t_tempdjxm.zhbm=t_zhxm.zhbm and t_zhxm.jclb=2 and tm=" + tm.ToString();
                    db.DataAccessor.Execute(updatestring);
                    #endregion


                    string updatecxbj = "";
                    // lx 1 always gets status 3, whatever jffs is. gettmstate then refuses
                    // recovery until the status changes.
                    if (lx == 1)
                    {
                        updatecxbj = "update t_grgzb set tmztz=3,upflag=1, czjjxbj=1 where tm=" + tm.ToString();
                        db.DataAccessor.Execute(updatecxbj);
                    }
                    else
                    {
                        if (jffs == 1)
                        {
                            // The same status 3 applies to t_ttgzbs when jffs is 1.
                            updatecxbj = "update t_ttgzb set tmztz=3,upflag=1, czjjxbj=1 where tm=" + tm.ToString();
                            db.DataAccessor.Execute(updatecxbj);
                        }
                        else
                        {
                            // Team pay-now: status goes back to 2 and tjzje grows by the sum from
                            // the loop above. For example, two items with zhj 50 and 80 add 130.
                            updatecxbj = "update t_ttgzb set tmztz=2,upflag=1, czjjxbj=1, tjzje=tjzje+" + jfmoney.ToString() + " where tm=" + tm.ToString();
                            db.DataAccessor.Execute(updatecxbj);
                            // The commit comes before the queue call, so a queue failure only adds
                            // text to Message. The result stays State 1 and the data stays
                            // written.
                            trans.Commit();
                            res.State = 1;
                            res.Message = "临时加项成功！";
                            if (isOpen == "1")
                            {
                                try
                                {
                                    // Runs only when isOpen is exactly "1". A non-empty return is
                                    // added to the message as the place to go next.
                                    string paiduihaoxx = PaiDuiJiaoHaoBLL.sendPaiduixinxi(tm);

                                    if (!string.IsNullOrEmpty(paiduihaoxx))
                                    {
                                        res.Message += "\r\n请到" + paiduihaoxx + "体检";
                                    }
                                }
                                catch (Exception e)
                                {
                                    res.Message += "\r\n排队信息发送失败：" + (e.InnerException ?? e).Message;
                                }
                            }
                            return res;
                        }
                    }
                    // Every other path commits here, after the status update.
                    trans.Commit();
                    res.State = 1;
                    res.Message = "临时加项成功";
                    return res;
                }
                catch (Exception e)
                {
                    // Rolls back every insert and raw update of this call. The inner exception's
                    // message is preferred when there is one.
                    trans.Rollback();
                    res.State = 0;
                    res.Message = (e.InnerException ?? e).Message;
                    return res;
                }
            }
        }
        /// <summary>
        /// 根据身份证判断是否可以进行个检登记，判断是否已经体检
        /// 如果是预约//如果是按套餐体检和按照加项的人都无法登记
        /// </summary>
        /// <param name="sfzh"></param>
        /// <returns></returns>
        public OperationResult IfExistGJBySFZH(string sfzh, short fddm)
        {
            // Checks personal registrations for the same sfzh within one fddm and refuses only two
            // statuses.
            OperationResult odr = new OperationResult();

            using (var db = new DbEntities())
            {
                // Only records with -2 ≤ tmztz < 9 in the given fddm are considered.
                var exs = db.t_grgzbs.Where(a => a.fddm == fddm && a.sfzh == sfzh && a.tmztz >= -2 && a.tmztz < 9);
                if (exs.Any())
                {
                    // Only status -2 or -1 ends in a refusal. Matches with any other status fall
                    // through to the allowed answer below.
                    odr.State = 0;
                    // -2 is checked before -1, so when records of both statuses exist the message
                    // for -2 is returned.
                    var t_det = exs.Where(t => t.tmztz == -2);//查找待查
                    if (t_det.Any())
                    {
                        odr.Message = "待查人员请到待查人员管理中登记";
                        return odr;
                    }
                    var t_det2 = exs.Where(t => t.tmztz == -1);//查找预约
                    if (t_det2.Any())
                    {
                        odr.Message = "预约人员请到预约处进行登记";
                        return odr;
                    }
                }
                // Example: a single matching record at tmztz 4 passes both checks and ends here
                // with State 1.
                odr.State = 1;
                odr.Message = "可以登记";
                return odr;
            }

        }

        /// <summary>
        /// 根据身份证判断是否可以进行团检登记，判断是否已经体检
        /// 如果是预约//如果是按套餐体检和按照加项的人都无法登记
        /// </summary>
        /// <param name="sfzh"></param>
        /// <returns></returns>
        public OperationResult IfExistTJBySFZH(string sfzh, short fddm)
        {
            // Follows the same rules as IfExistGJBySFZH, but checks t_ttgzbs.
            OperationResult odr = new OperationResult();

            using (var db = new DbEntities())
            {
                var exs = db.t_ttgzbs.Where(a => a.fddm == fddm && a.sfzh == sfzh && a.tmztz >= -2 && a.tmztz < 9);
                if (exs.Any())
                {
                    odr.State = 0;
                    var t_det = exs.Where(t => t.tmztz == -2);//查找待查
                    if (t_det.Any())
                    {
                        odr.Message = "待查人员请到待查人员管理中登记";
                        return odr;
                    }
                    var t_det2 = exs.Where(t => t.tmztz == -1);//查找预约
                    if (t_det2.Any())
                    {
                        odr.Message = "预约人员请到预约处进行登记";
                        return odr;
                    }
                }
                odr.State = 1;
                odr.Message = "可以登记";
                return odr;
            }
        }

        /// <summary>
        /// 根据身份证判断是否可以团检登记，判断是否存在未检的条码
        /// </summary>
        /// <param name="sfzh"></param>
        /// <param name="fddm"></param>
        /// <returns></returns>
        public OperationResult IfExistTJBySFZH2(string sfzh, short fddm)
        {
            OperationResult odr = new OperationResult();
            using (var db = new DbEntities())
            {
                // Only records at tmztz 0 count. Records at any other status give "not found".
                var exs = db.t_ttgzbs.Where(a => a.fddm == fddm && a.sfzh == sfzh && a.tmztz==0);
                if (!exs.Any())
                {
                    odr.State = 0;
                    odr.Message = "身份证信息未查询到客户记录";
                    return odr;
                }
                else
                {
                    // With no OrderBy, the database decides which record is returned when several
                    // match. The barcode comes back in Message as text, not in Tag.
                    var item = exs.First();
                    odr.State = 1;
                    odr.Message = item.tm.ToString();
                    return odr;
                }
            }

        }

        /// <summary>
        /// 根据套餐编码查询套餐信息
        /// </summary>
        /// <param name="tcbm"></param>
        /// <returns></returns>
        public t_tc GetTcBytcbm(short tcbm)
        {
            using (var db=new DbEntities())
            {
                // Uses First, so under the usual LINQ rule a tcbm with no row throws instead of
                // returning null.
                var dt=db.t_tcs.Where(t=>t.tcbm==tcbm);
                return dt.First();
            }
        }

        /// <summary>
        /// 根据条码或者体检日期进行查询
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public string gettjxx(DateTime tjrq, string tm)
        {
            // When the parse fails, itm stays 0.
            int itm = 0;
            int.TryParse(tm, out itm);
            using (var db = new DbEntities())
            {
                var ttgzb = db.t_ttgzbs.Where(t => true);
                // Only the exact empty string selects the date search. A null, blank or
                // non-numeric tm searches for barcode 0 instead.
                if (tm == "")
                {
                    // A record stamped exactly at tjrq is listed; one stamped exactly one day
                    // later is not.
                    ttgzb = ttgzb.Where(t => t.tjrq >= tjrq && t.tjrq < tjrq.AddDays(1));
                }
                else
                {
                    ttgzb = ttgzb.Where(t => t.tm == itm);
                }
                var grgzb = db.t_grgzbs.Where(t => true);
                if (tm == "")
                {
                    // The window starts at tjrq itself, so if tjrq carries a time of day, the
                    // search covers the 24 hours from that moment.
                    grgzb = grgzb.Where(t => t.tjrq >= tjrq && t.tjrq < tjrq.AddDays(1));
                }
                else
                {
                    grgzb = grgzb.Where(t => t.tm == itm);
                }
                var ttrs = ttgzb.Select(t => new dto_gzb
                {
                    tm = t.tm,
                    csrq = t.csrq,
                    xm = t.xm,
                    xb = t.xb,
                    lx = 2,
                    tjrq = t.tjrq,
                    nl = t.nl,
                    hyzk = t.hyzk,
                    hyh = t.hyh
                }).ToList();
                var grrs = grgzb.Select(t => new dto_gzb
                {
                    tm = t.tm,
                    csrq = t.csrq,
                    xm = t.xm,
                    xb = t.xb,
                    lx = 1,
                    tjrq = t.tjrq,
                    nl = t.nl,
                    hyzk = t.hyzk,
                    hyh = t.hyh
                }).ToList();
                // Team rows come first, then personal rows, as one JSON array. Both tables use the
                // same filter.
                var end = ttrs.Concat(grrs).ToList();
                return JsonConvert.SerializeObject(end);
            }

        }

        /// <summary>
        /// 修改小结授权
        /// </summary>
        /// <param name="tm"></param>
        /// <param name="ksbm"></param>
        /// <returns></returns>
        public OperationResult sqxg(int tm, int ksbm)
        {
            // Reopens one ksbm's items for editing by setting them to 1 and the barcode to 4. This
            // is refused once tmztz reaches 6.
            OperationResult odr = new OperationResult();
            using (var db = new DbEntities())
            {
                var trans = db.CreateTransaction();
                try
                {
                    int tmzt = 0;
                    // Uses the same leading-1 rule as GetInfoByTm to choose the table.
                    if (tm.ToString("0000000000").StartsWith("1"))
                    {
                        var dr = db.t_ttgzbs.FirstOrDefault(t => t.tm == tm);
                        // A missing record throws here, and the catch turns that into State 0
                        // after rolling back.
                        tmzt = dr.tmztz;
                    }
                    else
                    {
                        var dr = db.t_grgzbs.FirstOrDefault(t => t.tm == tm);
                        tmzt = dr.tmztz;
                    }
                    // Barcodes below 6 may be reopened. For example, tmztz 5 is allowed and tmztz
                    // 6 is refused.
                    if (tmzt < 6)
                    {
                        // Picks the combinations with at least one detail row whose check item
                        // belongs to ksbm. Distinct keeps a combination with several such details
                        // from appearing more than once.
                        var zhxms = db.t_zhxms.Join(db.t_zhxmmxs.Join(db.t_jcxms.Where(t => t.ksbm == ksbm), t => t.xmbm, p => p.jcxmbm, (t, p) => t), t => t.zhbm, p => p.zhbm, (t, p) => t).Distinct();
                        // Limits the change to this barcode's items in those combinations.
                        var chk = db.t_tempdjxms.Where(t => t.tm == tm).Join(zhxms, t => t.zhbm, p => p.zhbm, (t, p) => t);
                        var uplist = chk.ToList();
                        uplist.ForEach(t =>
                        {
                            // Items set to 1 here return to 4 on the next tijianshouchehuishou,
                            // except those whose jclb is 1.
                            t.ztz = 1;
                            db.t_tempdjxms.Update(t);
                        });
                        // The record is read again and given tmztz 4, which gettmstate reports as
                        // already handed in.
                        if (tm.ToString("0000000000").StartsWith("1"))
                        {
                            var dr = db.t_ttgzbs.FirstOrDefault(t => t.tm == tm);
                            dr.tmztz = 4;
                            db.t_ttgzbs.Update(dr);
                        }
                        else
                        {
                            var dr = db.t_grgzbs.FirstOrDefault(t => t.tm == tm);
                            dr.tmztz = 4;
                            db.t_grgzbs.Update(dr);
                        }
                        trans.Commit();
                    }
                    else
                    {
                        odr.State = 0;
                        odr.Message = "授权失败：客人进入汇总阶段，禁止修改体检结果，请与管理员联系。";
                        return odr;
                    }
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    odr.State = 0;
                    odr.Message = ex.Message;
                    return odr;
                }
            }
            odr.State = 1;
            odr.Message = "授权成功!";
            return odr;
        }
        #endregion

    }
}
