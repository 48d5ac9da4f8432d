/*
 * Reads t_jyms lists by zyzd and zjm or by a short ksbm, and deletes, inserts or updates one row.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_jyms
    {
        List<t_jyms> GetjymsList(string zyzd, string zjm);
        List<t_jyms> GetjymsListByKsbm(short ksbm);
        OperationResult Del(t_jyms ms);
        OperationResult Insert(t_jyms ms);
        OperationResult Update(t_jyms ms);
    }
}
