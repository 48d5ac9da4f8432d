/*
 * Reads and maintains ts_ddfzb records by ddbm, and when one is deleted it also removes the
 * ts_ddxmb rows that share its ddfzbm. Each method uses its own DbEntities context. The write
 * methods return State 1, with the entity serialized as JSON in Tag, once the ORM call returns.
 */
using EAS.Data.Linq;
using EAS.Services;
using Newtonsoft.Json;
using RENRABEX.Data;
using RENRABEX.Entities;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RENRABEX.BLL
{
    [ServiceObject("订单分组")]
    [ServiceBind(typeof(Its_ddfzb))]
    public class ts_ddfzbBll : Its_ddfzb
    {
        public IList<ts_ddfzb> GetddfzbByddbm(int ddbm)
        {
            using (var ctx = new DbEntities())
            {
                // ToList runs the query inside the using block. A ddbm with no rows gives an empty
                // list.
                return ctx.ts_ddfzbs.Where(t => t.ddbm == ddbm).ToList();
            }
        }

        public OperationResult Updatedd(ts_ddfzb o)
        {
            using (var ctx = new DbEntities())
            {
                ctx.ts_ddfzbs.OrmAccessor.Update(o);
            }
            return new OperationResult()
            {
                State = 1,
                Message = "修改成功",
                Tag = JsonConvert.SerializeObject(o)
            };
        }

        public OperationResult Insertdd(ts_ddfzb o)
        {
            using (var ctx = new DbEntities())
            {
                ctx.ts_ddfzbs.OrmAccessor.Insert(o);
            }
            return new OperationResult()
            {
                State = 1,
                Message = "添加成功",
                Tag = JsonConvert.SerializeObject(o)
            };
        }

        public OperationResult Deldd(ts_ddfzb o)
        {
            using (var ctx = new DbEntities())
            {
                // The ts_ddfzb row is deleted first. ToList then fixes the set of ts_ddxmb rows
                // with the same ddfzbm before the loop deletes them one by one.
                ctx.ts_ddfzbs.OrmAccessor.Delete(o);
                List<ts_ddxmb> items = ctx.ts_ddxmbs.Where(t => t.ddfzbm == o.ddfzbm).ToList();
                foreach (var item in items)
                {
                    ctx.ts_ddxmbs.OrmAccessor.Delete(item);
                }
            }
            return new OperationResult()
            {
                State = 1,
                Message = "删除成功",
                Tag = JsonConvert.SerializeObject(o)
            };
        
        }
    }

}
