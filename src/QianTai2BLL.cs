/*
 * Reads and writes member, package, contract, group and registration rows for front-desk check-in,
 * and reports write outcomes through OperationResult instead of throwing. Each public method opens
 * its own DbEntities in a using block, so calls share no state. The multi-step writes in GRDJ,
 * Tjdj_CK, CancleDJByTm and UpdateGzbInfo run inside a DbTransaction and roll back on any
 * exception; AddHyb, InsertTtgzb and UpdateTtgzb use none. The entity and list lookups return null
 * rather than an empty result when nothing matches. Several writes build SQL text for
 * DataAccessor.Execute, passing string values through SqlText. CancleDJByTm repeats none of the
 * checks that IfCanCancleDJ_TJ makes.
 */
namespace RENRABEX.BLL
{
	using RENRABEX.Data;
	using RENRABEX.Entities;
	using RENRABEX.Entities.DTO;
	using EAS.Data.Access;
	using EAS.Data.Linq;
	using EAS.Services;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Bound as the IQianTai2 implementation; the class declares no fields, so an instance carries
	/// nothing from one call to the next.
	/// </summary>
	[ServiceBind(typeof(IQianTai2))]
	[ServiceObject("前台业务2")]
	public class QianTai2BLL : IQianTai2
	{

        #region 体检预约

        /// <summary>
        /// 根据会员编码获取会员信息
        /// </summary>
        /// <returns></returns>
        public t_hyb GetHyInfoByHyh(int hyh)
        {
            using (DbEntities db = new DbEntities())
            {
                // Any followed by First runs the query twice; no ordering is applied, so when
                // several rows share hyh the row returned is whichever the database yields first.
                var temp = db.t_hybs.Where(t => t.hyh == hyh);
                if (temp.Any())
                {
                    return temp.First();
                }
                return null;
            }
        }

        /// <summary>
        /// 根据法人代码获取有关值班信息
        /// </summary>
        /// <returns></returns>
        public List<t_ygzd> GetYgzdByFD(Int16 yydm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Only rows whose zhuxiao is 0 are kept, and a query with no matches gives null
                // instead of an empty list.
                var RstByYF = db.t_ygzds.Where(t => t.zhuxiao == 0 && t.yydm == yydm);
                if (RstByYF.Any())
                {
                    return RstByYF.ToList();
                }
                return null;
            }
        }

        /// <summary>
        /// 根据相关条件获取体检套餐项目
        /// </summary>
        /// <returns></returns>
        public List<t_tc> GetTCByCondition(Int16 xb, Int16 hyzk, Int16 fddm)
        {
            using (DbEntities db = new DbEntities())
            {
                // A value of 2 turns a filter off: xb 2 accepts every t.xb, while xb 1 accepts
                // rows with t.xb of 1 or 2; hyzk is filtered the same way. Only rows whose upflag
                // is the string "0" are returned, ordered by tcbm.
                var tcInfo = db.t_tcs.Where(t => t.fddm == fddm && t.upflag == "0" && t.zhuxiao == 0 && (xb == 2 ? true : (t.xb == xb || t.xb == 2)) && (hyzk == 2 ? true : (t.hyzk == hyzk || t.hyzk == 2)));
                if (tcInfo.Any())
                {
                    return tcInfo.OrderBy(t => t.tcbm).ToList();
                }
                return null;
            }
        }

