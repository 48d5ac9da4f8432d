/*
 * Reads the czyrole rows and the Role for a string czyid, checks it with a bool, and saves the
 * list.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface Iczyrole
    {
        List<czyrole> GetListByCzyID(string czyid);
        Role GetRoleByczyid(string czyid);
        bool zbCzyQxYz(string czyid);
        OperationResult Save(List<czyrole> al, string czyid);
    }
}
