/*
 * Declares the t_jcxm reads and writes, mostly per ksbm.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_jcxm
    {
        /// <summary>
        /// getAllJcxm and GetAllJcxm differ only in letter case, and C# treats them as separate
        /// methods; the second adds a short zx filter.
        /// </summary>
        List<t_jcxm> getAllJcxm(int ksbm);
        List<t_jcxm> GetAllJcxm(int ksbm, short zx);
        OperationResult Update(t_jcxm jcxm);
        OperationResult Insert(t_jcxm jcxm);
        List<t_jcxm> getJcxmByjcxmbm(int jcxmbm);
        List<t_jcxm> getJcxmByjcxmmc(string jcxmmc);
        t_jcxm getJcxm(int jcxmbm);
        t_ks getKs(int ksbm);
        /// <summary>
        /// Returns a string rather than a list for the same ksbm.
        /// </summary>
        string getAllJcxmStr(int ksbm);
    }
}
