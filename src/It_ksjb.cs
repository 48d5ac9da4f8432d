/*
 * Returns t_ksjb rows for one int jbbm.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_ksjb
    {
        List<t_ksjb> GetksjbByjbbm(int jbbm);
    }
}
