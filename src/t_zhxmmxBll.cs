/*
 * Keeps the t_zhxmmx rows of one zhbm and lists the t_zhxm rows linked to a tcbm through
 * t_tcxmmxs, with each method using its own DbEntities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using EAS.Data.Linq;
using EAS.Services;
using RENRABEX.Entities;
using RENRABEX.Data;

namespace RENRABEX.BLL
{
    [ServiceObject("组合项目明细")]
    [ServiceBind(typeof(It_zhxmmx))]
    public class t_zhxmmxBll : It_zhxmmx
    {
        /// <summary>
        /// Replaces the whole set: every row for zhbm is deleted, then one row is inserted per xmbm
        /// entry. An empty list leaves zhbm with no rows, and duplicate values become repeated
        /// rows.
        /// </summary>
        public OperationResult Insertxmmx(int zhbm, List<int> xmbm)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                using (var mytran = db.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        db.t_zhxmmxs.Delete(t => t.zhbm == zhbm);
                        for (int i = 0; i < xmbm.Count; i++)
                        {
                            t_zhxmmx insertzhxmmx = new t_zhxmmx();
                            insertzhxmmx.zhbm = zhbm;
                            insertzhxmmx.xmbm = xmbm[i];
                            db.t_zhxmmxs.Insert(insertzhxmmx);
                        }

                        // Commit is reached only after the delete and every insert succeed.
                        // Otherwise the method returns State 2 with the exception text.
                        mytran.Commit();
                        result.Message = "检查项目保存成功！";
                        result.State = 1;
                    }
                    catch (Exception ex)
                    {
                        result.Message = "检查项目保存失败！请联系管理员！" + ex.Message;
                        result.State = 2;
                    }

                }
            }
            return result;
        }

        public List<t_zhxm> GetZhxmmxByTcbm(short tcbm)
        {
            using (DbEntities db = new DbEntities())
            {
                var q = from t in db.t_zhxms
                        join s in db.t_tcxmmxs on t.zhbm equals s.zhbm
                        where s.tcbm == tcbm
                        select t;
                // Returns null rather than an empty list when the tcbm has no linked rows.
                if (q.Any())
                {
                    return q.ToList();
                }
                return null;
            }
        }
    }
}
