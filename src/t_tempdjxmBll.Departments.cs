/*
 * For one examination number tm, finds the departments that have rows in t_tempdjxms and returns
 * them as a JSON array of objects with ksmc, ksbm and ztz. Each method opens its own DbEntities
 * context and joins item rows to t_kss on ksbm to get the department name. Repeated rows are
 * collapsed with Distinct before the result is serialized. The methods differ only in their
 * filters: all departments ordered by xssx, those whose ztz is not 2, or every department except a
 * given ksbm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Services;
using EAS.Data.Access;
using RENRABEX.Entities;
using System.Security.Cryptography;
using System.ServiceModel;
using EAS.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
namespace RENRABEX.BLL
{
    /// <summary>
    /// 查体项目表
    /// </summary>
    public partial class t_tempdjxmBll : It_tempdjxm
    {
        //根据体检号查询科室
        public string getAllKs(string tm, string username)
        {
            using (DbEntities dao = new DbEntities())
            {
                List<t_czylrqx> list = dao.t_czylrqxs.ToList();

                var temp = dao.t_tempdjxms.Join(dao.t_kss, t => t.ksbm, p => p.ksbm, (t, p) => new { ksmc = p.ksmc, ksbm = t.ksbm, tm = t.tm, ztz = t.ztz });
                // The second join on t_kss only adds xssx, so the rows can be ordered by it before
                // filtering on tm.
                var _ksbmList = temp.Join(dao.t_kss, t => t.ksbm, p => p.ksbm, (t, p) => new { t.ksmc, t.tm, t.ksbm, t.ztz, p.xssx }).OrderBy(t => t.xssx).Where(t => t.tm == Convert.ToInt32(tm));

                var arr2 = from t in _ksbmList
                                 select new
                                 {
                                     t.ksmc,
                                     t.ksbm,
                                     t.ztz
                                 };
                // Distinct runs in memory over anonymous objects, which compare by value. A
                // department therefore appears once for each distinct ztz it has: three items with
                // ztz 0, 0, 1 give two entries.
                return JsonConvert.SerializeObject(arr2.AsEnumerable().Distinct());
            }
        }

        public string getQiTaKeShi(string tm, string username)
        {
            using (DbEntities dao = new DbEntities())
            {
                var djxm = dao.t_tempdjxms.Join(dao.t_kss, t => t.ksbm, p => p.ksbm, (t, p) => new { ksmc = p.ksmc, ksbm = t.ksbm, tm = t.tm, ztz = t.ztz, lx = p.lx });
                var temp = djxm.Join(dao.t_kss, t => t.ksbm, p => p.ksbm, (t, p) => new { t.ksmc, t.tm, t.ksbm, t.ztz, p.xssx, t.lx });
                var ksbmlist = from t in temp
                               where t.ztz != 2
                               orderby t.xssx
                               where t.tm.ToString().Equals(tm)
                               select t;

                var arr2 = from t in ksbmlist
                           select new
                                 {
                                     t.ksmc,
                                     t.ksbm,
                                     t.ztz

                                 };
                return JsonConvert.SerializeObject(arr2.AsEnumerable().Distinct());
            }
        }

        public string getHuaYanQiTaKeShi(string tm, int ksbm, short yydm)
        {
            using (DbEntities dao = new DbEntities())
            {
                // Leaves out the department passed in ksbm, so only the other departments for the
                // same tm remain. No ordering is applied here.
                var otherItems = dao.t_tempdjxms.Where(t => t.ksbm != ksbm && t.tm == Convert.ToInt32(tm));
                var temp = otherItems.Join(dao.t_kss, t => t.ksbm, p => p.ksbm, (t, p) => new { ksmc = p.ksmc, ksbm = t.ksbm, tm = t.tm, ztz = t.ztz});

                var arr2 = from t in temp
                           select new
                           {
                               t.ksmc,
                               t.ksbm,
                               t.ztz
                           };
                // Distinct is applied to the query itself rather than after AsEnumerable, so
                // duplicates are removed as part of the query.
                return JsonConvert.SerializeObject(arr2.Distinct());
            }
        }

    }
}
