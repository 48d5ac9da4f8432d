/*
 * Declares the keshi reads and writes, filtered by name, zjm, lx and fddm.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_ks
    {
        List<keshi> GetAllks(string ksmc, int lx, int fddm);
        List<keshi> GetKsByZJM(string zjm, int fddm);
        OperationResult Update(keshi ks);
        OperationResult Insert(keshi ks);
        /// <summary>
        /// Takes a keshi rather than a key and returns a keshi.
        /// </summary>
        keshi Model(keshi id);
        string getHuaYanKeshi(string czy);
        string getHuaYanKeshiWaiSong(string czy);
        List<keshi> getccks();
        /// <summary>
        /// Returns FamiliarDiagnose rows, the same type It_kszdjg reads and writes by jbbm.
        /// </summary>
        List<FamiliarDiagnose> GetFLD();
    }
}
