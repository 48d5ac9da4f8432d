/*
 * Looks up, adds, edits and deletes disease records (t_jbk) as a service bound to It_jbk, each
 * call using its own short-lived DbEntities context. The write methods run without a transaction
 * or try block. They return State 1 with the entity serialized to JSON in Tag, so a failed ORM
 * call reaches the caller as an exception rather than as a State value.
 */
using System.Collections.Generic;
using System.Linq;
using EAS.Services;
using RENRABEX.Entities;
using RENRABEX.Data;
using Newtonsoft.Json;


namespace RENRABEX.BLL
{
    [ServiceObject("疾病维护")]
    [ServiceBind(typeof(It_jbk))]
    public class t_jbkBll : It_jbk
    {
        /// <summary>
        /// 通过科室编码查询病种
        /// </summary>
        public List<RENRABEX.Entities.t_jbk> GetjbkByKsbm(int ksbm)
        {
            using (DbEntities dBEntity = new DbEntities())
            {
                // Returns every disease under the department code, or an empty list.
                return dBEntity.t_jbks.Where(t => t.ksbm == ksbm).ToList();
            }

        }

        /// <summary>
        /// 通过疾病编码查model
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public RENRABEX.Entities.t_jbk GetModels(int id)
        {
            using (DbEntities dBEntity = new DbEntities())
            {
                // FirstOrDefault yields null when no disease has this code; GetjbkByjbbm runs the
                // same query.
                return dBEntity.t_jbks.Where(t => t.jbbm == id).FirstOrDefault();
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <returns>操作结果，Tag为Json字符串</returns>
        public OperationResult Update(RENRABEX.Entities.t_jbk k)
        {
            OperationResult or = new OperationResult();
            using (DbEntities dBEntity = new DbEntities())
            {
                // Update goes through OrmAccessor directly, with no prior check that the record
                // exists.
                dBEntity.t_jbks.OrmAccessor.Update(k);
            }
            // State is set to 1 unconditionally once the ORM call returns without throwing.
            or.State = 1;
            or.Message = "修改成功";
            // Tag holds the entity as JSON, serialized after the ORM call and after the context is
            // disposed.
            or.Tag = JsonConvert.SerializeObject(k);
            return or;
        }
        /// <summary>
        /// 增加
        /// </summary>
        /// <returns>操作结果，Tag为Json字符串</returns>
        public OperationResult Insert(RENRABEX.Entities.t_jbk k)
        {
            OperationResult or = new OperationResult();
            using (DbEntities dBEntity = new DbEntities())
            {
                // No duplicate check is made before inserting; any key conflict surfaces as an
                // exception from the ORM.
                dBEntity.t_jbks.OrmAccessor.Insert(k);
            }
            or.State = 1;
            or.Message = "添加成功";
            or.Tag = JsonConvert.SerializeObject(k);
            return or;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <returns>操作结果，Tag为Json字符串</returns>
        public OperationResult Del(RENRABEX.Entities.t_jbk k)
        {
            OperationResult or = new OperationResult();
            using (DbEntities dBEntity = new DbEntities())
            {
                // The context is disposed before the result is built, so the JSON in Tag reflects
                // only the passed object, not a reread row.
                dBEntity.t_jbks.OrmAccessor.Delete(k);
            }
            or.State = 1;
            or.Message = "删除成功";
            or.Tag = JsonConvert.SerializeObject(k);
            return or;
        }

        /// <summary>
        /// 通过疾病编码获取model
        /// </summary>
        /// <param name="jbbm"></param>
        /// <returns></returns>
        public RENRABEX.Entities.t_jbk GetjbkByjbbm(int jbbm)
        {
            using (DbEntities dBEntity = new DbEntities())
            {
                // Returns null when the code is unknown.
                return dBEntity.t_jbks.Where(t => t.jbbm == jbbm).FirstOrDefault();
            }
        }

    }
}
