/*
 * Reads RoleCD rows by a string RoleID but saves them under an int roleid.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface IRoleCD
    {
        List<RoleCD> GetListByRoleID(string RoleID);
        OperationResult Save(List<RoleCD> al, int roleid);
    }
}
