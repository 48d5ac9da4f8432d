/*
 * Service for role records: GetRoles finds roles by name, while Update and Insert write a role and
 * return an OperationResult whose Tag holds that role as JSON. Each call opens and disposes its
 * own DbEntities context, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;
using EAS.Services;
using RENRABEX.Data;
using Newtonsoft.Json;
namespace RENRABEX.BLL
{
    [ServiceObject("角色信息维护")]
    [ServiceBind(typeof(IRole))]
    public class RoleBll : IRole
    {

        public List<Entities.Role> GetRoles(string d)
        {
            using (DbEntities em = new DbEntities())
            {
                // Matches roles whose RoleNmae contains d; ToList runs the query before the
                // context is disposed, so the caller gets loaded objects.
                return em.Roles.Where(t => t.RoleNmae.Contains(d)).ToList();
            }
        }
        public OperationResult Update(Role rl)
        {
            OperationResult o = new OperationResult();
            using (DbEntities em = new DbEntities())
            {
                try
                {
                    em.Roles.OrmAccessor.Update(rl);
                }
                catch (Exception ex)
                {
                    // A failed update returns State 0 with the exception text and no Tag.
                    o.State = 0;
                    o.Message = ex.Message;
                    return o;
                }
            }
            o.State = 1;
            o.Message = "修改成功";
            o.Tag = JsonConvert.SerializeObject(rl);
            return o;


        }

        public OperationResult Insert(Role rl)
        {
            using (DbEntities em = new DbEntities())
            {
                em.keshis.OrmAccessor.Insert(rl);
            }
            OperationResult o = new OperationResult();
            o.State = 1;
            o.Message = "添加成功";
            o.Tag = JsonConvert.SerializeObject(rl);
            return o;

        }
    }
}
