/*
 * Lists t_ttsfjl by htbm and adds or deletes one row; no update is declared.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 团检收费记录
    /// </summary>
    public interface It_ttsfjl
    {
        List<t_ttsfjl> GetList(int htbm);
        OperationResult AddTtsfjl(t_ttsfjl ttt);
        OperationResult DeleteTtsfjl(t_ttsfjl ttt);
    }
}
