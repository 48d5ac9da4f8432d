/*
 * Updates the stored status of registration item rows and returns an OperationResult whose State
 * is 1 on success and 0 on failure. Each method opens its own DbEntities context. updateZtz finds
 * the stored row by tm, zhbm and ksbm, keeps its djrq, and writes the caller's object over it.
 * updateTjxmZtz sets ztz on the row found by tm and zhbm. When ztz is 2 it also rebuilds t_fq and
 * moves matching result rows into the t_del tables before deleting them. getXb returns tm, xb and
 * xm from two tables as one JSON array.
 */
using System;
using System.Data;
using System.Linq;
using EAS.Data.Access;
using EAS.Data.Linq;
using EAS.Services;
using RENRABEX.Data;
using RENRABEX.Entities;
using Newtonsoft.Json;

namespace RENRABEX.BLL
{
    public partial class t_tempdjxmBll : RENRABEX.BLL.It_tempdjxm
    {
        public OperationResult updateZtz(t_tempdjxm tempdjxm)
        {
            OperationResult result = new OperationResult();
            using (DbEntities entity = new DbEntities())
            {
                // Only the first row matching all three keys is used; no match returns State 0
                // without touching the database.
                var temp = entity.t_tempdjxms.Where(t => t.tm == tempdjxm.tm && t.zhbm == tempdjxm.zhbm && t.ksbm == tempdjxm.ksbm).FirstOrDefault();

                if (temp == null)
                {
                    result.State = 0;
                    result.Message = "保存失败";
                    return result;
                }
                // The whole object is written back, so the stored djrq is copied onto it to keep
                // the caller's value from replacing it.
                tempdjxm.djrq = temp.djrq;

                try
                {
                    entity.t_tempdjxms.OrmAccessor.Update(tempdjxm);

                    result.State = 1;
                    result.Message = "保存成功";
                }
                catch (Exception)
                {
                    result.State = 0;
                    result.Message = "保存失败";
                }
            }
            return result;
        }
        public OperationResult updateTjxmZtz(int tmh, int zhbm, short ztz)
        {
            OperationResult result = new OperationResult();
            using (DbEntities entity = new DbEntities())
            {
                // Matching ignores ksbm, so with several rows for this tm and zhbm only the first
                // one found is changed.
                var temp = entity.t_tempdjxms.Where(t => t.tm == tmh && t.zhbm == zhbm).FirstOrDefault();
                if (temp == null)
                {
                    result.State = 0;
                    result.Message = "保存失败";
                    return result;
                }
                temp.ztz = ztz;
                // The transaction is opened before any write, and commit or rollback happens only
                // in the block below.
                var trans = entity.DataAccessor.CreateTransaction();
                if (ztz == 2)
                {
                    // Deleting first and then inserting leaves exactly one t_fq row for this tm
                    // and zhbm, with fddm 1.
                    entity.t_fqs.Delete(fq => fq.tm == tmh && fq.zhbm == zhbm);
                    t_fq fq1 = new t_fq() { tm = tmh, czy = "admin", fddm = 1, zhbm = zhbm };
                    entity.t_fqs.Insert(fq1);

                    // Rows are copied into t_deltjjg before the matching delete, so removed
                    // results stay in the t_del table.
                    entity.DataAccessor.Execute("insert t_deltjjg select * from t_tjjg where tm='" + tmh.ToString() + "' and xmbm in (select xmbm from t_zhxmmx where zhbm=" + zhbm.ToString() + ")");
                    string strSql = "delete from t_tjjg where tm=" + tmh.ToString() + " and xmbm in (select xmbm from t_zhxmmx where zhbm=" + zhbm.ToString() + ")";
                    entity.DataAccessor.Execute(strSql);
                    strSql = "select * from t_tempdjxm where tm=" + tmh.ToString() + " and ksbm in (select ksbm from t_zhxm where zhbm=" + zhbm.ToString() + ")";
                    DataTable dt = entity.DataAccessor.QueryDataTable(strSql);
                    // Department rows are moved only when this tm has exactly one t_tempdjxm row
                    // in the group's departments. With two items in that department, the count is
                    // 2 and t_tjjd is left alone.
                    if (dt.Rows.Count == 1)
                    {
                        entity.DataAccessor.Execute("insert t_deltjjd select * from t_tjjd where tm='" + tmh.ToString() + "' and ksbm in (select ksbm from t_zhxm where zhbm=" + zhbm.ToString() + ")");
                        strSql = "delete from t_tjjd where tm=" + tmh.ToString() + " and ksbm in (select ksbm from t_zhxm where zhbm=" + zhbm.ToString() + ")";
                        entity.DataAccessor.Execute(strSql);
                    }
                }
                else
                {
                    // Any ztz other than 2 only clears the t_fq rows for this pair.
                    entity.t_fqs.Delete(fq => fq.tm == tmh && fq.zhbm == zhbm);
                }


                // Only this update is guarded; exceptions from the SQL above propagate to the
                // caller. Nothing above is kept unless the update succeeds too.
                try
                {
                    entity.t_tempdjxms.OrmAccessor.Update(temp);
                    trans.Commit();

                    result.State = 1;
                    result.Message = "保存成功";
                }
                catch (Exception)
                {
                    trans.Rollback();
                    result.State = 0;
                    result.Message = "保存失败";
                }
            }
            return result;
        }
        public string getXb(int tm)
        {
            using (RENRABEX.Entities.DbEntities entity = new RENRABEX.Entities.DbEntities())
            {
                // Rows from t_ttgzbs come first, then rows from t_grgzbs. If neither table has the
                // tm, the result is an empty JSON array.
                var s1 = entity.t_ttgzbs.Where(j => j.tm == tm).Select(j => new { j.tm, j.xb, j.xm }).ToArray();
                var s2 = entity.t_grgzbs.Where(g => g.tm == tm).Select(g => new { g.tm, g.xb, g.xm }).ToArray();
                var s3 = s1.Concat(s2);
                return JsonConvert.SerializeObject(s3.ToArray());
            }
        }
    }
}
