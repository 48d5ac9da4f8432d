/*
 * Reads Role lists by the string d and inserts or updates one Role at a time.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface IRole
    {
        List<Role> GetRoles(string d);
        OperationResult Update(Role rl);
        OperationResult Insert(Role rl);
    }
}
