/*
 * Read-only lookups over one database: each method opens its own DbEntities context, runs a single
 * query and returns either a JSON string built by Newtonsoft from a LINQ result or a DataTable
 * from a SQL text run through DataAccessor. Methods share no state and need no call order. Each
 * context is disposed on return. The LINQ results are materialized with ToList before
 * serialization, so the query runs while the context is still open.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using EAS.Data;
using EAS.Data.Access;
using EAS.Services;
using EAS.Data.Linq;
using RENRABEX.BLL;
using System.Web;
using RENRABEX.Entities;
using System.Data.SqlClient;
using Newtonsoft.Json;
using RENRABEX.Entities.DTO;
using EAS.Data.ORM;

namespace RENRABEX.BLL
{
    public partial class ZongJianBll : IZongJian
    {
        /// <summary>
        /// Returns null when no row with this tm exists in the chosen table; otherwise returns one
        /// dto_gzb copied from either t_ttgzbs or t_grgzbs.
        /// </summary>
        public dto_gzb getGzbByTmss(int tmh)
        {
            // The "0000000000" format pads to ten digits, so the leading digit decides the table:
            // 1000000123 gives "1000000123" and goes to t_ttgzbs, while 123 gives "0000000123" and
            // goes to t_grgzbs. A negative value gets a leading '-' and also takes the t_grgzbs
            // branch.
            var tmss = tmh.ToString("0000000000");
            using (var context = new DbEntities())
            {
                dto_gzb gzb = new dto_gzb();
                if(tmss.StartsWith("1") == true)
                {
                    var ttgzbObj = (from t in context.t_ttgzbs where t.tm == tmh select t).FirstOrDefault();
                    if (ttgzbObj == null)
                        return null;
                    // Finds the t_khs row linked through t_hts.khbm to this row's htbm. If none
                    // matches, dwObj is null and dwmc stays null through the ?. operator rather
                    // than throwing.
                    var dwObj = (from k in context.t_khs join t in context.t_hts on k.khbm equals t.khbm where t.htbm == ttgzbObj.htbm select k).FirstOrDefault();
                    gzb.xb = ttgzbObj.xb;
                    gzb.hyh = ttgzbObj.hyh;
                    gzb.sfzh = ttgzbObj.sfzh;
                    gzb.dwmc = dwObj?.khmc;
                    gzb.xm = ttgzbObj.xm;
                    gzb.nl = ttgzbObj.nl;
                    gzb.csrq = ttgzbObj.csrq;
                    gzb.tm = ttgzbObj.tm;
                    gzb.image = ttgzbObj.image;
                    gzb.tjrq = ttgzbObj.tjrq;
                }
                else
                {
                    var grgzbObj = (from t in context.t_grgzbs where t.tm == tmh select t).FirstOrDefault();
                    if (grgzbObj == null)
                        return null;
                    gzb.xb = grgzbObj.xb;
                    gzb.hyh = grgzbObj.hyh;
                    gzb.sfzh = grgzbObj.sfzh;
                    gzb.xm = grgzbObj.xm;
                    // This branch does no customer lookup; dwmc is always this fixed literal.
                    gzb.dwmc = "个人体检";
                    gzb.nl = grgzbObj.nl;
                    gzb.csrq = grgzbObj.csrq;
                    gzb.tm = grgzbObj.tm;
                    gzb.image = grgzbObj.image;
                    gzb.tjrq = grgzbObj.tjrq;
                }
                return gzb;
            }
        }

        /// <summary>
        /// Selects every t_tjjds row for tm whose zdjg contains jbmc as a substring, and serializes
        /// whole entities.
        /// </summary>
        public string GetTjjdByTmAndZdjg(int tm, string jbmc)
        {
            using (var context = new DbEntities())
            {
                var tjjds = from t in context.t_tjjds where t.tm == tm && t.zdjg.Contains(jbmc) select t;
                return JsonConvert.SerializeObject(tjjds.ToList());
            }
        }

        //获取体检项目信息
        public string GetTempdjxmByTms(int htbm)
        {
            using (var context = new DbEntities())
            {
                // Joins t_tempdjxms to t_ttgzbs on tm and keeps rows for this htbm where tmztz > 3
                // and ztz > 0. The anonymous property names become the JSON keys tm, zhbm and
                // ksbm.
                var list = (from j in context.t_tempdjxms
                            join t in context.t_ttgzbs on j.tm equals t.tm
                            where t.htbm == htbm && t.tmztz > 3 && j.ztz > 0
                            select new { tm = j.tm, zhbm = j.zhbm, ksbm = j.ksbm }).ToList();
                return JsonConvert.SerializeObject(list);
            }
        }

        //获取组合项目信息
        public string GetZhxmByZhbm(int zhbm)
        {
            using (var context = new DbEntities())
            {
                // Every t_zhxms row with this zhbm, serialized in full; an unknown code yields
                // "[]".
                var zhxms = from z in context.t_zhxms where z.zhbm == zhbm select z;
                return JsonConvert.SerializeObject(zhxms.ToList());
            }
        }

        /// <summary>
        /// The HBsAg parameter is only the xmbm value that result rows must match. Rows whose tm is
        /// not in array are skipped, and an empty array gives "[]".
        /// </summary>
        public string GetYgwxTjjgBytm(int[] array, int HBsAg)
        {
            using (var context = new DbEntities())
            {
                // jg is trimmed so padded values serialize without trailing spaces.
                var tjjgs = from g in context.t_tjjgs where array.Contains(g.tm) && g.xmbm == HBsAg select new { tm = g.tm, jg = g.jg.Trim() };
                return JsonConvert.SerializeObject(tjjgs.ToList());
            }
        }

        public string GetKsList()
        {
            using (var context = new DbEntities())
            {
                // Keeps only rows with zhuxiao equal to 0, ordered by xssx, and emits ksmc and
                // ksbm.
                var ksList = from k in context.t_kss where k.zhuxiao == 0 orderby k.xssx select new { ksmc = k.ksmc, ksbm = k.ksbm };
                return JsonConvert.SerializeObject(ksList.ToList());
            }
        }

        //获取检验单列表
        public string GetJianYiList()
        {
            using (var context = new DbEntities())
            {
                // No filter: the whole t_jymss table is loaded and serialized.
                var jyms = from j in context.t_jymss select j;
                return JsonConvert.SerializeObject(jyms.ToList());
            }
        }

        //根据科室编码获取检验单列表
        public string GetJianYiByKsbmList(Int16 ksbm)
        {
            using (var context = new DbEntities())
            {
                var jyms = from t in context.t_jymss where t.ksbm == ksbm orderby t.zyzd select t;
                return JsonConvert.SerializeObject(jyms.ToList());
            }
        }

        //根据体检总结中的疾病名称，获取异常指标疾病
        public string GetJianYiByZyzd1(string zyzd)
        {
            using (var context = new DbEntities())
            {
                // Substring match on zyzd returning full entities. The two methods below differ:
                // one matches jcjy, the other compares zyzd exactly.
                var jyms = from j in context.t_jymss where j.zyzd.Contains(zyzd) select j;
                return JsonConvert.SerializeObject(jyms.ToList());
            }
        }

        public string GetJianYiByZyzd2(string zyzd)
        {
            using (var context = new DbEntities())
            {
                // Matches jcjy as a substring and emits the jcjy value under the JSON key zyzd.
                var jyms = from j in context.t_jymss where j.jcjy.Contains(zyzd) select new { zyzd = j.jcjy};
                return JsonConvert.SerializeObject(jyms.ToList());
            }
        }

        public string GetJianYiByZyzd3(string zyzd)
        {
            using (var context = new DbEntities())
            {
                // Exact equality on zyzd, so a partial name returns "[]".
                var jyms = from j in context.t_jymss where j.zyzd == zyzd select j;
                return JsonConvert.SerializeObject(jyms.ToList());
            }
        }

        public DataTable GetJydDtByTm(int tmh)
        {
            using (var context = new DbEntities())
            {
                // tmh is an int, so only digits and an optional minus sign go into the quoted
                // literal.
                var sql = "select * from jy_sqd where tm ='" + tmh.ToString() + "'";
                var dt = context.DataAccessor.QueryDataTable(sql);
                return dt;
            }
        }

        public DataTable GetJydDtByTmFromZhxm(int tmh)
        {
            using (var context = new DbEntities())
            {
                // Returns t_zhxm rows for the combination codes registered under tm in t_tempdjxm,
                // limited to jclb = 1.
                var sql = "select * from t_zhxm where zhbm in (select zhbm from t_tempdjxm where tm=" + tmh.ToString() + ") and jclb=1";
                var dt = context.DataAccessor.QueryDataTable(sql);
                return dt;
            }
        }

        public DataTable GetJydDtByTmFromKSbm(int tmh)
        {
            using (var context = new DbEntities())
            {
                // Goes through two nested subqueries: tm to zhbm in t_tempdjxm, then zhbm with
                // jclb = 1 to ksbm in t_zhxm, then those t_ks rows.
                var sql = "select * from t_ks where ksbm in (select ksbm from t_zhxm where zhbm in (select zhbm from t_tempdjxm where tm = "+tmh.ToString()+") and jclb = 1)";
                var dt = context.DataAccessor.QueryDataTable(sql);
                return dt;
            }
        }

        public DataTable GetJydDtFromKSbm2(int ksbm)
        {
            using (var context = new DbEntities())
            {
                var sql = "select * from t_ks where ksbm=" + ksbm.ToString();
                var dt = context.DataAccessor.QueryDataTable(sql);
                return dt;
            }
        }

        public DataTable GetJyjgByTm1(int tmh)
        {
            using (var context = new DbEntities())
            {
                // Returns result rows for every jytm attached to tm in jy_sqd, so one tm can yield
                // rows from several jytm values.
                var sql = "select * from jy_sqd_jg where jytm in (select jytm from jy_sqd where tm="+tmh.ToString()+")";
                var dt = context.DataAccessor.QueryDataTable(sql);
                return dt;
            }
        }

        public DataTable GetJyjgByTm(string jytm)
        {
            using (var context = new DbEntities())
            {
                // A null jytm becomes an empty string, and single quotes are doubled before the
                // value goes into the literal: O'1 becomes 'O''1'.
                var sql = "select * from jy_sqd_jg where jytm ='"+(jytm ?? string.Empty).Replace("'", "''")+"'";
                var dt = context.DataAccessor.QueryDataTable(sql);
                return dt;
            }
        }

        public DataTable GetJyjgByTmFromZhxm(int tmh, string zhbm)
        {
            using (var context = new DbEntities())
            {
                // Pairs t_jcxm definitions with t_tjjg results for tm, limited to items listed
                // under zhbm in t_zhxmmx. int.Parse throws on a null, non-numeric or out-of-range
                // zhbm. Reference bounds are rounded to one decimal and cast to numeric(18,1),
                // e.g. 12.34 becomes 12.3.
                var sql = "select a.lis,a.jcxmmc,b.jg,a.dw,convert(numeric(18,1),round(a.ckxx,1))as ckxx,convert(numeric(18,1),round(a.cksx,1))as cksx from t_jcxm a,t_tjjg b where a.jcxmbm = b.xmbm and b.tm = "+tmh.ToString()+" and a.jcxmbm in (  select xmbm from t_zhxmmx where zhbm = "+int.Parse(zhbm)+")";
                var dt = context.DataAccessor.QueryDataTable(sql);
                return dt;
            }
        }

        public DataTable GetJyjgByTmFromKSbm(int tmh, string ksbm)
        {
            using (var context = new DbEntities())
            {
                // Same columns as the method above, but items are chosen by their own ksbm instead
                // of by combination; int.Parse throws on invalid ksbm.
                var sql = "select a.lis,a.jcxmmc,b.jg,a.dw,convert(numeric(18, 1), round(a.ckxx, 1)) as ckxx,convert(numeric(18, 1), round(a.cksx, 1)) as cksx from t_jcxm a,t_tjjg b where a.jcxmbm = b.xmbm and b.tm = " + tmh.ToString() + " and a.ksbm =" + int.Parse(ksbm);
                var dt = context.DataAccessor.QueryDataTable(sql);
                return dt;
            }
        }

        public DataTable GetJyjgByTmFromKSbm2(int tmh, string ksbm, int xb)
        {
            using (var context = new DbEntities())
            {
                // xb == 0 reads ckxx/cksx; any other value reads ckxx1/cksx1. Both branches round
                // to three decimals, add czy and an empty bz column, and keep the output column
                // names ckxx and cksx.
                if (xb == 0)
                {
                    var sql = "select b.czy,a.lis,a.jcxmmc,'' as bz,b.jg,a.dw,convert(numeric(18, 3), round(a.ckxx, 3)) as ckxx,convert(numeric(18, 3), round(a.cksx, 3)) as cksx from t_jcxm a,t_tjjg b where a.jcxmbm = b.xmbm and b.tm = " + tmh.ToString() + " and a.ksbm =" + int.Parse(ksbm);
                    var dt = context.DataAccessor.QueryDataTable(sql);
                    return dt;
                }
                else
                {
                    var sql = "select b.czy,a.lis,a.jcxmmc,'' as bz,b.jg,a.dw,convert(numeric(18, 3), round(a.ckxx1, 3)) as ckxx,convert(numeric(18, 3), round(a.cksx1, 3)) as cksx from t_jcxm a,t_tjjg b where a.jcxmbm = b.xmbm and b.tm = " + tmh.ToString() + " and a.ksbm =" + int.Parse(ksbm);
                    var dt = context.DataAccessor.QueryDataTable(sql);
                    return dt;
                }
            }
        }

        public DataTable GetJyjgByTmFromKSbm3(int tmh, string ksbm, int xb)
        {
            using (var context = new DbEntities())
            {
                // Same branching on xb as GetJyjgByTmFromKSbm2, but the bounds are rounded and
                // cast to one decimal instead of three.
                if (xb == 0)
                {
                    var sql = "select b.czy,a.lis,a.jcxmmc,'' as bz,b.jg,a.dw,convert(numeric(18, 1), round(a.ckxx, 1)) as ckxx,convert(numeric(18, 1), round(a.cksx, 1)) as cksx from t_jcxm a,t_tjjg b where a.jcxmbm = b.xmbm and b.tm = " + tmh.ToString() + " and a.ksbm =" + int.Parse(ksbm);

                    var dt = context.DataAccessor.QueryDataTable(sql);
                    return dt;
                }
                else
                {
                    var sql = "select b.czy,a.lis,a.jcxmmc,'' as bz,b.jg,a.dw,convert(numeric(18, 1), round(a.ckxx1, 1)) as ckxx,convert(numeric(18, 1), round(a.cksx1, 1)) as cksx from t_jcxm a,t_tjjg b where a.jcxmbm = b.xmbm and b.tm = " + tmh.ToString() + " and a.ksbm ="+int.Parse(ksbm);

                    var dt = context.DataAccessor.QueryDataTable(sql);
                    return dt;
                }
            }
        }

        public DataTable GetJyjgAllByTmFromKSbm(int tmh)
        {
            using (var context = new DbEntities())
            {
                // Like GetJyjgByTmFromKSbm, but without a ksbm argument: departments are taken
                // from every zhbm registered under tm in t_tempdjxm with jclb = 1, and tmh is
                // embedded twice. Only ckxx/cksx are used, with no xb choice and no czy column.
                var sql = "select a.lis,a.jcxmmc,'' as bz,b.jg,a.dw,convert(numeric(18, 1), round(a.ckxx, 1)) as ckxx,convert(numeric(18, 1), round(a.cksx, 1)) as cksx  from t_jcxm a,t_tjjg b where a.jcxmbm = b.xmbm and b.tm = " + tmh.ToString() + " and a.ksbm in (select ksbm from t_zhxm where zhbm in (select zhbm from t_tempdjxm where tm = " + tmh.ToString() + ") and jclb = 1)";
                var dt = context.DataAccessor.QueryDataTable(sql);
                return dt;
            }
        }
    }
}
