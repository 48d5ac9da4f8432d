/*
 * Declares report queries and t_grgzb changes. Most reads take a DateTime range from dt to dt1 and
 * return an untyped DataTable, so only the implementation fixes the column names. A few reads add
 * a zhbm, czy or yzbm filter as a string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_grgzb
    {
        DataTable GetHyxmMx(DateTime dt, DateTime dt1);
        DataTable GetQtxmMx(DateTime dt, DateTime dt1);
        DataTable GetQtMan(DateTime dt, DateTime dt1, string zhbm);
        DataTable GetYsgzlMan(DateTime dt, DateTime dt1, string zhbm, string czy);
        DataTable GetHyxm(DateTime dt, DateTime dt1);
        DataTable GetXmzs(DateTime dt, DateTime dt1);
        DataTable GetQtxm(DateTime dt, DateTime dt1);
        DataTable GetLsjxMx(DateTime dt, DateTime dt1);
        DataTable GetYzbmMx(DateTime dt, DateTime dt1, string yzbm);
        DataTable GetYsgzlMx(DateTime dt, DateTime dt1);
        DataTable GetLsjx(DateTime dt, DateTime dt1);
        DataTable GetYzbm(DateTime dt, DateTime dt1);
        /// <summary>
        /// GetGrgzb and GetTtgzb take fddm first, then the range, and return typed lists instead of
        /// DataTables.
        /// </summary>
        List<t_grgzb> GetGrgzb(short fddm, DateTime dt, DateTime dt1);
        List<t_ttgzb> GetTtgzb(short fddm, DateTime dt, DateTime dt1);
        t_grgzb GetGrgzbByTm(int tm);
        string GetGrgzbListByTm(int tm);
        string GetTcByTm(int tmh);
        OperationResult Updategrgzb(t_grgzb en);
        /// <summary>
        /// Each Czrz call takes czy, tmztz and tm, and CzrzFpks adds czfs before tm. tmztz is an
        /// int here, so tjryzt values can be cast straight into it.
        /// </summary>
        OperationResult GrgzbCzrzDel(string czy, int tmztz, int tm);
        OperationResult CzrzFpks(string czy, int tmztz, string czfs, int tm);
        OperationResult GrgzbCzrzUpdate(string czy, int tmztz, int tm);
        OperationResult GrgzbCzrzHF(string czy, int tmztz, int tm);
        /// <summary>
        /// Del and Hf take only tm; It_ttgzb declares the same pair.
        /// </summary>
        OperationResult Del(int tm);
        OperationResult Hf(int tm);
    }
}
