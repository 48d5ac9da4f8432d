/*
 * Reads and writes exam result rows in t_tjjd, each keyed by a tm and ksbm pair, and serves
 * related lookups as entities, a DataTable or JSON text. Every method opens and disposes its own
 * DbEntities, so no state carries over between calls and they can be called in any order. Update
 * inserts or updates the row and, when saving, derives t_jbtj rows and may advance tmztz in
 * t_grgzb or t_ttgzb. getLsjl chooses the group or personal table from the first digit of tm
 * padded to ten digits. setccbg keeps image files on disk and their t_ccbg rows in step.
 */
namespace RENRABEX.BLL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RENRABEX.Entities;
    using EAS.Services;
    using Newtonsoft.Json;
    using System.Configuration;
    using System.IO;
    using RENRABEX.Data;
    using System.Data;
    [ServiceObject("体检结果维护"), ServiceBind(typeof(It_tjjd))]
    public class t_tjjdBll : It_tjjd
    {
        /// <summary>
        /// 修改体检结果审核
        /// </summary>
        public OperationResult Update1(t_tjjd tjjd)
        {
            OperationResult m = new OperationResult();
            using (DbEntities dbEntities = new DbEntities())
            {
                // A row counts as existing only when both tm and ksbm match, and only then is
                // Update attempted, so Update1 never inserts; with no match m is returned with
                // State and Message as the constructor left them.
                int tmp_count = dbEntities.t_tjjds.Where(t => t.tm == tjjd.tm && t.ksbm == tjjd.ksbm).Count();
                if (tmp_count != 0)
                {
                    try
                    {
                        dbEntities.t_tjjds.OrmAccessor.Update(tjjd);
                        m.State = 0;
                        m.Message = "审核成功";
                    }
                    catch (Exception)
                    {
                        // Any exception from the update is swallowed here and reaches the caller
                        // only as State 1 with the failure message.
                        m.State = 1;
                        m.Message = "审核失败，请联系管理员";
                    }
                }
                return m;
            }
        }

        /// <summary>
        /// 保存体检结果 运用role {1护士 2医生}
        /// </summary>
        public OperationResult Update(t_tjjd tjjd, bool isSave, short yydm)
        {
            OperationResult m = new OperationResult();
            using (DbEntities dbEntities = new DbEntities())
            {
                // This is the same tm plus ksbm match as in Update1, but a zero count leads to
                // Insert, so the call acts as an insert-or-update of the single row for that pair.
                int count = dbEntities.t_tjjds.Where(t => t.tm == tjjd.tm && t.ksbm == tjjd.ksbm).Count();
                if (count == 0)
                {
                    //插入
                    dbEntities.t_tjjds.OrmAccessor.Insert(tjjd);
                }
                else
                {
                    //更新
                    dbEntities.t_tjjds.OrmAccessor.Update(tjjd);
                }
                // When isSave is false, only the row write above happens and m is returned with
                // State and Message untouched.
                if (isSave)//保存，则进行别的操作
                {
                    // Collects the distinct jbbm codes of each t_kszdjgs row whose zdjg is
                    // contained in the submitted tjjd.zdjg. For example, two matching rows mapped
                    // to jbbm 7 and a third mapped to 0 give a list holding 7 and 0.
                    List<int> jbbms = dbEntities.t_kszdjgs.Where(t => tjjd.zdjg.Contains(t.zdjg)).Select(t => t.jbbm).Distinct().ToList();
                    for (int i = 0; i < jbbms.Count; i++)
                    {
                        // A jbbm of 0 produces no t_jbtj row; each other code becomes one inserted
                        // row carrying the tm, upflag 0 and yydm as fddm.
                        if (jbbms[i] == 0)
                        {
                            continue;
                        }
                        else
                        {
                            t_jbtj jbtj = new t_jbtj();
                            jbtj.tm = tjjd.tm;
                            jbtj.jbbm = jbbms[i];
                            jbtj.upflag = 0;
                            jbtj.fddm = yydm;
                            dbEntities.t_jbtjs.OrmAccessor.Insert(jbtj);
                        }
                    }
                    // The status change runs only for yydm 1 and only when no t_tempdjxms row for
                    // this tm has a ztz other than 3 or 4; a single row with any other ztz skips
                    // it.
                    if (yydm == 1)
                    {
                        int tmp_count = dbEntities.t_tempdjxms.Where(t => t.tm == tjjd.tm && t.ztz != 3 && t.ztz != 4).Count();
                        if (tmp_count == 0)
                        {
                            // The personal table is tried first, and t_ttgzbs is consulted only
                            // when no t_grgzb row has this tm.
                            t_grgzb gz = dbEntities.t_grgzbs.Where(t => t.tm == tjjd.tm).FirstOrDefault();
                            if (gz != null)
                            {
                                // Rows whose fddm is 1 are left unchanged; otherwise tmztz becomes
                                // 6 when dxtj is 1 and 5 for any other dxtj.
                                if (gz.fddm != 1)
                                {
                                    if (gz.dxtj == 1)
                                    {
                                        gz.tmztz = 6;
                                    }
                                    else
                                    {
                                        gz.tmztz = 5;
                                    }
                                    dbEntities.t_grgzbs.OrmAccessor.Update(gz);
                                }
                            }
                            else
                            {
                                t_ttgzb ttgz = dbEntities.t_ttgzbs.Where(t => t.tm == tjjd.tm).FirstOrDefault();
                                if (ttgz != null)
                                {
                                    // Group rows have no dxtj branch, so any row with an fddm
                                    // other than 1 gets tmztz 5.
                                    if (ttgz.fddm != 1)
                                    {
                                        ttgz.tmztz = 5;
                                        dbEntities.t_ttgzbs.OrmAccessor.Update(ttgz);
                                    }
                                }
                            }
                        }
                    }
                    m.State = 0;
                    m.Message = "保存成功";
                }
            }
            return m;
        }


        /// <summary>
        /// 获取历史记录
        /// </summary>
        public string getLsjl(int tm, int ksbm)
        {
            using (DbEntities dbEntities = new DbEntities())
            {
                // Pads tm with leading zeros to ten digits so that its first character selects the
                // table. For example, 1000000005 stays "1000000005" and goes to the group branch,
                // while 1234 becomes "0000001234" and goes to the personal branch.
                string tmh = tm.ToString("0000000000");
                Entities.DTO.dto_gzb dto_gz = new Entities.DTO.dto_gzb();
                if (tmh.StartsWith("1"))//团体
                {
                    t_ttgzb gz = dbEntities.t_ttgzbs.Where(t => t.tm == tm).FirstOrDefault();
                    // Joins customer rows to contracts on khbm and filters them to the group row's
                    // htbm; the first customer's khmc becomes dwmc, or null when none matches.
                    var khs = dbEntities.t_khs.Join(dbEntities.t_hts, k => k.khbm, t => t.khbm, (k, t) => new { k, t }).Where(t => t.t.htbm == gz.htbm).Select(t => t.k);
                    if (gz == null) return null;
                    else
                    {
                        dto_gz.xb = gz.xb;
                        dto_gz.hyh = gz.hyh;
                        dto_gz.sfzh = gz.sfzh;
                        dto_gz.dwmc = khs.FirstOrDefault()?.khmc;
                        dto_gz.xm = gz.xm;
                        dto_gz.nl = gz.nl;
                        dto_gz.csrq = gz.csrq;
                        dto_gz.tm = gz.tm;
                        dto_gz.image = gz.image;
                        dto_gz.tjrq = gz.tjrq;
                    }
                }
                else
                {
                    // Personal records have no customer lookup, so dwmc gets a fixed label
                    // instead.
                    t_grgzb gz = dbEntities.t_grgzbs.Where(t => t.tm == tm).FirstOrDefault();
                    if (gz == null) return null;
                    else
                    {
                        dto_gz.xb = gz.xb;
                        dto_gz.hyh = gz.hyh;
                        dto_gz.sfzh = gz.sfzh;
                        dto_gz.xm = gz.xm;
                        dto_gz.dwmc = "个人体检";
                        dto_gz.nl = gz.nl;
                        dto_gz.csrq = gz.csrq;
                        dto_gz.tm = gz.tm;
                        dto_gz.image = gz.image;
                        dto_gz.tjrq = gz.tjrq;
                    }
                }
                // The DTO is returned as JSON text, while a tm with no row in the chosen table
                // gives null instead.
                return JsonConvert.SerializeObject(dto_gz);
            }
        }

        /// <summary>
        /// 获取体检结果
        /// </summary>
        public t_tjjd getTjjd(string tm, int ksbm)
        {
            using (DbEntities dbEntities = new DbEntities())
            {
                // Returns the first row matching the numeric value of tm and the given ksbm, or
                // null when none exists.
                var tjjd = dbEntities.t_tjjds.Where(t => t.tm == Convert.ToInt32(tm) && t.ksbm == ksbm);
                if (tjjd.Count() != 0)
                {
                    return tjjd.First();
                }
                else return null;
            }

        }
        /// <summary>
        /// 获取体检结果中的image
        /// </summary>
        public DataTable getTjjdImage(int tm, int ksbm)
        {
            using (DbEntities dbEntities = new DbEntities())
            {
                // Both values are ints, so the built SQL holds only their digits, and the table
                // has every column of the matching t_tjjd rows.
                string sql = "select * from t_tjjd where tm= " + tm.ToString() + " and ksbm=" + ksbm.ToString();
                DataTable dt = dbEntities.DataAccessor.QueryDataTable(sql);
                return dt;
            }
        }
        /// <summary>
        /// 获取该条码下的其他科室的体检结果
        /// </summary>
        public string getAllTjjd(string tm, int ksbm)
        {
            using (DbEntities dbEntities = new DbEntities())
            {
                // Pairs each other department's zdjg with its ksmc from t_kss. Rows whose ksbm has
                // no t_kss entry drop out of the inner join, and the JSON is an array of objects
                // with key and value properties.
                var others = dbEntities.t_tjjds.Where(t => t.tm == Convert.ToInt32(tm) && t.ksbm != ksbm).Join(dbEntities.t_kss, t => t.ksbm, p => p.ksbm, (t, p) => new { key = p.ksmc, value = t.zdjg });
                return JsonConvert.SerializeObject(others);
            }
        }

        /// <summary>
        /// 设置超声报告
        /// </summary>
        public void setccbg(List<t_ccbg> bgs, int tm, int ksbm)
        {
            using (DbEntities dbEntities = new DbEntities())
            {
                // With a nonzero tm, every stored report for tm and ksbm loses both its file on
                // disk and its t_ccbg row before the list is processed; with tm 0 the stored data
                // stays.
                if (tm != 0)
                {
                    dbEntities.CCBG.Where(t => t.tmh == tm && t.ksbm == ksbm).ToList().ForEach(t => { System.IO.File.Delete(t.image_path); });
                    dbEntities.DataAccessor.Execute("delete from t_ccbg where tmh='" + tm+ "' and ksbm='" + ksbm.ToString() + "'");
                }
                foreach (t_ccbg bg in bgs)
                {
                    // After the clearing above, a report with the same tm and ksbm no longer has
                    // its old file, so it takes the save branch and gets a new file name and a new
                    // row.
                    if (File.Exists(bg.image_path))
                    {
                        // An existing file is rewritten only when a t_ccbg row already points at
                        // that exact path; a file that exists without such a row is left alone and
                        // nothing is inserted.
                        if (dbEntities.CCBG.Where(t => t.tmh == bg.tmh && t.ksbm == bg.ksbm && t.image_path == bg.image_path).Any())
                        {
                            //存在，则删除旧文件，重新保存
                            File.Delete(bg.image_path);
                            using (FileStream fs = new FileStream(bg.image_path, FileMode.Create))
                            {
                                fs.Write(bg.image, 0, bg.image.Length);
                            }
                        }
                    }
                    else
                    {
                        //保存文件
                        string rootDirectory = ConfigurationManager.AppSettings["CCPath"];
                        // Files go into year and month subfolders under the CCPath setting, for
                        // example month 3 adds "03\". The setting is concatenated directly, so it
                        // must end with its own separator.
                        rootDirectory = rootDirectory + DateTime.Now.Year.ToString("0000") + "\\";
                        if (!Directory.Exists(rootDirectory))//如果文件夹不存在
                        {
                            Directory.CreateDirectory(rootDirectory);
                        }
                        rootDirectory = rootDirectory + DateTime.Now.Month.ToString("00") + "\\";
                        if (!Directory.Exists(rootDirectory))//如果文件夹不存在
                        {
                            Directory.CreateDirectory(rootDirectory);
                        }
                        // The tmh prefix plus a 32-character GUID in N format keeps names distinct
                        // even when one tmh has many reports.
                        string fileName = rootDirectory + bg.tmh.ToString() + "-" + Guid.NewGuid().ToString("N") + ".jpeg";
                        using (FileStream fs = new FileStream(fileName, FileMode.Create))
                        {
                            fs.Write(bg.image, 0, bg.image.Length);
                        }
                        // image_path is set to the new file before Insert so the stored row points
                        // at the file just written.
                        bg.image_path = fileName;
                        dbEntities.CCBG.OrmAccessor.Insert(bg);
                    }
                }

            }
        }
    }
}
