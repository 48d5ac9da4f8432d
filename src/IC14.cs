/*
 * Reads a dto_gzb by stm and uploads one result for a sampleno on a jydate.
 */
using System;
using RENRABEX.Data;
using RENRABEX.Entities.DTO;

namespace RENRABEX.BLL
{
    public interface IC14
    {
        dto_gzb GetGzb(string stm);
        OperationResult uploadC14(int sampleno, DateTime jydate, string xm, string jg, string jyy);
    }
}
