/*
 * Declares the t_tjjd reads and writes for a tm and ksbm; tm is a string in getTjjd and getAllTjjd
 * and an int elsewhere.
 */
using System.Collections.Generic;
using System.Data;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_tjjd
    {
        /// <summary>
        /// Update1 takes only the row; Update adds isSave and yydm.
        /// </summary>
        OperationResult Update1(t_tjjd tjjd);
        OperationResult Update(t_tjjd tjjd, bool isSave, short yydm);
        string getLsjl(int tm, int ksbm);
        t_tjjd getTjjd(string tm, int ksbm);
        DataTable getTjjdImage(int tm, int ksbm);
        string getAllTjjd(string tm, int ksbm);
        void setccbg(List<t_ccbg> bgs, int tm, int ksbm);
    }
}
