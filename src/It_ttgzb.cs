/*
 * Declares the t_ttgzb reads and writes, many of them returning a string instead of a list.
 * GetList has two overloads that differ by parameter count: GetList(5) binds to the single htfzbm
 * form, while GetList(5, "x") binds to htbm with ctzt.
 */
using System;
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;
using RENRABEX.Entities.DTO;

namespace RENRABEX.BLL
{
    public interface It_ttgzb
    {
        string selectBgcjl(DateTime dt1, DateTime dt2, short yydm);
        string getTthts(string htmc);
        string GetListtj(int htbm);
        string GetListtjAll(int htbm);
        string GetListtjAll2(int htbm);
        List<t_ttgzb> GetList(int htbm, string ctzt);
        string GetListAll2();
        string getTjxm(string tm);
        string getTjxmByTmCc(string tm);
        string GetGjDdyList();
        string GetGjDfxList(short yydm);
        string SelectDdybgByTtgzb(string xm, string zjm, int tmh);
        string GetDdyList();
        List<t_ttgzb> GetList(int htfzbm);
        string GetList2(int htfzbm);
        /// <summary>
        /// Takes two t_ttgzb lists in one call.
        /// </summary>
        OperationResult Updatefz(List<t_ttgzb> al, List<t_ttgzb> al1);
        t_ttgzb GetModelBytm(int tm);
        List<t_ttgzb> GetModelListBytm(int tm);
        string GetTtgzbListByTm(int tm);
        string GetTtTcByTm(int tm);
        OperationResult UpdateModel(t_ttgzb model);
        /// <summary>
        /// Takes a list plus yydm, while UpdateModel takes a single row.
        /// </summary>
        OperationResult InsertModel(List<t_ttgzb> model, short yydm);
        int GetMaxxh(int htbm);
        OperationResult Delete(int tm);
        string getInfo(int tm);
        List<t_ttgzb> GetTtgzbsByHtfzbm(int htfzbm, short tmztz);
        /// <summary>
        /// Takes dt1, dt2, dy1 and dy2 typed as object, so any value compiles and the
        /// implementation decides what it accepts.
        /// </summary>
        string selectTjzt(string xm, string zjm, int hyh, int tmh, object dt1, object dt2, object dy1, object dy2, int ttht, int tjzt, short yydm, string sjh, string sfz, string vip);
        List<t_ttgzb> GetTtgzbsByHtbm(int htbm, short tmztz);
        List<t_ttgzb> GetTtgzbsByTXTtm(int tm);
        /// <summary>
        /// Returns tmztz as a short, while It_grgzb passes tmztz as an int; tjryzt values fit
        /// either.
        /// </summary>
        short GetTmztzByTm(int tm);
        OperationResult Del(int tm);
        OperationResult Hf(int tm);
        /// <summary>
        /// Returns dto_wjrs by htbm, while GetWjryByHtfzbm returns t_ttgzb rows by htfzbm.
        /// </summary>
        List<dto_wjrs> GetWJRYByHtbm(int htbm);
        List<t_ttgzb> GetWjryByHtfzbm(int htfzbm);
    }
}
