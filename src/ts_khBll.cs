/*
 * Adds, updates and reads ts_kh records. Insert first checks khmc for a duplicate and reports one
 * without writing. Both write methods catch any exception and turn it into State 2 with the
 * exception message appended. State 2 therefore covers both a duplicate name and a failure, and
 * only Message tells the two apart.
 */
using EAS.Services;
using RENRABEX.Data;
using RENRABEX.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENRABEX.BLL
{
    [ServiceObject("客户管理")]
    [ServiceBind(typeof(Its_kh))]
    public class ts_khBll : Its_kh
    {
        public OperationResult Insert(ts_kh kh)
        {
            using (var ctx = new DbEntities())
            {
                OperationResult oeres = new OperationResult();
                try
                {
                    // This is an exact khmc comparison, so an existing row with the same khmc
                    // returns State 2 before any insert.
                    bool isrep = ctx.ts_khs.Where(t => t.khmc == kh.khmc).Any();
                    if (isrep)
                    {
                        oeres.Message = "客户名称重复！请重新填写。";
                        oeres.State = 2;
                        return oeres;
                    }
                    ctx.ts_khs.OrmAccessor.Insert(kh);
                    oeres.Message = "添加成功";
                    oeres.State = 1;
                }
                catch (Exception e)
                {
                    oeres.Message = "添加失败请联系管理员" + e.Message;
                    oeres.State = 2;
                }
                return oeres;
            }

        }
        /// <summary>
        /// There is no duplicate check here, so an update can give a record the same khmc as
        /// another record.
        /// </summary>
        public OperationResult Update(ts_kh kh)
        {
            using (var ctx = new DbEntities())
            {
                OperationResult oeres = new OperationResult();
                try
                {
                    ctx.ts_khs.OrmAccessor.Update(kh);
                    oeres.Message = "更新成功";
                    oeres.State = 1;
                }
                catch (Exception e)
                {
                    oeres.Message = "更新失败请联系管理员" + e.Message;
                    oeres.State = 2;
                }
                return oeres;
            }
        }

        /// <summary>
        /// Returns a list, which is empty when no row has that khbm.
        /// </summary>
        public List<ts_kh> GetkhBykhbm(int khbm)
        {
            using (var ctx = new DbEntities())
            {
                return ctx.ts_khs.Where(t => t.khbm == khbm).ToList();
            }
        }
    }
}
