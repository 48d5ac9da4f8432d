/*
 * Looks up employee rows in t_ygzds by a substring of zjm, by operator login czym through the
 * t_czygls link table, or by branch. Active rows are those with zhuxiao == 0. Update and Insert
 * return an OperationResult whose Tag holds the passed-in t_ygzd serialized as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;
using EAS.Data.ORM;
using EAS.Services;
using RENRABEX.Data;
using EAS.Data.Linq;
using EAS.Data;
using Newtonsoft.Json;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 操作员信息表表业务实现类
    /// </summary>
    [ServiceObject("操作员信息")]
    [ServiceBind(typeof(It_ygzd))]
    public class t_ygzdBll : It_ygzd
    {

        /// <summary>
        /// Substring match on zjm limited to active rows (zhuxiao == 0). Unlike most methods here,
        /// it returns an empty list rather than null when nothing matches.
        /// </summary>
        public IList<t_ygzd> GetList(string jzm)
        {

            using (DbEntities db = new DbEntities())
            {
                return db.t_ygzds.Where(t => t.zjm.Contains(jzm) && t.zhuxiao == 0).ToList();
            }
        }

        /// <summary>
        /// 包含注销人员
        /// </summary>
        /// <param name="jzm"></param>
        /// <returns></returns>
        public IList<t_ygzd> GetListByZX(string jzm)
        {
            using (DbEntities db = new DbEntities())
            {
                 // Same substring match as GetList but without the zhuxiao filter, so deactivated
                 // staff are included.
                 return db.t_ygzds.Where(t => t.zjm.Contains(jzm)).ToList();
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="ygzd"></param>
        /// <returns></returns>
        public OperationResult Update(t_ygzd ygzd)
        {
            OperationResult or = new OperationResult();
            
                using (DbEntities db = new DbEntities())
                {
                    try
                    {
                        //检查操作员表
                        t_czygl czygl = db.t_czygls.Where(t => t.ygbm == ygzd.bm).FirstOrDefault();
                        // The operator row is looked up by ygbm == bm, and is written back only if
                        // one exists, before the employee row is updated.
                        if (czygl != null)
                        {
                            db.t_czygls.OrmAccessor.Update(czygl);
                        }
                        //修改员工表
                        db.t_ygzds.OrmAccessor.Update(ygzd);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from either update ends here with the raw exception
                        // message, and the success fields are never set.
                        or.State = OperationResultType.Failure;
                        or.Message = ex.Message;
                        return or;
                    }
                }


                // Reached only when both updates finish without throwing.
                or.State = OperationResultType.Success;
                or.Message = "用户信息修改成功。";
                // Tag carries the input object as serialized JSON, not a copy re-read from the
                // database.
                or.Tag = JsonConvert.SerializeObject(ygzd);
                return or;
            
        }


        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="ygzd"></param>
        /// <returns></returns>
        public OperationResult Insert(t_ygzd ygzd)
        {
            using (DbEntities db = new DbEntities())
            {
                
                    db.keshis.OrmAccessor.Insert(ygzd);
                
                // There is no try/catch, so an insert exception propagates to the caller instead
                // of becoming a Failure result.
                OperationResult or = new OperationResult();
                or.State = OperationResultType.Success;
                or.Message = "用户信息添加成功。";
                or.Tag = JsonConvert.SerializeObject(ygzd);

                return or;

            }
        }


        /// <summary>
        /// 依据操作员、也用户对象
        /// </summary>
        /// <param name="czym"></param>
        /// <returns></returns>
        public IList<t_ygzd> GetygmodelByCzym(string czym)
        {
            using (DbEntities db = new DbEntities())
            {
                // Several operator rows may share czym. Only the first one's ygbm is used below.
                var ygl = db.t_czygls.Where(gl => gl.czym == czym);
                if (ygl.Any())
                {
                    List<t_czygl> lgl = ygl.ToList();
                    // Only the first matching operator row is used.
                    short bm = lgl[0].ygbm;
                    // Returns every employee row with that code, whether or not it is deactivated.
                    var yg = db.t_ygzds.Where(g => g.bm == bm);
                    if (yg.Any())
                    {
                        return yg.ToList();
                    }
                }
                // null both when the login is unknown and when its ygbm has no employee row.
                return null;
            }
        }

        /// <summary>
        /// 根据分点获取所有有效人员
        /// </summary>
        /// <param name="fddm">分点代码</param>
        /// <returns></returns>
        public List<t_ygzd> GetListByFddm(short fddm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Filters through the fendian navigation property, keeping active employees whose
                // branch has the given fddm.
                var query = db.t_ygzds.Where(a =>a.zhuxiao==0 && a.fendian.fddm == fddm);
                if (query.Any())
                {
                    return query.ToList();
                }
            }
            // null when the branch has no active employees.
            return null;
        }

    }
}
