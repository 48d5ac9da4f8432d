/*
 * Callers register analysers (jy_yiqi) and their items, enter and compute results keyed by
 * analyser, date and sample number, then review them. Quality control is kept as objects, items
 * and values. Writes mostly return OperationResult, while reads return entities, dto lists,
 * DataTables or strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RENRABEX.Data;
using RENRABEX.Entities;
using RENRABEX.Entities.DTO;

namespace RENRABEX.BLL
{
    /// <summary>The lab: analysers and their items, samples, results and formulas, review and
    /// upload, quality control.</summary>
    public interface IJianYan
    {
        void addyiqixm(jy_yiqi_xm xm);
        void addyiqixmcalc(jy_yiqi_xm_calc jsxm);
        DataTable hqjcxm(string zhbm);
        List<jy_sqd_mx> hqsqdmx(string jytm);
        OperationResult cxdj(string jytm, string czyh);
        dto_gzb getGzbByJytmh(string jytm);
        List<jy_yiqi_xm> getjyxmbytm(string tm, string yqbm);
        List<lis_jydl> getjydl();
        string getjyxm(string text, DateTime jyrq, string bbh);
        List<t_jcxm> getjyxmbyzhxm(int zhbm);
        List<jy_yhxx> getjyyhxx(string yqbh, DateTime jyrq);
        jy_yhxx getjyyhxxbytm(string tm);
        jy_yiqi getJYYQ(string yqbm);
        /// <summary>
        /// Returns an int for a jyrq and a second string, unlike the sample-number parameters
        /// below, which carry the number in.
        /// </summary>
        int getMaxBBH(DateTime jyrq, string v);
        jy_sqd getsqdbyjytm(string text);
        jy_yhxx getyhxxbyjytm(string text);
        jy_yhxx getyhxxbyyqrqbh(string yqbh, DateTime value, int bbh);
        List<dto_jyxm> getyiqixmbyyqbm(string yqbm);
        List<jy_yiqi> getYQ();
        List<jy_yiqi> getYQbyDNMC(string dnmc);
        List<jy_yiqi> getAllYQ();
        List<t_zhxm> getzhxmsbyjytm(string jytm);
        /// <summary>
        /// Takes sampleno as an int and returns nothing, while jyaddresult below takes it as a
        /// string and returns an int, so callers convert between the two forms.
        /// </summary>
        void jyupdateresult(DateTime sampledate, string yq, int sampleno, string jg, string xm);
        int jyaddresult(DateTime sampledate, string yq, string sampleno, string itemno, string srcresult);
        DataTable hyjglrjsgs(DataTable jglrList);
        /// <summary>
        /// Keys the sample by analyser yq, date rq and a string sample number, the same triple the
        /// result calls use.
        /// </summary>
        void jycalcsample(string yq, DateTime rq, string sampleno);
        /// <summary>
        /// jycanmodify and jycanmodifybytm differ only in the sample number type: int here, string
        /// in jycanmodifybytm.
        /// </summary>
        bool jycanmodify(string yq, DateTime rq, int sampleno);
        bool jycanmodifybytm(string yq, DateTime rq, string sampleno);
        OperationResult regJYRQEntity(jy_yiqi jyyq);
        OperationResult regJYYQ(string yqbm, string dnmc, string yqmc, string yqxh, int yqlb);
        OperationResult regyhxx(jy_yhxx yhxx);
        OperationResult deleteJyxm(int id);
        OperationResult regyqjsxm(jy_yiqi_xm_calc xm);
        OperationResult regyqxm(jy_yiqi_xm xm);
        OperationResult yiqizhuxiao(string yq);
        /// <summary>
        /// A bare string check with no lab key, returning bool rather than OperationResult.
        /// </summary>
        bool IsNumber(string strNumber);
        /// <summary>
        /// shenhe and shenhe2 have the same parameter types, because short and Int16 are one type,
        /// so only the method name tells them apart.
        /// </summary>
        OperationResult shenhe(string listm, string yqh, string xm, string username, short yydm);
        OperationResult shenhe2(string listm, string yqh, string xm, string username, Int16 yydm);
        OperationResult delyhxx(string yqbm, DateTime jyrq, string bbh);
        string getyiqijyxm(DateTime jyrq, string yqbh);
        string getCXTJ(DateTime cxrq);
        /// <summary>
        /// Dates arrive here and in insertQcValue as strings, not DateTime, so callers must pass
        /// text the implementation can read.
        /// </summary>
        DataTable hqqcvalues(string strrq, string endrq, QC_Items qcitems);
        OperationResult qcobject(QC_Object qco);
        List<QC_Object> getQCObject(string yqbh);
        List<QC_Items> hqqcItems(string yqbh, int qcoid);
        OperationResult deleteQCObject(QC_Object qco, string czy);
        void qcItemUpdate(int xmbm, string yq, int qcoid, int qybj, string bzVar, string sdVar);
        /// <summary>
        /// Takes SD as a double, while qcItemUpdate passes its bzVar and sdVar values as strings.
        /// </summary>
        void qcValueUpdate(int id, string jg, double SD);
        OperationResult insertQcValue(string rq, string time, QC_Items qcitems);
        OperationResult deleteQcvalue(int id);
        /// <summary>
        /// Unlike getyhxxbyyqrqbh, the date comes as the string querytime, and the key order is
        /// bbh, time, analyser.
        /// </summary>
        jy_yhxx getjyyhxxbybbh(int bbh, string querytime, string yqbm);
    }
}
