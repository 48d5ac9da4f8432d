/*
 * Returns the T_drxpjls records dated strictly between two bounds as a JSON array, optionally
 * narrowed by the sfjx and sftf flags according to a numeric mode. The query is built on a
 * DbEntities context, filtered, projected to selected columns and materialized with ToList while
 * the context is still open. Each row is then copied into a new object carrying a running sequence
 * number, and the list is serialized with Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Data.Access;
using EAS.Services;
using EAS.Data.ORM;
using System.Data;
using RENRABEX.Entities;
using Newtonsoft.Json;

namespace RENRABEX.BLL
{
    public partial class ZongJianBll : IZongJian
    {

        #region 总检


        /// <summary>
        /// Both bounds are exclusive, so a record stamped exactly at dt1 or dt2 is left out; dt1
        /// and dt2 go through Convert.ToDateTime, so they must be convertible to DateTime.
        /// </summary>
        public string SelMeiRiShouFei(object dt1 ,object dt2,int tjlx)

        {
            using (DbEntities de = new DbEntities())
            {
                var drxpjls = from t in de.T_drxpjls select t;
                // Modes 0 and any unlisted value filter by date only; 1 keeps sfjx 0 with sftf 0,
                // 2 keeps sfjx 1 with sftf 0, and 3 keeps every sftf 1 row whatever its sfjx.
                switch (tjlx)
                {
                    case 0:

                        drxpjls = drxpjls.Where(t => t.rq >Convert.ToDateTime(dt1) && t.rq < Convert.ToDateTime(dt2));
                        break;
                    case 1:

                        drxpjls = drxpjls.Where(t => t.rq > Convert.ToDateTime(dt1) && t.rq < Convert.ToDateTime(dt2) && t.sfjx == 0 && t.sftf == 0);
                        break;
                    case 2:

                        drxpjls = drxpjls.Where(t => t.rq > Convert.ToDateTime(dt1) && t.rq < Convert.ToDateTime(dt2) && t.sfjx == 1 && t.sftf == 0);
                        break;
                    case 3:

                        drxpjls = drxpjls.Where(t => t.rq > Convert.ToDateTime(dt1) && t.rq < Convert.ToDateTime(dt2) && t.sftf == 1);
                        break;
                    default:

                        drxpjls = drxpjls.Where(t => t.rq > Convert.ToDateTime(dt1) && t.rq < Convert.ToDateTime(dt2));
                        break;
                }

               

                drxpjls = drxpjls.Where(t => t.rq > Convert.ToDateTime(dt1) && t.rq < Convert.ToDateTime(dt2));

                // ToList runs the query here, inside the using block, because the rows must be
                // read before the context is disposed.
                var query = (from t in drxpjls
                             select new
                             {
                                 t.age,
                                 t.bank,
                                 t.cash,
                                 t.checkpaper,
                                 t.dw,
                                
                                 t.hyh,
                                 t.jzcard,
                                 t.jzmoney,
                                 t.nomoney,
                                 t.paper,
                                 t.pay,
                                
                                
                                 t.rq,
                              
                                 t.sex,
                                 t.sfjx,
                                 t.sftf,
                                 t.shouldpay,
                                 t.tccard,
                                 t.tcorfzname,
                                 t.tm,
                                 t.xh,
                                 t.xm,
                                 t.shouka,
                                    t.sfczy

                                 
                             }).ToList();
                List<object> tlist = new List<object>();

                // The counter is incremented before use, so the first row gets i = 1, the second
                // 2, and so on in query order.
                int i = 0;
                foreach (var t in query)
                {
                    i++;
                    var jt = new
                    {
                        i,
                        t.age,
                        t.bank,
                        t.cash,
                        t.checkpaper,
                        t.dw,

                        t.hyh,
                        t.jzcard,
                        t.jzmoney,
                        t.nomoney,
                        t.paper,
                        t.pay,


                        t.rq,

                        t.sex,
                        t.sfjx,
                        t.sftf,
                        t.shouldpay,
                        t.tccard,
                        t.tcorfzname,
                        t.tm,
                        t.xh,
                        t.xm,
                        t.shouka,

                        t.sfczy
                    };
                    tlist.Add(jt);
                }

                // Each object becomes a JSON object whose property names match the member names,
                // with i first; no rows gives "[]".
                return JsonConvert.SerializeObject(tlist);
            }
        }
        #endregion

    }
}
