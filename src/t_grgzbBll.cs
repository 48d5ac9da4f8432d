/*
 * Serves reporting queries, record lookups, an operation log and delete/restore for per-person
 * exam records. Each method opens its own DbEntities inside a using block and disposes it before
 * returning, so calls share no state and need no set order. Report methods build SQL text and
 * return the DataTable unchanged, while record lookups use LINQ over the entity sets and some
 * serialize the result to JSON. Write methods catch exceptions and report the outcome through an
 * OperationResult. Del moves a tm's rows from seven tables into t_del-prefixed twins, and Hf moves
 * them back the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using EAS.Services;
using RENRABEX.Data; //数据访问器
using RENRABEX.Entities;
using RENRABEX.BLL;
using EAS.Data.Access;
using EAS.Data.Linq;

using Newtonsoft.Json;

namespace RENRABEX.BLL
{
    /// <summary>
    /// The two attributes register this class with the EAS service layer under a display name and
    /// bind it as the implementation of It_grgzb.
    /// </summary>
    [EAS.Services.ServiceObject("个人信息")]
    [ServiceBind(typeof(It_grgzb))]
    public class t_grgzbBll : It_grgzb
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, so O'Neil
        /// becomes O''Neil. A null input returns null, and concatenating null in C# adds nothing,
        /// so the SQL then holds an empty literal ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

         /// <summary>
         /// Counts registration rows per combined item whose t_zhxm row has jclb = 1, sorted by
         /// count descending. Rows for the same zhbm and zhmc collapse into one row with the count
         /// in sl.
         /// </summary>
         public DataTable GetHyxmMx(DateTime dt, DateTime dt1)
        {
            // Both ends are widened to whole days. An input at 14:30 becomes 00:00:00 of its day
            // as the start, and the end input becomes 23:59:59 of its own day, so BETWEEN covers
            // every record on both boundary days.
            DateTime dt0 = DateTime.Parse(dt.ToString("yyyy-MM-dd") + " 00:00:00");
            DateTime dt2 = DateTime.Parse(dt1.ToString("yyyy-MM-dd") + " 23:59:59");
            using (DbEntities con = new DbEntities())
            {
                // ztz values 0 and 2 are excluded. Because b.jclb is tested in WHERE,
                // registrations with no matching t_zhxm row are dropped despite the left join.
                string sql = @"select a.zhbm,b.zhmc,COUNT(1) as sl from t_tempdjxm a left join t_zhxm b on a.zhbm=b.zhbm where 
                                a.djrq between '" + dt0 + "' and '" + dt2 + "' and a.ztz!=0 and a.ztz!=2 and b.jclb=1 group by a.zhbm,b.zhmc order by sl desc";
                DataTable dt_zbbb = con.DataAccessor.QueryDataTable(sql);
                return dt_zbbb;
            }
        }
        /// <summary>
        /// Same counting and day widening as GetHyxmMx, but only for items whose jclb is 0.
        /// </summary>
        public DataTable GetQtxmMx(DateTime dt, DateTime dt1)
        {
            DateTime dt0 = DateTime.Parse(dt.ToString("yyyy-MM-dd") + " 00:00:00");
            DateTime dt2 = DateTime.Parse(dt1.ToString("yyyy-MM-dd") + " 23:59:59");
            using (DbEntities con = new DbEntities())
            {
                string sql = @"select a.zhbm,b.zhmc,COUNT(1) as sl from t_tempdjxm a left join t_zhxm b on a.zhbm=b.zhbm where 
                                a.djrq between '" + dt0 + "' and '" + dt2 + "' and a.ztz!=0 and a.ztz!=2 and b.jclb=0 group by a.zhbm,b.zhmc order by sl desc";
                DataTable dt_zbbb = con.DataAccessor.QueryDataTable(sql);
                return dt_zbbb;
            }
        }
        //其他项目的男士人数
        public DataTable GetQtMan(DateTime dt, DateTime dt1,string zhbm)
        {
            // Counts rows with xb = 0 across two person tables for one zhbm in the widened date
            // range, limited to jclb = 0 items. UNION ALL keeps duplicates, so a tm found in both
            // t_ttgzb and t_grgzb is counted twice. The result is a one-row table with column sl.
            DateTime dt0 = DateTime.Parse(dt.ToString("yyyy-MM-dd") + " 00:00:00");
            DateTime dt2 = DateTime.Parse(dt1.ToString("yyyy-MM-dd") + " 23:59:59");
            using (DbEntities con = new DbEntities())
            {
                // The same tm subquery is written twice, once for t_ttgzb and once for t_grgzb.
                // Any change to the filter must be made in both copies.
                string sql = @" select COUNT(xb) as sl from (select xb from t_ttgzb where tm in (select tm from t_tempdjxm a left join t_zhxm b on a.zhbm=b.zhbm where a.zhbm='"+SqlText(zhbm)+"' and a.djrq between '" + dt0 + "' and '" + dt2 + "' and a.ztz!=0 and a.ztz!=2 and b.jclb=0) and xb=0 union all select xb from t_grgzb where tm in (select tm from t_tempdjxm a left join t_zhxm b on a.zhbm=b.zhbm where a.zhbm='"+SqlText(zhbm)+"' and a.djrq between '" + dt0 + "' and '" + dt2 + "'and a.ztz!=0 and a.ztz!=2 and b.jclb=0) and xb=0 ) as t";
                DataTable dt_zbbb = con.DataAccessor.QueryDataTable(sql);
                return dt_zbbb;
            }
        }
        /// <summary>
        /// Like GetQtMan, but it also requires the registering operator to resolve to staff name
        /// czy. The chain is a.czy → t_czygl.czym → ygbm → t_ygzd.bm → xm. There is no jclb filter
        /// here, so items of every category count.
        /// </summary>
        public DataTable GetYsgzlMan(DateTime dt, DateTime dt1, string zhbm, string czy)
        {
            DateTime dt0 = DateTime.Parse(dt.ToString("yyyy-MM-dd") + " 00:00:00");
            DateTime dt2 = DateTime.Parse(dt1.ToString("yyyy-MM-dd") + " 23:59:59");
            using (DbEntities con = new DbEntities())
            {
                // d.xm is compared in WHERE. Registrations whose operator cannot be resolved
                // through both joins never match.
                string sql = @"select COUNT(xb) as sl from (select xb from t_ttgzb where tm in (select tm from t_tempdjxm a left join t_zhxm b on a.zhbm = b.zhbm left join t_czygl c on a.czy = c.czym left join t_ygzd d on c.ygbm = d.bm where a.zhbm = '" + SqlText(zhbm) + "' and a.djrq between '" + dt0 + "' and '" + dt2 + "' and a.ztz != 0 and a.ztz != 2 and d.xm = '" + SqlText(czy) + "') and xb = 0 union all select xb from t_grgzb where tm in (select tm from t_tempdjxm a left join t_zhxm b on a.zhbm = b.zhbm left join t_czygl c on a.czy = c.czym left join t_ygzd d on c.ygbm = d.bm  where a.zhbm = '" + SqlText(zhbm) + "' and a.djrq between '" + dt0 + "' and '" + dt2 + "' and a.ztz != 0 and a.ztz != 2 and d.xm = '" + SqlText(czy) + "') and xb = 0 ) as t";
                DataTable dt_zbbb = con.DataAccessor.QueryDataTable(sql);
                return dt_zbbb;
            }
        }
         //获取参检人数
         public DataTable GetHyxm(DateTime dt, DateTime dt1)
        {
          
            // Returns one zhbm row per qualifying registration, with no grouping, for jclb = 1
            // items. Unlike the Mx variants, dt and dt1 go into BETWEEN exactly as given, with no
            // day widening.
            using (DbEntities con = new DbEntities())
            {
                string sql = @"select a.zhbm from t_tempdjxm a left join t_zhxm b on a.zhbm=b.zhbm where 
                                a.djrq between '" + dt+ "' and '" + dt1+ "' and a.ztz!=0 and a.ztz!=2 and b.jclb=1";
                DataTable dt_zbbb = con.DataAccessor.QueryDataTable(sql);
                return dt_zbbb;
            }
        }
          /// <summary>
          /// Lists zhbm for every registration that has an operator. Both bounds are strict, and
          /// ztz is not filtered, so voided statuses are included.
          /// </summary>
          public DataTable GetXmzs(DateTime dt, DateTime dt1)
        {
          
            using (DbEntities con = new DbEntities())
            {
                string sql = @"select zhbm from t_tempdjxm where djrq > '" + dt + "' and djrq< '" + dt1+"' and czy is not null ";
                DataTable dt_zbbb = con.DataAccessor.QueryDataTable(sql);
                return dt_zbbb;
            }
        }
        //获取参检人数
        public DataTable GetQtxm(DateTime dt, DateTime dt1)
        {

            // Per-registration zhbm list like GetHyxm, but for jclb = 0 items, with the same
            // un-widened inclusive bounds.
            using (DbEntities con = new DbEntities())
            {
                string sql = @"select a.zhbm from t_tempdjxm a left join t_zhxm b on a.zhbm=b.zhbm where 
                                a.djrq between '" + dt + "' and '" + dt1 + "' and a.ztz!=0 and a.ztz!=2 and b.jclb=0";
                DataTable dt_zbbb = con.DataAccessor.QueryDataTable(sql);
                return dt_zbbb;
            }
        }
         //进行励湖------------------
        public DataTable GetLsjxMx(DateTime dt, DateTime dt1)
        {
            // Counts t_jjxb rows per zhbm for every tm that has a T_drxpjl entry with sfjx = 1
            // inside the day-widened range. The date filter applies to the T_drxpjl entry, not to
            // the t_jjxb rows.
            DateTime dt0 = DateTime.Parse(dt.ToString("yyyy-MM-dd") + " 00:00:00");
            DateTime dt2 = DateTime.Parse(dt1.ToString("yyyy-MM-dd") + " 23:59:59");
            using (DbEntities con = new DbEntities())
            {
                string sql = @"select a.zhbm,b.zhmc,COUNT(1) as sl from t_jjxb a left join t_zhxm b on a.zhbm=b.zhbm 
                               where a.tm in (select tm from T_drxpjl where rq between
                              '" + dt0 + "' and '" + dt2 + "' and sfjx =1 ) group by a.zhbm,b.zhmc order by sl desc";
                DataTable dt_zbbb = con.DataAccessor.QueryDataTable(sql);
                return dt_zbbb;
            }
        }

        /// <summary>
        /// Counts registrations per combined item limited to one yzbm, using strict bounds with no
        /// day widening. There is no ztz filter, so every status is counted.
        /// </summary>
        public DataTable GetYzbmMx(DateTime dt, DateTime dt1,string yzbm)
        {
            using (DbEntities con = new DbEntities())
            {
                string sql = @"select a.zhbm,b.zhmc,COUNT(1) as sl from t_tempdjxm a left join t_zhxm b on a.zhbm=b.zhbm 
                                where a.djrq > '"+dt+"' and a.djrq<'"+dt1+"' and b.yzbm='"+SqlText(yzbm)+"' group by a.zhbm,b.zhmc order by sl desc";
                DataTable dt_zbbb = con.DataAccessor.QueryDataTable(sql);
                return dt_zbbb;
            }
        }
        //医师各种类
        public DataTable GetYsgzlMx(DateTime dt, DateTime dt1)
        {
            using (DbEntities con = new DbEntities())
            {
                // Produces one row per staff name and item with the number of registrations that
                // staff member made. It skips null or empty czy, and ztz 0 and 2. Rows are ordered
                // by name, then zhbm, so each person's items come together.
                string sql = @"select a.zhbm,d.xm,b.zhmc,COUNT(1) as sl from t_tempdjxm a left join t_zhxm b on a.zhbm=b.zhbm left join t_czygl c 
                                on a.czy=c.czym left join t_ygzd d on c.ygbm=d.bm  where a.djrq > '"+dt+"' and a.djrq<'"+dt1+"' and a.czy is not null and a.czy !='' and a.ztz!=0 and a.ztz!=2 group by d.xm,a.zhbm,b.zhmc order by d.xm,a.zhbm";
                DataTable dt_zbbb = con.DataAccessor.QueryDataTable(sql);
                return dt_zbbb;
            }
        }
        //进行励湖
          public DataTable GetLsjx(DateTime dt, DateTime dt1)
        {
               
                // Returns whole t_jjxb rows, not counts, for the same sfjx = 1 T_drxpjl selection
                // as GetLsjxMx. Here dt and dt1 are used as passed.
                using (DbEntities con = new DbEntities())
                {
                    //仅限职业
                    string sql = @" select * from t_jjxb where tm in (select tm from T_drxpjl where rq between
                                 '" + dt + "' and '" + dt1 + "' and sfjx =1 )";
                    DataTable dt_zbbb = con.DataAccessor.QueryDataTable(sql);
                    return dt_zbbb;
                }
            
        }
          //类别
        public DataTable GetYzbm(DateTime dt, DateTime dt1)
        {
            using (DbEntities con = new DbEntities())
            {
                // Counts registrations per yzbm inside strict bounds. The != '' test drops empty
                // codes, and under SQL null rules it drops null codes too.
                string sql = @"select COUNT(1) as rs,t_zhxm.yzbm from t_tempdjxm left join t_zhxm on 
                                t_tempdjxm.zhbm=t_zhxm.zhbm where t_tempdjxm.djrq > '"+dt+"' and t_tempdjxm.djrq < '"+dt1+"' and t_zhxm.yzbm !='' group by t_zhxm.yzbm";
                DataTable dt_zbbb = con.DataAccessor.QueryDataTable(sql);
                return dt_zbbb;
            }
        }
        //成绩维护列表
        /// <summary>
        /// 获取成绩维护列表
        /// </summary>
        /// <returns></returns>
        public List<t_grgzb> GetGrgzb(short fddm, DateTime dt, DateTime dt1)
        {
            using (DbEntities db = new DbEntities())
            {
                // Bounds are strict on both sides. A tjrq exactly equal to dt or dt1 is left out,
                // and rows with tmztz 0 are skipped.
                var q = from b in db.t_grgzbs where b.fddm == fddm && b.tmztz != 0 && b.tjrq > dt && b.tjrq < dt1 select b;
                // An empty match returns null rather than an empty list, so callers must check for
                // null. Any() and ToList() each send the query to the database.
                if (q.Any())
                {
                    return q.ToList();
                }
                else
                {
                    return null;

                }
            }


        }

        /// <summary>
        /// Mirrors GetGrgzb over t_ttgzbs, with the same strict bounds, the same tmztz filter and
        /// the same null-on-empty return.
        /// </summary>
        public List<t_ttgzb> GetTtgzb(short fddm, DateTime dt, DateTime dt1)
        {
            using (DbEntities db = new DbEntities())
            {
                var q = from b in db.t_ttgzbs where b.fddm == fddm && b.tmztz != 0 && b.tjrq > dt && b.tjrq < dt1 select b;
                if (q.Any())
                {
                    return q.ToList();
                }
                else
                {
                    return null;

                }
            }


        }
        /// <summary>
        /// Returns the first t_grgzb row with this tm, or null if none exists. The row is read
        /// before the context is disposed and returned afterwards.
        /// </summary>
        public t_grgzb GetGrgzbByTm(int tm)
        {
            t_grgzb result;
            using (DbEntities db = new DbEntities())
            {
                var q = from t in db.t_grgzbs where t.tm == tm select t;
                if (q.Any())
                {
                    result = q.First();
                }
                else {
                    result = null;
                }

            }
            return result;
        }
        /// <summary>
        /// 根据tm得到该记录person的所有数据
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public string GetGrgzbListByTm(int tm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Projects selected columns into an anonymous type. ssbm, ygh and htbm are emitted
                // with a constant value rather than read from the row, so the JSON always carries
                // those keys.
                var q = from t in db.t_grgzbs where t.tm == tm
                        select new
                        {
                            t.tm,
                            t.hyh,
                            t.xm,
                            t.xb,
                            t.nl,
                            ssbm="",
                            t.tjrq,
                            ygh="",
                            htbm="",
                            t.fddm,
                            t.dh,
                            t.sfzh,
                            t.tcbm,
                            t.hfbz
                        };

                // Serializes the list as a JSON array with property names as keys. No match yields
                // "[]" rather than null.
                return JsonConvert.SerializeObject(q.ToList());
            }
        }
        /// <summary>
        /// 根据tm得到该套餐
        /// </summary>
        /// <param name="tmh"></param>
        /// <returns></returns>
        public string GetTcByTm(int tmh)
        {
            using (DbEntities db = new DbEntities())
            {
                // An inner join links the person row's tcbm to t_tcs. A tm with no matching
                // package, or with no person row, produces an empty array.
                var q = from grgzb in db.t_grgzbs where grgzb.tm == tmh
                        join tc in db.t_tcs on grgzb.tcbm equals tc.tcbm
                        select tc;

                return JsonConvert.SerializeObject(q.ToList());

            }
        }
        //界面修改------------------------------
        public OperationResult Updategrgzb(t_grgzb en)
        {
            // Updates the entity directly through the ORM with no explicit transaction. Any
            // exception becomes a Failure result carrying the exception's own message.
            OperationResult result = new OperationResult();

            using (DbEntities db = new DbEntities())
            {
                try
                {
                    db.t_grgzbs.OrmAccessor.Update(en);
                    result.State = DataState.Successful;
                    result.Message = "修改成功";
                }
                catch (Exception ex)
                {
                    result.State = DataState.Failure;
                    result.Message = ex.Message;
                }
            }

            return result;

        }
        /// <summary>
        /// Appends one t_czrz log row with the action text '删除'. It only writes the log and removes
        /// no data itself.
        /// </summary>
        public OperationResult GrgzbCzrzDel(string czy, int tmztz, int tm)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction ts = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        // czrq is the server's current time in its default string form. tm is
                        // written inside quotes, and tmztz is written as a bare number.
                        db.DataAccessor.Execute("insert into t_czrz(czy,czrq,czfs,tmztz,tm) values ('" + SqlText(czy) + "','" + DateTime.Now.ToString() + "','删除'," + tmztz + ",'" + tm + "')");
                        ts.Commit();
                        result.State = DataState.Successful;
                        result.Message = "删除成功！";
                    }
                    catch (Exception)
                    {
                        // Any failure, including a failing Commit, is rolled back and turned into
                        // a fixed message. The exception detail is not passed on.
                        ts.Rollback();
                        result.State = DataState.Failure;
                        result.Message = "删除失败！请联系网络管理员。";
                    }

                }
            }
            return result;
        }
        /// <summary>
        /// Same log insert as GrgzbCzrzDel, but the action text comes from czfs and is
        /// quote-doubled with SqlText. Success and failure produce 分配 messages.
        /// </summary>
        public OperationResult CzrzFpks(string czy,int tmztz, string czfs, int tm)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction ts = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        db.DataAccessor.Execute("insert into t_czrz(czy,czrq,czfs,tmztz,tm) values ('" + SqlText(czy) + "','" + DateTime.Now.ToString() + "','" + SqlText(czfs) + "'," + tmztz + ",'" + tm + "')");
                        ts.Commit();
                        result.State = DataState.Successful;
                        result.Message = "分配成功";
                    }
                    catch (Exception)
                    {
                        ts.Rollback();
                        result.State = DataState.Failure;
                        result.Message = "分配失败！请联系网络管理员。";
                    }
                    
                }
            }
            return result;
        }

        /// <summary>
        /// Same log insert with the action text '修改' and the same commit/rollback pattern as the
        /// other log writers.
        /// </summary>
        public OperationResult GrgzbCzrzUpdate(string czy, int tmztz, int tm)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction ts = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        db.DataAccessor.Execute("insert into t_czrz(czy,czrq,czfs,tmztz,tm) values ('" + SqlText(czy) + "','" + DateTime.Now.ToString() + "','修改'," + tmztz + ",'" + tm + "')");
                        ts.Commit();
                        result.State = DataState.Successful;
                        result.Message = "删除成功！";
                    }
                    catch (Exception)
                    {
                        ts.Rollback();
                        result.State = DataState.Failure;
                        result.Message = "删除失败！请联系网络管理员。";
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// Same log insert with the action text '恢复'.
        /// </summary>
        public OperationResult GrgzbCzrzHF(string czy, int tmztz, int tm)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction ts = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        db.DataAccessor.Execute("insert into t_czrz(czy,czrq,czfs,tmztz,tm) values ('" + SqlText(czy) + "','" + DateTime.Now.ToString() + "','恢复'," + tmztz + ",'" + tm + "')");
                        ts.Commit();
                        result.State = DataState.Successful;
                        result.Message = "删除成功！";
                    }
                    catch (Exception)
                    {
                        ts.Rollback();
                        result.State = DataState.Failure;
                        result.Message = "删除失败！请联系网络管理员。";
                    }

                }
            }
            return result;
        }
        /// <summary>
        /// 按TM删除
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public OperationResult Del(int tm)
        {
            // Archives and removes every row for one tm across seven tables. For each table it
            // first copies rows into the matching t_del table, then deletes them from the live
            // table. Copying before deleting keeps the archive complete, and Hf reverses the
            // process.
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction ts = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        //成绩表
                        db.DataAccessor.Execute("insert t_delgrgzb select * from t_grgzb where tm='"+tm+"'");
                        // insert … select * relies on each t_del table having the same columns in
                        // the same order as its live table. If the layouts differ, the insert
                        // throws and the whole operation rolls back.
                        db.t_grgzbs.Delete(t => t.tm == tm);
                        //借检项目对照表
                        db.DataAccessor.Execute("insert t_deljjxb select * from t_jjxb where tm='" + tm + "'");
                        db.t_jjxbs.Delete(t => t.tm == tm);
                        //损伤明细表
                        db.DataAccessor.Execute("insert t_delsfmxb select * from t_sfmxb where tm='" + tm + "'");
                        db.t_sfmxbs.Delete(t => t.tm == tm);
                        //tf表
                        db.DataAccessor.Execute("insert t_deltfb select * from t_tfb where tm='" + tm + "'");
                        db.t_tfbs.Delete(t => t.tm == tm);
                        //删除检查结果
                        db.DataAccessor.Execute("insert t_deltjjg select * from t_tjjg where tm='" + tm + "'");
                        db.t_tjjgs.Delete(t => t.tm == tm);
                        //删除检查数据
                        db.DataAccessor.Execute("insert t_deltjjd select * from t_tjjd where tm='" + tm + "'");
                        db.t_tjjds.Delete(t => t.tm == tm);
                        //删除日志数据
                        db.DataAccessor.Execute("insert T_deldrxpjl select * from T_drxpjl where tm='" + tm + "'");
                        // T_drxpjl is removed with raw SQL rather than an entity-set Delete, but
                        // it follows the same copy-then-delete order.
                        db.DataAccessor.Execute("delete from T_drxpjl where tm='" + tm + "'");
                       
                        // Commit runs only after all seven copy/delete pairs succeed. A failure at
                        // any step jumps to the catch and calls Rollback.
                        ts.Commit();
                        result.State = DataState.Successful;
                        result.Message = "删除成功！";
                    }
                    catch (Exception)
                    {
                        // Rollback is meant to leave both the live tables and the archive tables
                        // as they were before the call.
                        ts.Rollback();
                        result.State = DataState.Failure;
                        result.Message = "删除失败！请联系网络管理员。";
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 恢复(恢复tm)
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public OperationResult Hf(int tm)
        {
            // Reverses Del for one tm. For each of the seven archive tables it inserts the rows
            // back into the live table, then deletes them from the archive, all inside one
            // transaction.
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction ts = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        //成绩表
                        db.DataAccessor.Execute("insert t_grgzb select * from t_delgrgzb where tm='"+tm+"'");
                        // The archive delete follows the insert, so rows leave t_delgrgzb only
                        // after they have been copied back into t_grgzb.
                        db.DataAccessor.Execute("delete from t_delgrgzb where tm='" + tm + "'");
                        
                        //借检项目对照表
                        db.DataAccessor.Execute("insert t_jjxb select * from t_deljjxb where tm='" + tm + "'");
                        db.DataAccessor.Execute("delete from t_deljjxb where tm='" + tm + "'");
                        //损伤明细表
                        db.DataAccessor.Execute("insert t_sfmxb select * from t_delsfmxb where tm='" + tm + "'");
                        db.DataAccessor.Execute("delete from t_delsfmxb where tm='" + tm + "'");
                        
                        //tf表
                        db.DataAccessor.Execute("insert t_tfb select * from t_deltfb where tm='" + tm + "'");
                        db.DataAccessor.Execute("delete from t_deltfb where tm='" + tm + "'");
                        //删除检查结果
                        db.DataAccessor.Execute("insert t_tjjg  select * from t_deltjjg where tm='" + tm + "'");
                        db.DataAccessor.Execute("delete from t_deltjjg where tm='" + tm + "'");
                        //删除检查数据
                        db.DataAccessor.Execute("insert t_tjjd  select * from t_deltjjd where tm='" + tm + "'");
                        db.DataAccessor.Execute("delete from t_deltjjd where tm='" + tm + "'");
                        //删除日志数据
                        db.DataAccessor.Execute("insert T_drxpjl  select * from T_deldrxpjl where tm='" + tm + "'");
                        // T_drxpjl is restored last. Its archive rows are the last ones copied
                        // back and cleared.
                        db.DataAccessor.Execute("delete from T_deldrxpjl where tm='" + tm + "'");
                        // Commit runs only after all fourteen statements succeed. Otherwise the
                        // catch rolls back and returns Failure.
                        ts.Commit();
                        result.State = DataState.Successful;
                        result.Message = "恢复成功！";
                    }
                    catch (Exception)
                    {
                        // Errors are not surfaced. Callers see only the fixed failure message in
                        // the OperationResult.
                        ts.Rollback();
                        result.State = DataState.Failure;
                        result.Message = "恢复失败！请联系网络管理员。";
                    }
                }
            }
            return result;
        }
        
    }
}
