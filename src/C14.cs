/*
 * Looks up examinee records for the breath test and records uploaded results against the test's
 * registration row, which is the t_tempdjxm row with zhbm 29. GetGzb copies examinee fields into a
 * dto_gzb. It also hands out a per-day sequence number from BasicBll.GetMax on first request and
 * stores it so later calls reuse it. uploadC14 finds the registration, marks it processed, and
 * then inserts or updates the matching t_tjjg result row and t_tjjd conclusion row. Each method
 * works in its own DbEntities context.
 */
using System;
using System.Linq;
using EAS.Services;
using RENRABEX.Entities.DTO;
using RENRABEX.Entities;
using RENRABEX.Data;
using EAS.Data.Linq;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 碳14接口实现
    /// </summary>
    [ServiceBind(typeof(IC14))]
    [ServiceObject("碳14接口实现")]   
    public class C14:IC14
    {
        #region IC14 成员

        /// <summary>
        /// Returns null when no examinee has this barcode. A code that starts with "1" once padded
        /// to ten digits, as gettmh issues for grortt 1, is looked up in t_ttgzbs; any other code
        /// is looked up in t_grgzbs.
        /// </summary>
        public dto_gzb GetGzb(string stm)
        {
            using (DbEntities dbe = new DbEntities())
            {
                BasicBll bbll = new BasicBll();
                dto_gzb result = new dto_gzb();
                // int.Parse throws on a non-numeric stm or one outside the int range, so no lookup
                // happens for such input.
                int tm = int.Parse(stm);
                // Padding makes a short code fall to the personal branch. For example, "50000042"
                // becomes "0050000042", which does not start with "1".
                if (tm.ToString("0000000000").StartsWith("1"))//团购
                {
                    t_ttgzb ttgzb = dbe.t_ttgzbs.FirstOrDefault(t => t.tm == tm);
              
                    if (ttgzb == null)
                    {
                        return null;
                    }
                    result.xb = ttgzb.xb;
                    result.xm = ttgzb.xm;
                    result.nl = ttgzb.nl;
                    result.csrq = ttgzb.csrq;
                    result.tm = ttgzb.tm;
                    result.hyh = ttgzb.hyh;
                    // tcmc is filled from the tel column here and from dh in the personal branch.
                    result.tcmc = ttgzb.tel;
                    // Without a zhbm 29 registration row, tczl is reported as 0 and nothing is
                    // written.
                    t_tempdjxm djxm = dbe.t_tempdjxms.FirstOrDefault(t => t.tm == tm&&t.zhbm==29);
                    if (djxm == null)
                    {
                        result.tczl = 0;
                    }
                    else
                    {
                        // A dytmsl of 0 means no number has been assigned yet. One value is drawn
                        // from the counter "C14SN" plus the registration date as yyyyMMdd, so
                        // numbering restarts per date. Writing it back keeps repeated calls from
                        // consuming new numbers.
                        if (djxm.dytmsl == 0)
                        {
                            djxm.dytmsl = (short)bbll.GetMax("C14SN" + djxm.djrq.ToString("yyyyMMdd"), 1);
                            result.tczl = djxm.dytmsl;
                            dbe.t_tempdjxms.Update(djxm);
                        }
                        else
                        {
                            result.tczl = djxm.dytmsl;
                        }
                    }
                }
                else
                {
                    t_grgzb grgzb = dbe.t_grgzbs.FirstOrDefault(t => t.tm == tm);
                
                    if (grgzb == null)
                    {
                        return null;
                    }
                    result.xb = grgzb.xb;
                    result.xm = grgzb.xm;
                    result.nl = grgzb.nl;
                    result.csrq = grgzb.csrq;
                    result.tm = grgzb.tm;
                    result.hyh = grgzb.hyh;
                    result.tcmc = grgzb.dh;
                    // Same registration handling as the group branch, keyed on the same tm.
                    t_tempdjxm djxm = dbe.t_tempdjxms.FirstOrDefault(t => t.tm == tm&&t.zhbm==29);
                    if (djxm == null)
                    {
                        result.tczl = 0;
                    }
                    else
                    {
                        if (djxm.dytmsl == 0)
                        {
                            djxm.dytmsl = (short)bbll.GetMax("C14SN" + djxm.djrq.ToString("yyyyMMdd"), 1);
                            result.tczl = djxm.dytmsl;
                            dbe.t_tempdjxms.Update(djxm);
                        }
                        else
                        {
                            result.tczl = djxm.dytmsl;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// State 0 with a message is returned when no registration matches or the registration is
        /// already processed. The success path sets neither State nor Message.
        /// </summary>
        public OperationResult uploadC14(int sampleno, DateTime jydate, string xm, string jg, string jyy)
        {
            using (DbEntities dbe = new DbEntities())
            {
                OperationResult result = new OperationResult();
                // The upload's sampleno is matched against tm, and only registrations whose djrq
                // is later than the calendar date of jydate qualify.
                t_tempdjxm djxm = dbe.t_tempdjxms.FirstOrDefault(t => t.tm == sampleno&&t.zhbm==29&&t.djrq>jydate.Date);
                if (djxm == null)
                {
                    result.State = 0;
                    result.Message = "没有找到C14登记信息";
                    return result;
                }
                // Only a registration with ztz 0 is processed. Setting ztz to 1 sends any repeat
                // upload to the else branch.
                if (djxm.ztz == 0)
                {
                    djxm.ztz = 1;
                    // lissuccess keeps sampleno narrowed to short, and djsj gets the current time
                    // of day as HH:mm:ss.
                    djxm.lissuccess = (short)sampleno;
                    djxm.djsj = DateTime.Now.ToString("HH:mm:ss");
                    dbe.t_tempdjxms.Update(djxm);

                    int tm = djxm.tm;
                    // Inserts or updates the item 5866 result for this tm. A new row gets fixed
                    // cksx, ckxx and czy values, while an existing row only has jg overwritten.
                    t_tjjg tjjg = dbe.t_tjjgs.FirstOrDefault(t => t.tm == tm&&t.xmbm==5866);
                    if (tjjg == null)
                    {
                        tjjg = new t_tjjg();
                        tjjg.tm = tm;
                        tjjg.xmbm =5866;
                        tjjg.cksx = "1";
                        tjjg.ckxx = "1";
                        tjjg.czy = "trdoc";
                        tjjg.jg = jg;
                        dbe.t_tjjgs.Insert(tjjg);
                    }
                    else
                    {
                        tjjg.jg = jg;
                        dbe.t_tjjgs.Update(tjjg);
                    }

                    // Inserts or updates the department 74 conclusion. zdjg depends only on
                    // whether jg contains "阳性". An existing row keeps its doctor, operator and
                    // date, and only zdjg changes.
                    t_tjjd tjjd = dbe.t_tjjds.FirstOrDefault(t => t.tm == tm && t.ksbm ==74);
                    if (tjjd == null)
                    {
                        tjjd = new t_tjjd();
                        tjjd.tm = tm;
                        tjjd.ksbm = 74;
                        if (jg.Contains("阳性"))
                        {
                            tjjd.zdjg = "幽门螺杆菌检测（呼气试验）阳性";
                        }
                        else
                        {
                            tjjd.zdjg ="阴性";
                        }
                        tjjd.zdys = "李明";
                        tjjd.czy = "trdoc";
                        tjjd.djsj = DateTime.Now.ToString("yyyy-MM-dd");
                        dbe.t_tjjds.Insert(tjjd);
                    }
                    else
                    {
                        if (jg.Contains("阳性"))
                        {
                            tjjd.zdjg = "幽门螺杆菌检测（呼气试验）阳性";
                        }
                        else
                        {
                            tjjd.zdjg = "阴性";
                        }
                        dbe.t_tjjds.Update(tjjd);
                    }

                }
                else
                {
                    result.State = 0;
                    result.Message = "数据已经审核！";
                }
                return result;
            }
        }

        #endregion
    }
}
