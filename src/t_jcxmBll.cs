/*
 * Serves t_jcxm records, plus one t_ks lookup, as the service bound to It_jcxm. Each method opens
 * its own DbEntities in a using block, so no context or state is shared between calls, and every
 * query must be materialized or serialized before that block ends. Reads filter by ksbm, zhuxiao,
 * jcxmbm or name, and most of them order by xssx. GetAllJcxm, getJcxm and getKs return null rather
 * than an empty result when nothing matches. Update and Insert pass the entity to the ORM accessor
 * and report success with the entity echoed back as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EAS.Services;
using RENRABEX.Entities;
using RENRABEX.Data;
using RENRABEX.BLL;
using Newtonsoft.Json;
namespace RENRABEX.BLL
{
    [ServiceBind(typeof(It_jcxm))]
    [ServiceObject("检查项目维护")]
    public class t_jcxmBll : It_jcxm
    {
        public List<t_jcxm> getAllJcxm(int ksbm)
        {
            using (DbEntities db = new DbEntities())
            {
                // ToList runs the query while the context is still open, so the caller gets a
                // detached list ordered by xssx.
                return db.t_jcxms.Where(t => t.ksbm == ksbm).OrderBy(y=>y.xssx).ToList();
            }
        }
        public List<t_jcxm> GetAllJcxm(int ksbm, short zx)
        {
            using (DbEntities db = new DbEntities())
            {
                // Unlike getAllJcxm, this query has no OrderBy, so rows come back in whatever
                // order the database gives.
                var query = db.t_jcxms.Where(t => t.zhuxiao == zx&&t.ksbm==ksbm);
                // Count() is one database query and ToList runs the filter again; with no match
                // the method returns null, not an empty list, so callers must check for null.
                if (query.Count() != 0)
                {
                    return query.ToList();
                }
                return null;
            }
        }

        /// <summary>
        ///  修改检查项目
        /// </summary>
        public OperationResult Update(t_jcxm jcxm)
        {
            using (DbEntities db = new DbEntities())
            {
                // An exception from the accessor propagates to the caller, so State is set to 1
                // only after this call returns.
                db.t_jcxms.OrmAccessor.Update(jcxm);
            }
            OperationResult op = new OperationResult();
            op.State = 1;
            op.Message = "修改成功";
            op.Tag = JsonConvert.SerializeObject(jcxm);
            return op;
        }
        /// <summary>
        /// 插入检查项目
        /// </summary>
        public OperationResult Insert(t_jcxm jcxm)
        {
            using (DbEntities db = new DbEntities())
            {
                db.t_jcxms.OrmAccessor.Insert(jcxm);
            }
            OperationResult op = new OperationResult();
            op.State = 1;
            op.Message = "添加成功";
            op.Tag = JsonConvert.SerializeObject(jcxm);
            return op;
        }
        public List<t_jcxm> getJcxmByjcxmbm(int jcxmbm)
        {
            using (DbEntities db = new DbEntities())
            {
                // The parameter is compared with zhbm, not with jcxmbm: the result is the items
                // listed in t_zhxmmxs under that zhbm, joined back by xmbm, and an item appears
                // once for each matching row.
                var query = from t in db.t_jcxms
                            join xs in db.t_zhxmmxs on t.jcxmbm equals xs.xmbm
                            where xs.zhbm == jcxmbm
                            select t; 
                return query.OrderBy(t=>t.xssx).ToList();
            }
        }
        /// <summary>
        /// 通过检查名称获取数据
        /// </summary>
        public List<t_jcxm> getJcxmByjcxmmc(string jcxmmc)
        {
            using (DbEntities db = new DbEntities())
            {
                // Every item whose name contains jcxmmc, once each, in or out of combinations.
                var query = from t in db.t_jcxms
                            where t.jcxmmc.Contains(jcxmmc)
                            select t;
                return query.OrderBy(t => t.xssx).ToList();
            }
        }

        public t_jcxm getJcxm(int jcxmbm)
        {
            using (DbEntities db = new DbEntities())
            { 
                var query = db.t_jcxms.Where(t => t.jcxmbm == jcxmbm);
                // Counting and then fetching First takes two round trips; with no match the result
                // is null.
                if (query.Count() != 0)
                {
                    return query.First();
                }
                return null;
            }
 
        }
        public t_ks getKs(int ksbm)
        {
            using (DbEntities db = new DbEntities())
            {
                var query = db.t_kss.Where(t => t.ksbm == ksbm);
                // getKs uses the same null-on-miss pattern as getJcxm, but reads t_kss.
                if (query.Count() != 0)
                {
                    return query.First();
                }
                return null;
            }
        }


        public string getAllJcxmStr(int ksbm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Only rows with zhuxiao equal to 0 are kept, and each is reduced to its name and
                // code.
                var query = db.t_jcxms.Where(t => t.ksbm == ksbm && t.zhuxiao == 0).OrderBy(t => t.xssx).Select(t => new { jcxmmc = t.jcxmmc, jcxmbm = t.jcxmbm });
                // The query is deferred, so serializing it here, before the context is disposed,
                // is what runs it; with no match the result is "[]".
                return Newtonsoft.Json.JsonConvert.SerializeObject(query);
            }
        }

    }
}
