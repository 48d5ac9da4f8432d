/*
 * Declares the t_kszdjg reads and writes, writing the type with its full namespace at each use.
 */
using System.Collections.Generic;
using System.Data;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_kszdjg
    {
        List<RENRABEX.Entities.t_kszdjg> GetzdjgByjcxmID(int jcxmid);
        List<RENRABEX.Entities.t_kszdjg> GetzdjgByKs(int ksbm);
        /// <summary>
        /// Despite the ByKs name, its parameter is jcxmbm.
        /// </summary>
        string GetzdjgStrByKs(int jcxmbm);
        OperationResult Update(RENRABEX.Entities.t_kszdjg jg);
        OperationResult Insert(RENRABEX.Entities.t_kszdjg jg);
        OperationResult Del(RENRABEX.Entities.t_kszdjg jg);
        List<RENRABEX.Entities.t_kszdjg> GetzdjgByjbbm(int jbbm);
        List<FamiliarDiagnose> GetzdjgByjbbmNew(int jbbm);
        /// <summary>
        /// Updatejbbm and UpdatejbbmByNewJB each set one jbbm over a list. The first takes t_kszdjg
        /// rows and the second FamiliarDiagnose rows, matching GetzdjgByjbbm and GetzdjgByjbbmNew.
        /// </summary>
        OperationResult Updatejbbm(List<RENRABEX.Entities.t_kszdjg> al, int jbbm);
        OperationResult UpdatejbbmByNewJB(List<FamiliarDiagnose> fld, int jbbm);
    }
}
