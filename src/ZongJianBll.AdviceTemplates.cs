/*
 * Inserts and looks up advice entries, standard conclusions and the item-result templates that
 * link an item index to them. Each method opens its own DbEntities context and disposes it before
 * returning, so no state is shared between calls. The insert methods return an OperationResult
 * with State 1 and the entity serialized as JSON in Tag. The list queries either return every row
 * or filter on a pinyin column. The item-index lookups and GetExplain run raw SQL through
 * DataAccessor, and GetExplain builds one text block of explanations for the advice recorded
 * against a barcode.
 */
using System;
using System.Linq;
using System.Timers;
using System.Collections.Generic;

using EAS;
using EAS.Services;
using EAS.Data.ORM;
using EAS.Data.Access;
using Newtonsoft.Json;
using RENRABEX.Data;
using EAS.Data.Linq;
using System.Data;


using RENRABEX.Entities;
using EAS.Data;

namespace RENRABEX.BLL
{
    public partial class ZongJianBll : IZongJian
    {
        #region 建议模板
        /// <summary>
        /// 新增建议
        /// </summary>
        public OperationResult InsertAdvice(Advice ad)
        {
            // The result is filled only after Insert returns, so an exception from the ORM
            // propagates and the caller never sees State 1.
            OperationResult result = new OperationResult();
            using (var DB = new DbEntities())
            {
                DB.Advices.OrmAccessor.Insert(ad);
            }
            result.State = 1;
            result.Message = "添加成功";
            // The entity is serialized after the insert, so Tag holds the object as it stands once
            // the ORM call has returned.
            result.Tag = JsonConvert.SerializeObject(ad);

            return result;
        }

        /// <summary>
        /// 新增建议和项目关联
        /// </summary>
        /// <returns>公共返回信息REf.OperationResult</returns>
        public OperationResult InsertItemIndexResultTemplet(ItemIndexResultTemplet iirt)
        {
            // This follows the same pattern as InsertAdvice, with the template row as the inserted
            // and serialized entity.
            OperationResult result = new OperationResult();
            using (var DB = new DbEntities())
            {
                DB.ItemIndexResultTemplets.OrmAccessor.Insert(iirt);
            }
            result.State = 1;
            result.Message = "添加成功";
            result.Tag = JsonConvert.SerializeObject(iirt);
            return result;
        }

        /// <summary>
        /// 新增结论
        /// </summary>
        public OperationResult InsertFd(FamiliarDiagnose fd)
        {
            // This follows the same pattern as InsertAdvice, with the conclusion row as the
            // inserted and serialized entity.
            OperationResult result = new OperationResult();
            using (var DB = new DbEntities())
            {
                DB.FamiliarDiagnoses.OrmAccessor.Insert(fd);
            }
            result.State = 1;
            result.Message = "添加成功";
            result.Tag = JsonConvert.SerializeObject(fd);
            return result;
        }

        /// <summary>
        /// 查询建议集合
        /// </summary>
        public List<Advice> GetAdviceList(string zjm)
        {
            List<Advice> result;
            using (var DB = new DbEntities())
            {
                // Only an exactly empty string returns all rows, and a null zjm falls to the
                // filtered branch. Otherwise the match is a substring anywhere in PY, so "gxy"
                // matches any PY containing "gxy".
                if (zjm == "")
                    result = DB.Advices.ToList();
                else
                    result = DB.Advices.Where(t => t.PY.Contains(zjm)).ToList();
            }
            return result;
        }


        /// <summary>
        /// 查询标准结论
        /// </summary>
        public List<FamiliarDiagnose> GetFamiliarDiagnoseList(string zjm)
        {
            List<FamiliarDiagnose> result;
            using (var DB = new DbEntities())
            {
                // The empty-string check works as in GetAdviceList, here against
                // FamiliarDiagnose.PY.
                if (zjm == "")
                    result = DB.FamiliarDiagnoses.ToList();
                else
                    result = DB.FamiliarDiagnoses.Where(t => t.PY.Contains(zjm)).ToList();
            }
            return result;
        }

        /// <summary>
        /// 获得不常见诊断列表
        /// </summary>
        public List<FamiliarDiagnose> GetFDList()
        {
            // ToList runs the query while the context is still open. A deferred query returned
            // from inside the using block would run only after disposal.
            using (var db = new DbEntities())
            {
                return db.FamiliarDiagnoses.ToList();
            }
        }

        /// <summary>
        /// 获得不常见建议列表
        /// </summary>
        public List<Advice> GetADList()
        {
            // ToList materializes the rows before the context is disposed, as in GetFDList.
            using (var db = new DbEntities())
            {
                return db.Advices.ToList();
            }
        }


        /// <summary>
        /// 查询建议集合通过项目名称
        /// </summary>
        public List<ItemIndexResultTemplet> GetItemIndexResultTempletList(string zjm)
        {
            List<ItemIndexResultTemplet> result;
            using (var DB = new DbEntities())
            {
                // Templates are filtered on DescriptionPY rather than PY.
                if (zjm == "")
                    result = DB.ItemIndexResultTemplets.ToList();
                else
                    result = DB.ItemIndexResultTemplets.Where(t => t.DescriptionPY.Contains(zjm)).ToList();
            }
            return result;
        }

