/*
 * Reads rows from t_ttgzbs (one row per tm, carrying the contract code htbm, group code htfzbm and
 * status tmztz), and moves every row for one tm between the live tables and their t_del/T_del
 * archive copies. Del and Hf are mirror images: each runs seven copy-then-delete pairs inside one
 * transaction, so a tm's rows move together or not at all. The query methods open their own
 * DbEntities and return null rather than an empty list when nothing matches, so callers must check
 * for null. GetWJRYByHtbm and GetWjryByHtbm treat tmztz 0 and -1 as pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;
using RENRABEX.Entities.DTO;
using EAS.Data.ORM;
using EAS.Services;
using RENRABEX.Data;
using EAS.Data.Linq;
using EAS.Data;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 检查项目业务实现类
    /// </summary>
    public partial class t_ttgzbBll : It_ttgzb
    {
        /// <summary>
        /// 根据合同编码获取所有人员
        /// </summary>
        /// <param name="htbm"></param>
        /// <returns></returns>
        public List<t_ttgzb> GetTtgzbsByHtbm(int htbm,short tmztz)
        {
            using (DbEntities db = new DbEntities())
            { 
                // Any tmztz above 6 turns the status filter off: htbm 5 with tmztz 7 returns every
                // row of contract 5, while tmztz 3 returns only rows whose status is 3.
                bool iftmztz=false;
                if (tmztz > 6)
                {
                    iftmztz = true;
                }
                // When iftmztz is true, the OR is true for every row, so only the htbm condition
                // narrows the result.
                var query = db.t_ttgzbs.Where(a => a.htbm == htbm&&(iftmztz||a.tmztz==tmztz));
                // Any and ToList each run a separate query. No match gives null, not an empty
                // list.
                if (query.Any())
                    return query.ToList();
                else
                    return null;

            }
        }
        /// <summary>
        /// 根据条码获取体检人员数据
        /// </summary>
        /// <param name="tm">条码</param>
        /// <returns></returns>
        public List<t_ttgzb> GetTtgzbsByTXTtm(int tm)
        {
            using (DbEntities db = new DbEntities())
            { 
                // All rows sharing the barcode are returned; null when there are none.
                var query = db.t_ttgzbs.Where(a => a.tm == tm);
                if (query.Any())
                    return query.ToList();
                else
                    return null;

            }
        }
        /// <summary>
        /// 根据条码获取当前人员检查状态
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public short GetTmztzByTm(int tm)
        {
            using (DbEntities db = new DbEntities())
            {
                // No ordering is applied, so if several rows share tm, First returns the status of
                // whichever row the database yields first.
                var query = db.t_ttgzbs.Where(a => a.tm==tm).Select(a=>a.tmztz);
                if (query.Any())
                {
                    return query.First();
                }
            }
            // -5 is returned only when no row has this tm, so callers can tell it apart from real
            // status values.
            return -5;//条码错误
        }


        /// <summary>
        /// 删除指定条码体检人员
        /// </summary>
        /// <returns></returns>
        public OperationResult Del(int tm)
        {
            OperationResult operationResult = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                // Every raw Execute and ORM Delete below runs on this one transaction's accessor,
                // so the seven table moves commit or roll back as a unit.
                using (var transaction = db.DataAccessor.CreateTransaction())
                {

                    try
                    {
                        //体检人员检查
                        db.DataAccessor.Execute("insert t_delttgzb select * from t_ttgzb where tm='" + tm.ToString() + "'");
                        // The row is deleted only after the INSERT ... SELECT * has copied it.
                        // Because of SELECT *, each archive table must have the same column count
                        // and order as its live table.
                        db.t_ttgzbs.Delete<t_ttgzb>(t => t.tm == tm);
                        //计价项目
                        db.DataAccessor.Execute("insert t_deljjxb select * from t_jjxb where tm='" + tm.ToString() + "'");
                        db.t_jjxbs.Delete(t => t.tm == tm);
                        //收费明细
                        db.DataAccessor.Execute("insert t_delsfmxb select * from t_sfmxb where tm='" + tm.ToString() + "'");
                        db.t_sfmxbs.Delete(t => t.tm == tm);
                        //条形管附
                        db.DataAccessor.Execute("insert t_deltfb select * from t_tfb where tm='" + tm.ToString() + "'");
                        db.t_tfbs.Delete(t => t.tm == tm);
                        //团检单位
                        db.DataAccessor.Execute("insert t_deltjjg select * from t_tjjg where tm='" + tm.ToString() + "'");
                        db.t_tjjgs.Delete(t => t.tm == tm);
                        //团检人员

                        db.DataAccessor.Execute("insert t_deltjjd select * from t_tjjd where tm='" + tm.ToString() + "'");
                        db.t_tjjds.Delete(t => t.tm == tm);
                  
                        //人员体检记录
                        db.DataAccessor.Execute("insert T_deldrxpjl select * from T_drxpjl where tm='" + tm.ToString() + "'");
                        // T_drxpjl is removed with raw SQL, while the other six tables are removed
                        // through their entity sets.
                        db.DataAccessor.Execute("delete from T_drxpjl where tm='" + tm.ToString() + "'");

                        // Commit is reached only after all seven tables have been copied and
                        // cleared. Any exception before it jumps to the rollback, so no
                        // half-archived tm remains.
                        transaction.Commit();
                        operationResult.State = OperationResultType.Success;
                        operationResult.Message = "删除成功！";

                    }
                    catch (Exception ex)
                    {
                        // The exception is discarded. The caller gets only a generic error
                        // message, not the database error.
                        transaction.Rollback();
                        operationResult.State = OperationResultType.Error;
                        operationResult.Message = "删除失败！请联系网络管理员。";
                    }
                    return operationResult;
                }
            }

        }


        /// <summary>
        /// 恢复已删除体检人员
        /// </summary>
        /// <returns></returns>
        public OperationResult Hf(int tm)
        {
            OperationResult operationResult = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (var transaction = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        //体检人员检查
                        db.DataAccessor.Execute("insert t_ttgzb select * from t_delttgzb where tm='" + tm.ToString() + "'");
                        // Restore mirrors Del in the same table order: copy back into the live
                        // table first, then clear the archive rows.
                        db.DataAccessor.Execute("delete from t_delttgzb where tm='" + tm.ToString() + "'");

                        //计价项目
                        db.DataAccessor.Execute("insert t_jjxb select * from t_deljjxb where tm='" + tm.ToString() + "'");
                        db.DataAccessor.Execute("delete from t_deljjxb where tm='" + tm.ToString() + "'");

                        //收费明细
                        db.DataAccessor.Execute("insert t_sfmxb select * from t_delsfmxb where tm='" + tm.ToString() + "'");
                        db.DataAccessor.Execute("delete from t_delsfmxb where tm='" + tm.ToString() + "'");

                        //条形管附
                        db.DataAccessor.Execute("insert t_tfb select * from t_deltfb where tm='" + tm.ToString() + "'");
                        db.DataAccessor.Execute("delete from t_deltfb where tm='" + tm.ToString() + "'");


                        //团检单位
                        db.DataAccessor.Execute("insert t_tjjg  select * from t_deltjjg where tm='" + tm.ToString() + "'");
                        db.DataAccessor.Execute("delete from t_deltjjg where tm='" + tm.ToString() + "'");

                        //团检人员
                        db.DataAccessor.Execute("insert t_tjjd  select * from t_deltjjd where tm='" + tm.ToString() + "'");
                        db.DataAccessor.Execute("delete from t_deltjjd where tm='" + tm.ToString() + "'");

                        //人员体检记录
                        db.DataAccessor.Execute("insert T_drxpjl  select * from T_deldrxpjl where tm='" + tm.ToString() + "'");
                        db.DataAccessor.Execute("delete from T_deldrxpjl where tm='" + tm.ToString() + "'");


                        // An INSERT ... SELECT that matches no archived rows does not throw, so
                        // restoring a tm that was never deleted still reports success.
                        transaction.Commit();
                        operationResult.State = OperationResultType.Success;
                        operationResult.Message = "恢复成功！";

                    }
                    catch (Exception ex)
                    {
                        // A failure at any step undoes every restore step already run in this
                        // transaction.
                        transaction.Rollback();
                        operationResult.State = OperationResultType.Error;
                        operationResult.Message = "恢复失败！请联系网络管理员。";
                    }
                    return operationResult;
                }
            }

        }
        /// <summary>
        /// 根据合同编码获取没有检查的人员
        /// </summary>
        /// <param name="htbm"></param>
        /// <returns></returns>
        public List<dto_wjrs> GetWJRYByHtbm(int htbm)
        {
            using (DbEntities db = new DbEntities())
            {
                // The inner join drops pending people whose htfzbm has no matching t_htfzbs row,
                // so they are not counted here.
                var pending = from a in db.t_ttgzbs
                             join b in db.t_htfzbs
                             on a.htfzbm equals b.htfzbm
                             where a.htbm == htbm && (a.tmztz == 0 || a.tmztz == -1)//接到通知单中
                             select new
                             {
                                 // Only the barcode and group fields are projected, so each
                                 // pending person adds one element to the group's count.
                                 a.tm,
                                 b.htfzbm,
                                 b.htfzmc
                             };
                if (pending.Any())
                {
                    // Groups by group code and name and counts members. For example, 3 pending
                    // people in group 10 and 2 in group 11 give two dto_wjrs entries with wjrs 3
                    // and 2.
                    return pending.GroupBy(
                        t => new
                        {
                            t.htfzbm,
                            t.htfzmc
                        }).
                        Select(t => new dto_wjrs
                        {
                            htfzbm = t.Key.htfzbm,
                            htfzmc = t.Key.htfzmc,
                            wjrs = t.Count()
                        }).ToList();
                }
            }
            // Reached only when nothing is pending for the contract.
            return null;
        }

        /// <summary>
        /// 根据体检分组编码获取未检查的人员
        /// </summary>
        /// <param name="htfzbm"></param>
        /// <returns></returns>
        public List<t_ttgzb> GetWjryByHtfzbm(int htfzbm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Uses the same pending statuses (0 or -1) as GetWJRYByHtbm but has no join, so it
                // also returns people whose group has no t_htfzbs row.
                var query = db.t_ttgzbs.Where(a => a.htfzbm==htfzbm&&(a.tmztz==0||a.tmztz==-1));//接到通知单中
                if (query.Any())
                {
                    return query.ToList();
                }
            }
            return null;
        }
    }
}
