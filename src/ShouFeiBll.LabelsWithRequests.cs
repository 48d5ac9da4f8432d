/*
 * Builds the list of labels to print for one registration number tm and returns it as JSON in the
 * Tag of an OperationResult. When xb is 0 it first opens a transaction. Inside it, each group of
 * lab items that has no request yet gets one new lab request (jy_sqd) with detail rows and a
 * request label. Any other xb writes nothing and only reprints labels for requests already stored
 * under tm. Both paths then append numbered copy labels for non-lab items whose dytmsl is above
 * zero, so request labels come first in the list and copy labels last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Data;
using RENRABEX.Entities;
using System.ServiceModel;
using EAS.Services;
using EAS.Data;
using EAS.Data.Linq;
using EAS.Data.Access;
using RENRABEX.Entities.DTO;
using Newtonsoft.Json;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 收费类
    /// </summary>
    public partial class ShouFeiBll : IShouFei
    {
        /// <summary>
        /// Returns Success with the serialized dto_tmdy list. In the xb 0 path it instead returns
        /// Error with the exception message after a rollback. The zhbm argument is not read by the
        /// body.
        /// </summary>
        public OperationResult gettm2(int tm, int xb, int zhbm)
        {
            using (var db = new DbEntities())
            {
                OperationResult oResult = new OperationResult();

                // Looked up before the branch, but only the xb 0 path reads it: it fills the new
                // label's wc, which falls back to 0 when no record is found.
                t_gzb gzb = getgzbbytm(tm.ToString());

                if (xb == 0)
                {
                    // Covers the inserts of new requests, detail rows and labels. Every exception
                    // in the try block is answered with Rollback and an Error result.
                    var transaction = db.CreateTransaction(); //创建事务
                    try
                    {
                        // Pending items (ztz 0) of tm that are lab items (jclb 1), with the tube
                        // grouping keys jydl, color and wsbj and the copy count dytmsl carried as
                        // cxsl.
                        var zxms = (from t in db.t_tempdjxms.Where(t => t.tm == tm && t.ztz == 0)
                                    join p in db.t_zhxms.Where(t => t.jclb == 1)
                                    on t.zhbm equals p.zhbm
                                    select new { t.tm, t.zhbm, p.zhmc, p.jydl, cxsl = p.dytmsl, p.color, p.wsbj }).ToList();
                        // Same-body record for tm, if any. When its tmztz is 0 it changes the item
                        // source both here and for the copy labels after the commit.
                        var ttgzb = db.t_ttgzbs.FirstOrDefault(t => t.tm == tm);
                        if (ttgzb != null && ttgzb.tmztz == 0)//同体
                        {
                            // Replaces the list above entirely with the items of the record's
                            // htfzbm group, each tagged with the record's own tm.
                            zxms = (from t in db.t_htxmbs.Where(t => t.htfzbm == ttgzb.htfzbm)
                                       join p in db.t_zhxms.Where(t => t.jclb == 1)
                                       on t.zhbm equals p.zhbm
                                       select new
                                       {
                                           tm = ttgzb.tm,
                                           zhbm = t.zhbm,
                                           zhmc = p.zhmc,
                                           jydl = p.jydl,
                                           cxsl = p.dytmsl,
                                           p.color,
                                           p.wsbj
                                       }).ToList();

                        }
                        // Item codes already bound to a request under tm, each with its request
                        // barcode, used to split zxms into items that still need a request and
                        // items already covered.
                        var y = (from t in db.jy_sqds
                                 .Where(t => t.tm == tm)
                                 join p in db.jy_sqd_mxs
                                 on t.jytm equals p.jytm
                                 select new
                                 {
                                     p.zhxmbm,
                                     p.jytm
                                 }).ToList();
                        // Items whose code appears in no existing detail row; only these get new
                        // requests below.
                        var notin = zxms.Where(t => !y.Select(p => p.zhxmbm).ToList().Contains(t.zhbm)).ToList();
                        // Covered items paired with the barcode of each request that holds them,
                        // so an item found in two requests appears twice.
                        var inxms = zxms.Where(t => y.Select(p => p.zhxmbm).ToList().Contains(t.zhbm)).Join(y, t => t.zhbm, p => p.zhxmbm, (t, p) => new { t.zhbm, t.zhmc, t.tm, t.jydl, p.jytm, t.cxsl, t.color }).ToList();
                        var tms = new List<dto_tmdy>();
                        var sqdi = 0;
                        // Highest existing barcode of tm that starts with tm padded to ten digits.
                        // The comparison is by string, which matches numeric order while the
                        // suffixes are three digits.
                        var zd = db.jy_sqds.Where(jy => jy.tm == tm && jy.jytm.StartsWith(tm.ToString("0000000000"))).Select(jy => jy.jytm).OrderByDescending(jy => jy).FirstOrDefault();
                        if (zd == null)
                        {
                            sqdi = 1;
                        }
                        else
                        {
                            // Strips the ten-digit prefix and adds one. For example, tm 123 with
                            // highest barcode 0000000123002 gives sqdi 3, so the next request is
                            // 0000000123003; with no request yet the first is 0000000123001.
                            sqdi = int.Parse(zd.Replace(tm.ToString("0000000000"), "")) + 1;
                        }
                        // One new request per distinct (jydl, color, wsbj) combination. For
                        // example, three uncovered items where two share all three keys produce
                        // two requests with consecutive suffixes.
                        notin.GroupBy(t => new { t.jydl, t.color, t.wsbj }).ToList().ForEach(t =>
                        {
                            string jytm = tm.ToString("0000000000") + sqdi.ToString("000");
                            jy_sqd sqd = new jy_sqd();
                            sqd.tm = tm;
                            sqd.jytm = jytm;
                            sqd.lrrq = DateTime.Now;
                            sqd.bc = t.Key.jydl;
                            sqd.color = t.Key.color;
                            sqd.type = 0;
                            sqd.zf = t.Key.wsbj;
                            // For jydl 0, a t_bqbd row is added only when tm has none in the
                            // database yet, and it is named after the first item of the group.
                            // Both branches then queue the same request label, with jllx set to
                            // jydl.
                            if (t.Key.jydl == 0)//帖子
                            {
                                //增加标签
                                if (!db.t_bqbds.Any(v => v.tm == tm))
                                {
                                    t_bqbd bq = new t_bqbd();
                                    bq.bqrq = DateTime.Now;
                                    bq.czzbm = 0;
                                    bq.dyyb = xb;
                                    bq.hth = t.FirstOrDefault().zhmc;
                                    bq.jl = 1;
                                    bq.tm = tm;
                                    bq.wc = gzb == null ? 0 : gzb.wc;
                                    bq.zhbm = 0;
                                    bq.zt = 0;
                                    db.t_bqbds.AddObject(bq);
                                }
                                dto_tmdy mdy = new dto_tmdy();
                                mdy.batch = 1;
                                mdy.jllx = t.Key.jydl;
                                mdy.sj = "";
                                mdy.tm = jytm;
                                mdy.typeid = 2;
                                tms.Add(mdy);
                            }
                            else//样本条码
                            {
                                dto_tmdy mdy = new dto_tmdy();
                                mdy.batch = 1;
                                mdy.jllx = t.Key.jydl;
                                mdy.sj = "";
                                mdy.tm = jytm;
                                mdy.typeid = 2;
                                tms.Add(mdy);
                            }
                            // The request and its detail rows share jytm, which is what links them
                            // in the joins above on later calls.
                            db.jy_sqds.AddObject(sqd);
                            // Each item of the tube is a detail row of the new request.
                            t.ToList().ForEach(p => db.jy_sqd_mxs.AddObject(new jy_sqd_mx { jytm = jytm, zhxmbm = p.zhbm, zhxmmc = p.zhmc, tm = p.tm }));
                            // Advances the suffix so the next group gets the following barcode.
                            sqdi++;
                        });//生成对应的标本条码


                        // Only for same-body records: a covered item gets a detail row under its
                        // existing request when that request lacks one for the item. Only the
                        // first item of each (jytm, color) group is used.
                        if (ttgzb != null && ttgzb.tmztz == 0)
                        {
                            inxms.GroupBy(t => new { t.jytm, t.color }).ToList().ForEach(t =>
                            {
                                jy_sqd_mx sqd_mx = new jy_sqd_mx();
                                sqd_mx.jytm = t.Key.jytm;
                                sqd_mx.zhxmbm = t.FirstOrDefault().zhbm;
                                sqd_mx.zhxmmc = t.FirstOrDefault().zhmc;
                                sqd_mx.tm = t.FirstOrDefault().tm;
                                // A request keeps one detail row per item.
                                if (!db.jy_sqd_mxs.Any(v => v.jytm == sqd_mx.jytm && v.zhxmbm == sqd_mx.zhxmbm))
                                    db.jy_sqd_mxs.AddObject(sqd_mx);
                            });
                        }
                        transaction.Commit();//提交事务
                        // Copy labels come from non-lab items (jclb not 1) with a positive dytmsl.
                        // They are read after the commit, and for same-body records again from the
                        // htfzbm group.
                        var tmdyqd = (from t in db.t_tempdjxms.Where(t => t.ztz == 0 && t.tm == tm)
                                      join p in db.t_zhxms.Where(t => t.jclb != 1 && t.dytmsl > 0)
                                      on t.zhbm equals p.zhbm
                                      select new
                                      {
                                          t.tm,
                                          p.zhmc,
                                          p.dytmsl,
                                          p.color
                                      });
                        if (ttgzb != null && ttgzb.tmztz == 0)
                        {
                            tmdyqd = db.t_htxmbs.Where(t => t.htfzbm == ttgzb.htfzbm).Join(db.t_zhxms.Where(t => t.jclb != 1 && t.dytmsl > 0), t => t.zhbm, p => p.zhbm, (t, p) => new
                            {
                                tm = ttgzb.tm,
                                p.zhmc,
                                p.dytmsl,
                                p.color
                            });
                        }
                        if (tmdyqd.Any())
                        {
                            tmdyqd.ToList().ForEach(t =>
                            {
                                // Emits dytmsl labels numbered from 1. For example, dytmsl 2 with
                                // SampleName S gives sj S[1] and S[2]; when the color has no
                                // config, sj is just [1] and [2].
                                for (int i = 1; i <= t.dytmsl; i++)
                                {
                                    dto_tmdy tmdy = new dto_tmdy();
                                    tmdy.batch = i;
                                    tmdy.jllx = 3;
                                    tmdy.sj = (Lis_SampleConfigBLL.getInstance().GetConfig(t.color) == null ? "" : Lis_SampleConfigBLL.getInstance().GetConfig(t.color).SampleName) + "[" + i + "]";
                                    // These labels carry tm itself, not a request barcode.
                                    tmdy.tm = t.tm.ToString();
                                    tmdy.typeid = 2;
                                    tms.Add(tmdy);
                                }
                            });
                        }

                        oResult.State = ResultType.Success;
                        oResult.Message = "成功！";
                        oResult.Tag = JsonConvert.SerializeObject(tms);
                        return oResult;

                    }
                    catch (Exception ex)
                    {
                        // The Error result carries ex.Message, and the labels gathered so far are
                        // not returned.
                        transaction.Rollback();
                        oResult.State = ResultType.Error;
                        oResult.Message = ex.Message;
                        return oResult;
                    }

                }
                // Reprint path, where statuses 1 and 3 count alongside pending items; nothing is
                // written to the database here.
                int[] ztz = { 0, 1, 3 };
                var zxms1 = (from t in db.t_tempdjxms.Where(t => t.tm == tm && ztz.Contains(t.ztz))
                             join p in db.t_zhxms.Where(t => t.jclb == 1)
                             on t.zhbm equals p.zhbm
                             select new
                             {
                                 t.tm,
                                 t.zhbm,
                                 p.zhmc,
                                 p.jydl,
                                 p.dytmsl,
                                 p.color
                             }).ToList();
                // Every detail row under the requests of tm, together with its request barcode.
                var jymx = (from t in db.jy_sqds.Where(t => t.tm == tm)
                            join p in db.jy_sqd_mxs
                            on t.jytm equals p.jytm
                            select new
                            {
                                t.jytm,
                                p.zhxmbm
                            }).ToList();
                // Keeps only lab items that already sit in some request; items without a request
                // get no label in this path.
                var xm = zxms1.Join(jymx, t => t.zhbm, p => p.zhxmbm, (t, p) => new
                {
                    p.jytm,
                    t.zhmc,
                    t.dytmsl,
                    t.color
                }).ToList();
                var tms1 = new List<dto_tmdy>();
                // One label per (request barcode, color) pair, so a request holding items of two
                // colors yields two identical labels.
                xm.GroupBy(t => new { t.jytm,t.color }).ToList().ForEach(t => {   
                    dto_tmdy tmdy = new dto_tmdy();
                    tmdy.batch = 1;
                    tmdy.jllx = 4;
                    tmdy.sj = "SampleNo";
                    tmdy.tm = t.Key.jytm;
                    tmdy.typeid = 2;
                    tms1.Add(tmdy);
                });
                // Same copy labels as in the xb 0 path, but over statuses 0, 1 and 3 and without
                // the same-body swap.
                var tmdyqd1 = (from t in db.t_tempdjxms.Where(t => t.tm == tm && ztz.Contains(t.ztz))
                               join p in db.t_zhxms.Where(t => t.jclb != 1 && t.dytmsl > 0)
                               on t.zhbm equals p.zhbm
                               select new
                               {
                                   t.tm,
                                   p.zhmc,
                                   p.dytmsl,
                                   p.color
                               });

                if (tmdyqd1.Any())
                {
                    tmdyqd1.ToList().ForEach(t =>
                    {
                        for (int i = 1; i <= t.dytmsl; i++)
                        {
                            dto_tmdy tmdy = new dto_tmdy();
                            tmdy.batch = i;
                            tmdy.jllx = 3;
                            tmdy.sj = (Lis_SampleConfigBLL.getInstance().GetConfig(t.color) == null ? "" : Lis_SampleConfigBLL.getInstance().GetConfig(t.color).SampleName) + "[" + i + "]";
                            tmdy.tm = t.tm.ToString();
                            tmdy.typeid = 2;
                            tms1.Add(tmdy);
                        }
                    });
                }
                // Success is returned even when no label was built, in which case Tag holds an
                // empty JSON array.
                oResult.State = ResultType.Success;
                oResult.Message = "成功！";
                oResult.Tag = JsonConvert.SerializeObject(tms1);
                return oResult;
            }
        }

    }
}
