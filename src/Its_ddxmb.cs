/*
 * Saves a t_zhxm list against one ddfzbm.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface Its_ddxmb
    {
        OperationResult Saveddxb(List<t_zhxm> al, int ddfzbm);
    }
}
