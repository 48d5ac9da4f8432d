/*
 * Reads the ts_ddfzb rows of a ddbm as an IList, and updates, inserts or deletes one row.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface Its_ddfzb
    {
        IList<ts_ddfzb> GetddfzbByddbm(int ddbm);
        OperationResult Updatedd(ts_ddfzb o);
        OperationResult Insertdd(ts_ddfzb o);
        OperationResult Deldd(ts_ddfzb o);
    }
}
