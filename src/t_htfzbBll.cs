/*
 * Reads and writes contract groups (t_htfzb) and the item rows (t_htxmb) linked to each group by
 * htfzbm, as a service bound to It_htfzb. Each method opens its own DbEntities context and
 * disposes it before returning, so calls share no state. The three write methods run their group
 * and item changes in one transaction. They report the outcome through an OperationResult, State 1
 * on success and 2 on failure, because exceptions raised inside the transaction are caught.
 * Single-record lookups return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Data.Access;
using EAS.Services;
using RENRABEX.Entities;
using RENRABEX.Data;

namespace RENRABEX.BLL
{
    /// <summary>
    /// The service name given in ServiceObject is what the EAS service layer registers, and
    /// ServiceBind ties this class to the It_htfzb contract that callers resolve.
    /// </summary>
    [ServiceObject("合同分组表")]
    [ServiceBind(typeof(It_htfzb))]
    public class t_htfzbBll : It_htfzb
    {
        /// <summary>
        /// 通过合同编码查询分组
        /// </summary>
        public List<RENRABEX.Entities.t_htfzb> GetListByhtbm(int htbm)
        {
            using (DbEntities dBEntity = new DbEntities())
            {
                // Returns an empty list, not null, when the contract has no groups.
                return dBEntity.t_htfzbs.Where(t => t.htbm == htbm).ToList();
            }
        }
        /// <summary>
        /// 通过合同编码查询分组
        /// </summary>
        public List<RENRABEX.Entities.t_htfzb> GetListByhtbm(int[] htbm)
        {
            using (DbEntities dBEntity = new DbEntities())
            {
                // Contains matches any code in the array, so {3, 7} returns the groups of contract
                // 3 and contract 7 in one query.
                return dBEntity.t_htfzbs.Where(t => htbm.Contains(t.htbm)).ToList();
            }
        }
        /// <summary>
        /// 分组插入方法，带分组项
        /// </summary>
        /// <param name="b">分组model</param>
        ///  <param name="xmb">分组项list集合</param>
        /// <returns></returns>
        public OperationResult Insert(RENRABEX.Entities.t_htfzb b, List<RENRABEX.Entities.t_htxmb> xmb)
        {
            // The result starts empty and is only filled in once the transaction has either
            // committed or thrown.
            OperationResult o = new OperationResult();
            using (DbEntities dBEntity = new DbEntities())
            {

                using (DbTransaction transaction = dBEntity.DataAccessor.CreateTransaction())
                {

                    try
                    {
                        // The items in xmb are inserted exactly as given; this method does not set
                        // their htfzbm, so the caller must already have linked them to the group.
                        dBEntity.t_htfzbs.Insert(b);

                        foreach (var item in xmb)//分组项内容的插入
                        {
                            dBEntity.t_htxmbs.Insert(item);
                        }

                        // Commit comes after every insert, so a failure on any item leaves the
                        // group and all items uncommitted together.
                        transaction.Commit();
                        o.State = 1;
                        o.Message = "分组项添加成功！";

                    }
                    catch (Exception)
                    {
                        // The exception is not rethrown and its details are dropped; callers only
                        // see State 2 and this fixed message.
                        o.State = 2;
                        o.Message = "分组项添加失败！请联系管理员。";
                    }
                }
            }
            return o;

        }

        /// <summary>
        /// 分组修改方法，带分组项
        /// </summary>
        public OperationResult Update(RENRABEX.Entities.t_htfzb b, List<RENRABEX.Entities.t_htxmb> xmb)
        {
            OperationResult o = new OperationResult();
            List<RENRABEX.Entities.t_htxmb> dBModel;
            using (DbEntities dBEntity = new DbEntities())
            {

                using (DbTransaction transaction = dBEntity.DataAccessor.CreateTransaction())
                {

                    try
                    {
                        dBEntity.t_htfzbs.Update(b);
                        // Update replaces the item set rather than merging it. If group 5 has 3
                        // stored items and xmb holds 2 items for group 5, there are 3 deletes and
                        // 2 inserts, leaving 2 items.
                        dBModel = dBEntity.t_htxmbs.Where(t => t.htfzbm == b.htfzbm).ToList();
                        foreach (var item in dBModel)
                        {
                            dBEntity.t_htxmbs.Delete(item);
                        }
                        // Items in xmb are inserted as given, so their htfzbm must already point
                        // at b.htfzbm or they will not belong to the updated group.
                        foreach (var item in xmb)
                        {
                            dBEntity.t_htxmbs.Insert(item);
                        }
                        // Committing only here keeps the old item set in place if any delete or
                        // insert fails.
                        transaction.Commit();
                        o.State = 1;
                        o.Message = "分组项修改成功！";
                    }
                    catch (Exception)
                    {
                        // As in Insert, the exception is swallowed and the transaction is left
                        // without a commit.
                        o.State = 2;
                        o.Message = "分组项修改失败！请联系管理员。";


                    }
                }
            }
            return o;

        }

        /// <summary>
        /// 分组项删除，同时删掉合同项明细
        /// </summary>
        /// <param name="b">分组表实体Entitie</param>
        /// <returns></returns>
        public OperationResult Delete(RENRABEX.Entities.t_htfzb b)
        {
            OperationResult o = new OperationResult();
            List<RENRABEX.Entities.t_htxmb> xmb;
            List<RENRABEX.Entities.t_ttgzb> gzb;
            using (DbEntities dBEntity = new DbEntities())
            {
                using (DbTransaction transaction = dBEntity.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        // The group, its items and its examinee rows in t_ttgzb are all removed by the
                        // same htfzbm inside one transaction. On success, no item or examinee row is
                        // left for the deleted group.
                        dBEntity.t_htfzbs.Delete(b);
                        // The items are looked up by b.htfzbm, so the passed entity must carry its
                        // group code.
                        xmb = dBEntity.t_htxmbs.Where(x => x.htfzbm == b.htfzbm).ToList();
                        foreach (var item in xmb)
                        {
                            dBEntity.t_htxmbs.Delete(item);
                        }
                        //删除分组后还需要删除相关联的条件规则表
                        gzb = dBEntity.t_ttgzbs.Where(g => g.htfzbm == b.htfzbm).ToList();
                        foreach (var itemSec in gzb)
                        {
                            dBEntity.t_ttgzbs.Delete(itemSec);
                        }


                        transaction.Commit();
                        o.State = 1;
                        o.Message = "删除分组成功！";
                    }
                    catch (Exception ex)
                    {
                        o.State = 2;
                        // Unlike Insert and Update, the failure message appends the full exception
                        // text, stack trace included.
                        o.Message = "删除分组失败！" + ex.ToString();


                    }
                }
            }
            return o;

        }

        /// <summary>
        /// 根据分组项编码获取对应的EditModel
        /// </summary>
        /// <param name="fzbm">分组项编码</param>
        /// <returns>返回分组对应的EditModel</returns>
        public RENRABEX.Entities.t_htfzb GetModelByfzbm(int fzbm)
        {
            using (DbEntities dBEntity = new DbEntities())
            {
                // Any and First each run their own query, so a match costs two database round
                // trips.
                var modelQueryable = dBEntity.t_htfzbs.Where(t => t.htfzbm == fzbm);
                if (modelQueryable.Any())
                {
                    return modelQueryable.First<RENRABEX.Entities.t_htfzb>();
                }
                // Null, not an exception, signals that no group has this code.
                return null;
            }
        }
        /// <summary>
        /// 根据分组项编码获取对应的EditModel
        /// </summary>
        /// <param name="fzbm">分组项编码</param>
        /// <returns>返回分组对应的EditModel</returns>
        public List<RENRABEX.Entities.t_htfzb> GetModelListByfzbm(int fzbm)
        {
            using (DbEntities dBEntity = new DbEntities())
            {
                var modelQuertable = dBEntity.t_htfzbs.Where(t => t.htfzbm == fzbm);
                if (modelQuertable.Any())
                {
                    return modelQuertable.ToList<RENRABEX.Entities.t_htfzb>();
                }
                // Returns null rather than an empty list when nothing matches, so callers must
                // check for null before iterating.
                return null;
            }


        }

        /// <summary>
        /// 根据合同编码  分组名称 查询 分组编码
        /// </summary>
        /// <param name="htbm"></param>
        /// <param name="htfzmc"></param>
        /// <returns></returns>
        public RENRABEX.Entities.t_htfzb GethtfzbmByhtbmAndhtfzmc(int htbm, string htfzmc)
        {
            using (DbEntities dBEntity = new DbEntities())
            {
                // All groups with this contract code and exact name are loaded, and the first is
                // returned. If a name repeats within one contract, which row comes first depends
                // on the query order.
                var groups = dBEntity.t_htfzbs.Where(t => t.htbm == htbm && t.htfzmc == htfzmc).ToList();
                if (groups.Any())
                {
                    return groups.First();
                }
                return null;
            }
        }
    }
}
