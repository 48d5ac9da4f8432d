/*
 * Provides department lookups and writes as a service bound to It_ks. Each method opens its own
 * DbEntities context in a using block and disposes it before returning, so calls share no state.
 * The list queries filter the keshis table by flags such as zhuxiao. The lab-department queries
 * join t_kss with t_czylrqxs on ksbm, keep the rows for one czy and return a JSON string. Insert
 * and Update set upflag and zoom before writing and put the serialized entity in
 * OperationResult.Tag.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RENRABEX.BLL;
using RENRABEX.Data;
using RENRABEX.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Services;

namespace RENRABEX.BLL
{
    /// <summary>
    /// $TableComments科室信息表$
    /// </summary>
    [ServiceObject("科室维护模块")]
    [ServiceBind(typeof(It_ks))]
    public class t_ksBll : It_ks
    {

        //获取科室
        public List<keshi> GetAllks(string ksmc, int lx,int fddm)
        {
            using (var db = new DbEntities())
            {
                // Only rows with zhuxiao 0 are kept, and each optional filter below narrows the
                // query further; lx -1 and fddm 0 mean no filter on that column.
                var query = db.keshis.Where(t => t.zhuxiao == 0);
                if (!string.IsNullOrEmpty(ksmc))
                    query = query.Where(t => t.ksmc.Contains(ksmc));
                if (lx != -1)
                {
                    query = query.Where(t => t.lx == lx);
                }

                if (fddm!=0)
                {
                    query = query.Where(t => t.fddm == fddm);
                }

                // The query runs here, while the context is still open.
                return query.ToList();
            }
        }
        //通过助记码获取科室
        public List<keshi> GetKsByZJM(string zjm ,int fddm)
        {
            using (var db = new DbEntities())
            {
                // Unlike GetAllks, this adds no zhuxiao filter, so rows with any zhuxiao value in
                // the given fddm are matched.
                var query = db.keshis.Where(t=>t.fddm==fddm);
                if (!string.IsNullOrEmpty(zjm))
                {
                    // The input is uppercased and matched against both kszjm and ksmc, so "nk" is
                    // searched as "NK".
                    zjm = zjm.ToUpper();
                    query = query.Where(t => t.kszjm.Contains(zjm) || t.ksmc.Contains(zjm));
                }

                // This returns null instead of an empty list when nothing matches; Any and ToList
                // each run the query.
                return query.Any() ? query.ToList() : null;
            }
        }


        //修改科室
        public OperationResult Update(RENRABEX.Entities.keshi ks)
        {
            OperationResult result = new OperationResult();
            using (var db = new DbEntities())
            {
                try
                {
                    // These values overwrite the caller's object, so Tag carries upflag "1" and
                    // zoom "0.00".
                    ks.upflag = "1";
                    ks.zoom = "0.00";
                    db.keshis.OrmAccessor.Update(ks);
                }
                catch (Exception ex)
                {
                    // On failure the exception message is returned and Tag stays unset.
                    result.State = OprState.Fail;
                    result.Message = ex.Message;
                    return result;
                }
            }
            result.State = OprState.Success;
            result.Message = "修改成功";
            result.Tag = JsonConvert.SerializeObject(ks);
            return result;
        }



        /// <summary>
        /// 添加科室
        /// </summary>
        /// <param name="ks"></param>
        /// <returns></returns>
        public OperationResult Insert(RENRABEX.Entities.keshi ks)
        {
            using (var db = new DbEntities())
            {
                ks.zoom = "0.00";
                ks.upflag = "1";
                
                // No catch here, so an insert exception reaches the caller instead of a Fail
                // result.
                db.keshis.OrmAccessor.Insert(ks);

            }
            var result = new OperationResult();
            result.State = OprState.Success;
            result.Message = "添加成功";
            result.Tag = JsonConvert.SerializeObject(ks);
            return result;
        }
        /// <summary>
        /// 操作科室的时候获取科室
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public keshi Model(RENRABEX.Entities.keshi id)
        {
            using (var db = new DbEntities())
            {
                return db.keshis.OrmAccessor.Read(id);
            }
        }
        /// <summary>
        /// 返回化验显示在分析仪器里面的 化验科室
        /// </summary>
        /// <returns></returns>
        public string getHuaYanKeshi(string czy)
        {
            using (var db = new DbEntities())
            {
                // Keeps lx 1 departments with zhuxiao 0 that have a t_czylrqxs row for czy; a
                // department appears once per matching row.
                var query = db.t_kss.Where(t => t.lx == 1 && t.zhuxiao == 0).Join(db.t_czylrqxs, t => t.ksbm, p => p.ksbm, (t, p) => new { ksbm = t.ksbm, ksmc = t.ksmc, czy = p.czy, zdjg = t.kszdjg }).Where(t => t.czy == czy);
                // Serialization enumerates the query, so it has to happen inside the using block.
                return JsonConvert.SerializeObject(query);
            }
        }
        /// <summary>
        /// 外送记录查询中获取化验科室和标记
        /// </summary>
        /// <param name="czy"></param>
        /// <returns></returns>
        public string getHuaYanKeshiWaiSong(string czy)
        {
            using (var db = new DbEntities())
            {
                // Also joins t_zhxms on ksbm and keeps items with zhuxiao "0" and wsbj 1; the
                // GroupBy collapses a department with several such items to one entry. The
                // operator field is output as cczy.
                var query = db.t_kss.Where(t => t.bgbt == "化验室" && t.zhuxiao == 0).Join(db.t_czylrqxs, t => t.ksbm, p => p.ksbm, (t, p) => new { ksbm = t.ksbm, ksmc = t.ksmc, czy = p.czy, zdjg = t.kszdjg }).Where(t => t.czy == czy).Join(db.t_zhxms, t => t.ksbm, p => p.ksbm, (t, p) => new { ksbm = t.ksbm, ksmc = t.ksmc, czy = t.czy, zdjg = t.zdjg, zhuxiao = p.zhuxiao, wsbj = p.wsbj }).Where(t => t.zhuxiao == "0" && t.wsbj==1).GroupBy(t => new { ksbm = t.ksbm, ksmc = t.ksmc, czy = t.czy, zdjg = t.zdjg, zhuxiao = t.zhuxiao, wsbj = t.wsbj }).Select(t => new { ksbm = t.Key.ksbm, ksmc = t.Key.ksmc, cczy = t.Key.czy, zdjg = t.Key.zdjg, zhuxiao = t.Key.zhuxiao, wsbj = t.Key.wsbj });
                return JsonConvert.SerializeObject(query);
            }
        }
        /// <summary>
        /// 获取病人信息保存的时候科室下拉框显示的科室不存储的
        /// </summary>
        /// <returns></returns>
        public List<keshi> getccks()
        {
            using (var db = new DbEntities())
            {
                // No zhuxiao filter applies, so any row with ccks 1 is returned.
                return db.keshis.Where(t => t.ccks == 1).ToList();
            }
        }
        /// <summary>
        /// 常用诊断
        /// </summary>
        /// <returns></returns>
        public List<FamiliarDiagnose> GetFLD()
        {
            using (var db = new DbEntities())
            {
                var query = db.FamiliarDiagnoses;
                // An empty table gives null, not an empty list.
                if (query.Any())
                {
                    return query.ToList();
                }
                return null;
            }
        }
    }
}
