/*
 * Declares ts_dd reads and changes, each change returning an OperationResult.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface Its_dd
    {
        List<ts_dd> Getwshdd(string p);
        List<ts_dd> Getwshdd2(string p);
        List<ts_dd> Getcwsh();
        /// <summary>
        /// xssh and notxssh, and likewise cwsh and notcwsh, take ddbm and a string whose name
        /// matches the xsshczy or cwshczy field of ts_dd.
        /// </summary>
        OperationResult xssh(int ddbm, string xsshczy);
        OperationResult notxssh(int ddbm, string xsshczy);
        List<ts_dd> GetList(string param, string tj);
        OperationResult cwsh(int ddbm, string cwshczy);
        OperationResult notcwsh(int ddbm, string cwshczy);
        /// <summary>
        /// Takes ddbm and khbm together.
        /// </summary>
        OperationResult scht(int ddbm, int khbm);
        List<ts_dd> GetListBykhbm(int khbm);
        List<ts_dd> GetListByddbm(int ddbm);
        OperationResult Updatedd(ts_dd o);
        OperationResult Insertdd(ts_dd o);
        OperationResult Deldd(ts_dd o);
    }
}
