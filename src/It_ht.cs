/*
 * Reads t_ht by a string param, optionally with xsy; the 2 and Wjrs variants return a string
 * instead of a list.
 */
using System.Collections.Generic;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_ht
    {
        List<t_ht> GetListByparam(string param);
        List<t_ht> GetListByxsy(string xsy, string param);
        string GetListByxsy2(string xsy, string param);
        string GetListByxsyWjrs(string xsy, string param);
        string GetTitleByHtbm(int htbm);
    }
}
