/*
 * Looks up exam data for one barcode (tm) and returns it as JSON text, a DataTable, or a filled
 * dto_gzb. The results are abnormal findings per department, linked disease or advice rows, and a
 * header built from either the group or the personal worksheet table. Each method opens its own
 * DbEntities in a using block and disposes it before returning, so the methods share no state and
 * can be called in any order.
 */
using EAS.Services;
using Newtonsoft.Json;
using RENRABEX.Entities;
using RENRABEX.Entities.DTO;
using System;
using System.Data;
using System.Linq;


namespace RENRABEX.BLL
{
    [ServiceBind(typeof(IZongJian)), ServiceObject("总检业务")]
    public partial class ZongJianBll : IZongJian
    {
        #region 总检管理

        /// <summary>
        /// 根据条码号获取总检建议列表
        /// </summary>
        /// <param name="tmh">条码号</param>
        /// <param name="fddm">类型 1为非放射科查看</param>
        /// <returns></returns>
        public string GetTjjdList(int tmh, int fddm)
        {
            using (DbEntities db = new DbEntities())
            {
                // The two queries differ only in that fddm 1 also drops department code 29; any
                // other fddm value, including 0 or negatives, takes the else branch.
                if (fddm == 1)
                {
                    // The inner join drops findings whose ksbm has no t_kss row. A finding is
                    // excluded if its zdjg contains either of the first two phrases or begins with
                    // either of the last two. Rows are sorted by the department display order
                    // xssx.
                    var tjjds = (from t in db.t_tjjds
                                 join k in db.t_kss
                                 on t.ksbm equals k.ksbm
                                 where t.tm == tmh && !t.zdjg.Contains("未见明显异常") && !t.zdjg.Contains("未见异常") && !t.zdjg.StartsWith("正常") && !t.zdjg.StartsWith("大致正常") && k.ksbm != 29
                                 orderby k.xssx
                                 select new
                                 {
                                     k.ksmc,
                                     t.zdjg,
                                     k.ksbm,
                                     k.lx
                                 });

                    // ToList runs the query while the context is still open, before the using
                    // block disposes it. No matches serialize as "[]".
                    return JsonConvert.SerializeObject(tjjds.ToList());
                }
                else
                {
                    var tjjds = (from t in db.t_tjjds
                                 join k in db.t_kss
                                 on t.ksbm equals k.ksbm
                                 where t.tm == tmh && !t.zdjg.Contains("未见明显异常") && !t.zdjg.Contains("未见异常") && !t.zdjg.StartsWith("正常") && !t.zdjg.StartsWith("大致正常")
                                 orderby k.xssx
                                 select new
                                 {
                                     k.ksmc,
                                     t.zdjg,
                                     k.ksbm,
                                     k.lx
                                 });
                    return JsonConvert.SerializeObject(tjjds.ToList());
                }

            }
        }

        /// <summary>
        /// Returns t_jbks rows reached through t_jbtj1s for this barcode. A t_jbks row appears once
        /// per matching t_jbtj1s entry, so repeats are possible.
        /// </summary>
        public string GetJbtjByTm(int tm)
        {
            using (DbEntities db = new DbEntities())
            {
                var jbks = (from j in db.t_jbtj1s
                            join k in db.t_jbks
                            on j.jbbm equals k.jbbm
                            where j.tm == tm
                            select k);
                return JsonConvert.SerializeObject(jbks.ToList());
            }
        }

        public DataTable GetJbtjByTmNew(int tmh)
        {
            using (DbEntities db = new DbEntities())
            {
                // Joins t_jbtj.jbbm to the template ID, upflag to t_jcxm.jcxmbm, and the
                // template's AdviceID to advice. It drops advice names that are empty or contain
                // either listed substring. The integer barcode is appended as text.
                string sql = @"select t_jbtj.fddm,advice.Name,t_jcxm.xb,advice.Description from t_jbtj,itemindexresulttemplet,advice,t_jcxm 
                                where t_jbtj.jbbm=itemindexresulttemplet.ID and
                                t_jbtj.upflag=t_jcxm.jcxmbm and
                                itemindexresulttemplet.AdviceID=advice.ID and advice.Name not like '%放弃%' and 
                                advice.Name not like '%其%' and advice.Name!='' and t_jbtj.tm=" + tmh;
                // The returned table has the columns fddm, Name, xb and Description in that order.
                return db.DataAccessor.QueryDataTable(sql);
            }
        }

