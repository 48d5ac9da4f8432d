/*
 * Builds a JSON list of examinee status rows for one fddm value by querying two record sources and
 * joining the results end to end. Rows from t_ttgzbs are enriched through inner joins to t_hts,
 * t_khs and t_htfzbs, while rows from t_grgzbs are joined to t_tcs. Both projections expose the
 * same property names, so the serialized rows look alike, with flag set to 0 for the first source
 * and 1 for the second. An optional inclusive date range and the fddm filter are added to both
 * deferred queries before they run inside one DbEntities context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;
using EAS.Services;
using EAS.Data;
using Newtonsoft.Json;
namespace RENRABEX.BLL
{
    public partial class ZongJianBll : IZongJian
    {
        /// <summary>
        /// dt1 and dt2 go through Convert.ToDateTime, so they may be DateTime values or convertible
        /// strings; the range filter is skipped only when dt1 is null, while yydm always filters.
        /// </summary>
        public string selectTjztAll(object dt1, object dt2, short yydm)
        {
            // Both queries are run with ToArray before this block ends, because the deferred
            // queries need the context that is disposed here.
            using (DbEntities context = new DbEntities())
            {
                // Each join is an inner join, so a t_ttgzbs row with no matching t_hts, t_khs or
                // t_htfzbs record is left out; the fddm used for filtering this source comes from
                // t_hts, not from t_ttgzbs.
                var d = (from p in context.t_ttgzbs
                         join q in context.t_hts on p.htbm equals q.htbm
                         select new
                             {
                                 xm = p.xm,
                                 hyh = p.hyh,
                                 tm = p.tm,
                                 xb = p.sex2,
                                 nl = p.nl,
                                 tjrq = p.tjrq,
                                 tmztz = p.tmztz,
                                 tmztz1 = p.tmztz2,
                                 ygh = p.ygh,
                                 ssbm = p.ssbm,
                                 bz = p.bz,
                                 zjm = p.zjm,
                                 dy = p.dyrq,
                                 htbm = p.htbm,
                                 htfzbm = p.htfzbm,
                                 khbm = q.khbm,
                                 tel = p.tel,
                                 dyrq = p.dyrq,
                                 dysj = p.dysj,
                                 fddm = q.fddm
                             }).Join
                             (from p in context.t_khs select p, t => t.khbm, p => p.khbm, (t, p) => new
                                 {
                                     xm = t.xm,
                                     hyh = t.hyh,
                                     tm = t.tm,
                                     xb = t.xb,
                                     nl = t.nl,
                                     tjrq = t.tjrq,
                                     tmztz = t.tmztz,
                                     tmztz1 = t.tmztz1,
                                     ygh = t.ygh,
                                     ssbm = t.ssbm,
                                     bz = t.bz,
                                     zjm = t.zjm,
                                     dy = t.dy,
                                     htbm = t.htbm,
                                     htfzbm = t.htfzbm,
                                     khbm = p.khbm,
                                     khmc = p.khmc,
                                     tel = t.tel,
                                     khdz = p.khdz,
                                     dyrq = t.dyrq,
                                     dysj = t.dysj,
                                     fddm = t.fddm
                                 }).Join
                             (from p in context.t_htfzbs select p, t => t.htfzbm, p => p.htfzbm, (t, p) => new
                                 {
                                     hyh = t.hyh,
                                     tm = t.tm,
                                     xm = t.xm,
                                     xb = t.xb,
                                     nl = t.nl,
                                     tjrq = t.tjrq.ToString("yyyy-MM-dd") + (!t.dyrq.Equals(null) ? (t.dyrq.Value.Equals(new DateTime(1900, 1, 1)) ? "" : "【" + t.dyrq.Value.ToString("yyyy-MM-dd") + "  " + t.dysj + "】") : ""),
                                     dttjrq = t.tjrq,
                                     tmztz = t.tmztz,
                                     tmztz1 = t.tmztz1,
                                     htfzmc = p.htfzmc,
                                     khmc = t.khmc,
                                     ygh = t.ygh,
                                     ssbm = t.ssbm,
                                     bz = t.bz,
                                     tel = t.tel,
                                     khdz = t.khdz,
                                     yzbm = "",
                                     jsr = "",
                                     tjlb = "",
                                     zjm = t.zjm,
                                     htbm = t.htbm,
                                     dxtj = "",
                                     dyrq = t.dyrq,
                                     fddm = t.fddm,
                                     flag = 0
                                 });
                // Columns this source lacks are filled with empty strings and htbm 0 so each row
                // carries the same property names as the first query; tmztz1 here is the
                // description of tmztz read as a tjryzt enum value, not a stored column.
                var e = from p in context.t_grgzbs
                        join q in context.t_tcs on p.tcbm equals q.tcbm
                        select new
                        {
                            // tjrq becomes display text: the exam date as yyyy-MM-dd, followed by
                            // a bracketed dyrq date and dysj only when dyrq is set and is not
                            // DateTime(1900, 1, 1), which counts as no date; the first query
                            // builds tjrq the same way, while dttjrq keeps the raw date for
                            // filtering.
                            hyh = p.hyh,
                            tm = p.tm,
                            xm = p.xm,
                            xb = p.sex2,
                            nl = p.nl,
                            tjrq = p.tjrq.ToString("yyyy-MM-dd") + (!p.dyrq.Equals(null) ? (p.dyrq.Value.Equals(new DateTime(1900, 1, 1)) ? "" : "【" + p.dyrq.Value.ToString("yyyy-MM-dd") + "  " + p.dysj + "】") : ""),
                            dttjrq = p.tjrq,
                            tmztz = p.tmztz,
                            tmztz1 = EAS.Data.EnumItem.GetEnumDescription((tjryzt)p.tmztz),
                            htfzmc = q.tcmc,
                            khmc = "",
                            ygh = "",
                            ssbm = "",
                            bz = p.bz,
                            tel = p.dh,
                            khdz = p.dz,
                            yzbm = "",
                            jsr = "",
                            tjlb = "",
                            zjm = p.zjm,
                            htbm = 0,
                            dxtj = "",
                            dyrq = p.dyrq,
                            fddm = p.fddm,
                            flag = 1
                        };
                if (dt1 != null)
                {
                    // Both bounds are inclusive, so a row whose exam date equals dt1 or dt2 is
                    // kept.
                    d = d.Where(t => t.dttjrq >= Convert.ToDateTime(dt1) && t.dttjrq <= Convert.ToDateTime(dt2));
                    e = e.Where(t => t.dttjrq >= Convert.ToDateTime(dt1) && t.dttjrq <= Convert.ToDateTime(dt2));
                }
                // The fddm filter is always applied to both sources, and a row must match yydm
                // exactly.
                d = d.Where(t => t.fddm == yydm);
                e = e.Where(t => t.fddm == yydm);
                var a = d.ToArray();
                var b = e.ToArray();
                // The two arrays hold different anonymous types, so an object array is needed to
                // combine them; with 3 rows in a and 2 in b the array has length 5, a fills
                // indexes 0 to 2 and b starts at index 3, which is a.Length.
                Array _data = Array.CreateInstance(typeof(object), a.Length + b.Length);
                a.CopyTo(_data, 0);
                b.CopyTo(_data, a.Length);
                // Json.NET serializes each element by its runtime type, so every row becomes a
                // JSON object, and no matching rows give an empty JSON array.
                return JsonConvert.SerializeObject(_data);
            }
        }
    }
}
