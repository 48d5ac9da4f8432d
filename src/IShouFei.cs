/*
 * Declares the charging calls around a tm, written as int tm or tmh in most members and as a
 * string in checktmprint.
 */
using System;
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;
using RENRABEX.Entities.DTO;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 收费功能
    /// </summary>
    public interface IShouFei
    {
        /// <summary>
        /// Takes the whole dto_gzb and its dto_sfmx lines in one call, with zje as an int and two
        /// separate strings, czy and sfczy.
        /// </summary>
        OperationResult ShouFei(dto_gzb gzb, List<dto_sfmx> sfmxs, short fddm, string czy, int zje, string isOpen, string sfczy);
        dto_htfz getkhfzbytm(int tmh);
        List<dto_dxjm> getdjxmbytm(int tm);
        List<dto_dxjm> getdjxmbytm2(int tm);
        List<dto_gzb> findgrbd(string text);
        List<dto_gzb> findttbd(string text);
        /// <summary>
        /// gettm and gettm2, getdjxmbytm and getdjxmbytm2, and getycztm and getycztm2 form pairs
        /// with identical signatures.
        /// </summary>
        OperationResult gettm(int tm, int xb, int zhbm);
        OperationResult gettm2(int tm, int xb, int zhbm);
        bool checktmprint(string tm, int zhbm);
        List<dto_tmdy> getycztm(int tm);
        List<dto_tmdy> getycztm2(int tm);
        T_drxpjl getXpjl(int xh);
        List<t_sfmxb> GetDrSfmx(short fddm, DateTime dt);
    }
}
