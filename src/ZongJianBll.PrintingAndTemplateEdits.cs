/*
 * Serves reporting, print-status and template-maintenance calls, and each method opens and
 * disposes its own DbEntities, so no database context is shared between calls. GetMrwsxm joins
 * temporary item records to combined items and then to the team and individual tables, merging
 * both into one JSON array. UpdateTmztzInDywc stamps a barcode's record as printed, moves status 6
 * to 7 and may start a background upload thread. The other methods read records by ID, run raw SQL
 * into DataTables, or update and delete template entities, reporting the outcome through
 * OperationResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Services;
using EAS.Data.Access;
using RENRABEX.Entities;
using Newtonsoft.Json;
using RENRABEX.Data;
using System.Threading;
using System.Configuration;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Channels;
using EAS.Data.Linq;

namespace RENRABEX.BLL
{
    public partial class ZongJianBll : IZongJian
    {
        /// <summary>
        /// 每日未上项目
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <returns></returns>
        public string GetMrwsxm(object dt1, object dt2)
        {
            // dt1 and dt2 reach djrq.CompareTo as objects, so the range is inclusive at both ends
            // and depends on how djrq compares with the values passed in.
            using (DbEntities edc = new DbEntities())
            {
                // Each temporary item row is joined to its combined item by zhbm, and only
                // combined items with wsbj equal to 1 are kept; wsjg is carried along for the
                // output.
                var wsxms = edc.t_tempdjxms.Where(t => t.djrq.CompareTo(dt1) >= 0 && t.djrq.CompareTo(dt2) <= 0)//当属于时间范围内
                            .Join(edc.t_zhxms, t => t.zhbm, z => z.zhbm, (t, z) => new
                            {
                                t.tm,
                                t.djrq,
                                z.zhmc,
                                ztz = t.ztz,
                                z.wsbj,
                                z.wsjg,
                            })
                            .Where(t => t.wsbj == 1);//并且组合项目属于未上项目
                // Rows are matched to the team table by barcode, and the table's sex1 value is
                // exposed as xb.
                var ttWsxms = wsxms.Join(edc.t_ttgzbs,
                    t => t.tm, p => p.tm,
                    (t, p) => new
                    {
                        t.tm,
                        t.djrq,
                        p.xm,
                        wsxm = t.zhmc,
                        xb = p.sex1, //性别
                        nl = p.nl,  //年龄
                        ztz = t.ztz,
                        t.wsjg
                    }).OrderBy(t => t.tm);//按条码排序，目的是预览预览界面按条码编排后的排序

                // This is the same filtered query as ttWsxms, joined to the individual table. A tm
                // that exists in both tables shows up once in each part.
                var grWsxms = wsxms.Join(edc.t_grgzbs, t => t.tm, p => p.tm,
                    (t, p) => new
                    {
                        t.tm,
                        t.djrq,
                        p.xm,
                        wsxm = t.zhmc,
                        xb = p.sex1,
                        nl = p.nl,
                        ztz = t.ztz,
                        t.wsjg
                    }).OrderBy(t => t.tm);//按条码排序，目的是预览预览界面按条码编排后的排序

                // ToArray runs each query here, while the context is still open, so the database
                // is queried twice.
                Array a1 = ttWsxms.ToArray();
                Array a2 = grWsxms.ToArray();

                // Team rows come first and individual rows follow, each sorted by tm on its own,
                // so the whole array is not sorted. With 3 team rows and 2 individual rows the
                // length is 5 and the individual rows start at index 3.
                var mergeArray = Array.CreateInstance(typeof(object), a1.Length + a2.Length);
                a1.CopyTo(mergeArray, 0);
                a2.CopyTo(mergeArray, a1.Length);
                // Each element serializes with the property names tm, djrq, xm, wsxm, xb, nl, ztz
                // and wsjg; when nothing matches, the result is an empty JSON array.
                return JsonConvert.SerializeObject(mergeArray);
            }
        }

        public FamiliarDiagnose GetFDById(int id)
        {
            using (DbEntities db = new DbEntities())
            {
                var result = db.FamiliarDiagnoses.Where(f => f.ID == id);
                FamiliarDiagnose model = null;
                // Any and then First query the database twice; the method returns null when no row
                // has this ID.
                if (result.Any()) model = result.First();
                return model;
            }
        }

        public Advice GetADById(int id)
        {
            using (DbEntities db = new DbEntities())
            {
                var result = db.Advices.Where(f => f.ID == id);
                Advice model = null;
                // Same pattern as GetFDById: two queries, and null when the ID is not found.
                if (result.Any()) model = result.First();
                return model;
            }
        }

        public OperationResult UpdateTmztzInDywc(string tmh,string printczy)
        {
            OperationResult result = new OperationResult();
            // yys is only set in the team branch, from the contract's value, and decides whether a
            // team report is uploaded.
            short yys = 0;
            int fddm = 0;//记录某科室打印实验室报告后系统提示给某科室检查者已经试验室报告可看的发布代码
            using (DbEntities edc = new DbEntities())
            {
                // A tmh that is not an integer throws during parsing and ends up in the catch with
                // State 2, like any database failure.
                try
                {
                    //需要考虑条码重复性以及检查和个检两张表
                    var itm = int.Parse(tmh.Trim());
                    // Both tables are searched, but when the barcode exists in both, only the
                    // individual record is changed.
                    t_grgzb grg = edc.t_grgzbs.FirstOrDefault(t => t.tm == itm);
                    t_ttgzb ttg = edc.t_ttgzbs.FirstOrDefault(t => t.tm == itm);
                    //无论是编辑预览打印还是直接打印，打印报告代表此条记录已经检查完毕！
                    if (grg != null)
                    {
                        grg.dyrq = DateTime.Now;
                        fddm = grg.fddm;
                        // Only status 6 moves to 7; a record with any other status still gets its
                        // print date and printer written.
                        if (grg.tmztz == 6)
                        {
                            grg.tmztz = 7;
                            //用于提交报告
                            if (ConfigurationManager.AppSettings["UploadReport"] == "true")
                            {
                                // The upload gets the original tmh string, untrimmed, on its own
                                // thread. It is started before the record is written back and is
                                // not waited on, so its outcome never changes the result. The
                                // setting must equal "true" exactly, and a missing key means no
                                // upload.
                                ParameterizedThreadStart uploadStart = new ParameterizedThreadStart(UploadReport);
                                Thread thread = new Thread(uploadStart);
                                thread.Start(tmh);
                            }
                        }
                        grg.printczy = printczy;
                        edc.t_grgzbs.Update(grg);
                    }
                    else if (ttg != null)
                    {
                        ttg.dyrq = DateTime.Now;
                        fddm = ttg.fddm;
                        if (ttg.tmztz == 6)
                        {
                            ttg.tmztz = 7;
                            // A team report is only uploaded when GetzcyyByHtbm returns a nonzero
                            // value for the record's contract code.
                            yys = GetzcyyByHtbm(ttg.htbm);
                            if (yys != 0)
                            {
                                //用于提交报告
                                if (ConfigurationManager.AppSettings["UploadReport"] == "true")
                                {
                                    ParameterizedThreadStart uploadStart = new ParameterizedThreadStart(UploadReport);
                                    Thread thread = new Thread(uploadStart);
                                    thread.Start(tmh);
                                }
                            }
                        }
                        ttg.printczy = printczy;
                        edc.t_ttgzbs.Update(ttg);
                    }
                    else
                    {
                        // State 0 means neither table has the barcode; nothing is written.
                        result.State = 0;
                        result.Message = "在团检记录和个检记录里都找不到当前条码";
                        return result;
                    }
                    // State 1 is success and State 2 is an exception, so callers can tell all
                    // three cases apart.
                    result.State = 1;
                    result.Message = "打印完成！";
                }
                catch (Exception e1)
                {
                    result.State = 2;
                    result.Message = "抱歉！此次报告打印失败，请与管理员联系！";
                }
                return result;
            }
        }

        public OperationResult UpdatePrintDjd(int tmh, string printczy)
        {
            OperationResult result = new OperationResult();
            using (DbEntities edc = new DbEntities())
            {
                try
                {
                    // Only the team table is checked, and State 1 is returned even when no record
                    // has this barcode.
                    t_ttgzb ttg = edc.t_ttgzbs.FirstOrDefault(t => t.tm == tmh);
                    if (ttg != null)
                    {
                        ttg.dyrq = DateTime.Now;
                        ttg.printczy = printczy;
                        edc.t_ttgzbs.Update(ttg);
                    }
                    result.State = 1;
                    result.Message = "打印完成！";
                }
                catch (Exception e1)
                {
                    result.State = 2;
                    result.Message = "抱歉！此次报告打印失败，请与管理员联系！";
                }
                return result;
            }
        }

        //传入体检编号获取分析
        public string gethzfxbytm1(string text)
        {
            using (DbEntities db = new DbEntities())
            {
                int tm = 0;
                // If the text does not parse, tm stays 0 and the lookup runs with barcode 0; an
                // empty string comes back whenever no analysis row is found.
                int.TryParse(text, out tm);
                var result = db.t_hzfxs.FirstOrDefault(t => t.tm == tm);
                if (result == null) return "";
                return result.fx;
            }
        }

        public DataTable getAllMoban(int jcxmbm)
        {
            using (DbEntities edc = new DbEntities())
            {
                // The item code is an int, so only digits are concatenated into the SQL. The
                // filter on t_jcxm.lx = 2 drops template rows that have no matching item, even
                // though the join is a LEFT JOIN. The Chinese aliases become the DataTable column
                // names that callers read, and rows come out ordered by ShowIndex.
                string sql = @"SELECT itemindexresulttemplet.ID as 描述ID, t_jcxm.jcxmmc as 指标, ItemIndexResultTemplet.Description as 描述, FamiliarDiagnose.Name as 诊断, FamiliarDiagnose.Content as 诊断描述,Advice.Name as 建议模板名称, Advice.Description as 建议模板描述, IllnessSort.Name as 疾病分类, ItemIndexResultTemplet.ShowIndex as 显示顺序,FamiliarDiagnose.ID as 诊断ID, Advice.ID as 建议ID,t_jcxm.jcxmbm as 项目ID,ItemIndexResultTemplet.DefaultSelected as 默认选中,FamiliarDiagnose.py as 简拼,FamiliarDiagnose.R1 as 疾病编码  From itemindexresulttemplet LEFT JOIN t_jcxm ON  ItemIndexResultTemplet.ItemIndexID=t_jcxm.jcxmbm LEFT JOIN FamiliarDiagnose ON  ItemIndexResultTemplet.FamiliarDiagnoseID=FamiliarDiagnose.ID LEFT JOIN IllnessSort ON ItemIndexResultTemplet.IllnessSortID=IllnessSort.ID LEFT JOIN [Advice] ON  ItemIndexResultTemplet.AdviceID=Advice.ID WHERE 1=1 and t_jcxm.lx=2 and t_jcxm.jcxmbm=" + jcxmbm.ToString() + " order by itemindexresulttemplet.ShowIndex";
                return edc.DataAccessor.QueryDataTable(sql);
            }
        }

        public OperationResult UpdateAdvice(Advice ad)
        {
            OperationResult result = new OperationResult();
            using (DbEntities edc = new DbEntities())
            {
                try
                {
                    // On failure, State is left as OperationResult sets it, and Message holds the
                    // full exception text. On success, Tag carries the entity serialized as JSON.
                    edc.Advices.OrmAccessor.Update(ad);
                }
                catch (Exception e)
                {
                    result.Message = e.ToString();
                    return result;
                }
            }
            result.State = 1;
            result.Message = "更新成功";
            result.Tag = Newtonsoft.Json.JsonConvert.SerializeObject(ad);
            return result;
        }

        public OperationResult UpdateIirt(ItemIndexResultTemplet iirt)
        {
            OperationResult result = new OperationResult();
            using (DbEntities edc = new DbEntities())
            {
                try
                {
                    // Same contract as UpdateAdvice, applied to an item result template.
                    edc.ItemIndexResultTemplets.OrmAccessor.Update(iirt);
                }
                catch (Exception e)
                {
                    result.Message = e.ToString();
                    return result;
                }
            }
            result.State = 1;
            result.Message = "更新成功";
            result.Tag = Newtonsoft.Json.JsonConvert.SerializeObject(iirt);
            return result;
        }

        public OperationResult UpdateFd(FamiliarDiagnose fd)
        {
            OperationResult result = new OperationResult();
            using (DbEntities edc = new DbEntities())
            {
                try
                {
                    // Same contract as UpdateAdvice, applied to a familiar diagnosis.
                    edc.FamiliarDiagnoses.OrmAccessor.Update(fd);
                }
                catch (Exception e)
                {
                    result.Message = e.ToString();
                    return result;
                }
            }
            result.State = 1;
            result.Message = "更新成功";
            result.Tag = Newtonsoft.Json.JsonConvert.SerializeObject(fd);
            return result;
        }

        #region 体检建议
        public OperationResult DelAdvice(Advice ad)
        {
            OperationResult result = new OperationResult();
            using (DbEntities edc = new DbEntities())
            {
                // Nothing catches exceptions here, so a failed delete reaches the caller;
                // otherwise State is always 1.
                edc.Advices.OrmAccessor.Delete(ad);
            }
            result.State = 1;
            result.Message = "删除成功";
            return result;
        }
        #endregion

        #region 体检诊断  
        public OperationResult DelIirt(ItemIndexResultTemplet iirt)
        {
            OperationResult result = new OperationResult();
            using (DbEntities edc = new DbEntities())
            {
                // Any exception from the delete propagates to the caller, and State 1 is only
                // reached after it succeeds.
                edc.ItemIndexResultTemplets.OrmAccessor.Delete(iirt);
            }
            result.State = 1;
            result.Message = "删除成功";
            return result;
        }
        #endregion

        #region 症状描述
        public OperationResult DelFd(FamiliarDiagnose fd)
        {
            OperationResult result = new OperationResult();
            using (DbEntities edc = new DbEntities())
            {
                // Like the other deletes, failures are not turned into an OperationResult.
                edc.FamiliarDiagnoses.OrmAccessor.Delete(fd);
            }
            result.State = 1;
            result.Message = "删除成功";
            return result;
        }
        #endregion

        //通过科室代码和体检编码获取科室诊断
        public DataTable getKszdByKsbm(int tm, int ksbm)
        {
            using (DbEntities edc = new DbEntities())
            {
                // The ksbm argument is compared with t_jbtj.fddm. The query returns the templates
                // whose ID appears as jbbm in t_jbtj for this barcode and code, joined to their
                // diagnosis and advice names; templates without a diagnosis or advice give null in
                // those columns.
                string sql = @"SELECT Advice.name as 建议名称,itemindexresulttemplet.ID as 描述ID,itemindexresulttemplet.itemindexid as 项目ID,itemindexresulttemplet.Description as 描述,FamiliarDiagnose.Name as 诊断 from itemindexresulttemplet LEFT JOIN FamiliarDiagnose ON ItemIndexResultTemplet.FamiliarDiagnoseID=FamiliarDiagnose.ID  LEFT JOIN [Advice] ON  ItemIndexResultTemplet.AdviceID=Advice.ID  where  itemindexresulttemplet.ID in (select jbbm from t_jbtj where t_jbtj.tm=" + tm.ToString() + " and t_jbtj.fddm=" + ksbm.ToString() + ")";
                return edc.DataAccessor.QueryDataTable(sql);
            }
        }
    }

}
