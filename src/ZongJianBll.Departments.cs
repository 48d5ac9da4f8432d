/*
 * Builds a JSON list of the departments linked to the temporary item rows for one numeric tm
 * value. Those rows are joined twice to the department table, first for the name and then for the
 * display-order value. The result is filtered by tm, reduced to distinct rows and sorted by that
 * order.
 */
using System;
using System.Linq;
using EAS.Services;
using RENRABEX.Entities;
using System.Data;
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Drawing.Printing;
using System.Data.SqlClient;


namespace RENRABEX.BLL
{
    public partial class ZongJianBll : IZongJian
    {
        public string getAllKss(string tm) {
            using (var dbe = new RENRABEX.Entities.DbEntities())
            {
                {
                    var czylrqxlist = dbe.t_czylrqxs.ToList();
                    var kss = from t in dbe.t_tempdjxms
                              join p in dbe.t_kss
                                  on t.ksbm equals p.ksbm
                              select new
                              {
                                  ksmc = p.ksmc,
                                  ksbm = t.ksbm,
                                  tm = t.tm,
                                  ztz = t.ztz
                              };


                    // The second join only adds xssx. If a ksbm appears more than once in t_kss,
                    // each match multiplies the rows, and Distinct later collapses them.
                    var items = from t in kss
                                join p in dbe.t_kss
                                on t.ksbm equals p.ksbm
                                select new
                                {
                                    ksmc = t.ksmc,
                                    tm = t.tm,
                                    ksbm = t.ksbm,
                                    ztz = t.ztz,
                                    xssx = p.xssx
                                };

                    var tmItems = items.OrderBy(t => t.xssx).Where(t => t.tm==Convert.ToInt32(tm));




                    // Distinct compares all four fields, so one department with two different ztz
                    // values yields two entries. Sorting is repeated after Distinct because
                    // Distinct does not keep the earlier order.
                    var departments = tmItems.Select(t => new
                    {
                        ksmc = t.ksmc,
                        ksbm = t.ksbm,
                        ztz = t.ztz,
                        xssx = t.xssx
                    }).Distinct().OrderBy(t => t.xssx);


                    return JsonConvert.SerializeObject(departments);


                }
            }


        }

       
    }
}
