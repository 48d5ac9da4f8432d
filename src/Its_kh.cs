/*
 * Inserts and updates ts_kh; GetkhBykhbm returns a list for a single key.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface Its_kh
    {
        OperationResult Insert(ts_kh kh);
        OperationResult Update(ts_kh kh);
        List<ts_kh> GetkhBykhbm(int khbm);
    }
}
