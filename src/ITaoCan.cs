/*
 * Saves a t_tc together with its t_tcxmmx lines, reads t_tc lists by a string filter, and sets
 * zxbz on one tcbm.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface ITaoCan
    {
        OperationResult SetTaoCan(t_tc tc, List<t_tcxmmx> tcmx);
        List<t_tc> getTaoCanList(string p);
        List<t_tc> getTaoCanList2(string p);
        List<t_tc> getTaoCanListByZX(string p);
        OperationResult SetZhuxiao(short tcbm, short zxbz);
        List<t_zhxm> getTCMX(short tcbm);
        /// <summary>
        /// Takes an int, while SetZhuxiao and getTCMX take tcbm as a short.
        /// </summary>
        t_tc GetModelBytcbm(int tcid);
    }
}
