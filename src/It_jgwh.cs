/*
 * Reads t_jgwh rows by zdxh, as a list or as a string, and updates, inserts or deletes one.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_jgwh
    {
        List<t_jgwh> GetAlljgwh(int zdxh);
        string GetAllJgwhStr(int zdxh);
        OperationResult Update(t_jgwh jgwh);
        OperationResult Insert(t_jgwh jgwh);
        OperationResult Del(t_jgwh jgwh);
    }
}
