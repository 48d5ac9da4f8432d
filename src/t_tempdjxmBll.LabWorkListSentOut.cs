/*
 * Collects a department's registered items in a date window, keeps those whose linked t_zhxms row
 * has wsbj 1, and returns them as a JSON array. The items are matched by tm against two
 * registration tables, t_ttgzbs (tagged "团检") and t_grgzbs (tagged "个检"), and each match is joined
 * back to the department's t_tempdjxms rows. Both result sets come from one DbEntities context and
 * are materialized before it is disposed.
 */
using EAS.Data.Access;
using EAS.Data.ORM;
using EAS.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public partial class t_tempdjxmBll : It_tempdjxm
    {
        public string getHuaYanInfoWaiSong(DateTime startTime, DateTime endTime, int ksbm, int tm)
        {
            using (DbEntities db = new DbEntities())
            {
                // First() throws if no t_kss row has this ksbm, so an unknown department fails
                // before any query runs.
                string ksmc = (from t in db.t_kss
                          where t.ksbm == ksbm
                          select t.ksmc).First();
#region 查体数据

                // Both date bounds are inclusive, and rows with ztz 2 are excluded.
                var query = from t in db.t_tempdjxms
                            join p in db.t_zhxms on t.zhbm equals p.zhbm
                            where t.djrq.CompareTo(startTime) >= 0 && t.djrq.CompareTo(endTime) <= 0
                            where t.ksbm == ksbm
                            where t.ztz != 2
                            where p.wsbj == 1
                            select new { djrq = t.djrq, ksbm = t.ksbm, ztz = t.ztz, tm = t.tm, v_ztz = t.v_ztz, wsbj = p.wsbj };
                // Passing -999 disables the tm filter.
                if(tm!=-999)
                {
                    query = query.Where(t => t.tm == tm);
                }

                // The join back uses only ksbm and tm, so a tm with two department rows yields two
                // output records per match. Their ztz, v_ztz and lissuccess are taken from these
                // rows.
                var tempQuery = from t in db.t_tempdjxms
                            where t.ksbm == ksbm
                            select t;

                var team = from t in query
                            join p in db.t_ttgzbs on t.tm equals p.tm
                            select new { tm = t.tm, djrq = t.djrq, xm = p.xm, ksmc = ksmc, xb = p.sex1, nl = p.nl, zjm = p.zjm, ksbm = ksbm, tmztz = p.tmztz, lxdh = p.tel, tjlx = "团检", tjrq = p.tjrq };
                var tTemp = from t in team
                            join p in tempQuery on t.tm equals p.tm
                            select new { tm = t.tm, djrq = t.djrq, xm = t.xm, ksmc = ksmc, xb = t.xb, nl = t.nl, zjm = t.zjm, ztz = p.ztz, ztz1 = p.v_ztz, bbh = p.lissuccess, tmztz = t.tmztz, lxdh = t.lxdh, tjlx = t.tjlx, tjrq = t.tjrq };
                // ToArray runs the query while the context is still open.
                var tTempArray = tTemp.ToArray();
                #endregion 查体数据

                #region 单位个人
                var person = from t in query
                             join p in db.t_grgzbs on t.tm equals p.tm
                             select new { tm = t.tm, ztz1 = t.v_ztz, djrq = t.djrq, xm = p.xm, ztz = t.ztz, ksmc = ksmc, xb = p.sex1, nl = p.nl, zjm = p.zjm, tmztz = p.tmztz, lxdh = p.dh, tjlx = "个检", tjrq = p.tjrq };
                var temp = from t in person
                           join p in tempQuery on t.tm equals p.tm
                            select new { tm = t.tm, djrq = t.djrq.AddMilliseconds(-t.djrq.Millisecond), xm = t.xm, ksmc = ksmc, xb = t.xb, nl = t.nl, zjm = t.zjm, ztz = p.ztz, ztz1 = p.v_ztz, bbh = p.lissuccess, tmztz = t.tmztz, lxdh = t.lxdh, tjlx = t.tjlx, tjrq = t.tjrq };
                var tempArray = temp.ToArray();
                #endregion 单位个人

                // The two projections are different anonymous types, so they share an object
                // array. "团检" records come first.
                Array array = Array.CreateInstance(typeof(object), tTempArray.Length + tempArray.Length);
                tTempArray.CopyTo(array, 0);
                tempArray.CopyTo(array, tTempArray.Length);
                return Newtonsoft.Json.JsonConvert.SerializeObject(array);
            }
        }
    }
}
