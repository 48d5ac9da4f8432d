/*
 * Handles t_czygl records: login checks, listing, password and image changes, and insertion with a
 * czym uniqueness check. Each method opens its own DbEntities context, finds matching rows with
 * LINQ and updates them through the ORM accessor. The result codes differ by method. The password
 * and image updates use State 2 for success, and UpdatePass alone uses State 1 for no match.
 * Insert uses State 1 for success and State 2 for a duplicate czym.
 */
using EAS.Services;
using RENRABEX.Data;
using RENRABEX.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENRABEX.BLL
{
    [ServiceObject("人员管理模块")]
    [ServiceBind(typeof(It_czygl))]
    public class t_czyglBll : It_czygl
    {

        /// <summary>
        /// Matches czym, czymm and a zhuxiao of 0, takes the first match, and returns it only if
        /// its yonggong.yydm equals fd. For example, a match with yydm 3 is returned for fd 3 but
        /// gives null for fd 5. No match also gives null.
        /// </summary>
        public t_czygl Login(string username,string userpass,int fd)
        {
            using (var ctx = new DbEntities())
            {
                int yydm = fd;
                var czygls = ctx.t_czygls.Where(t => t.czym == username  && t.zhuxiao == 0 && t.czymm==userpass);
                t_czygl czygl = null;
                if (czygls.Any())
                {
                   czygl= czygls.First();
                    if (czygl.yonggong.yydm == yydm)
                    {
                        return czygl;
                    }
                    else
                    {
                        return null;
                    }
                }
                return czygl;
            }
        }
        /// <summary>
        /// Works like Login but without the czymm condition, so only czym, zhuxiao and yydm decide
        /// the result.
        /// </summary>
        public t_czygl Login2(string username,  int fd)
        {
            using (var ctx = new DbEntities())
            {
                int yydm = fd;
                var czygls = ctx.t_czygls.Where(t => t.czym == username &&   t.zhuxiao == 0);
                t_czygl czygl = null;
                if (czygls.Any())
                {
                    czygl = czygls.First();
                    if (czygl.yonggong.yydm == yydm)
                    {
                        return czygl;
                    }
                    else
                    {
                        return null;
                    }
                }
                return czygl;
            }
        }

        /// <summary>
        /// Returns every row, including rows whose zhuxiao is not 0.
        /// </summary>
        public List<t_czygl> GetList()
        {
            using (var ctx = new DbEntities())
            {
                return ctx.t_czygls.ToList();
            }
        }

        /// <summary>
        /// Changes czymm only when both czym and the old value match. State 2 means updated and
        /// State 1 means no match; Message is not set in either case.
        /// </summary>
        public OperationResult UpdatePass(string username, string oldpass, string newpass)
        {
           
            OperationResult or = new OperationResult();
            using (var ctx = new DbEntities())
            {
                var s = ctx.t_czygls.Where(t => t.czym == username && t.czymm == oldpass);
                if (s.Any())
                {
                    t_czygl czy = s.ToList()[0];
                    czy.czymm = newpass;
                    ctx.t_czygls.OrmAccessor.Update(czy);
                    or.State = 2;
                }
                else
                {
                    or.State = 1;
                }
            }
            return or;
        }
        /// <summary>
        /// Filters on ygbm alone, with no zhuxiao condition.
        /// </summary>
        public List<t_czygl> GetczyglBybm(short bm)
        {
            using (var ctx = new DbEntities())
            {
                var s = ctx.t_czygls.Where(t => t.ygbm == bm);
                return s.ToList();
            }
        }
        /// <summary>
        /// Unlike UpdatePass, no old value is checked; czym and ygbm must both match. When nothing
        /// matches, State keeps the default of a new OperationResult.
        /// </summary>
        public OperationResult SuperUpdatePass(short bm,string newpass,string username)
        {
            OperationResult or = new OperationResult();
            using (var ctx = new DbEntities())
            {
                var s = ctx.t_czygls.Where(t => t.czym == username && t.ygbm == bm);
                if (s.Any())
                {
                    t_czygl czy = s.ToList()[0];
                    czy.czymm = newpass;
                    ctx.t_czygls.OrmAccessor.Update(czy);
                    or.State = 2;
                }

            }
            return or;
        }

        /// <summary>
        /// Sets czymm and image in the same update, on the first record that matches both czym and
        /// ygbm.
        /// </summary>
        public OperationResult SuperUpdatePass2(short bm,string newpass, string username,byte[] buffByte)
        {
            //更新图片
            OperationResult or = new OperationResult();
            using (var ctx = new DbEntities())
            {
                var s = ctx.t_czygls.Where(t => t.czym == username && t.ygbm == bm);
                if (s.Any())
                {
                    t_czygl czy = s.ToList()[0];
                    czy.czymm = newpass;
                    czy.image = buffByte;
                    ctx.t_czygls.OrmAccessor.Update(czy);
                    or.State = 2;
                }
            }
            return or;
        }
        /// <summary>
        /// Changes only image1 on the first record matching czym and ygbm. State is 2 on success
        /// and otherwise stays at its default.
        /// </summary>
        public OperationResult SuperUpdateImage1(short bm,string newpass, string username, byte[] buffByte)
        {
            OperationResult or = new OperationResult();
            using (var ctx = new DbEntities())
            {
                var s = ctx.t_czygls.Where(t => t.czym == username && t.ygbm == bm);
                if (s.Any())
                {
                    t_czygl czy = s.ToList()[0];
                    czy.image1 = buffByte;
                    ctx.t_czygls.OrmAccessor.Update(czy);
                    or.State = 2;
                }
            }
            return or;
        }
        public OperationResult Insert(t_czygl czy)
        {
            OperationResult or = new OperationResult();
            using (var ctx = new DbEntities())
            {
                // Any existing row with the same czym blocks the insert with State 2, whatever
                // that row's zhuxiao value.
                var existing = ctx.t_czygls.Where(t => t.czym == czy.czym);
                if (existing.Any())
                {
                    or.State = 2;
                    or.Message = "账号已存在";
                }
                else
                {
                    ctx.t_czygls.OrmAccessor.Insert(czy);
                    or.State = 1;
                    or.Message = "添加成功";
                    
                }
            }
            return or;
        }

    }
}
