/*
 * Reads by htbm or htfzbm; GetGfjxhjByHtfzbm returns a single int rather than rows.
 */
using System.Collections.Generic;
using RENRABEX.Entities.DTO;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 加减项表
    /// </summary>
    public interface It_jjxb
    {
        string GetjjxByhtbm(int htbm);
        int GetGfjxhjByHtfzbm(int htfzbm);
        List<dto_jxfz> GetJxxxByHtbm(int htbm);
    }
}
