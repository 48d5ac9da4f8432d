/*
 * Lists FenDian records, fetches one by fdid, and adds, modifies or deletes one; each write
 * returns an OperationResult.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface IFenDian
    {
        List<FenDian> getAllFenDian();
        FenDian getFenDianById(int fdid);
        OperationResult AddFenDian(FenDian fd);
        OperationResult Modify(FenDian fd);
        OperationResult Delete(FenDian fd);
    }
}
