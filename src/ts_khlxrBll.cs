/*
 * Reads and writes ts_khlxr records, looked up by khbm or by lxrbm, with each call using its own
 * DbEntities context. Insert turns any exception into State 2 with a fixed message and no detail.
 * Update has no handler and lets exceptions reach the caller.
 */
using EAS.Services;
using Newtonsoft.Json;
using RENRABEX.Data;
using RENRABEX.Entities;
using System.Collections.Generic;
using System.Linq;

namespace RENRABEX.BLL
{
    [ServiceObject("客户联系人")]
    [ServiceBind(typeof(Its_khlxr))]
    public class ts_khlxrBll : Its_khlxr
    {
        public List<ts_khlxr> GetlxrBykhbm(int khbm)
        {
            using (var ctx = new DbEntities())
            {
                return ctx.ts_khlxrs.Where(t => t.khbm == khbm).ToList();
            }
        }
        /// <summary>
        /// Returns a list rather than a single record, so every row sharing that lxrbm is included.
        /// </summary>
        public List<ts_khlxr> GetlxrBylxrbm(int lxrbm)
        {
            using (var ctx = new DbEntities())
            {
                return ctx.ts_khlxrs.Where(t => t.lxrbm == lxrbm).ToList();
            }
        }
        /// <summary>
        /// The try block also wraps creation of the context, so a failure when opening it is
        /// reported as State 2 as well.
        /// </summary>
        public OperationResult Insert(ts_khlxr lxr)
        {
            OperationResult oe = new OperationResult();
            try
            {
                using (var ctx = new DbEntities())
                {
                    ctx.ts_khlxrs.OrmAccessor.Insert(lxr);
                }
                oe.State = 1;
                oe.Message = "添加成功";
                return oe;
            }
            catch
            {
                oe.State = 2;
                oe.Message = "添加失败";
                return oe;
            }

        }
        public OperationResult Update(ts_khlxr lxr)
        {
            using (var ctx = new DbEntities())
            {
                ctx.ts_khlxrs.OrmAccessor.Update(lxr);
            }
            return new OperationResult()
            {
                State = 1,
                Message = "修改成功"
            };
        }
    }
}
