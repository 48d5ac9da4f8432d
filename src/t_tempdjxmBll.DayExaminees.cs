/*
 * Returns, as a JSON array, the examinees registered in one day window in the departments linked
 * to an operator. It reads the operator's department codes, then the distinct (tm, ztz) pairs
 * registered in that window in those departments. It joins those pairs twice: once through the
 * group tables (t_ttgzbs, t_hts, t_khs) and once through the individual tables (t_grgzbs, t_tcs).
 * Both branches project the same field names, so their rows can be placed in one object array and
 * serialized together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Data.Access;

namespace RENRABEX.BLL
{
    public partial class t_tempdjxmBll : It_tempdjxm
    {
        /// <summary>
        /// The day window is open at both ends: a row whose djrq equals the given value exactly is
        /// left out, as is one at exactly a day later.
        /// </summary>
        public string getDrtjr(DateTime djrq, string czym)
        {
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                // Department codes are compared as strings both here and in every later Contains,
                // so both sides are converted the same way.
                var kss = db.t_czylrqxs.Where(t => t.czy.Equals(czym)).Select(t => t.ksbm.ToString()).ToList();
                // Grouping on tm with ztz removes duplicate registrations, but a tm with two
                // different ztz values still yields two rows in each branch.
                var drtms = db.t_tempdjxms.Where(t => kss.Contains(t.ksbm.ToString())&&t.djrq>djrq && t.djrq<djrq.AddDays(1)).Select(t => new { tm = t.tm, ztz = t.ztz }).GroupBy(
        t => new { t.tm,t.ztz}).Select(
          t => new { tm = t.Key.tm,ztz=t.Key.ztz});
                // These are inner joins, so a tm without a matching t_ttgzbs, t_hts or t_khs row
                // is dropped. ysxm and czy come from the first t_tjjds row for that tm in the
                // operator's departments, and are null when there is none.
                var tt = drtms.Join(
                    db.t_ttgzbs, t => t.tm, p => p.tm, (t, p) => new {
                        tm = t.tm,
                        xm = p.xm,
                        xb = p.sex2,
                        nl = p.nl,
                        tjxz = "团体",
                        htbm = p.htbm,
                        ztz = t.ztz
                    }).Join(db.t_hts, t => t.htbm, p => p.htbm, (t, p) => new {
                        tm = t.tm,
                        xm = t.xm,
                        xb = t.xb,
                        nl = t.nl,
                        tjxz = t.tjxz,
                        khbm = p.khbm,
                        ztz = t.ztz
                    }).Join(db.t_khs, t => t.khbm, p => p.khbm,(t,p) => new {
                    tm = t.tm,
                    xm = t.xm,
                    xb = t.xb,
                    nl = t.nl,
                    tjxz = t.tjxz,
                    khmc = p.khmc,
                    ztz = t.ztz,
                    tjrq=djrq,
                   ysxm=db.t_tjjds
                    .Where(m=>
                        m.tm==t.tm
                        &&kss.Contains(m.ksbm.ToString()))
                        .Select(n=>n.zdys).FirstOrDefault(),
                    czy=db.t_tjjds
                    .Where(m=>
                        m.tm==t.tm
                        &&kss.Contains(m.ksbm.ToString()))
                        .Select(n=>n.czy).FirstOrDefault()
                   }).Select(t=>new {
                       tm=t.tm,
                       xm=t.xm,
                       xb=t.xb,
                       nl=t.nl,
                       tjxz=t.tjxz,
                       khmc=t.khmc,
                       ztz=t.ztz,
                       tjrq=t.tjrq,
                       ysxm=t.ysxm,
                       czy=t.czy                          
                   });
                // tcmc is exposed as khmc so individual rows carry the same field names as group
                // rows.
                var grtms = drtms.Join(
        db.t_grgzbs, t => t.tm, p => p.tm, (t, p) => new
        {
            tm = t.tm,
            xm = p.xm,
            xb = p.sex2,
            nl = p.nl,
            tjxz = "个人",
            tcbm = p.tcbm,
            ztz = t.ztz
        }).Join(db.t_tcs, t => t.tcbm, p => p.tcbm, (t, p) => new
        {
            tm = t.tm,
            xm = t.xm,
            xb = t.xb,
            nl = t.nl,
            tjxz = t.tjxz,
            tcmc = p.tcmc,
            ztz = t.ztz,
            tjrq = djrq,
            ysxm = db.t_tjjds
                    .Where(m =>
                        m.tm == t.tm
                        && kss.Contains(m.ksbm.ToString()))
                        .Select(n => n.zdys).FirstOrDefault(),
            czy = db.t_tjjds
                    .Where(m =>
                        m.tm == t.tm
                        && kss.Contains(m.ksbm.ToString()))
                        .Select(n => n.czy).FirstOrDefault()
        }).Select(t => new
        {
            tm = t.tm,
            xm = t.xm,
            xb = t.xb,
            nl = t.nl,
            tjxz = t.tjxz,
            khmc = t.tcmc,
            ztz = t.ztz,
            tjrq = t.tjrq,
            ysxm = t.ysxm,
            czy = t.czy
        });

                // ToArray runs both queries here, while the context is still open.
                var tt1 = tt.ToArray();
                var grtms1 = grtms.ToArray();
                // For example, 3 group rows and 2 individual rows give a length of 5, with group
                // rows at indexes 0 to 2 and individual rows at 3 to 4.
                var s = Array.CreateInstance(typeof(object), tt1.Length + grtms1.Length);
                tt1.CopyTo(s, 0);
                grtms1.CopyTo(s, tt1.Length);
                return Newtonsoft.Json.JsonConvert.SerializeObject(s);    
            }           
        }
    }
}
