/*
 * Holds read-only lookups over the lab database for this partial business class, plus one result
 * write. Each method opens its own DbEntities context in a using block and runs a single query.
 * Results are materialized with ToList or FirstOrDefault before the context is disposed, and
 * nothing is shared between calls. Methods that take a date cut it to midnight before comparing
 * with jyrq, so the time of day in the argument is ignored. Instrument number, date and bbh are
 * used together to find one sample record, and getMaxBBH supplies the next bbh for an instrument
 * and day.
 */
using EAS.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public partial class JianYanBll : IJianYan
    {
        /// <summary>
        /// Joins combination detail rows to the item table on xmbm equal to jcxmbm, so an item
        /// listed twice in the combination appears twice in the result.
        /// </summary>
        public List<t_jcxm> getjyxmbyzhxm(int zhbm)
        {
            using (DbEntities db = new DbEntities())
            {
                return (from xmmx in db.t_zhxmmxs
                        where xmmx.zhbm == zhbm
                        join jcxm in db.t_jcxms on xmmx.xmbm equals jcxm.jcxmbm
                        select jcxm).ToList();
            }
        }
        public List<jy_yhxx> getjyyhxx(string yqbh, DateTime jyrq)
        {
            // For example, 14:30 on a day becomes 00:00 of that same day, so the comparison
            // matches on the date only.
            jyrq = new DateTime(jyrq.Year, jyrq.Month, jyrq.Day);
            using (DbEntities db = new DbEntities())
            {
                // Returns every record for that instrument and day, sorted by ascending bbh. An
                // empty list means none were found.
                return (from yh in db.jy_yhxxs
                        where yh.yqbh == yqbh && yh.jyrq == jyrq
                        orderby yh.bbh
                        select yh).ToList();
            }
        }

        public jy_yhxx getjyyhxxbytm(string tm)
        {
            using (DbEntities db = new DbEntities())
            {
                // FirstOrDefault yields null when no record carries the barcode.
                return (from yh in db.jy_yhxxs
                        where yh.jytm == tm
                        select yh).FirstOrDefault();
               
            }
        }

        public jy_yiqi getJYYQ(string yqbm)
        {
            using (DbEntities db = new DbEntities())
            {
                return db.jy_yiqis.Where(t => t.yq == yqbm).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the next sample number as the highest bbh for instrument v on that day plus one,
        /// or 1 if the day has none. For example, existing 1, 2 and 5 give 6, so gaps are not
        /// reused.
        /// </summary>
        public int getMaxBBH(DateTime jyrq,string v)
        {
            using (DbEntities db = new DbEntities())
            {
                jyrq = new DateTime(jyrq.Year, jyrq.Month, jyrq.Day);
                var last= db.jy_yhxxs.Where(t=>t.yqbh==v&&t.jyrq==jyrq).OrderByDescending(t=>t.bbh).FirstOrDefault();
                if (last==null)
                {
                    return 1;
                }
                else
                {
                    return last.bbh+1;
                }
            }
        }

        public jy_sqd getsqdbyjytm(string text)
        {
            using (DbEntities db = new DbEntities())
            {
                return (from sqd in db.jy_sqds
                        where sqd.jytm == text
                        select sqd).FirstOrDefault();
            }
        }

        public jy_yhxx getyhxxbyjytm(string text)
        {
            using (DbEntities db = new DbEntities())
            {
                return db.jy_yhxxs.Where(t => t.jytm == text).FirstOrDefault();
            }
        }

        public jy_yhxx getyhxxbyyqrqbh(string yqbh,DateTime value,int bbh)
        {
            // Truncated like the other date lookups. All three of instrument, date and bbh must
            // match, otherwise null is returned.
            value = new DateTime(value.Year, value.Month, value.Day);
            using (DbEntities db = new DbEntities())
            {
                return (from yh in db.jy_yhxxs
                        where yh.bbh == bbh && (yh.yqbh == yqbh && yh.jyrq== value)
                        select yh).FirstOrDefault();
            }
        }

        /// <summary>
        /// Builds one list in which measured items (lx 1) come first and calculated items (lx 2)
        /// follow. Each group is sorted by dysx on its own, so the two groups are not interleaved.
        /// </summary>
        public List<RENRABEX.Entities.DTO.dto_jyxm> getyiqixmbyyqbm(string yqbm)
        {
            using (DbEntities db = new DbEntities())
            {
                var measured= (from t in db.jy_yiqi_xms
                        where t.yq == yqbm
                        orderby t.dysx
                        select new RENRABEX.Entities.DTO.dto_jyxm { 
                           id=t.id,   
                           yq=t.yq,     
                           cksx=t.cksx, 
                           ckxx=t.ckxx, 
                           cksx1=t.cksx1,
                           ckxx1=t.ckxx1,
                           dw=t.dw,     
                           dyckz=t.dyckz,
                           dysx=t.dysx, 
                           tdh=t.tdh,   
                           xmdm=t.xmdm, 
                           xmmc=t.xmmc, 
                           lx = 1
                        }).ToList();
                var calculated = (from t in db.jy_yiqi_xm_calcs
                         where t.yq == yqbm
                         orderby t.dysx
                         select new RENRABEX.Entities.DTO.dto_jyxm
                         {
                             // Calculated rows leave id and tdh at their defaults. They take xmdm
                             // from jsxm and carry the jsgs formula that measured rows lack.
                             yq = t.yq,
                             cksx = t.cksx,
                             ckxx = t.ckxx,
                             dw = t.dw,
                             dyckz = t.dyckz,
                             dysx = t.dysx,
                             cksx1 = t.cksx1,
                             ckxx1 = t.ckxx1,
                             xmdm = t.jsxm,
                             xmmc = t.xmmc,
                             lx=2,
                             jsgs=t.jsgs
                         }).ToList();
                return measured.Concat(calculated).ToList();
            }
        }
        
        /// <summary>
        /// Returns the same full instrument list as getAllYQ.
        /// </summary>
        public List<jy_yiqi> getYQ()
        {
            using (RENRABEX.Entities.DbEntities db = new RENRABEX.Entities.DbEntities())
            {
                return db.jy_yiqis.ToList();
            }
        }

        public List<jy_yiqi> getYQbyDNMC(string dnmc)
        {
            using (RENRABEX.Entities.DbEntities db = new RENRABEX.Entities.DbEntities())
            {
                return db.jy_yiqis.Where(t=>t.dnname==dnmc).ToList();
            }
        }
        public List<jy_yiqi> getAllYQ()
        {
            using (RENRABEX.Entities.DbEntities db = new RENRABEX.Entities.DbEntities())
            {
                return db.jy_yiqis.ToList();
            }
        }
        public List<t_zhxm> getzhxmsbyjytm(string jytm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Joins the request detail rows for the barcode to combinations on zhxmbm equal to
                // zhbm, giving one entry per matching detail row.
                return (from sq in db.jy_sqd_mxs
                        where sq.jytm == jytm
                        join xm in db.t_zhxms on sq.zhxmbm equals xm.zhbm
                        select xm).ToList();
            }
        }

        /// <summary>
        /// Writes result jg for one item of one sample, found by instrument, date-only sample date,
        /// sample number and item code. Nothing happens when no raw-data row matches.
        /// </summary>
        public void jyupdateresult(DateTime sampledate, string yq, int sampleno, string jg,string xm)
        {
            using (DbEntities db = new DbEntities())
            {
                sampledate = new DateTime(sampledate.Year, sampledate.Month, sampledate.Day);
                var yssj = db.jy_yssjs.Where(t => t.yqbh == yq && t.jyrq == sampledate && t.bbh == sampleno&&t.xmbm==xm).FirstOrDefault();
                if (yssj == null)
                {

                }
                else
                {
                    yssj.jg = jg;
                    // Stamps the result time with the local current time before passing the row to
                    // Update.
                    yssj.jssj = DateTime.Now;
                    db.jy_yssjs.Update(yssj);
                }
            }
        }
    }
}
