/*
 * Stores and reads packages (t_tc) and their detail rows (t_tcxmmx), with each method opening and
 * disposing its own DbEntities context. SetTaoCan saves a package and replaces all of its detail
 * rows inside one transaction. The list methods parse an fddm from a string and filter on it,
 * where 0 or an unparseable value means no fddm filter. SetZhuxiao writes the zhuxiao value of one
 * package, and getTCMX maps a package's detail rows to their t_zhxm records. The write methods
 * catch exceptions and report them through OperationResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Data;
using EAS.Data.Access;
using EAS.Data.Linq;
using EAS.Services;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    [ServiceObject("套餐业务处理")]
    [ServiceBind(typeof(ITaoCan))]
    public class TaoCan :ITaoCan
    {
        /// <summary>
        /// 设置套餐
        /// </summary>
        public OperationResult SetTaoCan(t_tc tc, List<t_tcxmmx> tcmx)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction trans = db.CreateTransaction())
                {
                    try
                    {

                        // A tcbm of 0 marks a new package, which gets its code from
                        // BasicBll.GetMax, cast to short to fit tcbm, before the insert.
                        if (tc.tcbm == 0)
                        {
                            tc.tcbm = (short)new BasicBll().GetMax(tc.DbTableName, 1);
                            db.t_tcs.Insert(tc);
                        }
                        else
                        {
                            db.t_tcs.Update(tc);
                        }

                        // All existing detail rows of the package are deleted first, so tcmx
                        // replaces them completely; an empty tcmx leaves the package with no
                        // details.
                        db.t_tcxmmxs.Delete(t=>t.tcbm==tc.tcbm );
                        foreach (t_tcxmmx mx in tcmx)
                        {
                            // Each row takes the package code, which for a new package is the code
                            // generated above.
                            mx.tcbm = tc.tcbm;
                            db.t_tcxmmxs.Insert(mx);
                        }
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rollback undoes the package write and the detail delete and inserts
                        // together, and the exception message is returned with Error.
                        trans.Rollback();
                        result.State = ResultCode.Error;
                        result.Message = ex.Message;
                        return result;
                    }
                }
            }
            result.State = ResultCode.Success;
            result.Message = "操作成功！";
            return result;
        }
        /// <summary>
        /// 获取套餐
        /// </summary>
        public List<t_tc> getTaoCanList(string p)
        {
            using (DbEntities db = new DbEntities())
            {
                int fddm = 0;
                // TryParse leaves fddm at 0 on failure, so null, empty, non-numeric or "0" all
                // return every package; "12" filters to fddm 12.
                int.TryParse(p, out fddm);
                if (fddm == 0)
                {
                    return db.t_tcs.ToList();
                }
                return db.t_tcs.Where(t => t.fddm == fddm).ToList();
            }

        }
        /// <summary>
        /// 获取套餐
        /// </summary>
        public List<t_tc> getTaoCanList2(string p)
        {
            using (DbEntities db = new DbEntities())
            {
                int fddm = 0;
                int.TryParse(p, out fddm);
                if (fddm == 0)
                {
                    // upflag is compared as the string "0".
                    return db.t_tcs.Where(t => t.upflag == "0").ToList();
                }
                return db.t_tcs.Where(t =>t.fddm == fddm && t.upflag == "0").ToList();
            }
            
        }
        /// <summary>
        /// 获取注销套餐
        /// </summary>
        public List<t_tc> getTaoCanListByZX(string p)
        {
            using (DbEntities db = new DbEntities())
            {
                int fddm = 0;
                int.TryParse(p, out fddm);
                if (fddm == 0)
                {
                    // Only rows whose zhuxiao is 0 are kept.
                    return db.t_tcs.Where(t => t.zhuxiao == 0).ToList();
                }
                return db.t_tcs.Where(t => t.fddm == fddm && t.zhuxiao==0).ToList();
            }

        }
        /// <summary>
        /// 套餐注销标记
        /// </summary>
        public OperationResult SetZhuxiao(short tcbm, short zxbz)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                try
                {
                    // This runs without a transaction; a missing tcbm returns Error with nothing
                    // updated.
                    t_tc tc = db.t_tcs.FirstOrDefault(t => t.tcbm == tcbm);
                    if (tc == null)
                    {
                        result.State = ResultCode.Error;
                        result.Message = "没有找到该套餐，请重新选择！";
                        return result;
                    }
                    tc.zhuxiao = zxbz;
                    db.t_tcs.Update(tc);
                }
                catch (Exception ex)
                {
                    result.State = ResultCode.Error;
                    result.Message = ex.Message;
                    return result;
                }
            }
            result.State = ResultCode.Success;
            result.Message = "操作成功！";
            return result;
        }
        /// <summary>
        /// 根据套餐编码获取套餐明细
        /// </summary>
        public List<t_zhxm> getTCMX(short tcbm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Each detail row is joined to the t_zhxm with the same zhbm, so a row without a
                // match is dropped and a zhbm listed twice appears twice.
                return db.t_tcxmmxs.Where(t => t.tcbm == tcbm).Join(db.t_zhxms, t => t.zhbm, p => p.zhbm, (t, p) => p).ToList();
            }
        }

        public t_tc GetModelBytcbm(int tcid)
        {
            using (DbEntities db = new DbEntities())
            {
                var tcsql = db.t_tcs.Where(t => t.tcbm == tcid);
                // Any and First run as two queries; null is returned when no package has this
                // tcbm.
                if (tcsql.Any())
                {
                    return tcsql.First();
                }
                return null;
            }
        }
        
    }
}
