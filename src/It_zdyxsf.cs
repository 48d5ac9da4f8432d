/*
 * Updates one t_zdyxsf row; the two reads return strings, and the second is filtered by yydm.
 */
using System;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 重大阳性随访表
    /// </summary>
    public interface It_zdyxsf
    {
        OperationResult Update(t_zdyxsf zdyxsf);
        string GetAllZdyxList();
        string GetGjZdyxList(Int16 yydm);
    }
}
