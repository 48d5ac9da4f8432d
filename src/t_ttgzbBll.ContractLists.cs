/*
 * Contract and group-checkup queries open a fresh DbEntities context per call, filter rows by
 * contract number htbm and the status code tmztz, and return either JSON text or entity lists. The
 * status codes used are positive values, 0, -1 and -2, and each method selects its own combination
 * of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using RENRABEX.Entities;
using EAS.Data;
using EAS.Services;
using System.Data;
using Newtonsoft.Json;

namespace RENRABEX.BLL
{
	public partial class t_ttgzbBll : It_ttgzb
	{
		public string getTthts(string htmc)
		{
			using (DbEntities db = new DbEntities())
			{
				var value =
						from t in db.t_khs
						select t;
				// An empty name skips the name filter, so every customer is considered, but a null
				// htmc throws here.
				if (!htmc.Equals(""))
				{
					value = value.Where(t => t.khmc.Contains(htmc));
				}
				// The inner join drops customers that have no contract row, and the result is
				// ordered by htbj.
				var htk = from t in value
						  join p in db.t_hts on t.khbm equals p.khbm orderby p.htbj
						  select new
						  {
							  t.khmc,
							  p.htbj,
							  p.nd,
							  p.htbm
						  };

				return JsonConvert.SerializeObject(htk);
			}
		}

		public string GetListtj(int htbm)
		{
			using (DbEntities db = new DbEntities())
			{
				// Only rows with tmztz >= 0 or -2 are loaded, so -1 rows never reach the totals.
				// ToList means the grouping below runs in memory.
				List<t_ttgzb> value = db.t_ttgzbs.Where(t => t.htbm == htbm).Where(t => t.tmztz >= 0 || t.tmztz == -2).ToList();
				var newvalue = from d in value
							   select new
  {
	  d.htfzb.htfzmc,
	  fzyj = d.htfzb.fzjg,
	  d.htfzb.ssjg,
	  zl = d.htfzb.fzzl,
	  d.tjzje,
	  d.tmztz,
	  d.htfzb.gzfbj,
	  d.htfzb.jxgzfbj
  } into k
							   group k by new
							   {
								   k.htfzmc,
								   k.fzyj,
								   k.ssjg,
								   k.zl,
								   k.gzfbj,
								   k.jxgzfbj,
							   }
							   into t

							   select new
							   {
								   t.Key.htfzmc,
								   fzyj = (t.Key.fzyj / 100).ToString("0.00"),
								   ssjg = (t.Key.ssjg / 100).ToString("0.00"),
								   t.Key.zl,
								   gzfbj = t.Key.gzfbj == 0 ? "公费" : "自费",
								   jxgzfbj = t.Key.jxgzfbj == 0 ? "公费" : "自费",
								   hgrs = t.Where(e => e.tmztz > 0).Count(),
								   wjrs = t.Where(e => e.tmztz == -2 || e.tmztz == 0).Count(),
								   jzz = (t.Where(e => e.tmztz != 0).Sum(e => e.ssjg) / 100).ToString("0.00"),
								   hj = (t.Sum(e => e.ssjg) / 100).ToString("0.00"),
								   ye = (t.Sum(e => e.fzyj) / 100).ToString("0.00"),
							   };
				string valueListJson = JsonConvert.SerializeObject(newvalue);
				return valueListJson;
			}
		}
		public string GetListtjAll(int htbm)
		{
			using (DbEntities db = new DbEntities())
			{
				// Groups are split by both ssjg and zl, so one zl with two prices yields two rows.
				var value = db.t_ttgzbs.Where(t => t.htbm == htbm).Where(t => t.tmztz >= 0 || t.tmztz == -2).ToList();
				var newvalue = from d in value
							   select new
								   {
									   d.htfzb.ssjg,
									   zl = d.htfzb.fzzl
								   } into k
							   group k by new
								   {
									   k.ssjg,
									   k.zl
								   }
								   into t

								   select new
								   {
									   t.Key.zl,
									   sju = (t.Sum(e => e.ssjg) / 100).ToString("0.00")
								   };
				string valueListJson = JsonConvert.SerializeObject(newvalue);
				return valueListJson;
			}
		}
		public string GetListtjAll2(int htbm)
		{
			using (DbEntities db = new DbEntities())
			{
				// Only rows with tmztz = 0 are summed. The DataTable has one column, sjje, and
				// serializes as an array of one row object.
				string sql = "select SUM(tjzje) as sjje from t_ttgzb where htbm=" + htbm + " and tmztz=0";
				DataTable newvalue = db.DataAccessor.QueryDataTable(sql);

				string valueListJson = JsonConvert.SerializeObject(newvalue);
				return valueListJson;
			}
		}
		public List<t_ttgzb> GetList(int htbm, string ctzt)
		{
			using (DbEntities db = new DbEntities())
			{
				// An unrecognised ctzt value applies no status filter, and the full ordered list
				// is returned.
				List<t_ttgzb> value = db.t_ttgzbs.Where(t => t.htbm == htbm).OrderBy(t => t.htfzb.htfzmc).ToList();
				if (ctzt != "")
				{
					if (ctzt == "已检名单")
					{
						// The 已检名单 filter includes -2, so every row in the 待查名单 list also appears
						// here.
						value = value.Where(t => t.tmztz != 0 && t.tmztz != -1).ToList();
					}
					else if (ctzt == "未检名单")
					{
						value = value.Where(t => t.tmztz == 0 || t.tmztz == -1).ToList();
					}
					else if (ctzt == "待查名单")
					{
						value = value.Where(t => t.tmztz == -2).ToList();
					}
				}
				return value.OrderBy(t => t.htfzb.htfzmc).ToList();
			}
		}

		public string GetListAll2()
		{
			using (DbEntities db = new DbEntities())
			{
				// This query spans all contracts, returning tm and htbm for each tmztz = 0 row.
				var value = from t in db.t_ttgzbs where t.tmztz == 0 select new { t.tm, t.htbm };

				string valueListJson = JsonConvert.SerializeObject(value);
				return valueListJson;
			}
		}

		/// <summary>
		/// 获取检项
		/// </summary>
		public string getTjxm(string tm)
		{
			using (DbEntities db = new DbEntities())
			{
				var xm =
					 from t in db.t_tempdjxms
					 join p in db.t_zhxms on t.zhbm equals p.zhbm
					 select new { mc = p.zhmc, t.ksbm, t.ztz, tjzt = t.v_ztz, tjrq = t.djrq, t.tm };
				var value =
					 from t in xm
					 join p in db.t_kss on t.ksbm equals p.ksbm
					 select new { t.mc, p.ksmc, t.ztz, t.tjzt, t.tjrq, t.tm };


				// tm must parse as an integer. The two inner joins drop items whose zhbm or ksbm
				// has no match.
				var result = from t in value where t.tm == Convert.ToInt32(tm) select t;




				return JsonConvert.SerializeObject(result.ToList());
			}

		}
	}
}
