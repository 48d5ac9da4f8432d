/*
 * Reads and writes diagnosis data through DbEntities: diagnosis lookups in t_jbks, per-barcode
 * department diagnoses in t_jbtj, conclusions in t_jbtj1 and summary records in t_hzfx. Each
 * method opens its own DbEntities, and the write methods run inside a transaction from
 * db.DataAccessor that is committed only after every step succeeds. Outcomes go back through
 * OperationResult: State 1 on success, 2 when an exception is caught, and 0 when Insert cannot
 * find the barcode. Insert also moves the barcode's individual or group record to the print or
 * audit status, and may start a background report upload after the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;
using System.Linq.Expressions;
using Newtonsoft.Json;
using EAS.Data;
using RENRABEX.Data;
using System.Threading;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using EAS.Services;
using EAS.Data.Access;
using EAS.Data.Linq;

namespace RENRABEX.BLL
{
    public partial class ZongJianBll : IZongJian
    {
         #region 查询检验因素
        /// <summary>
        /// 返回JSON对象
        /// </summary>
        /// <param name="arrays">检验因素编码数组</param>
        /// <returns></returns>
        public string GetJbkByJbbmToStr(int[] arrays)
        {
            // An empty array returns an empty string rather than the JSON text "[]", so callers
            // must handle both forms; a null array throws here.
            if (arrays.Count() == 0)
            {
                return "";
            }
            using (DbEntities db = new DbEntities())
            {
                // Keeps only rows whose jbbm is one of the requested codes and whose txnr is not
                // the empty string.
                var datas = from j in db.t_jbks
                            where
                              arrays.Contains(j.jbbm) && j.txnr != ""
                            select j;

                // ToList runs the query while db is still open, and the result is serialized as a
                // JSON array of t_jbk objects.
                return JsonConvert.SerializeObject(datas.ToList<t_jbk>());
            }
        }
         #endregion
         #region  方法注释：查询检验因素。

        /// <summary>
        /// 方法注释：查询检验因素
        /// </summary>
        /// <param name="zjm">助记码</param>
        /// <returns>返回J诊断库数据集合</returns>
        public List<t_jbk> SelectJbk(string zjm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Matches zjm as a substring of jbmc, the name column, not as an exact code.
                var datas = from j in db.t_jbks
                            where j.jbmc.Contains(zjm)
                            select j;
                // The list is built before db is disposed, so callers get plain objects with no
                // open query.
                return datas.ToList<t_jbk>();
            }
        }
         #endregion
        #region  方法注释：删除个人结果诊断。

        /// <summary>
        /// 方法注释：删除个人结果诊断
        /// </summary>
        /// <param name="tm">条码</param>
        /// <param name="ksbm">科室编码</param>
        /// <returns>返回操作成功或失败</returns>
        public RENRABEX.Data.OperationResult DeletJbtj(int tm,int ksbm)
        {
            OperationResult opResult = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction trans = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        // Here the department is matched through fddm, so only this barcode's
                        // diagnoses for department ksbm are removed.
                        List<t_jbtj> ksjbtj = db.t_jbtjs.Where(j => j.tm == tm && j.fddm==ksbm).ToList<t_jbtj>();
                        foreach (t_jbtj j in ksjbtj)
                        {
                            db.t_jbtjs.Delete(j);//删除
                        }
                        // The commit comes only after every delete has succeeded; an exception
                        // skips it and no partial delete is committed.
                        trans.Commit();
                        opResult.State = 1;
                        opResult.Message = "结果诊断删除完毕!";
                    }
                    catch (Exception)
                    {
                        // The exception itself is discarded; callers see only State 2 and a
                        // generic message.
                        opResult.State = 2;
                        opResult.Message = "抱歉！请与管理员联系！";
                    }
                }
                return opResult;
            }
        }
        /// <summary>
        /// 方法注释：返回个人结果诊断
        /// </summary>
        /// <param name="tm">条码</param>
        /// <param name="ksbm">科室编码</param>
        /// <returns>返回以逗号分隔的诊断编码</returns>
        public string fanhuiJbtj(int tm, int ksbm)
        {
            // Each code is followed by a comma, so codes 12 and 40 give "12,40," with a trailing
            // comma, and no rows give "".
            string brqAll = "";
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction trans = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        List<t_jbtj> ksjbtj = db.t_jbtjs.Where(j => j.tm == tm && j.fddm == ksbm).ToList<t_jbtj>();
                        if (ksjbtj.Count != 0)
                        {
                            foreach (t_jbtj j in ksjbtj)
                            {
                                brqAll = brqAll + j.jbbm.ToString()+",";
                            }
                        }
                        else
                        {
                            brqAll = "";
                        }
                    }
                    catch (Exception)
                    {
                        // Unlike the other methods here, errors are rethrown to the caller instead
                        // of being turned into an OperationResult.
                        throw;
                    }
                }
                return brqAll;
            }
        }
        #endregion
        #region  方法注释：增加/修改科室结果诊断、科室结论。
        /// <summary>
        /// 方法注释：增加/修改科室结果诊断、科室结论
        /// </summary>
        /// <param name="tm">条码</param>
        /// <param name="jcxmbm">检查项目编码</param>
        /// <param name="jbtj">科室结果诊断</param>
        /// <param name="jbtj1">科室结论</param>
        /// <returns>返回操作成功或失败</returns>
        public RENRABEX.Data.OperationResult JgGengXin(int tm, int jcxmbm, List<t_jbtj> jbtj, List<t_jbtj1> jbtj1)
        {
            OperationResult opResult = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction trans = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        // Existing rows are found by upflag matching jcxmbm, not by fddm as in
                        // DeletJbtj, and all of them are removed before the supplied list is
                        // inserted. The net effect is to replace that item's diagnoses for the
                        // barcode.
                        List<t_jbtj> ksjbtj = db.t_jbtjs.Where(j => j.tm == tm && j.upflag == jcxmbm).ToList<t_jbtj>();
                        foreach (t_jbtj j in ksjbtj)
                        {
                            db.t_jbtjs.Delete(j);//删除
                        }
                        foreach (t_jbtj j2 in jbtj)
                        {
                            // Rows are inserted exactly as given; nothing checks that their tm or
                            // upflag match the arguments.
                            db.t_jbtjs.Insert(j2);//插入
                        }
                        // A null jbtj1 throws here and ends up as State 2, with the earlier
                        // deletes and inserts left uncommitted.
                        if (jbtj1.Count != 0)
                        {
                            foreach (t_jbtj1 jb1 in jbtj1)
                            {
                                // A conclusion is inserted only if this barcode has no t_jbtj1
                                // row with the same jbbm yet. Duplicates of an existing jbbm are
                                // skipped silently.
                                var zd= db.t_jbtj1s.Where(j1 => j1.tm == jb1.tm && j1.jbbm == jb1.jbbm);
                                if (!zd.Any())
                                {
                                    db.t_jbtj1s.Insert(jb1);
                                }
                            }
                        }
                        trans.Commit();
                        opResult.State = 1;
                        opResult.Message = "科室结果诊断更新完毕!";
                    }
                    catch (Exception)
                    {
                        opResult.State = 2;
                        opResult.Message = "抱歉！请与管理员联系！";
                    }
                }
                return opResult;
            }
        }
        #endregion
        #region  方法注释：删除汇总分析记录。
        /// <summary>
        /// 方法注释：删除汇总分析
        /// </summary>
        /// <param name="h">汇总分析实体</param>
        /// <returns>返回操作成功或失败</returns>
        public RENRABEX.Data.OperationResult Delete(t_hzfx h)
        {
            OperationResult opResult = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction trans = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        // h is deleted only if some t_hzfx row has its barcode, while the t_jbtj1
                        // conclusions for that barcode are removed in every case.
                        if (db.t_hzfxs.Where(t => t.tm == h.tm).Any())
                        {
                            db.t_hzfxs.Delete(h);
                        }
                        var jbtj = db.t_jbtj1s.Where(j => j.tm == h.tm).ToList(); 
                        foreach(t_jbtj1 j in jbtj)
                        {
                           db.t_jbtj1s.Delete(j);//删除
                        }
                        trans.Commit();
                        opResult.State = 1;
                        opResult.Message = "该体检人汇总分析完成!";
                    }
                    catch (Exception)
                    {
                        opResult.State = 2;
                        opResult.Message = "抱歉！此次汇总分析失败，请与管理员联系！";
                    }
                }
                return opResult;
            }
        }
        #endregion
        #region  方法注释：新增汇总分析记录。
        /// <summary>
        /// 方法注释：新增汇总分析记录
        /// </summary>
        /// <param name="h">汇总分析实体</param>
        /// <param name="jbtj">结论集合</param>
        /// <param name="tmh">条码号</param>
        /// <param name="finish">是否直接进入打印流程</param>
        /// <returns>返回操作成功或失败</returns>
        public RENRABEX.Data.OperationResult Insert(t_hzfx h, List<t_jbtj1> jbtj,string tmh, bool finish)
        {
            OperationResult opResult = new OperationResult();
            
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction trans = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        //插入汇总分析表
                        int itm = int.Parse(tmh.Trim());
                        // tmh was parsed just above, so a non-numeric barcode throws before
                        // anything is inserted and yields State 2.
                        db.t_hzfxs.Insert(h);
                        // Conclusions are inserted without the duplicate-jbbm check that JgGengXin
                        // performs.
                        foreach (t_jbtj1 jb in jbtj)
                        {
                            db.t_jbtj1s.Insert(jb);
                        }
                        //在总检时修改团检个检表里的打印日期，同时条码状态置为打印(6)或审核(10)
                        short tmzt = 0;
                        int htlx = 0;
                        // Both tables are queried; when both hold the barcode, the individual
                        // record in t_grgzbs wins and the group record is left untouched.
                        t_grgzb gjxx = db.t_grgzbs.FirstOrDefault(g => g.tm == itm);
                        t_ttgzb tjxx = db.t_ttgzbs.FirstOrDefault(t => t.tm == itm);
                        if (gjxx != null)
                        {
                            // htlx takes the record's fddm and later decides whether the finished
                            // report may be uploaded.
                            htlx = gjxx.fddm;
                            // Both branches reset dyrq to 1900-01-01; finish only picks the
                            // status, 6 for print or 10 for audit.
                            if (finish)
                            {
                                //个检修改打印日期，让条码直接进入打印队列
                                gjxx.dyrq = new DateTime(1900, 1, 1);
                                // A status of -2 is kept as is, so such a barcode changes only its
                                // date.
                                if (gjxx.tmztz != -2)
                                {
                                    gjxx.tmztz = 6;//对团个检记录表的状态
                                }
                                db.t_grgzbs.Update(gjxx);
                            }
                            else
                            {
                                gjxx.dyrq = new DateTime(1900, 1, 1);
                                if (gjxx.tmztz != -2)
                                {
                                    gjxx.tmztz = 10;//对团个检记录表的状态
                                }
                                db.t_grgzbs.Update(gjxx);
                            }
                        }
                        else if (tjxx != null)
                        {
                            // Same logic as the individual branch, applied to the group record.
                            htlx = tjxx.fddm;
                            if (finish)
                            {
                                //团检修改打印日期，让条码直接进入打印队列
                                tjxx.dyrq = new DateTime(1900, 1, 1);
                                if (tjxx.tmztz != -2)
                                {
                                    tjxx.tmztz = 6;//对团个检记录表的状态
                                }
                                db.t_ttgzbs.Update(tjxx);
                            }
                            else
                            {
                                tjxx.dyrq = new DateTime(1900, 1, 1);
                                if (tjxx.tmztz != -2)
                                {
                                    tjxx.tmztz = 10;//对团个检记录表的状态
                                }
                                db.t_ttgzbs.Update(tjxx);
                            }
                        }
                        else
                        {
                            // The barcode exists in neither table: the transaction is rolled back
                            // so the summary and conclusion inserts are not committed, and the
                            // method returns State 0.
                            trans.Rollback();
                            opResult.State = 0;
                            opResult.Message = "在团检记录和个检记录里都找不到当前条码";
                            return opResult;
                        }
                        // The status updates and the summary inserts are committed together,
                        // before any upload is started.
                        trans.Commit();
                        opResult.State = 1;
                        // The message depends only on finish and htlx == 1. A finished group
                        // record whose fddm is not 1 therefore reports the audit message, even
                        // though its tmztz was set to 6.
                        if (finish && htlx == 1)//如果是个检体检人，则在报告都完成后上传报告
                        {
                            if (h.fddm == 1)
                            {
                                //发送报告PDF 
                                String IsUploadReport = System.Configuration.ConfigurationManager.AppSettings["UploadReport"];
                                // The setting must be exactly the lowercase string "true"; a
                                // missing key reads as null and skips the upload.
                                if (IsUploadReport == "true")
                                {
                                    
                                        // The upload runs on its own thread, started only after
                                        // the commit, with the untrimmed tmh string as its
                                        // argument. This method returns without waiting for it.
                                        var uploadStart = new ParameterizedThreadStart(UploadReport);
                                        var thread = new Thread(uploadStart);
                                        thread.Start(tmh);
                                    
                                }
                            }    
                            opResult.Message = "现在进入打印流程！";
                        }
                        else
                        {
                            opResult.Message = "现在进入审核流程！";
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception after the commit, such as a failure to start the thread,
                        // still reports State 2 although the data is already saved. The stack
                        // trace is appended to the user message.
                        opResult.State = 2;
                        opResult.Message = "抱歉！此次汇总分析失败，请与管理员联系！"+e.StackTrace;
                    }
                }
                return opResult;
            }
        }
        #endregion



        #region 根据体检大项编码获取名称
        /// <summary>
        /// 根据体检大项编码获取名称
        /// </summary>
        /// <param name="gzb">编码类型：1为体检大项编码,2为合同分组编码</param>
        /// <param name="tcbm">编码</param>
        /// <returns>体检大项名称</returns>
        public string GetTcByTcbm(int gzb, string tcbm)
        {
            using (DbEntities db = new DbEntities())
            {
                string ls_sql = "";
                string tcmc = "";
                ParameterCollection parameters = new ParameterCollection();
                // A null code is sent as the empty string, so the query runs instead of failing on
                // a null parameter.
                parameters.Add("@tcbm", tcbm ?? "");
                // gzb 1 looks up the item code directly, and gzb 2 treats tcbm as a contract group
                // code resolved through t_htfzb. Any other value leaves ls_sql empty.
                if (gzb == 1)
                {
                    ls_sql = "select * from t_tc where tcbm = @tcbm";
                }
                if (gzb == 2)
                {
                    ls_sql = "select * from t_tc where tcbm in (select tcbm from t_htfzb where htfzbm = @tcbm)";
                }
                DataTable dt = db.DataAccessor.QueryDataTable(ls_sql, parameters);
                if (dt.Rows.Count != 0)
                {
                    // Only the first row's tcmc is returned; a group code that maps to several
                    // items yields just one name, in whatever order the database returns them.
                    tcmc = dt.Rows[0]["tcmc"].ToString();
                }
                else
                {
                    tcmc = "";
                }
                return tcmc;
            }
        }
        #endregion

    }

}
