/*
 * The t_ygzd reads return IList, except GetListByFddm, which returns List; Update and Insert take
 * one row.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_ygzd
    {
        IList<t_ygzd> GetList(string jzm);
        IList<t_ygzd> GetListByZX(string jzm);
        OperationResult Update(t_ygzd ygzd);
        OperationResult Insert(t_ygzd ygzd);
        IList<t_ygzd> GetygmodelByCzym(string czym);
        List<t_ygzd> GetListByFddm(short fddm);
    }
}
