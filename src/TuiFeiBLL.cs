/*
 * Writes a batch of t_sfmxb rows and t_tfb rows for one tm inside a single database transaction.
 * For each t_tfb entry it also updates the matching t_jjxb row and deletes the matching t_tempdjxm
 * and t_jxysjl rows. It then lowers tjzje in t_grgzb or t_ttgzb by the summed tfje and inserts td.
 * All statements are built as SQL text and run through one DbEntities context. Any exception rolls
 * the transaction back and returns State 0, with the message of the inner exception, or of the
 * exception itself when there is none.
 */
using EAS.Data.Access;
using EAS.Data.Linq;
using EAS.Data.ORM;
using EAS.Services;
using RENRABEX.Data;
using RENRABEX.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RENRABEX.BLL
{
    [ServiceObject("退费功能")]
    [ServiceBind(typeof(ITuiFei))]
    public class TuiFeiBLL : ITuiFei
    {
        /// <summary>
        /// Returns State 1 after a commit, or State 0 with a message for incomplete input or a
        /// failure. lx decides which summary table has its tjzje reduced.
        /// </summary>
        public OperationResult TF(short lx,List<t_tfb> ltt,List<t_sfmxb> lts,T_drxpjl td)
        {
            OperationResult or = new OperationResult();
            using (var ctx = new DbEntities())
            {
                DbTransaction transaction = ctx.CreateTransaction();//事物
                try
                {
                    // A null or empty list, or a blank czy on the first t_sfmxb entry, stops the
                    // method before any write. The transaction is rolled back before State 0 is
                    // returned.
                    if (ltt == null || ltt.Count == 0 || lts == null || lts.Count == 0 || string.IsNullOrEmpty(lts[0].czy))
                    {
                        transaction.Rollback();
                        or.State = 0;
                        or.Message = "请求的参数不完整";
                        return or;
                    }
                    // Single quotes are doubled so czy can sit inside the quoted SQL literals
                    // below. czy and tm come from the first t_sfmxb entry and are used for every
                    // row written.
                    string czy = lts[0].czy.Replace("'", "''");
                    int tm = lts[0].tm;
                    // All inserted rows share one timestamp. It is formatted with the invariant
                    // culture, so the text does not depend on the server's regional settings.
                    DateTime now = DateTime.Now;
                    int tfje = 0;
                    BasicBll bbl = new BasicBll();
                    // GetMax supplies the starting xh. Each insert uses the current value and then
                    // increments it, so a start of 500 with three entries gives rows 500, 501 and
                    // 502.
                    int sfmxbmax = bbl.GetMax(new t_sfmxb().DbTableName, lts.Count);
                    for (int i = 0; i < lts.Count; i++)
                    {
                        t_sfmxb item = lts[i];
                        string sql = "insert into t_sfmxb (xh,tm,sffs,je,czy,tjrq,sffx) values (" + sfmxbmax.ToString() + "," + tm.ToString() + "," + item.sffs.ToString() + "," + item.je.ToString() + ",'" + czy + "','" + now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "',1)";
                        ctx.DataAccessor.Execute(sql);
                        sfmxbmax++;
                    }
                    int tfbmax = bbl.GetMax("dbo.t_tfb", ltt.Count);
                    for (int i = 0; i < ltt.Count; i++)
                    {
                        // tfje sums every entry's amount, for example 100 and 50 give 150, and
                        // that total is later subtracted from tjzje.
                        tfje += ltt[i].tfje;
                       
                        t_tfb item = ltt[i];
                        string sql = "insert t_tfb (xh,tm,zhbm,tfje,czy,tjrq) values (" + tfbmax.ToString() + "," + tm.ToString() + "," + item.zhbm.ToString() + "," + item.tfje.ToString() + ",'" + czy + "','" + now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "')";
                        ctx.DataAccessor.Execute(sql);

                        tfbmax++;
                        //修改项目为退费
                        string jc = "update t_jjxb set jjx=1,upflag=1 where tm=" + tm.ToString() + " and zhbm=" + item.zhbm.ToString();
                        ctx.DataAccessor.Execute(jc);
                        //把临时项目清除

                        string lj = "delete from t_tempdjxm where tm=" + tm.ToString() + " and zhbm=" + item.zhbm.ToString();
                        ctx.DataAccessor.Execute(lj);
                        //把体检与收费记录清除
                        string tj = "delete from t_jxysjl where tm=" + tm.ToString() + " and zhbm=" + item.zhbm.ToString();
                        ctx.DataAccessor.Execute(tj);

                    }
                    string gz = "";
                    // An lx of 1 targets t_grgzb, and any other value targets t_ttgzb.
                    if (lx == 1)
                    {
                        //个人
                        gz = "update t_grgzb set tjzje=tjzje-" + tfje.ToString() + " where tm=" + tm.ToString();
                    }
                    else
                    {
                        //团体
                        gz = "update t_ttgzb set tjzje=tjzje-"+tfje.ToString()+" where tm="+tm.ToString();
                    }
                    ctx.DataAccessor.Execute(gz);

                    //执行发票
                    ctx.T_drxpjls.Insert(td);

                    // The commit is reached only when every statement above and the td insert have
                    // completed. An exception anywhere jumps to the catch block instead.
                    transaction.Commit();

                    or.State = 1;
                    or.Message = "退费成功";
                    return or;
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    or.State = 0;
                    or.Message = (ex.InnerException ?? ex).Message;
                    return or;
                }
            }
        }

      
    }
}
