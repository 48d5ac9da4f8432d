/*
 * Creates sequence-based numbers and reads lookup lists. GetMax asks the GetIdentity stored
 * procedure to reserve values for a named counter. gettmh and gethyh build their numbers from the
 * value it returns. Each method opens and disposes its own DbEntities.
 */
using System.Collections.Generic;
using System.Linq;
using EAS.Data.Access;
using System.Data;
using RENRABEX.Entities.DTO;
using EAS.Services;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    [ServiceBind(typeof(IBasic))]
    [ServiceObject("基本业务功能")]
    public class BasicBll:IBasic
    {
      
       

   

        /// <summary>
        /// Runs GetIdentity for the counter named tablename, reserving needcount values, and
        /// unboxes the single value the query returns as an int.
        /// </summary>
        public int GetMax(string tablename,int needcount)
        {
            using (DbEntities dbe = new DbEntities())
            {
                EAS.Data.Access.ParameterCollection pc = new ParameterCollection();
                pc.Add("tablename", tablename);
                pc.Add("needcount", needcount);
                return (int)dbe.DataAccessor.Query("exec GetIdentity @tablename=?,@needcount=?",pc);
               
            }
        }

        /// <summary>
        /// The counter is "tm_" plus fddm, and the code is prefixed "1" only when grortt is 1. For
        /// fddm 5, grortt 1 and tmno 42 this gives "1" + "05" + "0000042", which is 1050000042.
        /// </summary>
        public int gettmh(int fddm, int grortt,int needcount)
        {
            string tablename ="tm_"+ fddm;
            int tmno = GetMax(tablename,needcount);
            string stmh = (grortt == 1 ? "1" : "0") + fddm.ToString("00") + tmno.ToString("0000000");
            return int.Parse(stmh);
        }

        /// <summary>
        /// For fddm 5 and hyh 42 the string is "005" + "0000042". After parsing, the leading zeros
        /// are lost, giving 50000042.
        /// </summary>
        public int gethyh(int fddm, int needcount)
        {
            string tablename = "hy_" + fddm;
            int hyh = GetMax(tablename, needcount);
            string shyh = fddm.ToString("000") + hyh.ToString("0000000");
            return int.Parse(shyh);
        }


        public List<lis_jydl> GetAlljydl()
        {
            using (DbEntities db = new DbEntities())
            {
                // ToList runs the query before the context is disposed, so the caller gets a
                // detached list sorted by lisdl.
                return db.list_jydls.OrderBy(l => l.lisdl).ToList();
            }
        }
    }
}
