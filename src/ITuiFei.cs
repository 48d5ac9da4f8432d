/*
 * TF takes the t_tfb and t_sfmxb lists and one T_drxpjl together in a single call.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 退费功能
    /// </summary>
    public interface ITuiFei
    {
        OperationResult TF(short lx, List<t_tfb> ltt, List<t_sfmxb> lts, T_drxpjl td);
    }
}
