/*
 * Reads and writes t_jgwh records for a given zdxh, as the service bound to It_jgwh. Each method
 * opens and disposes its own DbEntities, so nothing is shared between calls. GetAlljgwh returns
 * the entities ordered by xssx, while GetAllJgwhStr returns only their jcjg values as a JSON
 * array. Update, Insert and Del pass the entity to an ORM accessor and return an OperationResult
 * that echoes it as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EAS.Services;
using RENRABEX.Entities;
using RENRABEX.Data;
using Newtonsoft.Json;
namespace RENRABEX.BLL
{
    [ServiceBind(typeof(It_jgwh))]
    [ServiceObject("常见结果模块")]
    public class t_jgwhBll : It_jgwh
    {

        /// <summary>
        /// 获取所有结果
        /// </summary>
        public List<t_jgwh> GetAlljgwh(int zdxh)
        {
            using (DbEntities db = new DbEntities())
            {
                return db.t_jgwhs.Where(t => t.zdxh == zdxh).OrderBy(t => t.xssx).ToList();
            }
        }

        public string GetAllJgwhStr(int zdxh)
        {
            using (DbEntities db=new DbEntities ())
            { 
                // The projection is deferred, so it is serialized inside the using block; each
                // element becomes an object with a single jcjg property.
                var query = db.t_jgwhs.Where(t => t.zdxh == zdxh).OrderBy(t => t.xssx).Select(t=>new {jcjg=t.jcjg});
                return Newtonsoft.Json.JsonConvert.SerializeObject(query);
            }
        }
        /// <summary>
        /// 修改常见结果
        /// </summary>
        public OperationResult Update(t_jgwh jgwh)
        {
            OperationResult op = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
               
                try
                {
                    db.t_jgwhs.OrmAccessor.Update(jgwh);
                }
                catch (Exception ex)
                {
                    // On failure the full exception text becomes the message and State keeps the
                    // value a new OperationResult starts with, so callers tell failure apart by
                    // State not being 1.
                    op.Message=ex.ToString() ;
                    return op;
                }
            }
            op.State = 1;
            op.Message = "更新成功";
            op.Tag = JsonConvert.SerializeObject(jgwh);
            return op;
        }
        /// <summary>
        /// 插入常见结果
        /// </summary>
        public OperationResult Insert(t_jgwh jgwh)
        {
            OperationResult op = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                // This call has no try block, unlike Update, so an exception from the accessor
                // propagates to the caller.
                db.t_jymss.OrmAccessor.Insert(jgwh);
            }
            op.State = 1;
            op.Message = "添加成功";
            op.Tag = JsonConvert.SerializeObject(jgwh);
            return op;
        }
        /// <summary>
        /// 删除常见结果
        /// </summary>
        public OperationResult Del(t_jgwh jgwh)
        {
            OperationResult op = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                // Del works like Insert: State is set to 1 only after the delete call returns.
                db.t_jymss.OrmAccessor.Delete(jgwh);
            }
            op.State = 1;
            op.Message = "删除成功";
            op.Tag = JsonConvert.SerializeObject(jgwh);
            return op;
        }
    }

}
