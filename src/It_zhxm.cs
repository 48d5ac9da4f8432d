/*
 * Declares t_zhxm reads by ksbm with fddm, by ddfzbm, htfzbm or zjm, and update and insert of one
 * row.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;
using RENRABEX.Entities.DTO;

namespace RENRABEX.BLL
{
    public interface It_zhxm
    {
        List<t_zhxm> GetzhxmByks(int ksbm, int fddm);
        List<t_zhxm> GetzhxmByksAll(int ksbm, int fddm);
        List<t_zhxm> GetzhxmByks1(int ksbm, int fddm);
        OperationResult Update(t_zhxm zhxm);
        OperationResult Insert(t_zhxm zhxm);
        List<t_zhxm> GetzhxmByddfzbm(int ddfzbm);
        List<t_zhxm> GetzhxmByzjm(string zjm);
        List<t_zhxm> GetzhxmByhtfzbm(int htfzbm);
        /// <summary>
        /// These two return dto_zhxm instead of t_zhxm; GetZhxmByZjf filters by zjf, fddm, xb and
        /// hyzk.
        /// </summary>
        List<dto_zhxm> GetZhxmByZjf(string zjf, short fddm, short xb, short hyzk);
        List<dto_zhxm> GetZhxm(short fddm);
    }
}