        /// <summary>
        /// 通过jcxm获得建议列表
        /// </summary>
        public DataTable GetAdviceByItemindexId(int jcxmid)
        {
            using (var DB = new DbEntities())
            {
                // IN is a set test, so template AdviceIDs 3, 3 and 7 for one item yield Advice
                // rows 3 and 7 once each.
                string sql = "select * from Advice where id in (select AdviceID from itemindexresulttemplet where ItemIndexID=" + jcxmid.ToString() + ")";
                var dtResult = DB.DataAccessor.QueryDataTable(sql);
                return dtResult;
            }
        }

        /// <summary>
        /// 获得指标解释 注：原“什么是窦性心律不齐？”
        /// </summary>
        /// <param name="tm">条码</param>
        /// <returns></returns>
        public string GetExplain(int tm,int fddm)
        {
            using (var DB = new DbEntities())
            {

                // The query selects templates whose ID appears as jbbm in t_jbtj for this barcode.
                // The left joins keep templates that have no advice or diagnosis, and those rows
                // carry a null advice name.
                string sql = "SELECT [Advice].name as 建议名称,itemindexresulttemplet.ID as 描述ID,itemindexresulttemplet.itemindexid as 项目ID, itemindexresulttemplet.Description as 描述,FamiliarDiagnose.Name as 诊断 from itemindexresulttemplet LEFT JOIN FamiliarDiagnose ON ItemIndexResultTemplet.FamiliarDiagnoseID = FamiliarDiagnose.ID LEFT JOIN[Advice] ON ItemIndexResultTemplet.AdviceID = Advice.ID where itemindexresulttemplet.ID in (select jbbm from t_jbtj where t_jbtj.tm = " + tm.ToString() + ")";
                var dtResult = DB.DataAccessor.QueryDataTable(sql);
                string strResult = "";
                if (dtResult.Rows.Count != 0)
                {
                    foreach (DataRow dr in dtResult.Rows)
                    {
                        // A null advice name becomes an empty string through DBNull.ToString, so
                        // such rows are skipped.
                        if (!string.IsNullOrEmpty(dr["建议名称"].ToString()))
                        {
                            // The Explain lookup is a substring LIKE on the advice name. Single
                            // quotes are doubled so names containing them keep the statement
                            // valid. Only the first matching row is used.
                            string sqlText = "select * from Explain where name like '%" + dr["建议名称"].ToString().Trim().Replace("'", "''") + "%'";
                            var dtResult2 = DB.DataAccessor.QueryDataTable(sqlText);
                            if (dtResult2.Rows.Count != 0)
                            {
                                // Every entry starts with "●", so the phrase can never sit at
                                // index 0 and "> 0" finds it anywhere. Once it is present, only
                                // later sinus arrhythmia rows are skipped.
                                if (dtResult2.Rows[0]["name"].ToString().StartsWith("窦性心律不齐") && strResult.IndexOf("什么是窦性心律不齐") > 0)
                                    continue;//如果已经存在窦性心律不齐，跳过
                                // An entry named X with description Y appends "●什么是X?", Y and a
                                // blank line. Two templates sharing one advice append the same
                                // entry twice.
                                strResult += "●什么是" + dtResult2.Rows[0]["name"].ToString() + "?" + "\r\n" + dtResult2.Rows[0]["Description"].ToString() + "\r\n" + "\r\n";
                            }
                        }
                    }
                }
                // The result is an empty string when no template or no explanation matched.
                return strResult;
            }
        }

         /// <summary>
        /// 通过jcxm获得常见结论列表
        /// </summary>
        public DataTable GetFamiliarDiagnoseByItemindexId(int jcxmid)
        {
            using (var DB = new DbEntities())
            {
                // This mirrors GetAdviceByItemindexId through FamiliarDiagnoseID, returning each
                // linked conclusion once.
                string sql = "select * from FamiliarDiagnose where id in (select FamiliarDiagnoseID from itemindexresulttemplet where ItemIndexID=" + jcxmid.ToString() + ")";
                var dtResult = DB.DataAccessor.QueryDataTable(sql);
                return dtResult;
            }
        }

        /// <summary>
        /// 通过jcxm获得项目结果模板集合
        /// </summary>
        public DataTable GeitemIndexResultTempletByItemindexId(int jcxmid)
        {
            using (var DB = new DbEntities())
            {
                // The template rows come back without joins, so AdviceID and FamiliarDiagnoseID
                // remain plain IDs.
                string sql = "select * from ItemIndexResultTemplet where ItemIndexID=" + jcxmid.ToString() ;
                var dtResult = DB.DataAccessor.QueryDataTable(sql);
                return dtResult;
            }
        }

        #endregion
    }
}
