/*
 * Records a charge for one barcode (tm) in a single database transaction. The work row's status
 * goes to tmztz 2 and tjzje is increased. One t_sfmxb row is added per payment line, t_tempdjxm
 * rows are added for the combinations returned by getjjxmxbytm, and t_jjxb rows are flagged. A
 * T_drxpjl record is inserted whose amount fields split the payment lines by lx. After commit, the
 * record's xh is returned in Tag. When isOpen is "1", PaiDuiJiaoHaoBLL.sendPaiduixinxi is called
 * outside the transaction and its outcome is appended to the message. Any exception before commit
 * rolls everything back and returns Fail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using RENRABEX.Data;
using RENRABEX.Entities;
using RENRABEX.Entities.DTO;
using EAS.Services;
using EAS.Data.Access;
using EAS.Data;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 收费功能
    /// </summary>
    public partial class ShouFeiBll : IShouFei
    {
        /// <summary>
        /// 异常检查收费
        /// </summary>
        public OperationResult ShouFei(dto_gzb gzb, List<dto_sfmx> sfmxs, short fddm,string czy,int zje,string isOpen,string sfczy)
        {
            // zje is scaled by 100 before being added to tjzje, e.g. zje 350 adds 35000.
            int tjzje = zje * 100;
            // sfjx becomes 1 only when the caller's gzb.tmztz is 3, not the stored status. It is
            // saved on the record and decides below where age and tcorfzname come from.
            short sfjx = 0;
            OperationResult result = new OperationResult();
             using (DbEntities db = new DbEntities())
             {
                 // Every write below shares this transaction. The early returns and the catch roll
                 // it back, and only the Commit near the end keeps the writes.
                 DbTransaction dbt = db.CreateTransaction();
                 try
                 {
                     int count = 0;
                     if (gzb.tmztz==3)
                         sfjx = 1;
                     if (gzb.lx == 1)
                     {
                         // The WHERE filter on tmztz 1 or 3 makes the update itself the status
                         // check. Zero affected rows means the barcode is missing or in another
                         // state, so the charge is refused before anything else is written. This
                         // lx 1 branch also stamps tjrq.
                         count = db.DataAccessor.Execute("update t_grgzb set tmztz=2,upflag=1,tjrq=getdate(),tjzje=tjzje+" + tjzje + " where (tmztz=1 or tmztz=3) and  tm="+gzb.tm );
                         if (count<=0)
                         {
                             dbt.Rollback();
                             result.State = ResultCode.Fail;
                             result.Message = "当前条码状态不能进行收费操作!";
                             return result;
                         }

                     }
                     else if (gzb.lx == 2)
                     {
                         // Same guard against t_ttgzb for lx 2, without setting tjrq. Any other lx
                         // value skips both guarded updates and carries on.
                         count = db.DataAccessor.Execute("update t_ttgzb set tmztz=2,upflag=1,tjzje=tjzje+" + tjzje + "  where (tmztz=1 or tmztz=3) and  tm=" + gzb.tm);
                         if (count <= 0)
                         {
                             dbt.Rollback();
                             result.State = ResultCode.Fail;
                             result.Message = "当前条码状态不能进行收费操作!";
                             return result;
                         }
                     }
                     // gzbEntity is read from t_grgzb whatever lx is. Its fields are used only
                     // where lx is 1.
                     var gzbEntity = db.t_grgzbs.FirstOrDefault(t => t.tm == gzb.tm);
                     //插入收费信息
                     int maxxh = new BasicBll().GetMax(new t_sfmxb().DbTableName, sfmxs.Count);
                     // Each payment line becomes one row, with its lx stored as sffs and its
                     // amount as je.
                     foreach (var item in sfmxs)
                     {
                         t_sfmxb sfmx = new t_sfmxb
                         {
                             xh = maxxh++,
                             fddm = fddm,
                             je = item.je,
                             sffs = (short)item.lx,
                             czy = czy,
                             tjrq = DateTime.Now,
                             hslx = 0,
                             hsname = gzb.lx == 1 ? gzbEntity.xiaoshou : "",
                             sffx = 0,
                             tm = gzb.tm
                         };
                         db.t_sfmxbs.Insert(sfmx);
                     }
                     //插入登记项目信息
                     string zhmcs = "";
                     #region 检查组合获取
                     List<int> zhbmList = new List<int>();
                     // The JSON from getjjxmxbytm is read into a DataTable whose rows carry zhbm,
                     // ksbm, jg, jjxje and jjx.
                     DataTable dtZu = JsonConvert.DeserializeObject<DataTable>(this.getjjxmxbytm(gzb.tm, 1));
                     if (dtZu.Rows.Count > 0)
                     {
                         // Each jjx=1 row is removed together with the first jjx=-1 row that has
                         // the same zhbm, so such pairs cancel. For example, zhbm 12 with one row
                         // of each is dropped entirely, while a lone jjx=-1 row stays. Select
                         // returns arrays, so removing rows does not disturb this loop.
                         DataRow[] dtRows1 = dtZu.Select("jjx=1");
                         foreach (DataRow dr1 in dtRows1)
                         {
                             DataRow[] dlArrays = dtZu.Select("jjx=-1 and zhbm=" + dr1["zhbm"]);
                             if (dlArrays.Length > 0)
                             {
                                 dtZu.Rows.Remove(dlArrays[0]);
                             }
                             dtZu.Rows.Remove(dr1);
                         }
                     }

                     // Every remaining row adds its zhbm to zhbmList. Only rows with jjx 0 add
                     // their t_zhxm name to zhmcs, one name per line.
                     foreach (DataRow dr in dtZu.Rows)
                     {
                         int zhbm = int.Parse(dr["zhbm"].ToString());
                         zhbmList.Add(zhbm);
                         if (dr["jjx"].ToString() == "0")
                         {
                             string zhmcsql = "select zhmc from t_zhxm where zhbm=" + zhbm;
                             zhmcs += db.DataAccessor.QueryScalar(zhmcsql).ToString()+"\r\n";
                         }
                         int ksbm = int.Parse(dr["ksbm"].ToString());
                         string jg = dr["jg"].ToString();
                         string jjxjeText = dr["jjxje"].ToString();
                         // Both prices are parsed as double and truncated before the later scaling
                         // by 100, e.g. jg "12.5" becomes 12 and is stored as "1200".
                         int jgje = (int)double.Parse(jg);
                         int jjxje = (int)double.Parse(jjxjeText);
                         // A t_tempdjxm row is added only when none exists yet for this tm and
                         // zhbm, so charging again does not duplicate items.
                         if (!db.t_tempdjxms.Where(p => p.tm == gzb.tm && p.zhbm == zhbm).Any())
                         {
                             t_tempdjxm djxm = new t_tempdjxm
                             {
                                 tm = gzb.tm,
                                 zhbm = zhbm,
                                 ksbm = ksbm,
                                 djrq = DateTime.Now,
                                 ztz=0,
                                 czy = "",
                                 upflag = 0,
                                 fddm = fddm,
                                 jg = (jgje*100).ToString(),
                                 zhjg= jjxje*100
                             };
                             db.t_tempdjxms.Insert(djxm);
                         }
                     }
                     // Flags the t_jjxb rows with jjx 0 that are not yet marked. The count
                     // returned here is not checked.
                     count = db.DataAccessor.Execute("update t_jjxb set ysfbz=1,upflag=1 where jjx=0 and ysfbz=0 and tm="+ gzb.tm);
                     //收费完成
                     db.DataAccessor.Execute("update t_grgzb set jxqrzt=null,upflag=1 where tm=" + gzb.tm);
                     #endregion 

                     T_drxpjl drxpjl = new T_drxpjl();
                     // This xh is what the caller receives in Tag on success.
                     drxpjl.xh = new BasicBll().GetMax(drxpjl.DbTableName, 1);
                     drxpjl.tm = gzb.tm;
                     drxpjl.hyh = gzb.hyh.ToString();
                     drxpjl.xm = gzb.xm;
                     drxpjl.sfczy = sfczy;
                     // For lx 1, dw is fixed text. With sfjx 0, age comes from gzbEntity.doctor
                     // and tcorfzname from t_tc. With sfjx 1, age is the t_ygzds name joined
                     // through t_jxysjls for the collected zhbm values, falling back to ywdb when
                     // that name is "无".
                     if (gzb.lx == 1)
                     {
                         drxpjl.dw = "个人体检";
                         if (sfjx==0)
                         {
                             drxpjl.age = gzbEntity.doctor;
                             string tcSql = "select tcmc from t_tc where tcbm=" + gzb.tcbm;
                             DataTable dataTable = db.DataAccessor.QueryDataTable(tcSql);
                             if (dataTable.Rows.Count > 0)
                             {
                                 drxpjl.tcorfzname = dataTable.Rows[0][0].ToString().Trim();
                             }
                         }
                         else
                         {
                             drxpjl.age = (from t in db.t_jxysjls
                                           where t.tm == gzb.tm && zhbmList.Contains(t.zhbm)
                                           join p in db.t_ygzds on t.ysbm equals p.bm
                                           select new { xiaoshou = p.xm }).FirstOrDefault().xiaoshou;
                             drxpjl.tcorfzname = zhmcs;
                             if (drxpjl.age == "无")
                             {
                                 drxpjl.age = (from t in db.t_jxysjls
                                               where t.tm == gzb.tm && zhbmList.Contains(t.zhbm)
                                               select new { xiaoshou = t.ywdb }).FirstOrDefault().xiaoshou;
                             }
                         }
                         drxpjl.jzmoney = gzbEntity.bz;
                     }
                     else
                     {
                         // For other lx values, jzmoney is bz from t_ttgzbs, and the row is only
                         // found when its htbm matches a t_hts row.
                         drxpjl.jzmoney = (from t in db.t_ttgzbs
                                           where t.tm == gzb.tm
                                           join p in db.t_hts on t.htbm equals p.htbm
                                           select new { jzmoney = t.bz }).FirstOrDefault().jzmoney;
                         drxpjl.dw = gzb.khmc;
                         if (sfjx == 0)
                         {
                             drxpjl.tcorfzname = gzb .tcmc;
                             // With sfjx 0, age here is the ywdbdm of the matching t_hts row, and
                             // the sfjx 1 path mirrors the lx 1 one.
                             drxpjl.age = (from t in db.t_ttgzbs
                                           where t.tm == gzb.tm
                                           join p in db.t_hts on t.htbm equals p.htbm
                                           select new { xiaoshou = p.ywdbdm }).FirstOrDefault().xiaoshou;
                         }
                         else
                         {
                             drxpjl.age = (from t in db.t_jxysjls
                                           where t.tm == gzb.tm && zhbmList.Contains(t.zhbm)
                                           join p in db.t_ygzds on t.ysbm equals p.bm
                                           select new { xiaoshou = p.xm }).FirstOrDefault().xiaoshou;
                             drxpjl.tcorfzname = zhmcs;
                             if (drxpjl.age == "无")
                             {
                                 drxpjl.age = (from t in db.t_jxysjls
                                               where t.tm == gzb.tm && zhbmList.Contains(t.zhbm)
                                               select new { xiaoshou = t.ywdb }).FirstOrDefault().xiaoshou;
                             }
                         }
                     }
                     // This runs after both branches and overwrites tcorfzname. With sfjx 0, the
                     // t_tc name is used when a row is found; otherwise the earlier value, such as
                     // gzb.tcmc for lx 2, is kept. With sfjx 1, zhmcs is used.
                     if (sfjx == 0)
                     {
                         string sql = "select tcmc from t_tc where tcbm=" + gzb.tcbm;
                         DataTable dt = db.DataAccessor.QueryDataTable(sql);
                         if (dt.Rows.Count>0)
                         {
                             drxpjl.tcorfzname = dt.Rows[0][0].ToString().Trim();
                         }
                     }
                     else
                     {
                         drxpjl.tcorfzname = zhmcs;
                     }
                   
                     //获取收费信息用于打印
                     drxpjl.shouldpay =sfmxs.Sum(t=>t.je).ToString();
                     // shouldpay sums every line, while each field below takes only the first line
                     // with its lx, or "0" when there is none. For example, two lx 3 lines of 100
                     // and 50 give cash "100" but add 150 to shouldpay.
                     var pay = sfmxs.FirstOrDefault(t => t.lx == 0);
                     drxpjl.pay = pay == null ? "0" : pay.je.ToString();
                     var nomoney = sfmxs.FirstOrDefault(t => t.lx == 4);
                     drxpjl.nomoney = nomoney == null ? "0" : nomoney.je.ToString();
                     var jzcard = sfmxs.FirstOrDefault(t => t.lx == 7);
                     drxpjl.jzcard = jzcard == null ? "0" : jzcard.je.ToString();
                     var bank = sfmxs.FirstOrDefault(t => t.lx == 1);
                     drxpjl.bank = bank == null ? "0" : bank.je.ToString();
                     var checkpaper = sfmxs.FirstOrDefault(t => t.lx == 2);
                     drxpjl.checkpaper = checkpaper == null ? "0" : checkpaper.je.ToString();
                     var tccard = sfmxs.FirstOrDefault(t => t.lx == 5);
                     drxpjl.tccard = tccard == null ? "0" : tccard.je.ToString();
                     var shouka = sfmxs.FirstOrDefault(t => t.lx == 8);
                     drxpjl.shouka = shouka == null ? "0" : shouka.je.ToString();
                     var cash = sfmxs.FirstOrDefault(t => t.lx == 3);
                     drxpjl.cash = cash == null ? "0" : cash.je.ToString();
                     var sex = sfmxs.FirstOrDefault(t => t.lx == 6);
                     drxpjl.sex = sex == null ? "0" : sex.je.ToString();
                     drxpjl.sftf = 0;
                     drxpjl.sfjx = sfjx;
                     drxpjl.rq = DateTime.Now;
                     db.T_drxpjls.Insert(drxpjl);
                     // Sets ztz 4 on this barcode's t_tempdjxm rows whose combination has jclb 2
                     // in t_zhxm.
                     db.DataAccessor.Execute("update t_tempdjxm set ztz=4,upflag=1 from t_tempdjxm,t_zhxm where t_tempdjxm.zhbm=t_zhxm.zhbm and t_zhxm.jclb=2 and tm=" + gzb.tm);
                     if (gzb.lx==1)
                     {
                         db.DataAccessor.Execute("update t_grgzb set jxqrzt=null,upflag=1 where tm=" + gzb.tm);
                     }
                     // The commit happens before the queue call, so a failure there cannot undo
                     // the charge.
                     dbt.Commit();
                     if (isOpen == "1")
                     {
                         result.Tag = drxpjl.xh.ToString();
                         result.State = ResultCode.Success;
                         result.Message = "收费成功！";
                         try
                         {
                             // A non-empty result names where to go next and is appended to the
                             // message. Exceptions are caught here and reported through the inner
                             // exception's message when there is one, and State stays Success.
                             var message = PaiDuiJiaoHaoBLL.sendPaiduixinxi(gzb.tm);
                             if (!string.IsNullOrEmpty(message))
                             {
                                 result.Message += "\r\n请到" + message + "体检";
                             }
                         }
                         catch (Exception e)
                         {
                             result.Message += "\r\n排队信息发送失败：" + (e.InnerException ?? e).Message;
                         }
                     }
                     else
                     {
                         // Without isOpen "1", the same success result is returned with no queue
                         // call.
                         result.Tag = drxpjl.xh.ToString();
                         result.State = ResultCode.Success;
                         result.Message = "收费成功！";
                     }
                 }
                 catch (Exception ex)
                 {
                     // Any exception thrown before Commit undoes all writes, and its message is
                     // returned with an empty Tag.
                     dbt.Rollback();
                     result.Tag = "";
                     result.State = ResultCode.Fail;
                     result.Message = ex.Message;
                     return result;
                 }
             }
             return result;
        }

       
    }
}
