/*
 * Queries the add/subtract item table (t_jjxbs) joined to t_ttgzbs on tm, keeping only rows with
 * jjx equal to 0 and a tmztz above 0 or exactly -2. Each method opens its own DbEntities context
 * and disposes it before returning. Two methods first collect the distinct matching tm values for
 * a contract (htbm), then join those back to t_ttgzbs and t_htfzbs to get group names and personal
 * details. The third sums jjxje per group (htfzbm).
 */
namespace RENRABEX.BLL
{
	using System.Collections.Generic;
	using System.Linq;
	using System.ServiceModel;
	using EAS.Services;
	using RENRABEX.Entities;

	/// <summary>
	/// 加减项表
	/// </summary>
	[ServiceObject("加减项表")]
	[ServiceBind(typeof(It_jjxb))]
	public	class t_jjxbBll : It_jjxb
	{
        public string GetjjxByhtbm(int htbm)
        {
            using (var db = new DbEntities())
            {
                // Distinct keeps a tm with several qualifying rows from producing repeated detail
                // rows in the next query.
                var tms = (from jjx in db.t_jjxbs
                           join tmm in db.t_ttgzbs on jjx.tm equals tmm.tm
                           where tmm.htbm == htbm && jjx.jjx == 0 && (tmm.tmztz > 0 || tmm.tmztz == -2)
                           select new { tm = jjx.tm }).Distinct();

                // No qualifying tm, or no joined rows, gives an empty string rather than JSON for
                // an empty list.
                if (tms.Any())
                {
                    var s = from grp in db.t_ttgzbs
                            join tm in tms on grp.tm equals tm.tm
                            join ht in db.t_htfzbs on grp.htfzbm equals ht.htfzbm
                            select new { htfzmc = ht.htfzmc, tm = grp.tm, xm = grp.xm, xb = grp.xb, nl = grp.nl, hyzk=grp.hyzk,tjrq=grp.tjrq};
                    if (s.Any())
                    {
                        // Serialises the anonymous rows, so the JSON property names are the
                        // projection names htfzmc, tm, xm, xb, nl, hyzk, tjrq.
                        return Newtonsoft.Json.JsonConvert.SerializeObject(s.ToList());
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
        }

        public int GetGfjxhjByHtfzbm(int htfzbm)
        {
            using (var db = new Entities.DbEntities())
            {
                // Adds jjxlx == 0 to the shared filters and sums jjxje per group rather than per
                // contract.
                var jxxxs = from a in db.t_jjxbs join b in db.t_ttgzbs on a.tm equals b.tm
                            where b.htfzbm == htfzbm && a.jjxlx == 0 && a.jjx == 0 && (b.tmztz > 0 || b.tmztz == -2)
                            select a.jjxje;
                // With no matching rows the method returns 0, without calling Sum on an empty
                // sequence.
                if (jxxxs.Any())
                {
                    return jxxxs.Sum();
                }
                else
                {
                    return 0;
                }

            }
        }

        public List<RENRABEX.Entities.DTO.dto_jxfz> GetJxxxByHtbm(int htbm)
        {
            using (var db = new DbEntities())
            {
                // Same filters as GetjjxByhtbm, plus ysfbz must equal 1.
                var tms = (from a in db.t_jjxbs
                           join b in db.t_ttgzbs
                           on a.tm equals b.tm
                           where b.htbm == htbm && (b.tmztz > 0 || b.tmztz == -2) && a.jjx == 0 && a.ysfbz == 1
                           select new { tm = a.tm }).Distinct();
                if (tms.Any())
                {
                    var s = from a in tms
                            join b in db.t_ttgzbs
                            on a.tm equals b.tm
                            join c in db.t_htfzbs
                            on b.htfzbm equals c.htfzbm
                            select new RENRABEX.Entities.DTO.dto_jxfz
                            {
                                htfzmc = c.htfzmc,
                                tm = b.tm,
                                xm = b.xm,
                                xb = b.xb,
                                xbmc = b.xb == 0 ? "男" : b.xb == 1 ? "女" : "",
                                nl = b.nl,
                                hyzk = b.hyzk,
                                hyzkmc = b.hyzk == 0 ? "未婚" : b.hyzk == 1 ? "已婚" : "未知",
                                tjrq = b.tjrq
                            };
                    if (s.Any())
                    {
                        return s.ToList();
                    }
                    else
                    {
                        // An empty result is returned as null, not as an empty list, so callers
                        // must check for null.
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }
	}
}
