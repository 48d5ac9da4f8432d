/*
 * Declares reads and updates of t_tempdjxm and the results tied to it. tm is a string in getInfo
 * and the keshi string calls but an int elsewhere. Many calls return a string rather than a typed
 * list.
 */
using System;
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_tempdjxm
    {
        string getInfo(string tm);
        List<t_tempdjxm> GetModelBytm(int tm, int ztz);
        List<t_tempdjxm> GetModelBytm2(int tm);
        /// <summary>
        /// Takes ztz and tmztz both as short; updateTjxmZtz sets ztz for one tmh and zhbm.
        /// </summary>
        OperationResult Updatedjxm(int tm, short ztz, short tmztz);
        string getBenKeShi(string tm, string username);
        string getAllKs(string tm, string username);
        string getQiTaKeShi(string tm, string username);
        string getHuaYanQiTaKeShi(string tm, int ksbm, short yydm);
        List<t_jglr> getZhxm(int ksbm, string tm, int xb);
        List<t_jglr> getZhxm2(int ksbm, string tm, int xb);
        OperationResult updateZtz(t_tempdjxm tempdjxm);
        OperationResult updateTjxmZtz(int tmh, int zhbm, short ztz);
        string getXb(int tm);
        string getHuaYanInfo(DateTime startTime, DateTime endTime, int ksbm, int tm);
        string getHuaYanInfoWaiSong(DateTime startTime, DateTime endTime, int ksbm, int tm);
        /// <summary>
        /// Takes a list of ksbm values where getZhxm and getZhxm2 take one.
        /// </summary>
        List<t_jglr> getjcjg(int tm, List<int> ksbms, int xb);
        /// <summary>
        /// getDrtjr, getFinish and getWait share djrq and czym; the last two return an int.
        /// </summary>
        string getDrtjr(DateTime djrq, string czym);
        int getFinish(DateTime djrq, string czym);
        int getWait(DateTime djrq, string czym);
        /// <summary>
        /// Bounded by startTime and endTime like getHuaYanInfo, but filtered by czym instead of
        /// ksbm and tm.
        /// </summary>
        string getBksGzl(DateTime startTime, DateTime endTime, string czym);
        string rygzl(DateTime startTime, DateTime endTime, string czym);
        List<t_ccbg> getCCBG(int ksbm, string strBm);
    }
}
