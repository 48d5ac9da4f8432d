/*
 * Lists, adds and deletes group-payment records in t_ttsfjls for a contract. Each method opens its
 * own DbEntities. Add and delete turn exceptions into an OperationResult with state Failure and
 * the database message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;
using EAS.Data.ORM;
using EAS.Services;
using RENRABEX.Data;
using EAS.Data.Linq;
using EAS.Data;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 团检收费记录业务实现类
    /// </summary>
    [ServiceObject("回款记录表")]
    [ServiceBind(typeof(It_ttsfjl))]
    public class t_ttsfjlBll : It_ttsfjl
    {
        /// <summary>
        /// 根据合同编码获取团检收费记录
        /// </summary>
        /// <param name="htbm">合同编码</param>
        /// <returns></returns>        
        public List<t_ttsfjl> GetList(int htbm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Matches every payment record whose htbm equals the contract code.
                var records = db.t_ttsfjls.Where(t => t.htbm == htbm);
                if (records.Any())
                {
                    return records.ToList();
                }
            }
            // null, not an empty list, when the contract has no payment records.
            return null;
        }

        /// <summary>
        /// 添加团检收费记录
        /// </summary>
        /// <param name="ttt"></param>
        /// <returns></returns>
        public OperationResult AddTtsfjl(t_ttsfjl ttt)
        {
            using (DbEntities db = new DbEntities())
            {
                // A fresh result is built per call and returned from both the success and the
                // catch branch.
                OperationResult or = new OperationResult();
                try
                {
                    // A single insert with no transaction. On success the result carries no data
                    // beyond the message.
                    db.t_ttsfjls.Insert(ttt);
                    or.State = OperationResultType.Success;
                    or.Message = "添加团检收费记录成功";
                    return or;

                }
                catch (Exception ex)
                {
                    or.State = OperationResultType.Failure;
                    // The inner exception message is preferred when present, because it usually
                    // holds the database's own error text.
                    or.Message = "添加团检收费记录失败：" + (ex.InnerException ?? ex).Message;
                    return or;
                }
            }
        }
        /// <summary>
        /// 删除团检收费记录
        /// </summary>
        /// <param name="ttt"></param>
        /// <returns></returns>
        public OperationResult DeleteTtsfjl(t_ttsfjl ttt)
        {
            using (DbEntities db = new DbEntities())
            {
                OperationResult or = new OperationResult();
                try
                {
                    // The record passed in is handed straight to the ORM delete. Any exception is
                    // reported as Failure with the same inner-exception rule as AddTtsfjl.
                    db.t_ttsfjls.Delete(ttt);
                    or.State = OperationResultType.Success;
                    or.Message = "删除团检收费记录成功";
                    return or;

                }
                catch (Exception ex)
                {
                    or.State = OperationResultType.Failure;
                    or.Message = "删除团检收费记录失败：" + (ex.InnerException ?? ex).Message;
                    return or;
                }
            }
        }

    }
}
