/*
 * Returns lookup lists from the ts_ lookup entities, plus GetXsy, which returns an untyped
 * DataTable.
 */
using System.Collections.Generic;
using System.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface Its_khComm
    {
        List<ts_khlx> Getkhlx();
        List<ts_khly> Getkhly();
        List<ts_khzt> Getkhzt();
        List<ts_quyu> Getquyu();
        List<ts_hangye> Gethangye();
        DataTable GetXsy();
    }
}
