/*
 * Reads ts_khlxr rows by khbm or by lxrbm, each as a list, and inserts or updates one.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface Its_khlxr
    {
        List<ts_khlxr> GetlxrBykhbm(int khbm);
        List<ts_khlxr> GetlxrBylxrbm(int lxrbm);
        OperationResult Insert(ts_khlxr lxr);
        OperationResult Update(ts_khlxr lxr);
    }
}