        /// <summary>
        /// 根据条码号获取个人工作表
        /// </summary>
        /// <param name="tmh"></param>
        /// <returns></returns>
        public dto_gzb getGzbByTm(int tmh)
        {
            using (DbEntities db = new DbEntities())
            {
                // Only the first jy_sqds row for the barcode is used. With no row the method
                // returns null without checking either worksheet table.
                var sqd = db.jy_sqds.Where(t => t.tm == tmh).FirstOrDefault();
                if (sqd == null)
                    return null;

                // Pads to ten digits, so 1000000123 gives "1000000123", starts with 1 and takes
                // the group branch. 123 gives "0000000123" and takes the personal branch.
                string tms = sqd.tm.ToString("0000000000");
                dto_gzb gzb = new dto_gzb();
                if (tms.StartsWith("1"))
                {
                    var ttgzb = db.t_ttgzbs.Where(t => t.tm == sqd.tm).FirstOrDefault();
                    // The unit name comes from the customer linked through the contract whose htbm
                    // matches the worksheet. The query runs at FirstOrDefault below, and with no
                    // match dwmc stays null.
                    var khs = (from k in db.t_khs
                               join t in db.t_hts
                               on k.khbm equals t.khbm
                               where t.htbm == ttgzb.htbm
                               select k
                                  );
                    // With no group worksheet row for this barcode, the method returns null.
                    if (ttgzb == null)
                        return null;
                    gzb.xb = ttgzb.xb;
                    gzb.hyh = ttgzb.hyh;
                    gzb.dwmc = khs.FirstOrDefault()?.khmc;//从客户机构中获取单位名称
                    gzb.xm = ttgzb.xm;
                    gzb.nl = ttgzb.nl;
                    gzb.csrq = ttgzb.csrq;
                    gzb.tm = ttgzb.tm;
                    gzb.image = ttgzb.image;
                    gzb.tjrq = ttgzb.tjrq;
                }
                else
                {
                    var grgzb = db.t_grgzbs.Where(t => t.tm == sqd.tm).FirstOrDefault();
                    if (grgzb == null)
                        return null;
                    gzb.xb = grgzb.xb;
                    gzb.hyh = grgzb.hyh;
                    gzb.xm = grgzb.xm;
                    // Personal exams get this fixed unit name instead of a customer lookup.
                    gzb.dwmc = "个人体检";
                    gzb.nl = grgzb.nl;
                    gzb.csrq = grgzb.csrq;
                    gzb.tm = grgzb.tm;
                    gzb.image = grgzb.image;
                    gzb.tjrq = grgzb.tjrq;
                }
                // This method never assigns hfbz, so it keeps whatever value dto_gzb starts with.
                return gzb;
            }
        }

        /// <summary>
        /// 根据条码号获取个人工作表
        /// </summary>
        /// <param name="tmh"></param>
        /// <returns></returns>
        public dto_gzb getGzbByTms(int tmh)
        {
            // Unlike getGzbByTm, this uses the barcode directly without the jy_sqds lookup and
            // also fills hfbz.
            using (DbEntities db = new DbEntities())
            {
                // Uses the same ten-digit padding rule as getGzbByTm to choose between the group
                // and personal branches.
                string tms = tmh.ToString("0000000000");
                dto_gzb gzb = new dto_gzb();
                if (tms.StartsWith("1"))
                {
                    var ttgzb = db.t_ttgzbs.Where(t => t.tm == tmh).FirstOrDefault();
                    var khs = (from k in db.t_khs
                               join t in db.t_hts
                               on k.khbm equals t.khbm
                               where t.htbm == ttgzb.htbm
                               select k
                                  );
                    if (ttgzb == null)
                        return null;
                    gzb.xb = ttgzb.xb;
                    gzb.hyh = ttgzb.hyh;
                    gzb.dwmc = khs.FirstOrDefault()?.khmc;//从客户机构中获取单位名称
                    gzb.xm = ttgzb.xm;
                    gzb.nl = ttgzb.nl;
                    gzb.csrq = ttgzb.csrq;
                    gzb.tm = ttgzb.tm;
                    gzb.image = ttgzb.image;
                    gzb.tjrq = ttgzb.tjrq;
                    // Group worksheets always report hfbz 0, while the personal branch copies the
                    // stored value.
                    gzb.hfbz = 0;
                }
                else
                {
                    var grgzb = db.t_grgzbs.Where(t => t.tm == tmh).FirstOrDefault();
                    if (grgzb == null)
                        return null;
                    gzb.xb = grgzb.xb;
                    gzb.hyh = grgzb.hyh;
                    gzb.xm = grgzb.xm;
                    gzb.dwmc = "个人体检";
                    gzb.nl = grgzb.nl;
                    gzb.csrq = grgzb.csrq;
                    gzb.tm = grgzb.tm;
                    gzb.image = grgzb.image;
                    gzb.tjrq = grgzb.tjrq;
                    gzb.hfbz = grgzb.hfbz;
                }
                // Returns null only when the chosen worksheet table has no row for the barcode.
                return gzb;
            }
        }

        #endregion
    }
}
