/*
 * Builds one list of examination records for a single fddm code within a time window and returns
 * it as JSON. Contract records come from t_ttgzbs, joined in turn to t_hts, t_khs and t_htfzbs.
 * Individual records come from t_grgzbs joined to t_tcs. Both branches use the same field names
 * and the same filters, run separately, and are copied into one object array with contract rows
 * first.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using RENRABEX.Entities;
using EAS.Services;
using Newtonsoft.Json;

#endregion

namespace RENRABEX.BLL
{
	public partial class t_ttgzbBll:It_ttgzb
	{

        /// <summary>
        /// 获取报告出具率
        /// </summary>
        /// <returns></returns>
        public string selectBgcjl(DateTime dt1, DateTime dt2, short yydm)
        {
            // ToArray below runs the deferred queries while this context is still open, so all
            // query work stays inside the block.
            using (DbEntities _context = new DbEntities())
            {
                // These are inner joins, so a record with no t_hts match on htbm is dropped. Later
                // joins also drop records with no customer (khbm) or no contract group (htfzbm).
                var ret = (from t in _context.t_ttgzbs
                         join p in _context.t_hts on t.htbm equals p.htbm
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
                             beizhu = t.beizhu

                         });
                // Adds customer name, address and contact from t_khs; khlxr is later output under
                // the tjlb key.
                var ret1 = (from t in ret
                            join p in _context.t_khs on t.khbm equals p.khbm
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
                                sfzh = t.sfzh

                            });
                // flag 0 marks contract rows; jsr and dxtj are left empty and htfzmc comes from
                // the contract group.
                var ret2 = (from t in ret1
                           join p in _context.t_htfzbs on t.htfzbm equals p.htfzbm
                           select new
                           {
                               // tjrq is display text: the exam date as yyyy-MM-dd, plus the dyrq
                               // date and dysj in 【】 when dyrq has a value other than the fixed
                               // DateTime compared here. dttjrq keeps the raw date for filtering.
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
                               sfzh = t.sfzh

                           });

                // Individual rows take the package name from t_tcs as htfzmc, with flag 1, htbm 0
                // and empty customer fields. Here sfzh follows tel, so the field order differs
                // from ret2. That makes the two anonymous types different, so they cannot be
                // combined inside the query.
                var ret3 = (from t in _context.t_grgzbs
                            join q in _context.t_tcs on t.tcbm equals q.tcbm
                            select new
                            {
                                // tmztz1 is the description of tmztz read as the tjryzt enum, not
                                // a stored column.
                                hyh = t.hyh,
                                tm = t.tm,
                                xm = t.xm,
                                xb = t.sex2,
                                nl = t.nl,
                                tjrq = t.tjrq.ToString("yyyy-MM-dd") + (!t.dyrq.Equals(null) ? (t.dyrq.Value.Equals(new DateTime(1900, 1, 1)) ? "" : "【" + t.dyrq.Value.ToString("yyyy-MM-dd") + "  " + t.dysj + "】") : ""),
                                dttjrq = t.tjrq,
                                tmztz = t.tmztz,
                                tmztz1 = EAS.Data.EnumItem.GetEnumDescription((RENRABEX.Entities.tjryzt)t.tmztz),
                                htfzmc = q.tcmc,
                                khmc = "",
                                ygh = "",
                                ssbm = "",
                                bz = "",
                                tel = t.dh,
                                sfzh = t.sfzh,
                                khdz = t.dz,
                                yzbm = t.djczy,
                                jsr = t.xiaoshou,
                                tjlb = t.doctor,
                                zjm = t.zjm,
                                htbm = 0,
                                dxtj = "",
                                dyrq = t.dyrq,
                                fddm = t.fddm,
                                dcrq = t.dcrq,
                                flag = 1,
                                beizhu = t.bz
                            });
                // Both bounds are exclusive, so a record whose dttjrq equals dt1 or dt2 exactly is
                // left out.
                ret2 = ret2.Where(t => t.dttjrq > dt1 && t.dttjrq < dt2);
                ret3 = ret3.Where(t => t.dttjrq > dt1 && t.dttjrq < dt2);
                // Only positive tmztz values pass; zero or negative ones are excluded.
                ret2 = ret2.Where(t=>t.tmztz>0);
                ret3 = ret3.Where(t => t.tmztz > 0);
                ret2 = ret2.Where(t=>t.fddm==yydm);
                ret3 = ret3.Where(t => t.fddm == yydm);
                // Until here the Where calls only composed the queries; ToArray executes each one.
                var ret4 = ret2.ToArray();
                var ret5 = ret3.ToArray();
                // The array holds objects because the element types differ. For example, 3
                // contract and 2 individual rows give 5 slots, and the individual rows start at
                // index 3.
                var rett = Array.CreateInstance(typeof(object), ret4.Length + ret5.Length);
                ret4.CopyTo(rett, 0);
                ret5.CopyTo(rett, ret4.Length);
                // Each element is written with its property names, so both kinds share the same
                // keys; no matches gives "[]".
                return JsonConvert.SerializeObject(rett);//返回数据
            
            }
        }
	}
}
