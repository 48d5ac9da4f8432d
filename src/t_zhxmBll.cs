/*
 * Reads and writes t_zhxm rows, opening a fresh DbEntities inside each method and disposing it
 * before returning, so calls share no state. Lookups filter by ksbm, fddm, zhuxiao or zjm, or join
 * against ts_ddxmbs, t_htxmbs or t_kss, and call ToList before the context closes. Update reports
 * failure through OperationResult, and the two dto_zhxm queries return null instead of an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using EAS.Data.Access;
using EAS.Data.Linq;


using EAS.Services;
using RENRABEX.Entities;
using RENRABEX.BLL;
using RENRABEX.Entities.DTO;
using RENRABEX.Data;

namespace RENRABEX.BLL
{
    [ServiceObject("分店维护模块")]
    [ServiceBind(typeof(It_zhxm))]
    public class t_zhxmBll : It_zhxm
    {
        /// <summary>
        /// A ksbm of -1 drops the ksbm test, returning every zhuxiao "0" row of the given fddm; any
        /// other ksbm must also match exactly.
        /// </summary>
        public List<t_zhxm> GetzhxmByks(int ksbm, int fddm)
        {
            using (DbEntities db = new DbEntities())
            {
                if (ksbm == -1)
                {
                    return db.t_zhxms.Where(t => t.fddm == fddm && t.zhuxiao == "0").ToList();
                }
                else
                {
                    return db.t_zhxms.Where(t => t.ksbm == ksbm && t.fddm == fddm && t.zhuxiao == "0").ToList();
                }
            }
        }

        /// <summary>
        /// zhuxiao is never checked here; with ksbm -1, fddm is ignored too and the whole table is
        /// returned.
        /// </summary>
        public List<t_zhxm> GetzhxmByksAll(int ksbm, int fddm)
        {
            using (DbEntities db = new DbEntities())
            {
                if (ksbm == -1)
                {
                    return db.t_zhxms.ToList();
                }
                else
                {
                    return db.t_zhxms.Where(t => t.ksbm == ksbm && t.fddm == fddm).ToList();
                }
            }
        }

        /// <summary>
        /// With ksbm -1 the whole table comes back with no fddm or zhuxiao test; otherwise only
        /// zhuxiao "0" rows of that ksbm and fddm are kept.
        /// </summary>
        public List<t_zhxm> GetzhxmByks1(int ksbm, int fddm)
        {
            using (DbEntities db = new DbEntities())
            {
                if (ksbm == -1)
                {
                    return db.t_zhxms.ToList();
                }
                else
                {
                    return db.t_zhxms.Where(t => t.ksbm == ksbm && t.fddm == fddm&&t.zhuxiao=="0").ToList();
                }
            }
        }

        public OperationResult Update(t_zhxm zhxm)
        {
            OperationResult result = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                // Exceptions from the update are caught and returned as State 0 with their
                // message, so callers must check State.
                try
                {
                    db.OrmAccessor.Update(zhxm);
                    result.State = 1;
                    result.Message = "修改成功";
                }
                catch (Exception ex)
                {
                    result.State = 0;
                    result.Message = ex.Message;

                }
            }
            return result;
        }

        public OperationResult Insert(t_zhxm zhxm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Nothing is caught here, so if the insert throws, the exception leaves the method
                // before any OperationResult is built.
                db.t_zhxms.OrmAccessor.Insert(zhxm);
            }
            OperationResult result = new OperationResult();
            result.State = 1;
            result.Message = "添加成功";
            return result;
        }

        public List<t_zhxm> GetzhxmByddfzbm(int ddfzbm)
        {
            using (DbEntities db = new DbEntities())
            {
                // An inner join yields one t_zhxm per matching ts_ddxmbs row, so a zhbm listed
                // twice under one ddfzbm appears twice.
                var q = from d in db.t_zhxms
                        join ddxm in db.ts_ddxmbs on d.zhbm equals ddxm.zhbm
                        where ddxm.ddfzbm == ddfzbm
                        select d;
                return q.OrderBy(t => t.xssx).ToList();
            }
        }
        /// <summary>
        /// 根据助记码获取组合项目
        /// </summary>
        public List<t_zhxm> GetzhxmByzjm(string zjm)
        {
            using (DbEntities db = new DbEntities())
            {
                // An empty zjm returns every row with no fddm or zhuxiao filter; a null zjm is not
                // equal to "" and takes the Contains branch.
                if (zjm == "")
                {
                    return db.t_zhxms.ToList();
                }
                else
                {
                    return db.t_zhxms.Where(t => t.zjm.Contains(zjm)).ToList();
                }
            }
        }

        public List<t_zhxm> GetzhxmByhtfzbm(int htfzbm)
        {
            using (DbEntities db = new DbEntities())
            {
                var q = from d in db.t_zhxms
                        join htxm in db.t_htxmbs on d.zhbm equals htxm.zhbm
                        where htxm.htfzbm == htfzbm
                        select d;
                return q.OrderBy(t => t.xssx).ToList();
            }
        }

        /// <summary>
        /// 根据助记符获取可订体检组合
        /// </summary>
        public List<dto_zhxm> GetZhxmByZjf(string zjf, short fddm, short xb, short hyzk)
        {
            using (DbEntities db = new DbEntities())
            {
                // An xb or hyzk of 2 turns its filter off; any other value keeps rows equal to it
                // or equal to 2, e.g. xb 1 keeps rows with xb 1 or 2. A null or empty zjf skips
                // the zjm test, and rows whose ksbm has no t_kss row drop out of the join.
                var q = from t in db.t_zhxms
                        join k in db.t_kss on t.ksbm equals k.ksbm
                        where t.fddm == fddm && t.zhuxiao == "0" && (xb == 2? true: t.xb == 2 || t.xb == xb) && (hyzk == 2 ? true : t.hyzk == 2 || t.hyzk == hyzk) && (zjf == null || zjf == "" ? true : t.zjm.Contains(zjf))
                        select new dto_zhxm
                        {
                            zhbm = t.zhbm,
                            zhmc = t.zhmc,
                            ksmc = k.ksmc,
                            jg = t.jg_v,
                            mzjg = t.mzjg_v
                        };
                // Any() and ToList() each run the query; when nothing matches, null is returned.
                if (q.Any())
                {
                    return q.ToList();
                }
                return null;
            }
        }

        /// <summary>
        /// 获取分店可订体检组合
        /// </summary>
        public List<dto_zhxm> GetZhxm(short fddm)
        {
            using (DbEntities db = new DbEntities())
            {
                // The joined t_kss row must also have zhuxiao 0. No xb, hyzk or zjm filter is
                // applied, but those columns are copied into each dto_zhxm.
                var q = from t in db.t_zhxms
                        join k in db.t_kss on t.ksbm equals k.ksbm
                        where t.fddm == fddm && t.zhuxiao == "0" && k.zhuxiao == 0
                        select new dto_zhxm
                        {
                            zhbm = t.zhbm,
                            zhmc = t.zhmc,
                            ksbm = t.ksbm,
                            ksmc = k.ksmc,
                            jg = t.jg_v,
                            mzjg = t.mzjg_v,
                            xb = t.xb,
                            hyzk = t.hyzk,
                            zjm = t.zjm
                        };
                if (q.Any())
                {
                    return q.ToList();
                }
                return null;
            }
        }
    }
}
