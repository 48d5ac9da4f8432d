/*
 * Reads label-printing and fee data, with each method opening its own DbEntities context and
 * disposing of it before returning. Barcode numbers link temporary registration rows to
 * combined-item rows through the item code zhbm. The label queries turn each match into a print
 * DTO with the barcode padded to ten digits. Lookups return null when nothing matches, except the
 * two label lists, which return an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Services;
using RENRABEX.Entities;
using RENRABEX.Entities.DTO;
namespace RENRABEX.BLL
{
    public partial class ShouFeiBll:IShouFei
    {
        public bool checktmprint(string tm, int zhbm)
        {
            using (DbEntities db = new DbEntities())
            {
                int itm = 0;
                // If tm is not numeric, TryParse leaves itm at 0, so the query searches for
                // barcode 0.
                int.TryParse(tm, out itm);
                var result = (from t in db.t_tempdjxms.Where(t => t.tm == itm && t.zhbm
               == zhbm)
                              join p in db.t_zhxms on t.zhbm equals p.zhbm
                              select new { t.ztz, p.jclb, p.dytmsl }
                           ).FirstOrDefault();
                if (result == null) return false;
                // Only the first joined row is checked, so the result is true only when that
                // item's dytmsl is above zero.
                if (result.dytmsl > 0) return true;
                return false;
            } 
        }
        public List<dto_tmdy> getycztm(int tm)
        {
            using (DbEntities db = new DbEntities())
            {
                List<dto_tmdy> ndys = new List<dto_tmdy>();
                // Only items with jclb other than 1 and a positive dytmsl are kept. A barcode with
                // no such items yields an empty list.
                var result = (from t in db.t_tempdjxms.Where(t => t.tm == tm)
                              join p in db.t_zhxms.Where(t=>t.jclb!=1&&t.dytmsl>0) on t.zhbm equals p.zhbm
                              select new { t.tm, p.zhmc, t.zhbm }).ToList();
                result.ForEach(t => {
                    // Each matching item becomes its own DTO. For example, barcode 12345 becomes
                    // "0000012345".
                    ndys.Add(new dto_tmdy() { jytm = t.tm.ToString("0000000000"), jymx = new List<dto_tmmx> { new dto_tmmx { xmlist = new List<dto_item> { new dto_item { zhmc = t.zhmc } } } } });
                });
                return ndys;
            }
        }

        public List<dto_tmdy> getycztm2(int tm)
        {
            using (DbEntities db = new DbEntities())
            {
                List<dto_tmdy> ndys = new List<dto_tmdy>();
                // Same shape as getycztm, but only rows whose ztz is 4 are kept, and jclb is not
                // filtered.
                var result = (from t in db.t_tempdjxms.Where(t => t.tm == tm&&t.ztz==4)
                              join p in db.t_zhxms.Where(t=>t.dytmsl>0) on t.zhbm equals p.zhbm
                              select new { t.tm, p.zhmc, t.zhbm }).ToList();
                result.ForEach(t => {
                    ndys.Add(new dto_tmdy() { jytm = t.tm.ToString("0000000000"), jymx = new List<dto_tmmx> { new dto_tmmx { xmlist = new List<dto_item> { new dto_item { zhmc = t.zhmc } } } } });
                });
                return ndys;
            }
        }

        public T_drxpjl getXpjl(int xh)
        {
            using (DbEntities db = new DbEntities())
            {
                var result = db.T_drxpjls.Where(a => a.xh == xh);
                if (result.Any())
                {
                    return result.First();
                }
                else
                {
                    return null;
                }
            } 
        }
        public List<t_sfmxb> GetDrSfmx(short fddm, DateTime dt)
        {
            DateTime dt1 = DateTime.Parse(dt.ToString("yyyy-MM-dd") + " 00:00:00");
            DateTime dt2 = DateTime.Parse(dt.ToString("yyyy-MM-dd") + " 23:59:59");
            using (DbEntities db = new DbEntities())
            {
                var result = db.t_sfmxbs.Where(a => a.fddm == fddm && a.tjrq >= dt1 && a.tjrq <= dt2);
                if (result.Any())
                {
                    // ToList runs the query before the context is disposed.
                    return result.ToList();
                }
                else
                {
                    // Returns null, not an empty list, when the shop has no rows that day.
                    return null;
                }
            } 
        }
    }
}
