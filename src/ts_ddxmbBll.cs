/*
 * Replaces every ts_ddxmb row for one ddfzbm with rows built from a t_zhxm list, inside one
 * transaction, and reports the result through an OperationResult.
 */
using System;
using System.Collections.Generic;
using EAS.Services;
using RENRABEX.Entities;
using EAS.Data.Access;
using RENRABEX.Data;
using EAS.Data.Linq;

namespace RENRABEX.BLL
{
    [EAS.Services.ServiceObject("人员管理模块")]
    [ServiceBind(typeof(Its_ddxmb))]
    public class ts_ddxmbBll : Its_ddxmb
    {
        public OperationResult Saveddxb(List<t_zhxm> al, int ddfzbm)
        {
            OperationResult operation = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction dbTransaction = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        // Deleting first makes the call a full replacement, so an empty al leaves
                        // the ddfzbm with no rows.
                        db.ts_ddxmbs.Delete(t => t.ddfzbm == ddfzbm);
                    
                        foreach (var item in al)
                        {
                            ts_ddxmb row = new ts_ddxmb();
                            row.ddfzbm = ddfzbm;
                            row.zhbm = item.zhbm;
                            row.upflag = 1;
                            // Each item yields one row carrying its zhbm and upflag 1, so
                            // duplicates in al give duplicate rows.
                            db.ts_ddxmbs.Insert(row);
                        }
                        // Commit is reached only after every insert succeeds.
                        dbTransaction.Commit();
                        operation.Message = "分组项目设置成功！";
                        operation.State = 1;
                    }
                    catch (Exception ex)
                    {
                        // Any exception, including a null al in the foreach, ends here with State
                        // 2 and no commit.
                        operation.Message = "设置失败！请联系管理员！" + ex.Message;
                        operation.State = 2;
                    }
                    
                }
                return operation;
            }
        }
    }
}
