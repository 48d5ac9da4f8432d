/*
 * Reads and replaces a role's menu links: GetListByRoleID loads them, and Save deletes and
 * reinserts them inside one transaction, returning an OperationResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;
using EAS.Services;
using RENRABEX.Data;
using Newtonsoft.Json;
using EAS.Data.Linq;
namespace RENRABEX.BLL
{
    [ServiceObject("角色菜单关系")]
    [ServiceBind(typeof(IRoleCD))]
    public class RoleCDBll : IRoleCD
    {

        public List<RoleCD> GetListByRoleID(string RoleID)
        {
            using (DbEntities em = new DbEntities())
            {
                // A null RoleID converts to 0; text that is not an integer throws FormatException
                // before any query runs.
                int id = Convert.ToInt32(RoleID);
                return em.RoleCDs.Where(t => t.roleid.Equals(id)).ToList();
            }
        }
        public OperationResult Save(List<RoleCD> al, int roleid)
        {
            OperationResult o = new OperationResult();
            using (DbEntities em = new DbEntities())
            {
                using (var tran = em.DataAccessor.CreateTransaction())
                {
                    try
                    {

                        // The delete runs before the inserts so the list fully replaces the role's
                        // links; an empty list only clears them.
                        em.RoleCDs.Delete(t => t.roleid == roleid);
                        foreach (RoleCD item in al)
                            em.RoleCDs.Insert(item);

                        tran.Commit();
                        o.Message = "设置成功！";
                        o.State = 1;

                    }
                    catch (Exception ex)
                    {
                        // On failure Commit is skipped and State is 2.
                        o.Message = "设置失败！请联系管理员！" + ex.Message;
                        o.State = 2;
                    }
                }
            }
            return o;
        }
    }
}
