/*
 * Returns the t_ksjb rows whose jbbm equals the given code, as a service bound to It_ksjb, using a
 * DbEntities context that is opened and disposed per call; no matches yield an empty list.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RENRABEX.BLL;
using RENRABEX.Data;
using RENRABEX.Entities;
using System.Collections.Generic;
using System.Linq;
using EAS.Services;

namespace RENRABEX.BLL
{
    /// <summary>
    /// $TableComments科室就诊类型表$
    /// </summary>
    [ServiceObject("科室疾病维护")]
    [ServiceBind(typeof(It_ksjb))]
    public class t_ksjbBll :It_ksjb
    {
        public List<t_ksjb> GetksjbByjbbm(int jbbm)
        {
            using (var db = new DbEntities())
            {
                var query = db.t_ksjbs.Where(t => t.jbbm == jbbm);
                return query.ToList();
            }
        }
    }
}
