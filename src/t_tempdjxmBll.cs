/*
 * Reads and updates the examination item rows kept per barcode (t_tempdjxm), opening a new
 * DbEntities context in each call. Two lookups return a barcode's rows filtered by status.
 * Updatedjxm moves a barcode's rows between statuses 0 and 3 and, in the same transaction, sets
 * the status on the matching individual or group barcode record. getBenKeShi returns, as JSON, the
 * departments of a barcode that a given operator may enter results for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Data;
using EAS.Data.Linq;
using EAS.Data.ORM;
using EAS.Services;
using RENRABEX.Entities;
using EAS.Data.Access;
using RENRABEX.Data;
using Newtonsoft.Json;
using System.Data;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 查体项目表Bll
    /// </summary>
    [ServiceObject("查体项目表")]//定义为一个服务对象，服务对象名为“查体项目表”
    [ServiceBind(typeof(It_tempdjxm))]//绑定It_tempdjxm接口到此服务对象
    public partial class t_tempdjxmBll : It_tempdjxm
    {
        #region IIt_tempdjxm 成员
        public string getInfo(string tm)
        {
            return "";
        }

        public List<t_tempdjxm> GetModelBytm(int tm, int ztz)
        {
            using (DbEntities db = new DbEntities())
            {
                // Both tm and ztz must match exactly. ToList on the next line runs the query
                // before the using block disposes the context.
                var list = db.t_tempdjxms.Where(t => t.ztz == ztz && t.tm == tm);
                return list.ToList();
            }
        }


        public List<t_tempdjxm> GetModelBytm2(int tm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Returns every row of the barcode except those with status 4.
                var list = db.t_tempdjxms.Where(t => t.ztz != 4 && t.tm == tm);
                return list.ToList();
            }
        }


        public OperationResult Updatedjxm(int tm, short ztz, short tmztz)
        {
            int lastztz = 0;
            // Picks the status the rows must currently have. A target of 3 takes rows at 0, and
            // any other target takes rows at 3. So Updatedjxm(tm, 3, s) turns 0 into 3, and
            // Updatedjxm(tm, 0, s) turns 3 back into 0. Rows at any other status are left
            // unchanged.
            if (ztz == 3)
            {
                lastztz = 0;
            }
            else
            {
                lastztz = 3;
            }
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (DbTransaction transaction = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        var list = db.t_tempdjxms.Where(t => t.tm == tm && t.ztz == lastztz).ToList();
                        foreach (var item in list)
                        {
                            item.ztz = ztz;
                            db.t_tempdjxms.Update(item);
                        }
                        //修改条码状态表
                        var tempNo = 0;
                        if (int.TryParse(tm.ToString(), out tempNo))
                        {
                            // Pads tm to ten digits, so only a ten-digit barcode starting with 1
                            // counts as a group barcode. For example, 1000000123 updates t_ttgzbs,
                            // while 123 becomes "0000000123" and updates t_grgzbs.
                            bool isGroup = tm.ToString("0000000000").StartsWith("1");
                            if (!isGroup)
                            {
                                var model = db.t_grgzbs.Where(t => t.tm == tm).FirstOrDefault();
                                model.tmztz = tmztz;
                                //把打印日期转换一下，否则为NULL
                                if (model.dyrq == null)
                                {
                                    model.dyrq = Convert.ToDateTime("1900-01-01");
                                }
                                db.t_grgzbs.Update(model);
                            }
                            else
                            {
                                var model = db.t_ttgzbs.Where(t => t.tm == tm).FirstOrDefault();
                                model.tmztz = tmztz;
                                //把打印日期转换一下，否则为NULL
                                if (model.dyrq == null)
                                {
                                    model.dyrq = Convert.ToDateTime("1900-01-01");
                                }
                                db.t_ttgzbs.Update(model);
                            }
                        }

                        // Commit follows both the item updates and the barcode update, so the
                        // catch below rolls all of them back together. Any exception yields
                        // Failure with a generic message, and the exception itself is not kept.
                        transaction.Commit();
                        result.State = OperationState.Success;
                        result.Message = "操作成功！";
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        result.State = OperationState.Failure;
                        result.Message = "操作失败！";
                    }
                }
            }
            return result;
        }

        public string getBenKeShi(string tm, string username)
        {
            var userId = username;

            using (DbEntities db = new DbEntities())
            {
                List<t_czylrqx> t_czylrqx = db.t_czylrqxs.ToList();
                // Joins items to departments, then to the operator permission table on the same
                // department code, then to departments again to get the display order xssx.
                var data = from t in db.t_tempdjxms
                           join p in db.t_kss
                           on t.ksbm equals p.ksbm
                           select new { p.ksmc, t.ksbm, t.tm, t.ztz, p.lx, p.kszdjg };

                var data2 = from t in data
                            join p in db.t_czylrqxs
                            on t.ksbm equals p.ksbm
                            select new { t.ksmc, t.tm, bm = p.ksbm, t.ksbm, t.ztz, userId = p.czy, t.lx, t.kszdjg };

                var tempdata = from t in data2
                               join p in db.t_kss
                               on t.ksbm equals p.ksbm
                               select new { t.ksmc, t.tm, t.bm, t.ksbm, t.ztz, t.userId, xssx = p.xssx, t.lx, t.kszdjg };

                // Keeps rows of the given barcode that are not at status 2 and whose permission
                // row belongs to the operator.
                var tempdata2 = from t in tempdata
                                where t.ztz != 2
                                orderby t.xssx
                                where t.tm == Convert.ToInt32(tm) && t.userId == userId
                                select t;

                // Dropping tm, userId, bm and xssx lets Distinct on the next line merge a
                // department into one entry when several items or permission rows list it.
                var tempdata3 = from t in tempdata2
                                select new { t.ksmc, t.ksbm, t.ztz, t.kszdjg };
                //通过Distinct剔除重复项
                var tempdata4 = tempdata3.Distinct();
                // Produces a JSON array of objects with ksmc, ksbm, ztz and kszdjg; if nothing
                // matches, the result is "[]".
                string str = JsonConvert.SerializeObject(tempdata4);

                return str;
            }
        }


        #endregion
    }
}
