/*
 * Looks up contracts joined to their customers, keeping status 0 or 1 with htjzrq later than the
 * current time, optionally filtered by customer name, and returns them as dto_tjkhht rows.
 */
using System;
using System.Linq;
using EAS.Services;
using System.Collections.Generic;
using EAS.Data.Linq;
using RENRABEX.Entities;
using RENRABEX.Entities.DTO;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 套餐业务处理
    /// </summary>
    [ServiceObject("套餐业务处理")]
    [ServiceBind(typeof(ITjtmdy))]
    public class TjtmdyBll : ITjtmdy
    {
        /// <summary>
        /// 获取营销点和合同信息-体检套餐模块
        /// </summary>
        public List<dto_tjkhht> GetTjdwForTmdy(Int16 fddm, string dwmc)
        {
            List<dto_tjkhht> r_kh;
            using (DbEntities db = new DbEntities())
            {
                bool ifmc = false;
                DateTime dt = DateTime.Now;
                // A null or empty dwmc sets ifmc, which makes the name condition true so every
                // customer passes.
                if (string.IsNullOrEmpty(dwmc))
                {
                    ifmc = true;
                }
                var dr_kh = from a in db.t_hts
                            join b in db.t_khs on a.khbm equals b.khbm
                            where (a.htzt== 0 || a.htzt == 1) && (ifmc ? true : b.khmc.Contains(dwmc)) && a.htjzrq > dt
                            select new dto_tjkhht
                            {
                                htbm = a.htbm,
                                htbj = a.htbj,
                                nd=a.nd,
                                khmc = b.khmc
                            };
                // Any and ToList each query the database, so both must run before db is disposed.
                if (dr_kh.Any())
                {
                    r_kh = dr_kh.ToList();
                }
                else
                {
                    // Callers get null rather than an empty list when nothing matches.
                    r_kh = null;
                }
            }
            return r_kh;
        }
    }
}