        /// <summary>
        /// 根据相关条件获取体检套餐项目
        /// </summary>
        /// <returns></returns>
        public List<t_tc> GetTCByCondition2(Int16 xb, Int16 hyzk, Int16 fddm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Same filter as GetTCByCondition except that upflag must be the string "1", so
                // the two methods return disjoint sets of packages for the same arguments.
                var tcInfo = db.t_tcs.Where(t => t.fddm == fddm && t.upflag == "1" && t.zhuxiao == 0 && (xb == 2 ? true : (t.xb == xb || t.xb == 2)) && (hyzk == 2 ? true : (t.hyzk == hyzk || t.hyzk == 2)));
                if (tcInfo.Any())
                {
                    return tcInfo.OrderBy(t => t.tcbm).ToList();
                }
                return null;
            }
        }

        /// <summary>
        /// 根据身份证号取会员信息
        /// </summary>
        /// <param name="sfzh">身份证</param>
        /// <returns></returns>
        public t_hyb GetHyBySfzh(string sfzh)
        {
            // Returns before opening a context, so a null or empty sfzh never matches member rows
            // whose sfz is empty.
            if (string.IsNullOrEmpty(sfzh)) return null;
            using (DbEntities db = new DbEntities())
            {
                var temp = db.t_hybs.Where(t => t.sfz == sfzh);
                if (temp.Any())
                {
                    return temp.First();
                }
                return null;
            }
        }

        /// <summary>
        /// 添加体检会员信息
        /// </summary>
        /// <param name="thyb"></param>
        /// <returns></returns>
        public OperationResult AddHyb(t_hyb thyb)
        {
            // On success State and Message are never assigned, so the caller receives them as the
            // OperationResult constructor leaves them.
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                try
                {
                    BasicBll basic = new BasicBll();
                    // Any hyh the caller set is overwritten with the number from BasicBll.GetMax
                    // before the insert.
                    thyb.hyh = basic.GetMax("t_hyb", 1);
                    // Runs without a transaction; a failed insert is caught below and reported as
                    // State 0 with the innermost exception message.
                    db.t_hybs.Insert(thyb);
                }
                catch (Exception e)
                {
                    result.State = 0;
                    result.Message = (e.InnerException ?? e).Message;
                }
            }
            return result;
        }

        /// <summary>
        /// 个人登记
        /// </summary>
        /// <returns></returns>
        public OperationResult GRDJ(t_hyb thyb, t_grgzb tg, List<t_jjxb> ltj, bool ifExitHy)
        {
            OperationResult result = new OperationResult();

            using (DbEntities db = new DbEntities())
            {
                // One transaction covers the member, the t_grgzb row and every t_jjxb row, so
                // either all of them are stored or none are.
                DbTransaction tran = db.CreateTransaction();
                try
                {
                    // With a non-empty sfz the caller's ifExitHy is discarded and replaced by
                    // whether a member with that sfz already exists; with an empty sfz the
                    // caller's flag decides.
                    if (!string.IsNullOrEmpty(thyb.sfz))
                    {
                        var temp = db.t_hybs.Where(a => a.sfz == thyb.sfz);
                        if (temp.Any())
                        {
                            ifExitHy = true;
                        }
                        else
                        {
                            ifExitHy = false;
                        }
                    }

                    // The member is inserted only when not found, so a known sfz creates no second
                    // t_hyb row; the existing row is also left unchanged.
                    if (!ifExitHy)
                    {
                        db.t_hybs.Insert(thyb);
                    }

                    // tg is inserted whether or not the member already existed.
                    db.t_grgzbs.Insert(tg);

                    // Each t_jjxb is inserted on its own; an empty list inserts nothing, and a
                    // null list throws, which the catch turns into a rollback.
                    ltj.ForEach(t => { db.t_jjxbs.Insert(t); });

                    tran.Commit();
                    result.State = 1;
                    result.Message = "操作成功";
                    return result;
                }
                catch (Exception e)
                {
                    // Undoes whichever of the inserts had already run before the exception.
                    tran.Rollback();
                    result.State = 0;
                    result.Message = (e.InnerException ?? e).Message;
                    return result;
                }
            }


        }

        /// <summary>
        /// 体检客户查询
        /// </summary>
        /// <param name="fddm"></param>
        /// <param name="khmc"></param>
        /// <returns></returns>
        public List<dto_tjxx> GetTJXX(Int16 fddm, string khmc)
        {
            List<dto_tjxx> list = new List<dto_tjxx>();
            // A null or empty khmc sets ifmc, which makes the name condition true and returns
            // every contract for fddm.
            bool ifmc = string.IsNullOrEmpty(khmc);
            using (DbEntities db = new DbEntities())
            {
                // t_hts is joined to t_khs on khbm so the customer name can be filtered by
                // substring through Contains and copied into each dto_tjxx.
                var tjxx = (from a in db.t_hts
                            join b in db.t_khs
                            on a.khbm equals b.khbm
                            where a.fddm == fddm && (ifmc ? true : b.khmc.Contains(khmc))
                            select new dto_tjxx()
                            {
                                ywdbdm = a.ywdbdm,
                                htbm = a.htbm,
                                khbm = a.khbm,
                                khmc = b.khmc,
                                nd = a.nd,
                                htbj = a.htbj
                            });
                // Null is returned when no contract matches, never an empty list.
                if (tjxx.Any())
                {
                    list = tjxx.ToList();
                }
                else
                {
                    return null;
                }
                return list;
            }
        }

        /// <summary>
        /// 根据合同编码获取相应分组体检人数
        /// </summary>
        /// <param name="htbm"></param>
        /// <returns></returns>
        public List<t_htfzb> GetHtfz(int htbm, short htzt)
        {
            using (DbEntities db = new DbEntities())
            {
                bool ifhtzt = false;
                // An htzt of -1 acts as a wildcard: ifhtzt makes the status condition true, so
                // every group of htbm is returned whatever the contract status.
                if (htzt == -1)
                {
                    ifhtzt = true;
                }
                // The join to t_hts exists only to test b.htzt; only the t_htfzb rows are
                // selected.
                var htfzb = (from a in db.t_htfzbs
                             join b in db.t_hts
                             on a.htbm equals b.htbm
                             where a.htbm == htbm && (ifhtzt ? true : b.htzt == htzt)
                             select a);
                if (htfzb.Any())
                {
                    return htfzb.ToList();
                }
                return null;
            }
        }


        #endregion

        #region 团检登记
        /// <summary>
        /// 团检登记
        /// </summary>
        /// <param name="tg"></param>
        /// <returns></returns>
        public OperationResult Tjdj_CK(t_ttgzb tg, string isOpen)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {

                // One transaction covers the member insert, the t_ttgzb update and all the
                // t_tempdjxm statements, so a rollback on a later check also discards the earlier
                // steps.
                DbTransaction tran = db.CreateTransaction();
                try
                {
                    Int16 fddm = tg.fddm;
                    // djrq is taken once, so every t_tempdjxm row written in this call carries the
                    // same registration time text.
                    DateTime djrq = DateTime.Now;
                    int tm = tg.tm;

                    var tginfo = db.t_ttgzbs.Where(a => a.tm == tg.tm);

                    // If no t_ttgzb row has tg.tm, ttgzb is null and reading its hyh throws, which
                    // the outer catch turns into a rolled-back failure result.
                    t_ttgzb ttgzb = tginfo.FirstOrDefault();
                    int hyh = ttgzb.hyh;

                    #region 查找会员信息 身份证、手机

                    t_hyb hy = db.t_hybs.FirstOrDefault(t => t.sfz == tg.sfzh);
                    // Branch choice: an empty sfzh with a non-empty tel matches on tel1 and xm; a
                    // non-empty sfzh matches on sfz; otherwise no member is used. A null sfzh is
                    // not equal to the empty string, so it takes the sfz branch.
                    if (tg.sfzh == "" && tg.tel != "")//通过手机号和姓名登记
                    {
                        hy = db.t_hybs.FirstOrDefault(t => t.tel1 == tg.tel && t.xm == tg.xm);
                    }
                    else if (tg.sfzh != "")//通过身份证登记
                    {
                        hy = db.t_hybs.FirstOrDefault(t => t.sfz == tg.sfzh);
                    }
                    else
                    {
                        hy = null;
                    }

                    // A found member's hyh replaces the one read from t_ttgzb, and that value is
                    // written back to the row further down.
                    if (hy != null)
                    {
                        hyh = hy.hyh;
                    }
                    else
                    {
                        // The unit name for a new member is reached through t_ttgzbs.htbm, then
                        // t_hts, then t_khs.khmc; it is null if the chain breaks.
                        var tempdw = from a in db.t_khs
                                     join b in db.t_hts
                                     on a.khbm equals b.khbm
                                     join c in db.t_ttgzbs
                                     on b.htbm equals c.htbm
                                     where c.tm == tm
                                     select a.khmc;
                        string dw = tempdw.FirstOrDefault();

                        t_hyb hyss = new t_hyb();

                        hyss.hybz = 1;
                        // The hyh already stored on t_ttgzb is reused for the new member unless a
                        // t_hyb row holds it, in which case gethyh supplies a new number for fddm.
                        t_hyb hyhInUse = db.t_hybs.FirstOrDefault(t => t.hyh == hyh);
                        if (hyhInUse != null)
                        {
                            BasicBll basic = new BasicBll();
                            hyh = basic.gethyh(Convert.ToInt32(tg.fddm), 1);
                        }
                        hyss.hyh = hyh;
                        hyss.sfz = tg.sfzh;
                        hyss.xm = tg.xm;
                        hyss.xb = ttgzb.xb;
                        hyss.nl = ttgzb.nl;
                        hyss.hyzk = ttgzb.hyzk;
                        hyss.csrq = tg.csrq;
                        hyss.dw = dw;
                        hyss.mz = "";
                        hyss.xx = 4;
                        hyss.zw = "";
                        hyss.txdz = tg.bz;
                        hyss.yb = "";
                        hyss.tel1 = tg.tel;
                        hyss.tel2 = "";
                        hyss.tel3 = "";
                        hyss.email = "";
                        hyss.yhjb = ttgzb.tjjb;
                        hyss.bz = tg.bz;
                        db.t_hybs.Insert(hyss);
                    }
                    #endregion

                    // Re-reads the same t_ttgzb row and overwrites its registration fields; tmztz
                    // becomes 2, which IfCanCancleDJ_TJ accepts along with 1, and upflag becomes
                    // 1.
                    t_ttgzb ttgztemp = db.t_ttgzbs.FirstOrDefault(t => t.tm == tg.tm);
                    if (tginfo != null)
                    {
                        ttgztemp.hyh = hyh;
                        ttgztemp.xm = tg.xm;
                        ttgztemp.tmztz = 2;
                        ttgztemp.djczy = tg.djczy;
                        ttgztemp.tel = tg.tel;
                        ttgztemp.upflag = 1;
                        ttgztemp.bz = tg.bz;
                        ttgztemp.image = tg.image;
                        ttgztemp.tjrq = tg.tjrq;
                        db.t_ttgzbs.Update(ttgztemp);
                    }

                    //插入个人登记临时表 开始
                    db.DataAccessor.Execute("update t_tempdjxm set fddm=" + fddm + ",djrq='" + djrq.ToString() + "' where tm=" + tm + " and ztz=0");
                    // A group number of 0 means no group to copy items from; the rollback also
                    // discards the member insert and the row update made above.
                    int htfzbm = ttgzb.htfzbm;
                    if (htfzbm == 0)
                    {
                        tran.Rollback();
                        result.State = 0;
                        result.Message = "未能找到此客人对应的体检分组";
                        return result;
                    }
                    // The group's t_htxmb rows supply the zhbm values; a group with none fails the
                    // registration.
                    var tempdelete = from a in db.t_htxmbs
                                     where a.htfzbm == htfzbm
                                     select a;

                    List<t_htxmb> lt = new List<t_htxmb>();
                    if (tempdelete.Any())
                    {
                        lt = tempdelete.ToList();
                    }
                    else
                    {
                        tran.Rollback();
                        result.State = 0;
                        result.Message = "未能找到此人对应的体检分组";
                        return result;
                    }

                    string zhbms = "";
                    // Builds a comma list with no leading comma, for example zhbm 101 and 102 give
                    // "101,102", for the IN clause below.
                    for (int i = 0; i < lt.Count; i++)
                    {
                        if (i == 0)
                        {
                            zhbms = lt[i].zhbm.ToString();
                        }
                        else
                        {
                            zhbms += "," + lt[i].zhbm.ToString();
                        }
                    }
                    // Deletes only this tm's rows for the group's zhbm values, so registering
                    // again does not duplicate them; rows for other zhbm values stay.
                    db.DataAccessor.Execute("delete from t_tempdjxm where tm=" + tm + " and zhbm in (" + zhbms + ")");
                    // t_zhxm rows reached through the group's t_htxmbs provide the ksbm written
                    // with each zhbm.
                    var tempInsert = from a in db.t_zhxms
                                     join b in db.t_htxmbs
                                     on a.zhbm equals b.zhbm
                                     where b.htfzbm == htfzbm
                                     select a;
                    List<t_zhxm> zhls = new List<t_zhxm>();
                    if (tempInsert.Any())
                    {
                        zhls = tempInsert.ToList();
                    }
                    else
                    {
                        tran.Rollback();
                        result.State = 0;
                        result.Message = "该客户的合同分组下没有任何组合项目";
                        return result;
                    }

                    lis_reqitems rit = new lis_reqitems();
                    // One t_tempdjxm row per group item is inserted with ztz 0 and the shared
                    // djrq.
                    for (int i = 0; i < zhls.Count; i++)
                    {
                        string zh = zhls[i].zhbm.ToString();
                        string ks = zhls[i].ksbm.ToString();
                        string sql1 = "insert into t_tempdjxm(tm,zhbm,ksbm,djrq,ztz) values(" + tm + "," + zh + "," + ks + ",'" + djrq.ToString() + "',0) ";
                        db.DataAccessor.Execute(sql1);
                    }

                    //开单状态改为增项

                    string sql2 = "update t_tempdjxm set ztz=4,upflag=1,fddm=" + fddm + " ,djrq='" + djrq.ToString() + "'  from t_tempdjxm,t_zhxm where tm=" + tm + " and t_zhxm.zhbm=t_tempdjxm.zhbm and t_zhxm.jclb=2 and ztz=0";
                    // Rows still at ztz 0 whose t_zhxm.jclb is 2 move to ztz 4 with upflag 1;
                    // other rows stay at 0. IfCanCancleDJ_TJ ignores jclb 2 items, so these rows
                    // do not block cancellation.
                    db.DataAccessor.Execute(sql2);
                    // Committed before the queue call, so a failure in sendPaiduixinxi cannot undo
                    // the registration; its error is only appended to Message while State stays 1.
                    tran.Commit();
                    result.State = 1;
                    result.Message = "登记成功";
                    // The queue step runs only for the exact string "1".
                    if (isOpen == "1")
                    {
                        try
                        {
                            string caller = PaiDuiJiaoHaoBLL.sendPaiduixinxi(tm);
                            // When sendPaiduixinxi returns a non-empty value, it is appended to
                            // the success message on a new line.
                            if (!string.IsNullOrEmpty(caller)) result.Message += "\r\n请到" + caller + "体检";
                        }
                        catch (Exception e)
                        {
                            result.Message += "\r\n排队信息发送失败：" + (e.InnerException ?? e).Message;
                        }
                    }
                    return result;
                    //插入个人登记临时表 结束
                }
                catch (Exception e)
                {
                    tran.Rollback();
                    result.State = 0;
                    result.Message = "操作失败：" + (e.InnerException ?? e).Message;
                    return result;
                }
            }
        }

        /// <summary>
        /// 根据体检条码得到相应合同状态
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public Int16 GetHtztByTm(int tm)
        {

            using (DbEntities db = new DbEntities())
            {

                // The status comes from the contract that the t_ttgzb row's htbm points to.
                var temp = from a in db.t_ttgzbs
                           join b in db.t_hts
                           on a.htbm equals b.htbm
                           where a.tm == tm
                           select b.htzt;
                if (temp.Any())
                {
                    return temp.First();
                }

                // -1 means no row matched; GetHtfz treats -1 as a wildcard, so passing this value
                // on unchecked lists groups of every status.
                return -1;
            }
        }

        /// <summary>
        /// 根据体检条码判断此人是否可以撤销登记
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public OperationResult IfCanCancleDJ_TJ(int tm)
        {
            using (DbEntities db = new DbEntities())
            {
                OperationResult result = new OperationResult();
                // Only tmztz 1 or 2 may be cancelled; tmztz 0, which InsertTtgzb and CancleDJByTm
                // set, is refused. Checks run in order and the first failure's message is
                // returned.
                var tginfo = db.t_ttgzbs.Where(a => a.tm == tm && (a.tmztz == 1 || a.tmztz == 2));
                if (tginfo.Any())
                {

                }
                else
                {
                    result.State = 0;
                    result.Message = "该客户的状态无法取消登记";
                    return result;
                }

                // Any t_sfmxb row for tm blocks cancellation.
                var feeinfo = db.t_sfmxbs.Where(a => a.tm == tm);
                if (feeinfo.Any())
                {
                    result.State = 0;
                    result.Message = "此客户存在交费信息，不能取消登记";
                    return result;
                }
                // Any t_jjxb row for tm blocks cancellation.
                var mxinfo = db.t_jjxbs.Where(b => b.tm == tm);
                if (mxinfo.Any())
                {
                    result.State = 0;
                    result.Message = "此客户存在加项信息，不能取消登记";
                    return result;
                }
                // t_tempdjxm rows at ztz 1 to 4 block cancellation unless their t_zhxm.jclb is 2;
                // rows at ztz 0 never block.
                var zhinfo = from a in db.t_tempdjxms
                             join b in db.t_zhxms
                             on a.zhbm equals b.zhbm
                             where a.tm == tm && (a.ztz == 1 || a.ztz == 2 || a.ztz == 3 || a.ztz == 4) && b.jclb != 2
                             select a;

                if (zhinfo.Any())
                {
                    result.State = 0;
                    result.Message = "此客户已经有体检项目了，不能取消登记";
                    return result;
                }

                // Reached only after every check passes.
                result.State = 1;
                result.Message = "可以取消登记";
                return result;
            }

        }

        /// <summary>
        /// 根据体检条码取消登记
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public OperationResult CancleDJByTm(int tm)
        {
            using (DbEntities db = new DbEntities())
            {
                OperationResult result = new OperationResult();
                // Both statements share a transaction, so the status reset and the item deletion
                // succeed or fail together.
                DbTransaction tran = db.CreateTransaction();
                try
                {
                    // Resets tmztz to 0 and upflag to 1; hyh and the other fields set by Tjdj_CK
                    // stay, and a member created there is not removed.
                    string sql1 = "update t_ttgzb set tmztz=0,upflag=1 where tm=" + tm;
                    db.DataAccessor.Execute(sql1);

                    // Removes every t_tempdjxm row for tm, including the ztz 4 rows written by
                    // Tjdj_CK.
                    string sql2 = "delete from  t_tempdjxm where tm=" + tm;
                    db.DataAccessor.Execute(sql2);
                    tran.Commit();
                    result.State = 1;
                    result.Message = "取消登记成功";
                    return result;

                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    result.State = 0;
                    result.Message = "取消登记失败，" + (ex.InnerException ?? ex).Message;
                    return result;
                }
            }

        }

        #endregion

        #region 修改个人信息
        /// <summary>
        /// 插入体检个人信息
        /// </summary>
        /// <returns></returns>
        public OperationResult InsertTtgzb(t_ttgzb tg)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                // The null check comes after the context is opened; an early return still disposes
                // it through the using block.
                if (tg == null)
                {
                    result.State = 0;
                    result.Message = "参数不完整";
                    return result;
                }
                try
                {
                    BasicBll basic = new BasicBll();
                    // A new tm from gettmh always replaces the caller's value; hyh is generated
                    // only when the caller left it at 0.
                    int tm = basic.gettmh(tg.fddm, 1, 1);
                    if (tg.hyh == 0) tg.hyh = basic.gethyh(tg.fddm, 1);
                    tg.tm = tm;
                    // New rows start with tmztz 0, which IfCanCancleDJ_TJ refuses until Tjdj_CK
                    // sets 2.
                    tg.tmztz = 0;
                    tg.dybz = 0;
                    tg.upflag = 0;
                    tg.cs = 1;
                    int htbm = tg.htbm;
                    int tempmax = 0;
                    // xh is one past the largest xh already used in the same htbm, or 1 when none
                    // exist; existing xh values 1, 2 and 5 give 6, and a largest value of 0 also
                    // gives 1.
                    var temp = from a in db.t_ttgzbs where a.htbm==htbm select a;
                    if (temp.ToArray().Length>0)
                    {
                        tempmax = (from a in db.t_ttgzbs
                                   where a.htbm == htbm
                                   orderby a.xh descending
                                   select a.xh).First();
                    }
                    else
                    {
                        tempmax = 0;
                    }

                    if (tempmax != 0)
                    {
                        tg.xh = tempmax + 1;
                    }
                    else
                    {
                        tg.xh = 1;
                    }

                    db.t_ttgzbs.Insert(tg);
                    result.State = 1;
                    result.Message = "添加分组中的人员信息成功";
                    // Tag carries "hyh|tm", for example hyh 57 and tm 9001 give "57|9001", so the
                    // caller learns both generated numbers.
                    result.Tag = tg.hyh.ToString() + "|" + tg.tm.ToString();
                    return result;
                }
                catch (Exception ex)
                {
                    result.State = 0;
                    result.Message = (ex.InnerException ?? ex).Message;
                    return result;
                }
            }
        }

        /// <summary>
        /// 修改体检个人信息
        /// </summary>
        /// <returns></returns>
        public OperationResult UpdateTtgzb(t_ttgzb tg)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                try
                {
                    if (tg == null)
                    {
                        result.State = 0;
                        result.Message = "参数不完整";
                        return result;
                    }
                    // Only the listed columns change; string values pass through SqlText, while
                    // numbers and csrq are placed as their default text. A null image gives
                    // SqlText(null), which concatenates as empty text, so the column is set to ''.
                    string sql = "update t_ttgzb set sfzh='" + SqlText(tg.sfzh) + "',xm='" + SqlText(tg.xm) + "',hyzk=" + tg.hyzk + ",csrq='" + tg.csrq + "',nl=" + tg.nl + ",ygh='" + SqlText(tg.ygh) + "',ssbm='" + SqlText(tg.ssbm) + "',bz='" + SqlText(tg.bz) + "',tel='" + SqlText(tg.tel) + "',image='" + SqlText(tg.image?.ToString()) + "'  where tm=" + tg.tm;
                    db.DataAccessor.Execute(sql);
                    result.State = 1;
                    result.Message = "修改信息成功";
                    return result;
                }
                catch (Exception ex)
                {
                    result.State = 0;
                    result.Message = (ex.InnerException ?? ex).Message;
                    return result;
                }
            }
        }

        /// <summary>
        /// 修改体检个人信息(登记及工作站更新)
        /// </summary>
        /// <returns></returns>
        public OperationResult UpdateGzbInfo(dto_tjdjxx dt)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                // State starts at 0 so that every early return below reports failure.
                result.State = 0;
                if (string.IsNullOrEmpty(dt.xm))
                {
                    result.Message = "姓名不能为空";
                    return result;
                }
                // lx 2 is rejected; lx 0 updates t_grgzb, and any other value updates t_ttgzb.
                if (dt.tm == 0 || dt.lx == 2)
                {
                    result.Message = "请求参数不完整，未找到条码信息";
                    return result;
                }

                int tm = dt.tm;
                Int16 xb = dt.xb;
                Int16 hyzk = dt.hyzk;

                bool ifxb = true;
                bool ifhyzk = true;
                // A value of 2 skips the matching conflict check, and when both are 2 no
                // validation runs at all.
                if (xb == 2)
                {
                    ifxb = false;
                }
                if (hyzk == 2)
                {
                    ifhyzk = false;
                }
                if (!ifxb && !ifhyzk)
                {
                }
                else
                {
                    // The conflict checks run only for lx 0; the t_ttgzb path is never checked
                    // against packages or add-ons.
                    if (dt.lx == 0)
                    {
                        // Collects xb and hyzk from the package joined on tcbm and from each
                        // add-on joined through t_jjxbs, so both sources are checked.
                        var temp = from a in db.t_grgzbs
                                   join b in db.t_tcs
                                   on a.tcbm equals b.tcbm
                                   where a.tm == tm
                                   select new { xb = b.xb, hyzk = b.hyzk };

                        var tempsum = temp.ToList();

                        var tempsumJj = from a in db.t_jjxbs
                                        join b in db.t_zhxms
                                        on a.zhbm equals b.zhbm
                                        where a.tm == tm
                                        select new { xb = b.xb, hyzk = b.hyzk };

                        var tempxbJj = tempsumJj.ToList();

                        // xbtemp is the value opposite to the new xb: xb 0 looks for rows with xb
                        // 1, and xb 1 leaves xbtemp at 0. Rows marked 2 never conflict, so
                        // changing xb to 1 fails only if a package or add-on has xb 0.
                        Int16 xbtemp = 0;
                        Int16 hyzktemp = 0;
                        if (ifxb)
                        {
                            if (xb == 0)
                            {
                                xbtemp = 1;
                            }
                            bool ifsumxb1 = tempsum.Where(t => t.xb == xbtemp).Any();

                            bool ifxbJj = tempxbJj.Where(t => t.xb == xbtemp).Any();

                            if (ifsumxb1 || ifxbJj)
                            {
                                result.Message = "该人员存在与性别不符合的套餐项目或加项信息，性别修改失败";
                                return result;
                            }
                        }


                        if (ifhyzk)
                        {
                            // Works like the xb check: hyzk 0 looks for rows with hyzk 1, and hyzk
                            // 1 looks for rows with hyzk 0.
                            if (hyzk == 0)
                            {
                                hyzktemp = 1;
                            }
                            bool ifsumhyzk = tempsum.Where(t => t.hyzk == hyzktemp).Any();

                            bool ifhyzkJj = tempxbJj.Where(t => t.hyzk == hyzktemp).Any();
                            if (ifsumhyzk || ifhyzkJj)
                            {
                                result.Message = "该人员存在与婚姻状况不符合的套餐项目或加项信息，婚姻状况修改失败";
                                return result;
                            }
                        }
                    }
                }

                // The transaction covers only the writes; the validation reads above run outside
                // it.
                DbTransaction tran = db.CreateTransaction();
                try
                {
                    if (dt.lx == 0)
                    {
                        // If no t_grgzb row has dt.tm, setting its fields throws and the catch
                        // rolls back; csrq keeps only its date part.
                        t_grgzb tempgrgzb = db.t_grgzbs.FirstOrDefault(t => t.tm == dt.tm);
                        tempgrgzb.xm = dt.xm;
                        tempgrgzb.image = dt.image;
                        tempgrgzb.xb = dt.xb;
                        tempgrgzb.nl = (Int16)dt.nl;
                        tempgrgzb.hyzk = dt.hyzk;
                        tempgrgzb.csrq = dt.csrq.Date;
                        tempgrgzb.sfzh = dt.sfzh;
                        tempgrgzb.dh = dt.tel;
                        tempgrgzb.dz = dt.txdz;
                        tempgrgzb.dxtj = dt.dxtj;
                        tempgrgzb.bz = dt.txdz;
                        tempgrgzb.upflag = 1;
                        db.t_grgzbs.Update(tempgrgzb);


                        // The member is chosen by dt.hyh, not derived from tm, and hybz is set to
                        // 1.
                        string sqlHyb = "update t_hyb set hybz=1, xm='" + SqlText(dt.xm) + "',xb=" + dt.xb + ",nl=" + dt.nl + ",hyzk=" + dt.hyzk + " ,upflag=1 where hyh=" + dt.hyh;
                        db.DataAccessor.Execute(sqlHyb);

                        // pd_yssj and pd_rylb rows keyed by qtxtid equal to tm get the new name in
                        // both xm and txm.
                        string sqlcampus = "update pd_yssj set xm='" + SqlText(dt.xm) + "',txm='" + SqlText(dt.xm) + "' where qtxtid=" + dt.tm;
                        db.DataAccessor.Execute(sqlcampus);
                        string sqlcampus1 = "update pd_rylb set xm='" + SqlText(dt.xm) + "',txm='" + SqlText(dt.xm) + "' where qtxtid=" + dt.tm;
                        db.DataAccessor.Execute(sqlcampus1);
                        tran.Commit();
                        result.State = 1;
                        result.Message = "修改成功";
                        return result;
                    }

                    //更新t_ttgzb
                    t_ttgzb temptg = db.t_ttgzbs.FirstOrDefault(t => t.tm == dt.tm);
                    // Unlike the lx 0 path, this path also writes ygh and ssbm, takes bz from
                    // txdz, and below also sets tel1 on the member.
                    temptg.xm = dt.xm;
                    temptg.image = dt.image;
                    temptg.xb = dt.xb;
                    temptg.nl = (Int16)dt.nl;
                    temptg.hyzk = dt.hyzk;
                    temptg.csrq = dt.csrq.Date;
                    temptg.sfzh = dt.sfzh;
                    temptg.tel = dt.tel;
                    temptg.ygh = dt.ygh;
                    temptg.ssbm = dt.ssbm;
                    temptg.bz = dt.txdz;
                    temptg.upflag = 1;
                    db.t_ttgzbs.Update(temptg);
                    //更新t_hyb
                    string sql = "update t_hyb set hybz=1, xm='" + SqlText(dt.xm) + "',xb=" + dt.xb + ",nl=" + dt.nl + ",tel1='" + SqlText(dt.tel) + "',hyzk=" + dt.hyzk + ",upflag=1 where hyh=" + dt.hyh;
                    // The queue rows here get only xm; txm is left as it was.
                    db.DataAccessor.Execute(sql);

                    string sqlcampus2 = "update pd_yssj set xm='" + SqlText(dt.xm) + "' where qtxtid=" + dt.tm;
                    db.DataAccessor.Execute(sqlcampus2);
                    string sqlcampus3 = "update pd_rylb set xm='" + SqlText(dt.xm) + "' where qtxtid=" + dt.tm;
                    db.DataAccessor.Execute(sqlcampus3);
                    tran.Commit();
                    result.State = 1;
                    result.Message = "修改成功";
                    return result;
                }
                catch (Exception ex)
                {
                    // Undoes every statement run since CreateTransaction, including any partly
                    // applied member or queue updates.
                    tran.Rollback();
                    result.State = 0;
                    result.Message = (ex.InnerException ?? ex).Message;
                    return result;
                }
            }
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote, so a'b becomes a''b inside a quoted SQL literal; null
            // stays null, and string concatenation then renders it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
