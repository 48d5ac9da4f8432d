/*
 * Inserts a list of xmbm under one zhbm and reads t_zhxm by a short tcbm.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_zhxmmx
    {
        OperationResult Insertxmmx(int zhbm, List<int> xmbm);
        List<t_zhxm> GetZhxmmxByTcbm(short tcbm);
    }
}
