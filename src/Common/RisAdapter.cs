using EAS.Data.Access;
using RENRABEX.Entities;

namespace RENRABEX.BLL.Common
{
    /// <summary>
    /// Tells the imaging system (RIS) of requests: each one becomes a row of its request queue
    /// ris_yyysq, written on the caller's connection and transaction.
    /// </summary>
    public class RisAdapter
    {
        /// <summary>What the request is, e.g. "(收费)新增".</summary>
        public string Info { get; set; }

        public void RisYyysqSave(string jytm, int sqlx, int zt, DbEntities db, DbTransaction tran)
        {
            ParameterCollection pc = new ParameterCollection();
            pc.Add("jytm", jytm);
            pc.Add("sqlx", sqlx);
            pc.Add("zt", zt);
            pc.Add("info", Info);
            pc.Add("rq", System.DateTime.Now);
            db.DataAccessor.Execute("insert into ris_yyysq(jytm,sqlx,zt,info,rq) values (?,?,?,?,?)", pc);
        }
    }
}
