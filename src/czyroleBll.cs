/*
 * Reads and replaces the set of roles linked to an operator in czyroles. Lookups list an
 * operator's links, pick the Role with the lowest tczl through a join, or check for role id 52.
 * Save swaps an operator's whole role set inside one transaction. Each method uses its own
 * DbEntities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Services;
using EAS.Data.Linq;
using RENRABEX.Entities;
using RENRABEX.Data;

namespace RENRABEX.BLL
{
    [ServiceBind(typeof(Iczyrole))]
    [ServiceObject("体检部位维护")]
    public class czyroleBll : Iczyrole
    {
        #region Iczyrole 成员
        /// <summary>
        /// 根据操作员ID获取该操作员的角色列表
        /// </summary>
        /// <param name="czyid"></param>
        /// <returns></returns>
        public List<czyrole> GetListByCzyID(string czyid)
        {
            using (DbEntities dbe = new DbEntities())
            {
                // Matches czyid exactly; an unknown operator gives an empty list.
                return dbe.czyroles.Where(t => t.czyid.Equals(czyid)).ToList();
            }
        }

        /// <summary>
        /// 根据操作员ID获取用户权限最高的角色
        /// </summary>
        /// <param name="czyid"></param>
        /// <returns></returns>
        public Role GetRoleByczyid(string czyid)
        {
            using (DbEntities dbe = new DbEntities())
            {
                // Joins Roles to czyroles on roleid, so only roles linked to this operator are
                // candidates.
                var result = from d in dbe.Roles
                             join czyrole in dbe.czyroles on d.id equals czyrole.roleid
                             where czyrole.czyid == czyid
                             select d;
                // Ascending tczl puts the lowest value first. Among equal tczl values, which role
                // comes first is not fixed. First throws when the operator has no roles.
                return result.OrderBy(t => t.tczl).First();
            }
        }
        /// <summary>
        /// 查询操作员角色中是否包含52
        /// </summary>
        /// <param name="czyid"></param>
        /// <returns></returns>
        public bool zbCzyQxYz(string czyid)
        {
            bool sfbH = false;
            using (DbEntities dbe = new DbEntities())
            {
                // Loads all of the operator's links and scans them in memory, returning false for
                // an operator with none.
                List<czyrole> listcrole = dbe.czyroles.Where(t => t.czyid.Equals(czyid)).ToList();
                listcrole.ForEach((t) =>
                {
                    if (t.roleid == 52)
                    {
                        sfbH = true;
                    }
                });
            }
            return sfbH;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="al"></param>
        /// <param name="czyid"></param>
        /// <returns></returns>
        public OperationResult Save(List<czyrole> al,string czyid)
        {
            OperationResult result = new OperationResult();
            using(DbEntities dbe=new DbEntities())
            {
                using (var trans = dbe.DataAccessor.CreateTransaction())
                {
                    try
                    {
                        dbe.czyroles.Delete(t => t.czyid == czyid);
                        foreach (var item in al)
                        {
                            dbe.czyroles.Insert(item);
                        }
                        // Commit is reached only if the delete and every insert succeed.
                        trans.Commit();
                        result.Message = "设置成功！";
                        result.State = 1;
                    }
                    catch (Exception ex)
                    {
                        // A failure reports State 2, not 0, with the exception message appended.
                        result.Message = "设置失败！请联系管理员！"+ex.Message;
                        result.State = 2;
                    }
                }
            }
            return result;
        }
    }
    #endregion
}
