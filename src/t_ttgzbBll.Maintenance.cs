/*
 * Reads and maintains group examination rows in t_ttgzbs, opening a new DbEntities context for
 * each call. The lookups by tm check t_ttgzbs first and fall back to t_grgzbs. They return a JSON
 * array whose rows are tagged xz "团体" or "个人", or an empty string when neither table holds the tm.
 * Writes report through OperationResult, with State 1 on success and another value plus the
 * exception text on failure. The batch insert takes each row's hyh from t_hybs by matching sfzh,
 * or from BasicBll when there is no sfzh or no match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using EAS.Data;
using EAS.Data.Linq;
using RENRABEX.Entities;
using RENRABEX.Data;
using EAS.Services;
using RENRABEX.BLL;
using Newtonsoft.Json;

namespace RENRABEX.BLL
{
    /// <summary>
    /// File:t_ttgzbBll.Maintenance.cs
    /// Summary:团体管理Bll
    /// </summary>
    public partial class t_ttgzbBll : It_ttgzb
    {
        /// <summary>
        ///  通过团体编码获取团体信息
        /// </summary>
        /// <param name="tm"></param>
        public string GetTtTcByTm(int tm)
        {
            string result;
            using (DbEntities db = new DbEntities())
            {

                // The query is deferred, so Any() and the later joins each run their own database
                // query inside this context.
                var c = db.t_ttgzbs.Where(t => t.tm == tm);
                if(c.Any())
                {
                    // Both joins are inner joins, so a row whose htfzbm or tcbm has no partner is
                    // dropped. The result can then be "[]" even though c.Any() was true.
                    var data = c.Join(db.t_htfzbs, t => t.htfzbm, p => p.htfzbm, (t,  p) => new { t.hyh, t.xm, t.tjrq, tjlb = p.htfzmc, xz = "团体", p.tcbm }).Join(db.t_tcs, t => t.tcbm, p => p.tcbm, (t, p) => new { t.hyh, t.xm, t.tjrq, t.tjlb, xz = "团体", p.tcmc }).ToList();
                    result = JsonConvert.SerializeObject(data);
                }
                else
                {
                    var b = db.t_grgzbs.Where(t => t.tm == tm);
                    if(!b.Any())
                    {
                        // An empty string, not "[]", tells callers that the tm exists in neither
                        // table.
                        result = "";
                    }
                    else
                    {
                        // Individual rows have no group category, so tjlb repeats the package name
                        // tcmc.
                        var data = b.Join(db.t_tcs, t => t.tcbm, p => p.tcbm, (t, p) => new { t.hyh, t.xm, t.tjrq, tjlb = p.tcmc, xz = "个人", p.tcmc }).ToList();
                        result = JsonConvert.SerializeObject(data);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 修改团体管理表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public OperationResult UpdateModel(t_ttgzb model)
        {
            using (var db = new DbEntities())
            {
                OperationResult result = new OperationResult();
                try
                {
                    db.t_ttgzbs.OrmAccessor.Update(model);
                    result.Message = "团检人员信息更新成功";
                    result.State = 1;
                }
                catch (Exception e)
                {
                    result.Message = "团检人员信息更新失败请联系管理员" + e.Message;
                    // Failure here sets State 0, while InsertModel and Delete use 2 for failure.
                    result.State = 0;
                }
                return result;
            }
        }

        /// <summary>
        /// 批量插入团体管理表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public OperationResult InsertModel(List<t_ttgzb> model, short yydm)
        {
            int num = 0;
            string name = "";
            using (var db = new DbEntities())
            {
                OperationResult result = new OperationResult();
                var trans = db.DataAccessor.CreateTransaction();
                try
                {
                    foreach (t_ttgzb p in model)
                    {
                        // Only an exact empty string counts as missing. A null sfzh goes on to the
                        // t_hybs lookup instead.
                        if (p.sfzh == "")
                        {
                            p.hyh = new BasicBll().gethyh(yydm, 1);
                        }
                        else
                        {
                        // A matching sfz reuses that person's existing hyh. With no match, a new
                        // one comes from BasicBll.gethyh with yydm, as in the empty sfzh case.
                        var info = db.t_hybs.Where(t => t.sfz == p.sfzh).FirstOrDefault();
                        if (info == null)
                        {
                            p.hyh = new BasicBll().gethyh(yydm, 1);
                        }
                        else
                        {
                          
                                p.hyh = info.hyh;
                            
                        }
                    } 
                        // num and name are set after the hyh lookup but before Insert, so the
                        // failure message points at the row in progress. If the third row's Insert
                        // throws, it reports 3 and the third row's xm. If the third row's lookup
                        // throws, it reports 2 and the second row's xm.
                        num = num + 1;
                        name = p.xm;
                        // Rows are inserted one by one in one transaction, so a failure leaves none
                        // of them in the table.
                        db.t_ttgzbs.Insert(p);
                    }
                    trans.Commit();
                    result.Message = "团检人员信息添加成功。";
                    result.State = 1;
                }
                catch (Exception e)
                {
                    trans.Rollback();
                    result.Message = "团检人员信息更新失败请联系管理员" + e.Message + "号码：" + num + name;
                    result.State = 2;
                }
                return result;
            }

        }

        /// <summary>
        /// 输入团体编码 获取最大序号
        /// </summary>
        /// <param name="htbm">团体编码</param>
        /// <returns></returns>
        public int GetMaxxh(int htbm)
        {
            using (var db = new DbEntities())
            {
                // The cast to int? makes Max yield null when no rows match, and that null becomes
                // 0. An htbm with no rows gives 0, and one whose rows have xh 3 and 7 gives 7.
                return db.t_ttgzbs.Where(t => t.htbm == htbm).Max(t => (int?)t.xh) ?? 0;
            }
        }

        /// <summary>
        /// 输入体检编码 删除团体信息
        /// </summary>
        /// <param name="tm">体检编码</param>
        /// <returns></returns>
        public OperationResult Delete(int tm)
        {
            using (var db = new DbEntities())
            {
                using (var trans = db.DataAccessor.CreateTransaction())
                {
                    OperationResult result = new OperationResult();
                    try
                    {
                        // Removes every row carrying this tm, not just the first one.
                        db.t_ttgzbs.Delete(t => t.tm == tm);

                        trans.Commit();
                        result.Message = "团检人员信息删除成功。";
                        result.State = 1;
                    }
                    catch (Exception e)
                    {
                        trans.Rollback();
                        result.Message = "团检人员信息删除失败请联系管理员" + e.Message;
                        result.State = 2;
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Follows the same two-table lookup as GetTtTcByTm, but with a single join and xb added.
        /// Group rows therefore need only a matching t_htfzbs entry and carry no package name.
        /// </summary>
        public string getInfo(int tm)
        {
            string result;
            using (DbEntities db = new DbEntities())
            {

                var c = db.t_ttgzbs.Where(t => t.tm == tm);
                if (c.Any())
                {
                    var data = c.Join(db.t_htfzbs, t => t.htfzbm, p => p.htfzbm, (t, p) => new { t.hyh, t.xm, t.tjrq, tjlb = p.htfzmc, t.xb, xz = "团体" }).ToList();
                    result = JsonConvert.SerializeObject(data);
                }
                else
                {
                    var b = db.t_grgzbs.Where(t => t.tm == tm);
                    if (!b.Any())
                    {
                        result = "";
                    }
                    else
                    {
                        var data = b.Join(db.t_tcs, t => t.tcbm, p => p.tcbm, (t, p) => new { t.hyh, t.xm, t.tjrq, tjlb = p.tcmc, t.xb, xz = "个人" }).ToList();
                        result = JsonConvert.SerializeObject(data);
                    }
                }
            }
            return result;

        }

        public List<t_ttgzb> GetTtgzbsByHtfzbm(int htfzbm, short tmztz)
        {
            using (var db = new DbEntities())
            {
                bool iftmztz = false;
                // Passing the 登记信息确定 value turns off the status filter and returns rows of every
                // tmztz for this htfzbm. Any other value must match tmztz exactly.
                if (tmztz == (int)TtgzbEnum.登记信息确定)
                {
                    iftmztz = true;
                }

                var data = db.t_ttgzbs.Where(a => a.htfzbm == htfzbm && (iftmztz ? true : a.tmztz == tmztz));
                if (!data.Any())
                {
                    // Callers get null rather than an empty list when nothing matches, so they
                    // must check for it.
                    return null;
                }

                return data.ToList();
            }
        }
    }
}
