/*
 * Reads and maintains t_bwwh records through the ORM, and each call opens its own DbEntities
 * context. The two queries filter by one jcxm value or by a set of values, and sort by xssx
 * ascending. The write methods pass the entity straight to the ORM accessor and echo it back as
 * JSON in Tag.
 */
using EAS.Services;

using Newtonsoft.Json;
using RENRABEX.Data;
using RENRABEX.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace RENRABEX.BLL
{
    [ServiceObject("体检部位维护")]
    [ServiceBind(typeof(It_bwwh))]
    public class t_bwwhBll : It_bwwh
    {
        public List<t_bwwh> getAllBwwh(int jcxm)
        {
            using (var ctx = new DbEntities())
            {
                var t_bwwhs =ctx.t_bwwhs.Where(t => t.jcxm == jcxm);
                // ToList runs the query before the context is disposed at the end of the using
                // block. Returning the deferred query instead would leave it tied to a disposed
                // context.
                return t_bwwhs.OrderBy(t => t.xssx).ToList();
            }
        }

        public List<t_bwwh> getAllBwwhIn(int[] jcxm)
        {
            using (var ctx = new DbEntities())
            {
                // Contains over the array acts as a membership test on jcxm, so rows for every
                // listed value come back together in one xssx order.
                var t_bwwhs = ctx.t_bwwhs.Where(t => jcxm.Contains(t.jcxm));
                return t_bwwhs.OrderBy(t => t.xssx).ToList();
            }
        }

        public OperationResult Update(t_bwwh bw)
        {
            using (var ctx = new DbEntities())
            {
                ctx.t_bwwhs.OrmAccessor.Update(bw);
            }
            // There is no exception handling, so State 1 is returned only when the ORM call did
            // not throw, and a failure propagates to the caller. Insert and Delete follow the same
            // pattern.
            return new OperationResult()
            {
                State = 1,
                Message = "修改成功",
                Tag = JsonConvert.SerializeObject(bw)
            };
        }

        public OperationResult Insert(t_bwwh bw)
        {
            using (var ctx = new DbEntities())
            {
                ctx.t_bwwhs.OrmAccessor.Insert(bw);
            }
            return new OperationResult()
            {
                State = 1,
                Message = "添加成功",
                Tag = JsonConvert.SerializeObject(bw)
            };
        }

        public OperationResult Delete(t_bwwh bw)
        {
            using (var ctx = new DbEntities())
            {
                ctx.t_bwwhs.OrmAccessor.Delete(bw);
            }
            return new OperationResult()
            {
                State = 1,
                Message = "删除成功",
                Tag = JsonConvert.SerializeObject(bw)
            };
        }

    }
}
