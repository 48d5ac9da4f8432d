/*
 * Approves one lab sample inside a single database transaction. The barcode leads to a sample
 * header, and the header's date, instrument and specimen number lead to its results; the header's
 * sex picks which reference-range columns are applied to those results. The steps run in a fixed
 * order: an optional completeness check through raw SQL, then the header update, then per-result
 * stamping with unit checks and an optional flag lookup, and last a per-department summary built
 * from temporary item rows. The missing-header case and the completeness check return before any
 * write, every later failure rolls the transaction back, and the commit runs only after both the
 * result loop and the summary step finish. The two sex branches repeat the same steps with
 * different range columns, so a change to one usually has to be made in the other as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Data.ORM;
using EAS.Data.Linq;
using RENRABEX.Entities;
using EAS.Services;
using RENRABEX.Data;
using RENRABEX.BLL;
using System.Data;

namespace RENRABEX.BLL
{
    public partial class JianYanBll : IJianYan
    {
        /// <summary>
        /// Approves one sample identified by the barcode listm. It marks the sample header reviewed
        /// by username, stamps every filled result with reviewer, time and reference range, and
        /// upserts one per-department finding summary. Failures inside the try come back through
        /// the returned OperationResult, with State Error and the exception message, instead of
        /// being thrown. yqh and yydm decide whether the completeness check runs and whether flag
        /// text is taken from xmhz.
        /// </summary>
        public OperationResult shenhe2(string listm, string yqh, string xm, string username, Int16 yydm)
        {
                // The context holds the connection and the transaction for the whole call. The
                // using block disposes it on every return path, including the early returns that
                // neither commit nor roll back.
                using(DbEntities db=new DbEntities())
                {
                    // The error paths after the first write roll this transaction back before
                    // returning.
                    var tran = db.CreateTransaction();
                    // The result object is created before the try, so the early returns, the inner
                    // catches and the outer catch all fill and return this same object.
                    var or = new OperationResult();
                    // An exception from any step, including the header lookup, the raw SQL query
                    // and the summary upsert, falls to the outer catch at the end, unless the
                    // inner catch around the result loop handles it first.
                    try
                    {
                        // Only the first header with this barcode is used. If none exists, nothing
                        // is written and an Error result is returned.
                        var yhxx = db.jy_yhxxs.FirstOrDefault(t => t.jytm == listm);
                        // FirstOrDefault returns null instead of throwing, so a barcode with no
                        // header becomes an ordinary Error result rather than an exception
                        // reaching the outer catch.
                        if (yhxx == null)
                        {
                            // No commit or rollback runs on this path. The transaction has only
                            // been created and nothing has been written yet.
                            or.State = OperationState.Error;
                            or.Message = "没有找到当前条码的用户信息！";
                            return or;
                        }
                        // sex becomes 1 only when xb is exactly "女"; null, empty or any other text
                        // leaves it 0. It decides which pair of reference-range columns is copied
                        // onto results: cksx/ckxx for 0, cksx1/ckxx1 for 1.
                        int sex = 0;
                        // The null-or-empty test runs before the Equals call. string.Equals
                        // compares ordinally and does not trim, so a value such as " 女" with a
                        // leading space also leaves sex at 0.
                        if(!string.IsNullOrEmpty(yhxx.xb))
                        {
                            if("女".Equals(yhxx.xb))
                            {
                                sex = 1;
                            }
                        }
                        // Results are matched to the sample by the header's date, instrument
                        // number and specimen number, not by barcode.
                        var jieguoList = db.jy_yssjs.Where(t => t.jyrq == yhxx.jyrq && t.yqbh == yhxx.yqbh && t.bbh == yhxx.bbh).ToList();
                        // The completeness check is skipped for instruments BW500, UT500 and AU680
                        // and whenever yydm is 1. Those samples can be approved while ordered
                        // items are still empty.
                        if (yqh != "BW500" && yqh != "UT500" && yydm != 1 && yqh != "AU680")
                        {
                            // Ordered items are found by going from the request detail's combo
                            // codes to their member items. Single quotes in the barcode are
                            // doubled so the value stays inside the SQL literal, and a null
                            // barcode is sent as an empty one.
                            string sql = "select * from t_jcxm where jcxmbm in (select xmbm from t_zhxmmx where zhbm in (\r\n                         select zhxmbm from jy_sqd_mx where jytm = '" + (listm ?? "").Replace("'", "''") + "'))";
                            // QueryDataTable returns the ordered item rows as a DataTable. The
                            // loop below reads only the lis and jcxmmc columns, and the rows it
                            // deletes are changed only in this in-memory table; nothing here
                            // writes them back to the database.
                            DataTable dt = db.DataAccessor.QueryDataTable(sql);
                            // Walks the rows from the end and deletes every ordered item that
                            // already has a filled result whose code equals its lis column. The
                            // rows left over are the unfinished items.
                            for (int i = dt.Rows.Count - 1; i >= 0; i--)
                            {
                                // Each remaining row is compared with every loaded result, so the
                                // work grows with rows times results. The lambda reads the current
                                // i, because ForEach finishes before the for loop moves to the
                                // next index.
                                jieguoList.ForEach(y =>
                                {
                                    // A deleted row stays in Rows until AcceptChanges, and reading
                                    // its fields would throw. Once a row is deleted, the remaining
                                    // results are skipped for it.
                                    if (dt.Rows[i].RowState != DataRowState.Deleted)
                                    {
                                        // An empty result does not count as finished, so a result
                                        // with the right code but jg null or "" keeps the ordered
                                        // item in the table.
                                        if (y.xmbm == dt.Rows[i]["lis"].ToString() && !string.IsNullOrEmpty(y.jg))
                                        {
                                            // One filled result with the matching code is enough
                                            // to take the ordered item off the list. After that,
                                            // the RowState check above skips any further results
                                            // with the same code for this row.
                                            dt.Rows[i].Delete();
                                        }
                                    }
                                });
                            }
                            // Removes the rows marked deleted, so Count below holds only
                            // unfinished items. Example: items A, B and C are ordered and only B
                            // is filled, which leaves A and C and gives Count 2.
                            dt.AcceptChanges();
                            // Any row left here means at least one ordered item has no filled
                            // result carrying its code, so the whole approval stops before the
                            // header or any result is touched.
                            if (dt.Rows.Count > 0)
                            {
                                //有项目未完成
                                string message = "";
                                // The names are listed in the order the query returned the rows.
                                // The SQL has no ORDER BY, so that order comes from the database.
                                foreach (DataRow item in dt.Rows)
                                {
                                    // Names are joined with a trailing comma, so two unfinished
                                    // items show as "A,C," inside the brackets.
                                    message += item["jcxmmc"].ToString() + ",";
                                }
                                // The message names the sample by the header's bbh and xm rather
                                // than by the barcode passed in, and the unfinished item names sit
                                // between the 【 】 brackets.
                                message = "标本号：" + yhxx.bbh + " 姓名：" + yhxx.xm + " 【" + message + "】项目结果未完成，无法上传数据。";
                                or.State = OperationState.Error;
                                or.Message = message;
                                // Returns before any write, so nothing has to be rolled back here.
                                return or;
                            }
                        }
                        // The header is marked reviewed before any result is checked. If a unit
                        // mismatch turns up below, the rollback in the catch is what undoes this.
                        yhxx.state = 1;
                        // shyy and shsj record who approved the header and when. The time is read
                        // from DateTime.Now here, separately from the per-result times set in the
                        // loop below, so the values can differ slightly.
                        yhxx.shyy = username;
                        yhxx.shsj = DateTime.Now;
                        // The header update is issued before any result is processed. It therefore
                        // shares the transaction with the result updates, and either rollback, in
                        // the inner catch or in the outer catch, undoes it.
                        db.jy_yhxxs.Update(yhxx);
                        // Both branches do the same work and differ only in which reference-range
                        // columns they copy onto results.
                        if (sex == 0)
                        {
                            //获取医器项目大类
                            var yqxms = db.jy_yiqi_xms.Where(t => t.yq == yhxx.yqbh).Select(t => new { jyxm = t.xmdm, cksx = t.cksx, ckxx = t.ckxx, dw = t.dw, xmmc = t.xmmc }).ToList();
                            //计算项目
                            var jsList = db.jy_yiqi_xm_calcs.Where(t => t.yq == yhxx.yqbh).Select(t => new { jyxm = t.jsxm, cksx = t.cksx, ckxx = t.ckxx, dw = t.dw, xmmc = t.xmmc }).ToList();
                            // Instrument items come before calculated items, and Find takes the
                            // first match, so an instrument item wins over a calculated item with
                            // the same code.
                            yqxms = yqxms.Concat(jsList).ToList();
                            // This i is not used by the result loop. Only the filter lambda in the
                            // summary step further down writes it, setting it to -1 for each
                            // paired row and then changing it from what it finds.
                            int i = 0;
                            var sqdjg = new List<jy_sqd_jg>();
                            // This inner try covers only the result loop, for example a unit
                            // mismatch or a failed numeric conversion. It returns before the
                            // summary step, so a failure here means no summary work runs at all.
                            try
                            {


                              // Results are handled in the order of jieguoList, and the first
                              // exception ends the loop. Results after a mismatched one are never
                              // examined or stamped.
                              jieguoList.ForEach(y =>
                                {
                                    // Empty results, and results whose code is in neither list,
                                    // are left untouched: no reviewer stamp, no range and no
                                    // tally.
                                    if (string.IsNullOrEmpty(y.jg)) return;
                                    // Find searches the merged list one entry at a time and
                                    // compares jyxm with the result's xmbm by exact string
                                    // equality. Codes that differ only in case or padding
                                    // therefore do not match.
                                    var yqxm = yqxms.Find(t => t.jyxm == y.xmbm);
                                    if (yqxm == null) return;
                                    // Units are checked only when the item configuration has one.
                                    // The comparison is exact and case-sensitive, so "g/L" and
                                    // "G/L" differ. One mismatch aborts the whole approval,
                                    // including the results already updated earlier in this loop.
                                    if (!string.IsNullOrEmpty(yqxm.dw))
                                    {
                                        if (yqxm.dw != y.bldw)
                                        {
                                            // The item name in this message is the result's own
                                            // xmmc, not the configured name held in yqxm.xmmc.
                                            throw new Exception("检验项目：" + y.xmmc + "的单位和质控设定的单位不一致，无法进行【审核检验】");
                                        }
                                    }
                                    // The flag lookup happens only when the yydm parameter is 1.
                                    // For any other value bgqbz keeps whatever the result already
                                    // held, and the gjqx count below stays at 0.
                                    if (yydm == 1)
                                    {
                                        // Flag text comes from the xmhz row that matches the
                                        // result's code, instrument and yydm. Without a matching
                                        // row, bgqbz keeps its current value.
                                        var xmhz = db.xmhzs.FirstOrDefault(t => t.jcxmbm == y.xmbm && t.yqbh == y.yqbh && t.yydm == y.yydm);
                                        // The xmhz query runs once for each processed result. It
                                        // matches on the result's own yydm field, not on the yydm
                                        // parameter, although this block is entered only when the
                                        // parameter is 1.
                                        if (xmhz != null)
                                        {
                                            // lyzs is used when lyhzs is zero or negative, or when
                                            // it is positive and at most bcz + 1. Otherwise the
                                            // flag from xmhz.bgqbz is used. Example: lyhzs 3 with
                                            // bcz 2 gives 3 <= 3, so lyzs is used; lyhzs 5 with
                                            // bcz 2 takes xmhz.bgqbz.
                                            if (Convert.ToInt32(xmhz.lyhzs) != 0 && Convert.ToInt32(xmhz.lyhzs) <= Convert.ToInt32(xmhz.bcz + 1))
                                            {
                                                y.bgqbz = xmhz.lyzs;
                                            }
                                            else if (Convert.ToInt32(xmhz.lyhzs) <= 0)
                                            {
                                                // This branch is reached when lyhzs is exactly 0 or
                                                // negative. The first test excludes 0 explicitly, so
                                                // a 0 always ends up here and takes lyzs, whatever
                                                // bcz holds.
                                                y.bgqbz = xmhz.lyzs;
                                            }
                                            else
                                            {
                                                // Reached only when lyhzs is positive and greater
                                                // than bcz + 1. Example: lyhzs 4 with bcz 1 gives 4
                                                // > 2, so the configured xmhz.bgqbz is copied.
                                                y.bgqbz = xmhz.bgqbz;
                                            }

                                        }
                                    }
                                    // The same name and time go into both reviewer pairs,
                                    // jyys/jysj and yys/yssj, so the two always match after this
                                    // step.
                                    y.jyys = username;
                                    // Each DateTime.Now call reads the clock again, so jysj can
                                    // differ from one result to the next. Copying jysj into yssj
                                    // keeps each result's two times identical.
                                    y.jysj = DateTime.Now;
                                    y.yys = y.jyys;
                                    y.yssj = y.jysj;
                                    // Ranges are overwritten from the configuration on every
                                    // approval. Editing the configuration and approving again
                                    // therefore changes the stored ranges.
                                    y.cksx = yqxm.cksx;
                                    y.ckxx = yqxm.ckxx;
                                    if(!string.IsNullOrEmpty(y.jg))
                                    {
                                        // numjg is set only for numeric text. For text results it
                                        // keeps whatever value it had.
                                        if(isNumeric(y.jg))
                                        {
                                            y.numjg = Convert.ToDouble(y.jg);
                                        }
                                    }
                                    db.jy_yssjs.Update(y);
                                    // Keeps one tally per barcode. jcxm counts processed results,
                                    // wcxm those with a result, and gjqx those flagged 偏高, 阳性, 异常
                                    // or 偏低, which is counted only when yydm is 1.
                                    jy_sqd_jg tally = sqdjg.Find(t => t.jytm == y.jytm);
                                    if (tally == null)
                                    {
                                        // A new tally starts with all four counts at zero. jcyc is
                                        // copied from the header, not from the result that created
                                        // the tally.
                                        tally = new jy_sqd_jg();
                                        tally.djxm = 0;
                                        tally.jcxm = 0;
                                        tally.wcxm = 0;
                                        tally.gjqx = 0;
                                        tally.jytm = y.jytm;
                                        tally.jcyc = yhxx.jcyc;
                                        sqdjg.Add(tally);
                                    }
                                    // jcxm grows by one for each result that got this far, that
                                    // is, one with a value and with a matching configured item.
                                    tally.jcxm += 1;
                                    if (!string.IsNullOrEmpty(y.jg))
                                    {
                                        tally.wcxm += 1;
                                    }
                                    if(yydm==1)
                                    {
                                        // The four flag texts are compared exactly. Any other
                                        // bgqbz value, null included, adds nothing to gjqx.
                                        if(y.bgqbz=="偏高"||y.bgqbz=="阳性"||y.bgqbz=="异常"||y.bgqbz=="偏低")
                                        {
                                            tally.gjqx += 1;
                                        }
                                    }

                                });
                            }
                            catch (Exception ex)
                            {
                                // The unit-mismatch message reaches the caller unchanged through
                                // Message.
                                tran.Rollback();
                                // Because this catch returns, the outer catch never sees the same
                                // exception, and the transaction is rolled back only once.
                                or.State = OperationState.Error;
                                or.Message = ex.Message;
                                return or;
                            }
                            var sqdxms = db.jy_sqd_mxs.Where(t => t.jytm == yhxx.jytm).ToList();
                            // The summary step runs only when the temporary item table has rows
                            // for the header's tm. Otherwise only the result updates are
                            // committed.
                            var lisData = db.t_tempdjxms.Where(t => t.tm == yhxx.tm).ToList();
                            // With no temporary rows, no t_tjjd lookup, insert or update runs, and
                            // an existing summary for this tm stays as it was.
                            if (lisData.Count > 0)
                            {
                                lisData = lisData.Where(t =>
                                {
                                    if (t.jyzf == 1)
                                    {
                                        // The paired barcode is the two fields joined with no
                                        // separator. For example, jytm "A1" and ptm "02" give
                                        // "A102".
                                        var ptm = t.jytm + t.ptm;
                                        // This query runs once for each row with jyzf 1. It uses
                                        // that row's own date, instrument and specimen number
                                        // together with the joined barcode.
                                        var jieguo = db.jy_yssjs.Where(y => y.jyrq == t.jyrq && y.yqbh == t.yqbh && y.bbh == t.bbh && y.tm == ptm).ToList();
                                        i = -1;
                                        jieguo.ForEach(y =>
                                        {
                                            // Find searches the list as it was before filtering,
                                            // because lisData is reassigned only after ToList has
                                            // finished running this predicate.
                                            var pdjxm = lisData.Find(j => j.xmdm == y.xmbm);
                                            if (pdjxm == null)
                                            {
                                                if (!string.IsNullOrEmpty(y.jg))
                                                {
                                                    i = 0;
                                                }
                                                else
                                                {
                                                    if (i == -1)
                                                    {
                                                        // i moves from -1 to 2 only when an empty result
                                                        // comes before any filled one. A filled result found
                                                        // later still sets it to 0.
                                                        i = 2;
                                                    }
                                                }
                                            }
                                        });
                                        // Both 2 and 0 end as 0 after this step. i is therefore 0
                                        // when some paired result with a code missing from lisData
                                        // was seen, and -1 otherwise, for example when the query
                                        // returned nothing.
                                        if (i == 2)
                                        {
                                            i = 0;
                                        }
                                        if (i == 0)
                                        {
                                            return true;
                                        }
                                    }
                                    return true;
                                }).ToList();
                                // If zdjg starts as null, the first += gives just the appended
                                // text, because string concatenation treats null as empty.
                                var tjjd = new t_tjjd();
                                // One summary object is shared by all rows. Each row in a listed
                                // department overwrites ksbm, tm, reviewer and date, so the last
                                // such row decides which record is written, while findings from
                                // every row are appended to the same text.
                                lisData.ForEach(y =>
                                {
                                    
                                    // Rows whose department matches none of the cases add nothing
                                    // and change no field.
                                    switch(y.ksbm.ToString())
                                    {
                                        // Department 705 works by xmdm. Items 00005386 to 00005388
                                        // add a fixed phrase only when the result equals "1".
                                        case "705":
                                            tjjd.ksbm = 705;
                                            tjjd.tm = y.tm;
                                            tjjd.ksys = y.shysgh;
                                            tjjd.shrq = y.jyrq;
                                            // For this item the raw result text is appended
                                            // whatever its value. The other items add a fixed
                                            // phrase only for the result code compared.
                                            if (y.xmdm == "00005385")
                                            {
                                                // An empty result for this item still appends a
                                                // single space. That space counts as text, so the
                                                // fallback to 未见异常 below does not apply.
                                                tjjd.zdjg += y.jg + " ";
                                            }
                                            else if (y.xmdm == "00005386" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "铅过多症状 ";
                                            }
                                            else if (y.xmdm == "00005387" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "红细胞游离原卟啉过多 ";
                                            }
                                            else if (y.xmdm == "00005388" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "锌原卟啉过多 ";
                                            }
                                            break;
                                        // Department 502 compares every item with "1" except
                                        // 00005664, which must equal "2".
                                        case "502":
                                            tjjd.ksbm = 502;
                                            tjjd.tm = y.tm;
                                            tjjd.ksys = y.shysgh;
                                            tjjd.shrq = y.jyrq;
                                            // The else-if chain tests one xmdm per row, so each
                                            // row appends at most one phrase.
                                            if (y.xmdm == "00005432" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "超敏C-反应蛋白过高 ";
                                            }
                                            else if (y.xmdm == "00005664" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "糖化血红蛋白过高 ";
                                            }
                                            else if (y.xmdm == "00005433" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "25-羟基维生素D异常 ";
                                            }
                                            else if (y.xmdm == "00005434" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "维生素A异常 ";
                                            }
                                            else if (y.xmdm == "00005435" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "维生素E异常 ";
                                            }
                                            else if (y.xmdm == "00005436" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "镁过低 ";
                                            }
                                            else if (y.xmdm == "00005437" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "铁蛋白过高";
                                            }
                                            break;
                                        // Department 603 has no single compared value. Items
                                        // 00005674, 00005676, 00005684, 00005685, 00005686 and
                                        // 00005691 must equal "2", and its other items must equal
                                        // "1".
                                        case "603":
                                            tjjd.ksbm = 603;
                                            tjjd.tm = y.tm;
                                            tjjd.ksys = y.shysgh;
                                            tjjd.shrq = y.jyrq;
                                            if (y.xmdm == "00005667" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "结核性感染 ";
                                            }
                                            else if (y.xmdm == "00005668" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "麻疹病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005669" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "单纯疱疹病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005670" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "肺炎支原体IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005671" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "腺病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005672" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "流感病毒A型IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005673" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "流感病毒B型IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005674" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "副流感病毒I型IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005675" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "副流感病毒II型IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005676" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "副流感病毒III型IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005677" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "EB病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005678" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "巨细胞病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005679" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "肺炎衣原体IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005680" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "风疹病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005681" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "幽门螺旋杆菌IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005682" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "EB病毒VCA IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005683" && y.jg == "1")
                                            {
                                                // Items 00005678 and 00005683 append the same
                                                // phrase, so a row for either one gives identical
                                                // text.
                                                tjjd.zdjg += "巨细胞病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005684" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "EB病毒EBNA IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005685" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "丙型乙型肝炎病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005686" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "乙型肝炎病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005691" && y.jg == "2")
                                            {
                                                tjjd.zdjg += " EB病毒VCA IgM阳性 ";
                                            }
                                            break;
                                        // Department 323 compares every one of its items with "2".
                                        case "323":
                                            tjjd.ksbm = 323;
                                            tjjd.tm = y.tm;
                                            tjjd.ksys = y.shysgh;
                                            tjjd.shrq = y.jyrq;
                                            if (y.xmdm == "00005656" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV1型阳性 ";
                                            }
                                            else if (y.xmdm == "00005657" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV2型阳性 ";
                                            }
                                            else if (y.xmdm == "00005658" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV3型阳性 ";
                                            }
                                            else if (y.xmdm == "00005659" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV4型阳性 ";
                                            }
                                            else if (y.xmdm == "00005660" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV5型阳性 ";
                                            }
                                            else if (y.xmdm == "00005661" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV52型阳性 ";
                                            }
                                            else if (y.xmdm == "00005662" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV57型阳性 ";
                                            }
                                            else if (y.xmdm == "00005663" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV6型阳性 ";
                                            }
                                            else if (y.xmdm == "00005664" && y.jg == "2")
                                            {
                                                // Item 00005664 is also handled under 502, with the
                                                // same compared value and the same phrase. The row's
                                                // department code decides which summary record
                                                // receives it.
                                                tjjd.zdjg += "糖化血红蛋白过高 ";
                                            }
                                            break;
                                        // This department sets only the key fields and appends no
                                        // finding, so on its own it ends up as "未见异常".
                                        case "604":
                                            // ksys and shrq are not set in this case. They keep
                                            // the values from an earlier row of another listed
                                            // department, or stay unset when no such row came
                                            // first.
                                            tjjd.ksbm = 604;
                                            tjjd.tm = y.tm;
                                            break;
                                        // Department 709 checks three of the 603 items, 00005685,
                                        // 00005686 and 00005691, with the same compared values and
                                        // phrases.
                                        case "709":
                                            tjjd.ksbm = 709;
                                            tjjd.tm = y.tm;
                                            tjjd.ksys = y.shysgh;
                                            tjjd.shrq = y.jyrq;
                                            if (y.xmdm == "00005685" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "丙型乙型肝炎病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005686" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "乙型肝炎病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005691" && y.jg == "2")
                                            {
                                                tjjd.zdjg += " EB病毒VCA IgM阳性 ";
                                            }
                                            break;
                                    }
                                });
                                // An empty summary is stored as "未见异常", so the record always
                                // carries text.
                                if(string.IsNullOrEmpty(tjjd.zdjg))
                                {
                                    tjjd.zdjg = "未见异常";
                                }
                                // Upsert keyed by tm and ksbm together.
                                var jl = db.t_tjjds.FirstOrDefault(y => y.tm == tjjd.tm && y.ksbm == tjjd.ksbm);
                                // If no row belonged to a listed department, tm and ksbm were
                                // never assigned and still hold their defaults when this lookup
                                // runs.
                                if (jl == null)
                                {
                                    db.t_tjjds.Insert(tjjd);
                                }
                                else
                                {
                                    // This repeats the lookup that produced jl, with the same
                                    // filter. Only its zdjg is read.
                                    var jl1 = db.t_tjjds.FirstOrDefault(y => y.tm == tjjd.tm && y.ksbm == tjjd.ksbm);
                                    // A stored abnormal finding is never replaced by "未见异常", but a
                                    // new non-empty finding does replace it.
                                    if (jl1.zdjg != "未见异常")
                                    {
                                        if (tjjd.zdjg == "未见异常")
                                        {
                                            // Example: the stored text is 镁过低 and this run found
                                            // nothing, giving 未见异常. The stored 镁过低 replaces it
                                            // before the update.
                                            tjjd.zdjg = jl1.zdjg;
                                        }
                                    }
                                    
                                    // The new object is written, so reviewer and date come from
                                    // this run even when the old finding text is kept.
                                    db.t_tjjds.Update(tjjd);
                                }
                            }
                                // The commit runs after the summary step, or straight after the
                                // result loop when there are no temporary rows. An exception in
                                // the summary step skips the commit and reaches the outer catch,
                                // which rolls back.
                                tran.Commit();
                        }
                        else
                        {
                            //获取医器项目大类
                            var yqxms = db.jy_yiqi_xms.Where(t => t.yq == yhxx.yqbh).Select(t => new { jyxm = t.xmdm, cksx = t.cksx1, ckxx = t.ckxx1, dw = t.dw, xmmc = t.xmmc }).ToList();
                            //计算项目
                            var jsList = db.jy_yiqi_xm_calcs.Where(t => t.yq == yhxx.yqbh).Select(t => new { jyxm = t.jsxm, cksx = t.cksx1, ckxx = t.ckxx1, dw = t.dw, xmmc = t.xmmc }).ToList();
                            // As in the other branch, instrument items precede calculated items,
                            // so Find prefers an instrument item when codes collide.
                            yqxms = yqxms.Concat(jsList).ToList();
                            // This is the same shared value as in the other branch. Only the
                            // paired-row filter below reads and writes it.
                            int i = 0;
                            var sqdjg = new List<jy_sqd_jg>();
                            // As in the other branch, this catch covers only the result loop.
                            // Anything thrown later goes to the outer catch.
                            try
                            {


                              // Results are handled in jieguoList order, and the first throw ends
                              // the loop, so later results are left unstamped.
                              jieguoList.ForEach(y =>
                                {
                                    // Empty results and codes missing from both lists are skipped
                                    // without stamp or tally.
                                    if (string.IsNullOrEmpty(y.jg)) return;
                                    // The code is matched exactly and case-sensitively against the
                                    // merged configuration list.
                                    var yqxm = yqxms.Find(t => t.jyxm == y.xmbm);
                                    if (yqxm == null) return;
                                    // Exact, case-sensitive unit check against the configured
                                    // unit, applied only when one is set. A mismatch aborts and
                                    // rolls back the whole approval.
                                    if (!string.IsNullOrEmpty(yqxm.dw))
                                    {
                                        if (yqxm.dw != y.bldw)
                                        {
                                            // The message is the same as in the other branch and
                                            // names the result's own xmmc.
                                            throw new Exception("检验项目：" + y.xmmc + "的单位和质控设定的单位不一致，无法进行【审核检验】");
                                        }
                                    }
                                    if (yydm == 1)
                                    {
                                        // This runs one query per processed result and matches on
                                        // the result's own yydm field.
                                        var xmhz = db.xmhzs.FirstOrDefault(t => t.jcxmbm == y.xmbm && t.yqbh == y.yqbh && t.yydm == y.yydm);
                                        if (xmhz != null)
                                        {
                                            // Same rule as the other branch: lyzs when lyhzs <= 0
                                            // or when it is at most bcz + 1, otherwise xmhz.bgqbz.
                                            // Example: lyhzs 0 gives lyzs whatever bcz is.
                                            if (Convert.ToInt32(xmhz.lyhzs) != 0 && Convert.ToInt32(xmhz.lyhzs) <= Convert.ToInt32(xmhz.bcz + 1))
                                            {
                                                y.bgqbz = xmhz.lyzs;
                                            }
                                            else if (Convert.ToInt32(xmhz.lyhzs) <= 0)
                                            {
                                                // This covers lyhzs 0 and negative values of lyhzs.
                                                y.bgqbz = xmhz.lyzs;
                                            }
                                            else
                                            {
                                                // Example: lyhzs 3 with bcz 0 fails 3 <= 1 and is
                                                // positive, so the configured bgqbz is used.
                                                y.bgqbz = xmhz.bgqbz;
                                            }

                                        }
                                    }
                                    y.jyys = username;
                                    // Each result gets its own clock reading, and the next lines
                                    // copy it into yssj.
                                    y.jysj = DateTime.Now;
                                    y.yys = y.jyys;
                                    y.yssj = y.jysj;
                                    // These values come from cksx1 and ckxx1, because this branch
                                    // runs only when sex is 1.
                                    y.cksx = yqxm.cksx;
                                    y.ckxx = yqxm.ckxx;
                                    if (!string.IsNullOrEmpty(y.jg))
                                    {
                                        if (isNumeric(y.jg))
                                        {
                                            // The value is parsed with the current culture. A
                                            // throw here falls to the catch below and undoes the
                                            // whole approval.
                                            y.numjg = Convert.ToDouble(y.jg);
                                        }
                                    }
                                    // Each processed result is written on its own during the loop,
                                    // so a later exception relies on the rollback to undo it.
                                    db.jy_yssjs.Update(y);
                                    // Per-barcode tally, built the same way as in the other
                                    // branch.
                                    jy_sqd_jg tally = sqdjg.Find(t => t.jytm == y.jytm);
                                    // There is one tally per distinct result jytm, and jcyc comes
                                    // from the header.
                                    if (tally == null)
                                    {
                                        tally = new jy_sqd_jg();
                                        tally.djxm = 0;
                                        tally.jcxm = 0;
                                        tally.wcxm = 0;
                                        tally.gjqx = 0;
                                        tally.jytm = y.jytm;
                                        tally.jcyc = yhxx.jcyc;
                                        sqdjg.Add(tally);
                                    }
                                    // This counts each result that passed both the empty-value
                                    // check and the configuration check.
                                    tally.jcxm += 1;
                                    if (!string.IsNullOrEmpty(y.jg))
                                    {
                                        tally.wcxm += 1;
                                    }
                                    if (yydm == 1)
                                    {
                                        // Only these four exact texts count toward gjqx.
                                        if (y.bgqbz == "偏高" || y.bgqbz == "阳性" || y.bgqbz == "异常" || y.bgqbz == "偏低")
                                        {
                                            tally.gjqx += 1;
                                        }
                                    }

                                });
                            }
                            catch (Exception ex)
                            {
                                // Returning here keeps the outer catch from rolling back a second
                                // time.
                                tran.Rollback();
                                or.State = OperationState.Error;
                                or.Message = ex.Message;
                                return or;
                            }
                            var sqdxms = db.jy_sqd_mxs.Where(t => t.jytm == yhxx.jytm).ToList();
                            // Without rows for the header's tm, the summary step is skipped, and
                            // only the header and result updates are committed.
                            var lisData = db.t_tempdjxms.Where(t => t.tm == yhxx.tm).ToList();
                            if (lisData.Count > 0)
                            {
                                lisData = lisData.Where(t =>
                                {
                                    if (t.jyzf == 1)
                                    {
                                        // Paired barcode formed by plain concatenation of jytm and
                                        // ptm.
                                        var ptm = t.jytm + t.ptm;
                                        // This runs one query per jyzf 1 row, using that row's
                                        // date, instrument and specimen number with the joined
                                        // barcode.
                                        var jieguo = db.jy_yssjs.Where(y => y.jyrq == t.jyrq && y.yqbh == t.yqbh && y.bbh == t.bbh && y.tm == ptm).ToList();
                                        i = -1;
                                        jieguo.ForEach(y =>
                                        {
                                            // The search uses lisData as it was before the
                                            // filtered list is assigned back.
                                            var pdjxm = lisData.Find(j => j.xmdm == y.xmbm);
                                            if (pdjxm == null)
                                            {
                                                if (!string.IsNullOrEmpty(y.jg))
                                                {
                                                    i = 0;
                                                }
                                                else
                                                {
                                                    if (i == -1)
                                                    {
                                                        i = 2;
                                                    }
                                                }
                                            }
                                        });
                                        // After this step, i is 0 when some paired result whose
                                        // code is missing from lisData was seen, and -1 otherwise.
                                        if (i == 2)
                                        {
                                            i = 0;
                                        }
                                        if (i == 0)
                                        {
                                            return true;
                                        }
                                    }
                                    return true;
                                }).ToList();
                                // The summary object is built from scratch on each call. Nothing
                                // is loaded into it from an existing t_tjjd row, apart from the
                                // zdjg that may be copied over further down.
                                var tjjd = new t_tjjd();
                                // All rows feed one summary. The last row in a listed department
                                // sets the key, and findings accumulate across rows.
                                lisData.ForEach(y =>
                                {

                                    // The department code is turned into text, so the cases match
                                    // the literal strings below.
                                    switch (y.ksbm.ToString())
                                    {
                                        // The 705 rules are the same as in the other branch. An
                                        // empty result for 00005385 still appends a space, and
                                        // that space keeps zdjg non-empty.
                                        case "705":
                                            tjjd.ksbm = 705;
                                            tjjd.tm = y.tm;
                                            tjjd.ksys = y.shysgh;
                                            tjjd.shrq = y.jyrq;
                                            if (y.xmdm == "00005385")
                                            {
                                                tjjd.zdjg += y.jg + " ";
                                            }
                                            else if (y.xmdm == "00005386" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "铅过多症状 ";
                                            }
                                            else if (y.xmdm == "00005387" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "红细胞游离原卟啉过多 ";
                                            }
                                            else if (y.xmdm == "00005388" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "锌原卟啉过多 ";
                                            }
                                            break;
                                        // Department 502 compares its items with "1", except
                                        // 00005664, which is compared with "2".
                                        case "502":
                                            tjjd.ksbm = 502;
                                            tjjd.tm = y.tm;
                                            tjjd.ksys = y.shysgh;
                                            tjjd.shrq = y.jyrq;
                                            if (y.xmdm == "00005432" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "超敏C-反应蛋白过高 ";
                                            }
                                            else if (y.xmdm == "00005664" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "糖化血红蛋白过高 ";
                                            }
                                            else if (y.xmdm == "00005433" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "25-羟基维生素D异常 ";
                                            }
                                            else if (y.xmdm == "00005434" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "维生素A异常 ";
                                            }
                                            else if (y.xmdm == "00005435" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "维生素E异常 ";
                                            }
                                            else if (y.xmdm == "00005436" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "镁过低 ";
                                            }
                                            else if (y.xmdm == "00005437" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "铁蛋白过高";
                                            }
                                            break;
                                        // Department 603 uses "2" for 00005674, 00005676,
                                        // 00005684, 00005685, 00005686 and 00005691, and "1" for
                                        // its other items.
                                        case "603":
                                            tjjd.ksbm = 603;
                                            tjjd.tm = y.tm;
                                            tjjd.ksys = y.shysgh;
                                            tjjd.shrq = y.jyrq;
                                            if (y.xmdm == "00005667" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "结核性感染 ";
                                            }
                                            else if (y.xmdm == "00005668" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "麻疹病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005669" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "单纯疱疹病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005670" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "肺炎支原体IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005671" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "腺病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005672" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "流感病毒A型IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005673" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "流感病毒B型IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005674" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "副流感病毒I型IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005675" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "副流感病毒II型IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005676" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "副流感病毒III型IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005677" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "EB病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005678" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "巨细胞病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005679" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "肺炎衣原体IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005680" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "风疹病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005681" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "幽门螺旋杆菌IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005682" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "EB病毒VCA IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005683" && y.jg == "1")
                                            {
                                                tjjd.zdjg += "巨细胞病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005684" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "EB病毒EBNA IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005685" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "丙型乙型肝炎病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005686" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "乙型肝炎病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005691" && y.jg == "2")
                                            {
                                                tjjd.zdjg += " EB病毒VCA IgM阳性 ";
                                            }
                                            break;
                                        // Every 323 item is compared with "2", and 00005664 is
                                        // also handled under 502.
                                        case "323":
                                            tjjd.ksbm = 323;
                                            tjjd.tm = y.tm;
                                            tjjd.ksys = y.shysgh;
                                            tjjd.shrq = y.jyrq;
                                            if (y.xmdm == "00005656" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV1型阳性 ";
                                            }
                                            else if (y.xmdm == "00005657" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV2型阳性 ";
                                            }
                                            else if (y.xmdm == "00005658" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV3型阳性 ";
                                            }
                                            else if (y.xmdm == "00005659" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV4型阳性 ";
                                            }
                                            else if (y.xmdm == "00005660" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV5型阳性 ";
                                            }
                                            else if (y.xmdm == "00005661" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV52型阳性 ";
                                            }
                                            else if (y.xmdm == "00005662" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV57型阳性 ";
                                            }
                                            else if (y.xmdm == "00005663" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "HPV6型阳性 ";
                                            }
                                            else if (y.xmdm == "00005664" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "糖化血红蛋白过高 ";
                                            }
                                            break;
                                        // Only ksbm and tm change here. ksys and shrq carry over
                                        // from any earlier listed row.
                                        case "604":
                                            tjjd.ksbm = 604;
                                            tjjd.tm = y.tm;
                                            break;
                                        // Department 709 repeats three of the 603 items, with the
                                        // same compared values and phrases.
                                        case "709":
                                            tjjd.ksbm = 709;
                                            tjjd.tm = y.tm;
                                            tjjd.ksys = y.shysgh;
                                            tjjd.shrq = y.jyrq;
                                            if (y.xmdm == "00005685" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "丙型乙型肝炎病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005686" && y.jg == "2")
                                            {
                                                tjjd.zdjg += "乙型肝炎病毒IgM阳性 ";
                                            }
                                            else if (y.xmdm == "00005691" && y.jg == "2")
                                            {
                                                tjjd.zdjg += " EB病毒VCA IgM阳性 ";
                                            }
                                            break;
                                    }
                                });
                                // A zdjg that holds only spaces is not empty, so it is stored as
                                // it is instead of being replaced by 未见异常.
                                if (string.IsNullOrEmpty(tjjd.zdjg))
                                {
                                    tjjd.zdjg = "未见异常";
                                }
                                // Looks up the existing summary by tm and ksbm to choose between
                                // insert and update.
                                var jl = db.t_tjjds.FirstOrDefault(y => y.tm == tjjd.tm && y.ksbm == tjjd.ksbm);
                                // The summary is inserted when no row has this tm and ksbm pair.
                                if (jl == null)
                                {
                                    db.t_tjjds.Insert(tjjd);
                                }
                                else
                                {
                                    // This is a second lookup with the same filter as jl, and only
                                    // its zdjg is used.
                                    var jl1 = db.t_tjjds.FirstOrDefault(y => y.tm == tjjd.tm && y.ksbm == tjjd.ksbm);
                                    // An existing abnormal finding survives when this run found
                                    // nothing, so re-approving a normal sample does not clear it.
                                    if (jl1.zdjg != "未见异常")
                                    {
                                        if (tjjd.zdjg == "未见异常")
                                        {
                                            // Example: the stored text is 结核性感染 and a run with no
                                            // findings keeps 结核性感染, while a run with a new finding
                                            // would replace it.
                                            tjjd.zdjg = jl1.zdjg;
                                        }
                                    }

                                    // The object written is the newly built one, so the department
                                    // code, reviewer and date all come from this call's temporary
                                    // rows.
                                    db.t_tjjds.Update(tjjd);
                                }
                            }
                            // This is the commit for the sex 1 branch. It sits after the summary
                            // step, as in the other branch.
                            tran.Commit();
                        }
                        // Success is reported only after the commit in either branch has run.
                        or.State = OperationState.Success;
                        or.Message = "上传成功！";
                        return or;
                    }
                    catch(Exception e)
                    {
                        // Any other exception ends here: the transaction is rolled back and its
                        // message is returned as an Error result.
                        tran.Rollback();
                        // Exceptions from the header lookup, the raw query or the summary upsert
                        // land here. Failures inside the result loop were already handled by its
                        // inner catch and never reach this point.
                        or.State = OperationState.Error;
                        or.Message = e.Message;
                        return or;
                    }
                }
        }
    }
}
