/*
 * Reads t_jbk by ksbm, by id or by jbbm, and updates, inserts or deletes one row.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_jbk
    {
        List<t_jbk> GetjbkByKsbm(int ksbm);
        t_jbk GetModels(int id);
        OperationResult Update(t_jbk k);
        OperationResult Insert(t_jbk k);
        OperationResult Del(t_jbk k);
        t_jbk GetjbkByjbbm(int jbbm);
    }
}
