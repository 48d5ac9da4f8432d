/*
 * Declares lookups and writes around t_hyb, t_tc and t_ttgzb; every call that changes data returns
 * an OperationResult.
 */
using System;
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;
using RENRABEX.Entities.DTO;

namespace RENRABEX.BLL
{
    public interface IQianTai2
    {
        t_hyb GetHyInfoByHyh(int hyh);
        List<t_ygzd> GetYgzdByFD(Int16 yydm);
        /// <summary>
        /// GetTCByCondition and GetTCByCondition2 share the parameters xb, hyzk and fddm and differ
        /// only by name.
        /// </summary>
        List<t_tc> GetTCByCondition(Int16 xb, Int16 hyzk, Int16 fddm);
        List<t_tc> GetTCByCondition2(Int16 xb, Int16 hyzk, Int16 fddm);
        t_hyb GetHyBySfzh(string sfzh);
        OperationResult AddHyb(t_hyb thyb);
        /// <summary>
        /// Takes the t_hyb, a t_grgzb, its t_jjxb list and the flag ifExitHy together in one call;
        /// AddHyb is the separate single insert.
        /// </summary>
        OperationResult GRDJ(t_hyb thyb, t_grgzb tg, List<t_jjxb> ltj, bool ifExitHy);
        List<dto_tjxx> GetTJXX(Int16 fddm, string khmc);
        List<t_htfzb> GetHtfz(int htbm, short htzt);
        OperationResult Tjdj_CK(t_ttgzb tg, string isOpen);
        Int16 GetHtztByTm(int tm);
        /// <summary>
        /// Takes the same int tm as CancleDJByTm and returns an OperationResult, so it can be
        /// called first as a check.
        /// </summary>
        OperationResult IfCanCancleDJ_TJ(int tm);
        OperationResult CancleDJByTm(int tm);
        OperationResult InsertTtgzb(t_ttgzb tg);
        OperationResult UpdateTtgzb(t_ttgzb tg);
        OperationResult UpdateGzbInfo(dto_tjdjxx dt);
    }
}
