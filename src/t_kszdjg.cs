/*
 * Reads and writes t_kszdjg rows and FamiliarDiagnose rows through DbEntities, exposed as a
 * service bound to It_kszdjg. Each method opens its own DbEntities in a using block and finishes
 * its read or write before that context is disposed, so no context is shared between calls. The
 * readers filter on one column, and the t_kszdjg readers sort by xssx. The single-entity writers
 * hand the entity to OrmAccessor and report through an OperationResult whose Tag carries the
 * entity as JSON. The two bulk methods stamp one jbbm value onto each entity in a list and update
 * the entities one by one.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;
using RENRABEX.Data;
using System.ServiceModel;
using EAS.Services;
using EAS.Data;
using EAS.Data.Linq;
using Newtonsoft.Json;

namespace RENRABEX.BLL
{
    [ServiceObject("诊断描述维护")]
    [ServiceBind(typeof(It_kszdjg))]
    public class t_kszdjg : It_kszdjg
    {
        public List<RENRABEX.Entities.t_kszdjg> GetzdjgByjcxmID(int jcxmid)
        {
            using (DbEntities db = new DbEntities())
            {
                // ToList runs the query before the context is disposed, so the caller gets a
                // materialized list; an unmatched jcxmid gives an empty list.
                return db.t_kszdjgs.Where(t => t.jcxmbm == jcxmid).OrderBy(t => t.xssx).ToList();
            }
        }


        public List<RENRABEX.Entities.t_kszdjg> GetzdjgByKs(int ksbm)
        {
            using (DbEntities db = new DbEntities())
            {
                return db.t_kszdjgs.Where(t => t.ksbm == ksbm).OrderBy(t => t.xssx).ToList();
            }
        }

        /// <summary>
        /// Despite the name, this filters on jcxmbm and returns a JSON array in xssx order, each
        /// element an object with one jcjg property holding zdjg.
        /// </summary>
        public string GetzdjgStrByKs(int jcxmbm)
        {
            string str = "";
            using (DbEntities db = new DbEntities())
            {
                var query = from p in db.t_kszdjgs
                            where p.jcxmbm == jcxmbm orderby p.xssx select new { jcjg = p.zdjg };

                 // Serializing inside the using block matters, because SerializeObject is what
                 // enumerates the deferred query and needs the context still open.
                 str = JsonConvert.SerializeObject(query);
            }
            return str;
        }

        public OperationResult Update(RENRABEX.Entities.t_kszdjg jg)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                try
                {
                    db.t_kszdjgs.OrmAccessor.Update(jg);
                }
                catch (Exception ex)
                {
                    // On failure the full exception text goes to Message and State is not set to
                    // 1, so callers should test State rather than Message.
                    result.Message = ex.ToString();
                    return result;
                }

            }
            result.State = 1; result.Message = "更新成功！";
            // Tag echoes the entity as passed in, serialized after the write succeeded.
            result.Tag = JsonConvert.SerializeObject(jg);
            return result;
        }

        public OperationResult Insert(RENRABEX.Entities.t_kszdjg jg)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                try
                {
                    // The error handling and Tag behave exactly as in Update.
                    db.t_kszdjgs.OrmAccessor.Insert(jg);
                }
                catch (Exception ex)
                {
                    result.Message = ex.ToString();
                    return result;
                }

            }
            result.State = 1; result.Message = "添加成功！";
            result.Tag = JsonConvert.SerializeObject(jg);
            return result;
        }

        public OperationResult Del(RENRABEX.Entities.t_kszdjg jg)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                try
                {
                    db.t_kszdjgs.OrmAccessor.Delete(jg);
                }
                catch (Exception ex)
                {
                    result.Message = ex.ToString();
                    return result;
                }

            }
            result.State = 1; result.Message = "删除成功！";
            result.Tag = JsonConvert.SerializeObject(jg);
            return result;
        }

        public List<RENRABEX.Entities.t_kszdjg> GetzdjgByjbbm(int jbbm)
        {
            using (DbEntities db = new DbEntities())
            {
                return db.t_kszdjgs.Where(t => t.jbbm == jbbm).OrderBy(t => t.xssx).ToList();
            }
        }

        public List<FamiliarDiagnose> GetzdjgByjbbmNew(int jbbm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Unlike the t_kszdjg readers, this applies no ordering, so rows come back in
                // whatever order the store returns them.
                return db.FamiliarDiagnoses.Where(t => t.R1 == jbbm).ToList();
            }
        }

        public OperationResult Updatejbbm(List<RENRABEX.Entities.t_kszdjg> al, int jbbm)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                // There is no try/catch here, so an exception from one update reaches the caller.
                // Entities earlier in the list have already had jbbm changed in memory and been
                // sent to Update. An empty list still returns State 1.
                foreach (RENRABEX.Entities.t_kszdjg jg in al)
                {
                    jg.jbbm = jbbm;
                    db.t_kszdjgs.OrmAccessor.Update(jg);
                }
                result.State = 1; result.Message = "更新成功！";
            }
            return result;
        }

        public OperationResult UpdatejbbmByNewJB(List<FamiliarDiagnose> fld, int jbbm)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                foreach (FamiliarDiagnose jg in fld)
                {
                    // This follows the same pattern as Updatejbbm, but for FamiliarDiagnose, with
                    // R1 taking the jbbm value.
                    jg.R1 = jbbm;
                    db.FamiliarDiagnoses.OrmAccessor.Update(jg);
                }
                result.State = 1; result.Message = "更新成功！";
            }
            return result;
        }
    }
}
