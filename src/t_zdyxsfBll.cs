/*
 * Saves and lists follow-up records and returns query results as JSON strings. Update checks for
 * an existing row by tm, ksmc and jcxm to choose between insert and update. The two list methods
 * either serialize every record or join records to t_grgzbs by tm. Each method opens and disposes
 * its own DbEntities, so calls share no state.
 */
using System;
using System.Data;
using System.Linq;
using EAS.Data;
using EAS.Data.Access;
using EAS.Data.ORM;
using EAS.Data.Linq;
using EAS.Services;
using RENRABEX.Data;
using RENRABEX.Entities;
using Newtonsoft.Json;
namespace RENRABEX.BLL
{
    /// <summary>
    ///重大阳性随访表服务对象
    /// </summary>
    [EAS.Services.ServiceObject("重大阳性随访表")]
    [ServiceBind(typeof(It_zdyxsf))]
    public class t_zdyxsfBll:It_zdyxsf
    {

        /// <summary>
        /// 保存重大阳性随访单
        /// </summary>
        public OperationResult Update(RENRABEX.Entities.t_zdyxsf zdyxsf)
        {
                // There is no try/catch, so query or save failures propagate and the success
                // result below is never returned.
                OperationResult result = new OperationResult();

                using (DbEntities db = new DbEntities())
                {
                    // The three fields together act as the key; FirstOrDefault gives null when
                    // nothing matches.
                    var item = db.t_zdyxsfs.Where(t => t.tm == zdyxsf.tm && t.ksmc == zdyxsf.ksmc && t.jcxm == zdyxsf.jcxm).FirstOrDefault();
                    if (item == null)
                    {
                        db.t_zdyxsfs.OrmAccessor.Insert(zdyxsf);
                    }
                    else
                    {
                        // The incoming object is saved; the found row only decides between insert
                        // and update.
                        db.t_zdyxsfs.OrmAccessor.Update(zdyxsf);
                    }
                }
                result.State = OperationResultType.Success;
                result.Message = "临时保存成功";
            return result;
        }
        public string GetAllZdyxList()
        {
            using (RENRABEX.Entities.DbEntities db = new RENRABEX.Entities.DbEntities())
            {
                var list = from t in db.t_zdyxsfs
                           select t;
                // ToList runs the query while the context is still open, before it is disposed.
                return Newtonsoft.Json.JsonConvert.SerializeObject(list.ToList());
            }
        }
        public string GetGjZdyxList(Int16 yydm)
        {
            using (RENRABEX.Entities.DbEntities db = new RENRABEX.Entities.DbEntities())
            {
                // This is an inner join, so records with no t_grgzbs row sharing their tm are
                // dropped, and a tm on several rows gives one output row per pair.
                var list = from t in db.t_zdyxsfs
                           join g in db.t_grgzbs on t.tm equals g.tm
                           where g.fddm == yydm
                           select new
                           {
                               // xb 0 maps to 男 and any other value to 女; hyzk 0 and 1 map to 未婚
                               // and 已婚, and anything else to "未知 " with a trailing space.
                               tm = g.tm,
                               hyh = g.hyh,
                               xm = g.xm,
                               xb = g.xb,
                               xb2 = g.xb == 0 ? "男" : "女",
                               nl = g.nl,
                               hyzk = g.hyzk,
                               hyzk2 = g.hyzk == 0 ? "未婚" : g.hyzk == 1 ?"已婚":"未知 ",
                               tjrq = g.tjrq,
                               tmztz = g.tmztz,
                               bj = "个检报告",
                               dwmc = "散客",
                               tjxm = t.jcxm,
                               lxdh = t.tel,
                               tjlx = "个检",
                               sbys = t.sbys,
                               sbrq = t.sbrq,
                           };
                // The anonymous type's property names become the JSON keys.
                return Newtonsoft.Json.JsonConvert.SerializeObject(list.ToList());
            }
        }

    }
}
