/*
 * Declares shared numbering and lookup calls; GetMax, gettmh and gethyh each take a needcount and
 * return an int.
 */
using System.Collections.Generic;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface IBasic
    {
        int GetMax(string tablename, int needcount);
        int gettmh(int fddm, int grortt, int needcount);
        int gethyh(int fddm, int needcount);
        List<lis_jydl> GetAlljydl();
    }
}
