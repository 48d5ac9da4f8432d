/*
 * Searches exam registrations of two kinds and returns them as one JSON array. Group entries come
 * from t_ttgzbs, joined in turn to t_hts, t_khs and t_htfzbs. Individual entries come from
 * t_grgzbs, joined to t_tcs. Both are projected onto the same field names and narrowed by the same
 * optional filters. The LINQ queries are only composed at first and run when ToArray is called,
 * inside the using block that owns the DbEntities context. Group rows come first in the output,
 * then individual rows, and the flag field (0 or 1) tells them apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS;
using EAS.Data;
using EAS.Services;
using EAS.Data.Linq;
using RENRABEX.Entities;
using Newtonsoft.Json;

namespace RENRABEX.BLL
{
    [ServiceObject("检查项目维护")]
    [ServiceBind(typeof(It_ttgzb))]
    public partial class t_ttgzbBll : It_ttgzb
    {
        /// <summary>
        /// Each filter argument has its own "not set" value: null for xm, zjm, sjh, sfz, dt1 and
        /// dy1; 0 for hyh, tmh and ttht; -3 for tjzt; and an empty string for vip. yydm has none
        /// and is always applied. dt2 and dy2 are read only when dt1 or dy1 is non-null.
        /// </summary>
        public String selectTjzt(string xm, string zjm, int hyh, int tmh, object dt1, object dt2, object dy1, object dy2, int ttht, int tjzt, Int16 yydm, string sjh, string sfz, string vip)
        {
            // Both result sets are turned into arrays before the context is disposed, so
            // serialization does not touch the database.
            using (RENRABEX.Entities.DbEntities db = new RENRABEX.Entities.DbEntities())
            {
                // These are inner joins, so a group entry whose htbm has no contract row is
                // dropped. khbm and fddm are taken from the contract, not the entry.
                var RESULT_HT = from t in db.t_ttgzbs
                                join p in db.t_hts on t.htbm equals p.htbm
                                select new
                                {
                                    xm = t.xm,
                                    hyh = t.hyh,
                                    tm = t.tm,
                                    xb = t.sex2,
                                    nl = t.nl,
                                    tjrq = t.tjrq,
                                    tmztz = t.tmztz,
                                    tmztz1 = t.tmztz2,
                                    ygh = t.ygh,
                                    ssbm = t.ssbm,
                                    bz = t.bz,
                                    zjm = t.zjm,
                                    dy = t.dyrq,
                                    htbm = t.htbm,
                                    htfzbm = t.htfzbm,
                                    khbm = p.khbm,
                                    tel = t.tel,
                                    sfzh = t.sfzh,
                                    dyrq = t.dyrq,
                                    dysj = t.dysj,
                                    fddm = p.fddm,
                                    dcrq = t.dcrq,
                                    yzbm = t.djczy,
                                    beizhu = t.beizhu,
                                    vip = t.khlx
                                };
                // Joining customers on the contract's khbm adds khmc, khdz and khlxr. An entry
                // whose customer is missing drops out as well.
                var RESULT_KH = from t in RESULT_HT
                                join p in db.t_khs on t.khbm equals p.khbm
                                select new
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
                                    khlxr = p.khlxr,
                                    dyrq = t.dyrq,
                                    dysj = t.dysj,
                                    fddm = t.fddm,
                                    dcrq = t.dcrq,
                                    yzbm = t.yzbm,
                                    beizhu = t.beizhu,
                                    sfzh = t.sfzh,
                                    vip = t.vip
                                };
                // Joining on htfzbm adds the contract group name htfzmc. Text fields the group
                // side lacks (jsr, dxtj) are filled with empty strings so both result sets expose
                // the same fields.
                var RESULT = from t in RESULT_KH
                             join p in db.t_htfzbs on t.htfzbm equals p.htfzbm
                             select new
                             {
                                 // tjrq becomes display text: the exam date as yyyy-MM-dd,
                                 // followed by 【print date  dysj】 unless dyrq is null or equals
                                 // 1900-01-01, which is treated as "not printed". dttjrq keeps the
                                 // raw date so the range filter can compare it.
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
                                 yzbm = t.yzbm,
                                 jsr = "",
                                 tjlb = t.khlxr,
                                 zjm = t.zjm,
                                 htbm = t.htbm,
                                 dxtj = "",
                                 dyrq = t.dyrq,
                                 fddm = t.fddm,
                                 dcrq = t.dcrq,
                                 flag = 0,
                                 beizhu = t.beizhu,
                                 sfzh = t.sfzh,
                                 vip = t.vip
                             };
                var RESULT2 = from p in db.t_grgzbs
                              join q in db.t_tcs on p.tcbm equals q.tcbm
                              select new
                              {
                                  // Individual rows have no contract, so htbm is fixed at 0 and
                                  // the customer fields are empty. htfzmc holds the package name
                                  // tcmc, jsr the salesperson and tjlb the doctor, whereas the
                                  // group side puts the customer contact in tjlb. tmztz1 is the
                                  // description of tmztz read through the tjryzt enum.
                                  hyh = p.hyh,
                                  tm = p.tm,
                                  xm = p.xm,
                                  xb = p.sex2,
                                  nl = p.nl,
                                  tjrq = p.tjrq.ToString("yyyy-MM-dd") + (!p.dyrq.Equals(null) ? (p.dyrq.Value.Equals(new DateTime(1900, 1, 1)) ? "" : "【" + p.dyrq.Value.ToString("yyyy-MM-dd") + "  " + p.dysj + "】") : ""),
                                  dttjrq = p.tjrq,
                                  tmztz = p.tmztz,
                                  tmztz1 = EnumItem.GetEnumDescription((tjryzt)p.tmztz),
                                  htfzmc = q.tcmc,
                                  khmc = "",
                                  ygh = "",
                                  ssbm = "",
                                  bz = "",
                                  tel = p.dh,
                                  sfzh = p.sfzh,
                                  khdz = p.dz,
                                  yzbm = p.djczy,
                                  jsr = p.xiaoshou,
                                  tjlb = p.doctor,
                                  zjm = p.zjm,
                                  htbm = 0,
                                  dxtj = "",
                                  dyrq = p.dyrq,
                                  fddm = p.fddm,
                                  dcrq = p.dcrq,
                                  flag = 1,
                                  beizhu = p.bz,
                                  vip = p.khlx
                              };
                // The name is matched as a substring, while the other text filters below require
                // exact equality.
                if (xm != null)
                {
                    RESULT = RESULT.Where(t => t.xm.Contains(xm));
                    RESULT2 = RESULT2.Where(t =>t.xm.Contains(xm));
                }
                if (zjm != null)
                {
                    RESULT = RESULT.Where(t => t.zjm == zjm);
                    RESULT2 = RESULT2.Where(t => t.zjm==zjm);
                }
                // The phone number is compared with tel, which is t.tel for group rows and dh for
                // individual rows.
                if (sjh != null)
                {
                    RESULT = RESULT.Where(t => t.tel == sjh);
                    RESULT2 = RESULT2.Where(t => t.tel == sjh);
                }
                if (hyh != 0)
                {
                    RESULT = RESULT.Where(t => t.hyh == hyh);
                    RESULT2 = RESULT2.Where(t => t.hyh == hyh);
                } 
                if (tmh != 0)
                {
                    RESULT = RESULT.Where(t => t.tm == tmh);
                    RESULT2 = RESULT2.Where(t => t.tm == tmh);
                }
                if (sfz != null)
                {
                    RESULT = RESULT.Where(t => t.sfzh == sfz );
                    RESULT2 = RESULT2.Where(t => t.sfzh == sfz);
                }
                // Both bounds are exclusive, so a record dated exactly dt1 or dt2 is not returned.
                if (dt1 != null)
                {
                    RESULT = RESULT.Where(t => t.dttjrq > Convert.ToDateTime(dt1) && t.dttjrq < Convert.ToDateTime(dt2));
                    RESULT2 = RESULT2.Where(t => t.dttjrq > Convert.ToDateTime(dt1) && t.dttjrq < Convert.ToDateTime(dt2));
                }
                // The print-date range works the same way. Rows whose dyrq is null cannot satisfy
                // either comparison and drop out.
                if (dy1 != null)
                {
                    RESULT = RESULT.Where(t => t.dyrq > Convert.ToDateTime(dy1) && t.dyrq < Convert.ToDateTime(dy2));
                    RESULT2 = RESULT2.Where(t => t.dyrq > Convert.ToDateTime(dy1) && t.dyrq < Convert.ToDateTime(dy2));
                }
                // -3 means "any status". Any other value must equal tmztz exactly.
                if (tjzt != -3)
                {
                    RESULT = RESULT.Where(t => t.tmztz == tjzt);
                    RESULT2 = RESULT2.Where(t => t.tmztz == tjzt);
                }
                // Individual rows always carry htbm 0, so any non-zero ttht leaves only group rows
                // matching that contract.
                if(ttht!=0)
                {
                    RESULT = RESULT.Where(t => t.htbm == ttht);
                    RESULT2 = RESULT2.Where(t => t.htbm == ttht);
                }
                // The content of vip is never compared. Any string other than "" (null included)
                // keeps only rows whose khlx is 1.
                if(vip!="")
                {
                    RESULT = RESULT.Where(t => t.vip == 1);
                    RESULT2 = RESULT2.Where(t => t.vip == 1);
                }
                // The site code is always enforced. For group rows fddm comes from the contract,
                // for individual rows from the entry itself.
                RESULT = RESULT.Where(t => t.fddm == yydm);
                RESULT2 = RESULT2.Where(t => t.fddm == yydm);
                // Each ToArray runs its own query, so the database is queried once for group rows
                // and once for individual rows.
                var arr1 = RESULT.ToArray();
                var arr2 = RESULT2.ToArray();
                
                // The two projections are separate anonymous types, so an object array sized to
                // their combined length holds both.
                var arr = Array.CreateInstance(typeof(Object), arr1.Length + arr2.Length);

                // Group rows fill the front. With 3 group and 2 individual rows, indices 0–2 are
                // group and 3–4 are individual.
                arr1.CopyTo(arr, 0);
                arr2.CopyTo(arr, arr1.Length);
                
                // Json.NET writes each element with its anonymous-type property names as JSON
                // keys.
                return JsonConvert.SerializeObject(arr);
                
            }
        }

    }
}
