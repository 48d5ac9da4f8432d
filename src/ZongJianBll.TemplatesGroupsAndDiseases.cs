/*
 * Read-only queries for exam results, diagnosis advice templates, group bookings and disease
 * records, using the physical exam number tm, the htbm value or date ranges as keys. Each method
 * opens its own DbEntities, runs one query and disposes the context before returning. Queries
 * either send a SQL string through DataAccessor.QueryDataTable and return a DataTable, or run LINQ
 * over the entity sets and return a list or a Newtonsoft JSON string. The methods share no fields
 * and need no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;
using EAS.Data.Linq;
using EAS.Services;
using Newtonsoft.Json;
using System.Data;




namespace RENRABEX.BLL
{
    public partial class ZongJianBll : IZongJian
    {
        /// <summary>
        /// Parameter xb does not appear in the query, so only tmh affects the result.
        /// </summary>
        public DataTable GetJyjgAllByTmFromKSbm2(int tmh, int xb)//要查询所有检查科室的检验结果
        {

            using (DbEntities myContext = new DbEntities())
            {
                
                // Returns the t_tjjg results for this tm whose item belongs to any department
                // (ksbm) of a combo registered for this tm in t_tempdjxm with jclb = 1. The bz
                // column is always an empty string, and czy comes from the result row. The
                // reference limits are rounded and then cast, so for example 3.46 becomes 3.50 and
                // then 3.5.
                string collSql = "select b.czy,a.lis,a.jcxmmc,'' as bz,b.jg,a.dw,convert(numeric(18, 1), round(a.ckxx, 1)) as ckxx,convert(numeric(18, 1), round(a.cksx, 1)) as cksx" +
                                 "  from t_jcxm a,t_tjjg b where a.jcxmbm = b.xmbm and b.tm = " + tmh.ToString() +
                                 " and a.ksbm in (select ksbm from t_zhxm where zhbm in (select zhbm from t_tempdjxm where tm = " + tmh.ToString() + ") and jclb = 1)";

                // The DataTable is filled before the using block disposes the context, so callers
                // can read it afterwards.
                DataTable dt = myContext.DataAccessor.QueryDataTable(collSql);

                return dt;
            }
        }
        public DataTable GetJyjgByTmFromZhxmAll(int tmh)//常规科要查询所有的检验结果
        {
            using (DbEntities myContext = new DbEntities())
            {
                // Unlike GetJyjgAllByTmFromKSbm2, items are matched through the t_zhxmmx detail
                // rows of the registered jclb = 1 combos, not by department. So a department item
                // that is not listed in any combo is left out here.
                string collSql = "select a.lis,a.jcxmmc,b.jg,a.dw,convert(numeric(18,1),round(a.ckxx,1))as ckxx,convert(numeric(18,1),round(a.cksx,1))as cksx from t_jcxm a,t_tjjg b where a.jcxmbm = b.xmbm and b.tm = " + tmh.ToString() +
                                 " and a.jcxmbm in (  select xmbm from t_zhxmmx where zhbm in (select zhbm from t_zhxm where zhbm in (select zhbm from t_tempdjxm where tm=" + tmh.ToString() + ") and jclb=1))";
                DataTable dt = myContext.DataAccessor.QueryDataTable(collSql);

                return dt;
            }

        }


        public DataTable GetZdjymb(int tm, int ksbm, string zyzd)  //得到诊断结果对应的诊断建议模板
        {
            using (DbEntities myContext = new DbEntities())
            {

                // A null diagnosis becomes an empty string, and each single quote is doubled so
                // the text stays inside the quoted SQL literal.
                string safeZyzd = (zyzd ?? string.Empty).Replace("'", "''");
                // The WHERE conditions on t_jbtj and FamiliarDiagnose.Name drop any row where
                // those LEFT JOINs found no match, so only Advice stays optional and the template
                // description can be NULL. Callers must read the columns by their Chinese aliases.
                string collSql = "SELECT FamiliarDiagnose.Name as 诊断,Advice.Description as 建议模板描述,FamiliarDiagnose.RecheckAdvice as 复查建议,FamiliarDiagnose.MoreAdviceCheckItem as 更多建议 From  itemindexresulttemplet LEFT JOIN [FamiliarDiagnose] ON  [ItemIndexResultTemplet].FamiliarDiagnoseID=FamiliarDiagnose.ID LEFT JOIN Advice ON  ItemIndexResultTemplet.AdviceID=Advice.ID LEFT JOIN t_jbtj on ItemIndexResultTemplet.ID=t_jbtj.jbbm WHERE t_jbtj.tm=" + tm.ToString() + " and t_jbtj.fddm=" + ksbm.ToString() + " and FamiliarDiagnose.Name='" + safeZyzd + "'";
                DataTable dt = myContext.DataAccessor.QueryDataTable(collSql);
                return dt;
            }

        }

        public DataTable GetZdjymbByCt(int tm)  //得到诊断结果对应的诊断建议模板
        {
            using (DbEntities myContext = new DbEntities())
            {


                // Same columns and joins as GetZdjymb, but fddm is fixed to 132 and there is no
                // diagnosis-name filter. It therefore returns every template recorded for this tm
                // under that fddm.
                string collSql = "SELECT FamiliarDiagnose.Name as 诊断,Advice.Description as 建议模板描述,FamiliarDiagnose.RecheckAdvice as 复查建议,FamiliarDiagnose.MoreAdviceCheckItem as 更多建议 From  itemindexresulttemplet LEFT JOIN [FamiliarDiagnose] ON  [ItemIndexResultTemplet].FamiliarDiagnoseID=FamiliarDiagnose.ID LEFT JOIN Advice ON  ItemIndexResultTemplet.AdviceID=Advice.ID LEFT JOIN t_jbtj on ItemIndexResultTemplet.ID=t_jbtj.jbbm WHERE t_jbtj.tm=" + tm.ToString() + " and t_jbtj.fddm=132 ";
                DataTable dt = myContext.DataAccessor.QueryDataTable(collSql);
                return dt;
            }

        }

        public DataTable GetZdjymbByCt1(int tm,int msid)  //得到诊断结果对应的诊断建议模板
        {
            using (DbEntities myContext = new DbEntities())
            {


                // Narrows GetZdjymbByCt to the single template row whose ItemIndexResultTemplet.ID
                // equals msid.
                string collSql = "SELECT FamiliarDiagnose.Name as 诊断,Advice.Description as 建议模板描述,FamiliarDiagnose.RecheckAdvice as 复查建议,FamiliarDiagnose.MoreAdviceCheckItem as 更多建议 From  itemindexresulttemplet LEFT JOIN [FamiliarDiagnose] ON  [ItemIndexResultTemplet].FamiliarDiagnoseID=FamiliarDiagnose.ID LEFT JOIN Advice ON  ItemIndexResultTemplet.AdviceID=Advice.ID LEFT JOIN t_jbtj on ItemIndexResultTemplet.ID=t_jbtj.jbbm WHERE t_jbtj.tm=" + tm.ToString() + " and t_jbtj.fddm=132 and itemindexresulttemplet.ID=" + msid.ToString();
                DataTable dt = myContext.DataAccessor.QueryDataTable(collSql);
                return dt;
            }

        }

        public DataTable GetTkhsByTjrq(object dt1, object dt2)
        {

            using (DbEntities myContext = new DbEntities())
            {
                // Convert.ToDateTime turns a null argument into DateTime.MinValue. The dates are
                // formatted with the current culture, and BETWEEN includes both ends. The GROUP BY
                // returns each customer and contract pair once, however many bookings it has.
                string collSql = "select t_kh.khmc,t_kh.khbm,t_ht.htbm from t_ttgzb left join t_ht on t_ttgzb.htbm=t_ht.htbm left join t_kh on t_ht.khbm=t_kh.khbm where t_ttgzb.tjrq between '" + Convert.ToDateTime(dt1).ToString() + "' and '" + Convert.ToDateTime(dt2).ToString() + "'and t_ttgzb.tmztz!=0 and t_ttgzb.tmztz!=-2 group by t_kh.khmc,t_kh.khbm,t_ht.htbm";
                DataTable dt = myContext.DataAccessor.QueryDataTable(collSql);
                return dt;
            }
        }


        public DataTable GetTttgzbsByTjrq(object dt1, object dt2)
        {

            using (DbEntities myContext = new DbEntities())
            {
                // The ssjg/100 column has no alias, so callers must read it by position. Rows are
                // not grouped, so each booking in the range appears once.
                string collSql = "select t_ttgzb.htbm,t_htfzb.htfzmc,t_ttgzb.xm,t_ttgzb.xb,t_ttgzb.tjrq,t_htfzb.ssjg/100,t_ht.ywdbdm,t_kh.khlxr from t_ttgzb left " +
                                 " join t_ht on t_ttgzb.htbm=t_ht.htbm left join t_htfzb on t_ttgzb.htfzbm=t_htfzb.htfzbm left join t_kh on t_ht.khbm=t_kh.khbm where t_ttgzb.tjrq between '" + Convert.ToDateTime(dt1).ToString() + "' and '" + Convert.ToDateTime(dt2).ToString() + "' and t_ttgzb.tmztz!=0 and t_ttgzb.tmztz!=-2";
                DataTable dt = myContext.DataAccessor.QueryDataTable(collSql);
                return dt;
            }

        }

        public DataTable GetHysZdjymb(string zyzd)
        {
            //获取音视频诊断建议模板列表
            using (DbEntities myContext = new DbEntities())
            {
                string safeZyzd = (zyzd ?? string.Empty).Replace("'", "''");
                // This is a prefix match: "abc" becomes LIKE 'abc%'. An empty or null input
                // matches every row with a non-null name.
                string collSql = "select name,Description from Advice where Name like '" + safeZyzd + "%'";
                DataTable dt = myContext.DataAccessor.QueryDataTable(collSql);
                return dt;
            }
        }

        public DataTable GetFcjy(string zyzd)
        {
            //获取音视频自动带复查建议
            using (DbEntities myContext = new DbEntities())
            {
                string safeZyzd = (zyzd ?? string.Empty).Replace("'", "''");
                // Uses the same prefix rule as GetHysZdjymb, but against FamiliarDiagnose,
                // returning the follow-up and extra-check advice fields.
                string collSql = "select RecheckAdvice,MoreAdviceCheckItem from FamiliarDiagnose where Name like '" + safeZyzd + "%'";
                DataTable dt = myContext.DataAccessor.QueryDataTable(collSql);
                return dt;
            }
        }

        public string GetAllTtgzbByHtbm(int htbm)
        {
            using (DbEntities myContext = new DbEntities())
            {
                // Keeps only bookings with tmztz above 3, the same filter GetExamResultByHtbm
                // uses. The anonymous projection fixes the JSON property names to these field
                // names.
                var q = from t in myContext.t_ttgzbs
                        where t.htbm == htbm && t.tmztz>3
                        select new { t.tm, t.hyh, t.htbm, t.htfzbm, t.xm, t.xb, t.nl, t.hyzk, t.tjrq, t.tmztz, t.tjzje, t.csrq, t.tel };

                //调用Newtonsoft.Json框架，把Json格式对象转换成Json字符串，其中Entity 类型需要实现
                //空构造方法
                string jsonData = JsonConvert.SerializeObject(q.ToList());
                // ToList runs the query while the context is still open. If nothing matches, the
                // result is the JSON text "[]".
                return jsonData;
            }
        }
        public string GetAllTtgzbByHtbm2(int htbm)
        {
            using (DbEntities myContext = new DbEntities())
            {
                // Same projection as GetAllTtgzbByHtbm, but every booking under this htbm is
                // returned, whatever its tmztz.
                var q = from t in myContext.t_ttgzbs
                        where t.htbm == htbm 
                        select new { t.tm, t.hyh, t.htbm,t.htfzbm,t.xm, t.xb, t.nl, t.hyzk, t.tjrq,t.tmztz,t.tjzje,t.csrq,t.tel };
                
                //调用Newtonsoft.Json框架，把Json格式对象转换成Json字符串，其中Entity 类型需要实现
                //空构造方法
                string jsonData = JsonConvert.SerializeObject(q.ToList());
                return jsonData;
            }
        }
        public DataTable GetExamResultByHtbm(int htbm)
        {
            using (DbEntities myContext = new DbEntities())
            {
                // Returns one row per result value for each tm selected by GetAllTtgzbByHtbm, so
                // callers can join the two outputs on tm.
                string collSql = "select t_tjjg.tm,jcxmmc,t_tjjg.jg from t_tjjg,t_jcxm where t_tjjg.tm in (select tm from t_ttgzb where htbm =" + htbm.ToString() + " and tmztz > 3) and t_jcxm.jcxmbm = t_tjjg.xmbm";
                DataTable dt = myContext.DataAccessor.QueryDataTable(collSql);
                return dt;
            }
        }


        public string GetAllJiBing()
        {
            using (DbEntities myContext = new DbEntities())
            {
                // Loads the whole t_jbks set with no filter and serializes it as one JSON array.
                var q = from j in myContext.t_jbks
                        select new { j.jbmc, j.jbbm, j.zjm };

                //调用Newtonsoft.Json框架，把Json格式对象转换成Json字符串，其中Entity 类型需要实现
                //空构造方法
                string jsonData = JsonConvert.SerializeObject(q.ToList());
                return jsonData;
            }
        }

        public DataTable GetJbtj1Bytm(int tmh)
        {

            using (DbEntities myContext = new DbEntities())
            {

                // This is an inner join, so a jbbm in t_jbtj1 with no matching t_jbk row is
                // dropped.
                string collSql = "select a.jbmc,a.zjm,a.jbbm from t_jbk a,t_jbtj1 b where a.jbbm=b.jbbm and b.tm=" + tmh.ToString();
                DataTable dt = myContext.DataAccessor.QueryDataTable(collSql);
                
                return dt;
            }
        }


        //根据体检编码返回对应的疾病编码列表
        public List<int> GetJbtjListByTm(int tmh)
        {
            using (DbEntities myContext = new DbEntities())
            {
                var q = from t in myContext.t_jbtj1s
                        where t.tm == tmh
                        select t.jbbm;
 
                

                // Duplicate jbbm values are kept, and the list is empty when tmh has no rows.
                return q.ToList();
            }
        }

        //根据组合项目编码获取数据库组合项目明细表 t_zhxmmx，获取满足组合项目编码集合记录xmbm列
        public List<int> GetJcxmbmListByZhbm(int zhbm)
        {
            using (DbEntities myContext = new DbEntities())
            {
                var q = from t in myContext.t_zhxmmxs
                        where t.zhbm == zhbm
                        select t.xmbm;
                // Materializing with ToList inside the using block is required. Returning q would
                // defer the query until after the context is disposed.
                return q.ToList();
            }//使用完毕DBEntities然后回收资源
        }

        public List<t_jbk> GetJbkByJbbm(int[] arrays)
        {
            // A null array throws ArgumentNullException here. An empty array returns an empty list
            // without opening a context.
            if (arrays.Count() == 0)
                return new List<t_jbk>();
            using (DbEntities myContext = new DbEntities())
            {
                var q = from j in myContext.t_jbks
                        where arrays.Contains(j.jbbm)
                        select j;
                // Each matching t_jbk appears once, even if its code is repeated in arrays. The
                // list order follows the database, not the order of arrays.
                return q.ToList();
            }//使用完毕DBEntities然后回收资源
        }
    }
}
