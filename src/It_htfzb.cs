/*
 * Reads and writes t_htfzb; Insert and Update take the row with its t_htxmb list, while Delete
 * takes the row alone.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_htfzb
    {
        List<t_htfzb> GetListByhtbm(int htbm);
        /// <summary>
        /// An overload that reads for several htbm values at once.
        /// </summary>
        List<t_htfzb> GetListByhtbm(int[] htbm);
        OperationResult Insert(t_htfzb b, List<t_htxmb> xmb);
        OperationResult Update(t_htfzb b, List<t_htxmb> xmb);
        OperationResult Delete(t_htfzb b);
        t_htfzb GetModelByfzbm(int fzbm);
        List<t_htfzb> GetModelListByfzbm(int fzbm);
        t_htfzb GethtfzbmByhtbmAndhtfzmc(int htbm, string htfzmc);
    }
}
