/*
 * Read-only lookups for ZongJianBll. Each method opens its own DbEntities context, queries one or
 * two tables, and disposes the context before returning. Results come back as entity lists, single
 * values, Json.NET strings, or a DataTable from a stored procedure. The two history methods merge
 * t_ttgzbs and t_grgzbs rows and keep the three newest tm values by tjrq. No state is kept between
 * calls, so the methods can be called in any order.
 */
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Data;
using EAS.Data;
using EAS.Data.Access;
using Newtonsoft.Json.Linq;

namespace RENRABEX.BLL
{
    public partial class ZongJianBll : IZongJian
    {



        public List<t_grgzb> GetGrgzbByTm(int tmh)
        {
            using (DbEntities db = new DbEntities())
            {
                var grgzb = from g in db.t_grgzbs where g.tm == tmh select g;
                // ToList runs the query while the context is still open; returning the bare query
                // would defer execution until after the using block has disposed the context.
                return grgzb.ToList();
            }


        }


        public List<t_ttgzb> GetTtgzbByTm(int tmh)
        {
            using (DbEntities db = new DbEntities())
            {
                var ttgzb = from t in db.t_ttgzbs where t.tm == tmh select t;
                return ttgzb.ToList();
            }
        }



        public string GetKhmcByHtbm(int htbm)
        {
            using (DbEntities db = new DbEntities())
            {
                var khmc = from k in db.t_khs
                           join h in db.t_hts
                           on k.khbm equals h.khbm
                           where h.htbm == htbm
                           select k.khmc;
                // The inner join drops the row when the t_hts row's khbm has no t_khs match, so
                // null comes back then as well as when htbm is absent; with several matches no
                // order decides which is returned.
                return khmc.FirstOrDefault();
            }
        }


        public string GetHtbjByHtbm(int htbm)
        {
            using (DbEntities db = new DbEntities())
            {
                var htbj = from k in db.t_khs
                           join h in db.t_hts
                           on k.khbm equals h.khbm
                           where h.htbm == htbm
                           select h.htbj;
                // Uses the same join as GetKhmcByHtbm, so a contract whose khbm has no t_khs row
                // yields null even though htbj itself lives on t_hts.
                return htbj.FirstOrDefault();
            }
        }

        public short GetcjfwByHtbm(int htbm)
        {
            using (DbEntities db = new DbEntities())
            {
                var cjfw = from d in db.ts_dds
                           where d.ddbm == htbm
                           select d.cjfw;

                // For a short result FirstOrDefault yields 0 when no ts_dds row has this ddbm, so
                // a missing order and a stored 0 look the same to the caller.
                return cjfw.FirstOrDefault();

            }
        }

        public short GetzcyyByHtbm(int htbm)
        {
            using (DbEntities db = new DbEntities())
            {
                var zcyy = from d in db.ts_dds
                           where d.ddbm == htbm
                           select d.zcyy;

                // A missing ts_dds row returns 0 here as well.
                return zcyy.FirstOrDefault();

            }
        }



        public string GetHzfxByTm(int tm)
        {
            using (DbEntities db = new DbEntities())
            {
                var hzfx = from h in db.t_hzfxs
                           where h.tm == tm
                           select h;
 

                // An empty match serializes to "[]", not null.
                return JsonConvert.SerializeObject(hzfx.ToList());

            }
        }


        public DataTable GetTTHZJG( string khbm)
        {

            using (DbEntities db = new DbEntities())
            {

                Parameter[] parametersArray = 
                {                                                                       
                       new Parameter("khbm", SqlDbType.VarChar)
                };

                // The value is set after construction and bound by the parameter name khbm
                // expected by tj_tjjddc.
                parametersArray[0].Value = khbm;


                ParameterCollection parameters = new ParameterCollection();
                parameters.AddRange(parametersArray);
                // Only the first result set is returned, and Tables[0] throws if the procedure
                // produces no result set.
                return db.DataAccessor.QueryDataSet("tj_tjjddc", CommandType.StoredProcedure, parameters).Tables[0];

            }
        }


        public int[] GetHisTmList(int hyh)
        {
            using (DbEntities db = new DbEntities())
            {

                // Both queries project the same two properties, tjrq and tm, so the anonymous
                // types are identical and Concat can join them. Rows with tmztz of 5 or below are
                // excluded.
                var ttgzb = from t in db.t_ttgzbs
                            where t.hyh == hyh && t.tmztz > 5
                            select new
                            {
                                t.tjrq,
                                t.tm
                            };
                // Each list is materialized separately, so the merge and sort below run in memory
                // rather than as one SQL query.
                var ttgzblist = ttgzb.ToList();
                var grgzb = from t in db.t_grgzbs
                            where t.hyh == hyh && t.tmztz > 5
                            select new
                            {
                                t.tjrq,
                                t.tm
                            };
                var grgzblist = grgzb.ToList();
                // Example: t_ttgzbs gives tm 10 and 11 with tjrq A and C, and t_grgzbs gives tm 20
                // and 21 with tjrq B and D, where A<B<C<D; the result is [21, 11, 20]. Fewer rows
                // give a shorter or empty array, and ties keep Concat order, with t_ttgzbs first.
                var tmqckeys = (from t in ttgzblist.Concat(grgzblist).ToList()
                                orderby t.tjrq descending
                                select t.tm).Take(3);
                return tmqckeys.ToArray();

            }
        }

        /// <summary>
        /// Same merge as GetHisTmList, but rows must match both sfzh and xm exactly.
        /// </summary>
        public int[] GetHisTmListBySfz(string sfzh, string xm)
        {
            using (DbEntities db = new DbEntities())
            {

                var ttgzb = from t in db.t_ttgzbs
                            where t.sfzh == sfzh && t.tmztz > 5 && t.xm==xm
                            select new
                            {
                                t.tjrq,
                                t.tm
                            };
                var ttgzblist = ttgzb.ToList();
                var grgzb = from t in db.t_grgzbs
                            where t.sfzh == sfzh && t.tmztz > 5 && t.xm == xm
                            select new
                            {
                                t.tjrq,
                                t.tm
                            };
                var grgzblist = grgzb.ToList();
                var tmqckeys = (from t in ttgzblist.Concat(grgzblist).ToList()
                                orderby t.tjrq descending
                                select t.tm).Take(3);
                return tmqckeys.ToArray();

            }
        }




        public string GetZcjgMrz(int jcxmbm)
        {
            using (DbEntities db = new DbEntities())
            {

                var jcxmlist = from j in db.t_jcxms
                               where j.jcxmbm == jcxmbm
                               select j;
                // Returns every t_jcxms row with this jcxmbm as a JSON array.
                return JsonConvert.SerializeObject(jcxmlist.ToList());

            }
        }


        public string GetTempdjxmByTm(int tm)
        {
            using (DbEntities db = new DbEntities())
            {

                var list = from p in db.t_tempdjxms
                           where p.tm == tm
                           select p;
                return JsonConvert.SerializeObject(list.ToList());

            }
        }



    }
}
