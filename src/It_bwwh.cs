/*
 * Reads t_bwwh by one jcxm or by an int array, and updates, inserts or deletes one row.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_bwwh
    {
        List<t_bwwh> getAllBwwh(int jcxm);
        List<t_bwwh> getAllBwwhIn(int[] jcxm);
        OperationResult Update(t_bwwh bw);
        OperationResult Insert(t_bwwh bw);
        OperationResult Delete(t_bwwh bw);
    }
}
