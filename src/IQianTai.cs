/*
 * Declares calls keyed by tm. tm is a string in gettmstate, gettjxmbytm, tijianshouchehuishou and
 * gettjxx, but an int in GetInfoByTm, GetZhxm_YJF_JJX, LSJX and sqxg.
 */
using System;
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;
using RENRABEX.Entities.DTO;

namespace RENRABEX.BLL
{
    public interface IQianTai
    {
        OperationResult gettmstate(string tm);
        string gettjxmbytm(string tm);
        OperationResult tijianshouchehuishou(string tm, string czy, short fddm);
        OperationResult chexiaohuishou(dto_gzb cx_gzb);
        dto_gzb GetInfoByTm(int tm);
        List<dto_zhxm> GetZhxm_YJF_JJX(int tm);
        /// <summary>
        /// LSJX takes the whole dto_lsjx list with jffs, lx, fddm and a string isOpen in one call.
        /// </summary>
        OperationResult LSJX(List<dto_lsjx> ldl, int tm, short jffs, short lx, short fddm, string uname, string isOpen);
        /// <summary>
        /// Three existence checks on sfzh and fddm with identical signatures, so only their names
        /// set them apart.
        /// </summary>
        OperationResult IfExistGJBySFZH(string sfzh, short fddm);
        OperationResult IfExistTJBySFZH(string sfzh, short fddm);
        OperationResult IfExistTJBySFZH2(string sfzh, short fddm);
        t_tc GetTcBytcbm(short tcbm);
        string gettjxx(DateTime tjrq, string tm);
        OperationResult sqxg(int tm, int ksbm);
    }
}
