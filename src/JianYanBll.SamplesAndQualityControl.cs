/*
 * Implements the sample-information and quality-control operations of JianYanBll. Each method
 * opens its own DbEntities context and returns one of three things: an OperationResult (State 0
 * error or refusal, 1 success, 2 duplicate batch), a JSON string or a DataTable. Quality-control
 * data is layered: a QC_Object identified by QCOID and a unique pch, then per-instrument QC_Items
 * under it, then QC_Value rows per item and date. New keys come from BasicBll.GetMax.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS;
using RENRABEX.Entities;
using RENRABEX.Data;
using System.Data;
using System.Web;
using EAS.Data;
using EAS.Data.Linq;
using EAS.Data.ORM;
using EAS.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
namespace RENRABEX.BLL
{
    public partial class JianYanBll : IJianYan
    {

		#region 以同条码为单位，删除所有已获得的信息。
		/// <summary>
		/// Refuses deletion when jy_yssjs already holds rows for the same instrument, sample number
		/// and day; otherwise deletes the matching jy_yhxxs rows.
		/// </summary>
		public OperationResult delyhxx(string yqbm, DateTime jyrq, string bbh)
		{
			var result = new OperationResult();
			using (var db = new DbEntities())
			{
				var bbh1 = 0;
				// Non-numeric bbh leaves bbh1 at 0, so both the check and the delete then target
				// sample number 0 (for example "12a" becomes 0).
				int.TryParse(bbh, out bbh1);
				// Using jyrq.Date drops any time of day, so only rows stored at midnight of that
				// day match.
				if (db.jy_yssjs.Any(t => t.yqbh == yqbm && t.bbh == bbh1 && t.jyrq == jyrq.Date))
				{
					result.State = 0;
					result.Message = "你选的条码已经有回传信息不能删除!";
					return result;
				}
				// Success is reported even when no row matched.
				db.jy_yhxxs.Delete(t => t.yqbh == yqbm && t.bbh == bbh1 && t.jyrq == jyrq.Date);
				result.State = 1;
				result.Message = "删除成功!";
			}
			return result;
		}
		#endregion

		#region 根据检验日期和仪器编号获取条码号对应的病人信息
		/// <summary>
		/// 根据检验日期和仪器编号获取条码号对应的病人信息
		/// </summary>
		/// <param name="jyrq">检验日期</param>
		/// <param name="yqbh">仪器编号</param>
		/// <returns>条码号以及对应的项目</returns>
		public string getyiqijyxm(DateTime jyrq, string yqbh)
		{
			using (var db = new DbEntities())
			{
				// Here jyrq is compared exactly, without stripping the time. The inner join yields
				// one entry per jy_sqd_mx row, so a sample without detail rows is left out.
				var rows = db.jy_yhxxs.Where(t => t.yqbh == yqbh && t.jyrq == jyrq).Join(db.jy_sqd_mxs, 
                   t => t.jytm, p => p.jytm, (t, p) => new{t.bbh,p.zhxmbm,p.zhxmmc});
				return JsonConvert.SerializeObject(rows.ToList());
			}
		}
		#endregion

       

		#region 获取科室的超选情况统计
		/// <summary>
		/// 获取科室的超选情况统计
		/// </summary>
		/// <param name="cxrq">查询的日期。</param>
		/// <returns>科室的超选情况统计Json</returns>
		public string getCXTJ(DateTime cxrq)
		{
			using (var db=new DbEntities()){
			    // The two halves read t_ttgzb and t_grgzb, and union all keeps duplicates. A row
			    // qualifies if tjrq or cxsj lies strictly between the day's and the next day's
			    // 'yyyy-MM-dd' strings, so a value exactly at midnight of cxrq is excluded. The
			    // left joins give ygxm '' when no operator is found.
			    var sql = @"select tt.tm as tm ,tt.xm as xm ,sqd.jytm as jytm,xm.zhxmmc as zhxmmc ,sqd.cxsj as cxsj,isnull(yg.xm,'') as ygxm from t_ttgzb tt
inner join jy_sqd sqd on tt.tm=sqd.tm
inner join jy_sqd_mx xm on sqd.jytm=xm.jytm
left join t_czygl czy on czy.czym=sqd.cxyy
left join t_ygzd yg on czy.ygbm=yg.bm
where (tt.tjrq>'" + cxrq.ToString("yyyy-MM-dd") + "' and tt.tjrq<'" + cxrq.AddDays(1).ToString("yyyy-MM-dd") + @"')
or
(sqd.cxsj>'" + cxrq.ToString("yyyy-MM-dd") + "' and sqd.cxsj<'" + cxrq.AddDays(1).ToString("yyyy-MM-dd") + @"')

union all
select tt.tm as tm ,tt.xm as xm ,sqd.jytm as jytm,xm.zhxmmc as zhxmmc ,sqd.cxsj as cxsj,isnull(yg.xm,'') as ygxm from t_grgzb tt
inner join jy_sqd sqd on tt.tm=sqd.tm
inner join jy_sqd_mx xm on sqd.jytm=xm.jytm
left join t_czygl czy on czy.czym=sqd.cxyy
left join t_ygzd yg on czy.ygbm=yg.bm
where (tt.tjrq>'" + cxrq.ToString("yyyy-MM-dd") + "' and tt.tjrq<'" + cxrq.AddDays(1).ToString("yyyy-MM-dd") + @"')
or
(sqd.cxsj>'" + cxrq.ToString("yyyy-MM-dd") + "' and sqd.cxsj<'" + cxrq.AddDays(1).ToString("yyyy-MM-dd") + @"')
";
				var ds = db.DataAccessor.QueryDataSet(sql);
				// Only the first result table is serialized.
				return JsonConvert.SerializeObject(ds.Tables[0]);
			}
		}
		#endregion

		#region 读取质控值，在质控数据录入时调用。
		public DataTable hqqcvalues(string strrq, string endrq, QC_Items qcitems)
		{
			using (var db = new DbEntities())
			{
				
				// xmbm and QCOID are appended unquoted as numbers, while the text values pass
				// through SqlText. DataValue is compared as text, so the bounds only work if the
				// strings sort chronologically.
				string sql = "select * from QC_Value where xmbm="+qcitems.xmbm+" and QCOID="+qcitems.QCOID+" and yqbh='"+SqlText(qcitems.yqbh)+"' " +
				             "and DataValue between '" + SqlText(strrq) + "' and '" + SqlText(endrq) + "'";
				var ds = db.DataAccessor.QueryDataSet(sql);
				return ds.Tables[0];
			}
		}

		private static string SqlText(string value)
		{
			// Doubles single quotes, so O'Neil becomes O''Neil; null is returned unchanged.
			return value == null ? null : value.Replace("'", "''");
		}
		#endregion	
#region 质控有关功能
		/// <summary>
		/// A QCOID of 0 means insert: a duplicate pch gives State 2, otherwise a new id is taken
		/// from GetMax. Any other QCOID updates the object. On success, Message carries the saved
		/// object as JSON, including the new id.
		/// </summary>
		public OperationResult qcobject(QC_Object qco)
		{
			var result = new OperationResult();

			using (var db = new DbEntities())
			{
				try
				{
					if (qco.QCOID == 0)
					{
						// The pch uniqueness check runs only on insert, not on update.
						var existing = db.QC_Objects.FirstOrDefault(t => t.pch == qco.pch);
						if (existing != null)
						{
							result.State = 2;
							result.Message = "批次号不能重复！";
							return result;
						}
						qco.QCOID = new BasicBll().GetMax(qco.DbTableName, 1);
						db.QC_Objects.Insert(qco);
					}
					else
					{
						db.QC_Objects.Update(qco);
					}
				}
				catch (Exception ex)
				{
					result.State = 0;
					result.Message = ex.Message;
					return result;
				}

				result.State = 1;
				result.Message = JsonConvert.SerializeObject(qco);
			}
			return result;
		}

		public List<QC_Object> getQCObject(string yqbh)
		{
			using (var db = new DbEntities())
			{
				return db.QC_Objects.Where(t=>t.yqbh==yqbh).OrderBy(t=>t.QCOID).ToList();
			}
		}
		/// <summary>
		/// On the first request for an instrument and object, seeds one QC_Items row per
		/// jy_yiqi_xms row (qybj 0, empty targets) and then reloads. If the instrument has no
		/// items, an empty list is returned and seeding is tried again next time.
		/// </summary>
		public List<QC_Items> hqqcItems(string yqbh, int qcoid)
		{
			using (var db = new DbEntities())
			{
				var qi = db.QC_Itemss.Where(t => t.yqbh == yqbh && t.QCOID == qcoid).FirstOrDefault();
				if (qi == null)
				{
					var yqxms = db.jy_yiqi_xms.Where(t => t.yq == yqbh).ToList();
					yqxms.ForEach(t =>
						{
							var item = new QC_Items();
							// Each seeded item takes its own key from GetMax inside the loop.
							item.xmbm = new BasicBll().GetMax(item.DbTableName, 1);
							item.yqbh = yqbh;
							item.QCOID = qcoid;
							item.xmmc = t.xmmc;
							item.ywmc = t.xmdm;
							item.qybj = 0;
							item.bzVar = "";
							item.sdVar = "";
							item.jsbzVar = "";
							item.jssdVar = "";
							db.QC_Itemss.Insert(item);
						});
					return db.QC_Itemss.Where(t => t.yqbh == yqbh && t.QCOID == qcoid).ToList();
				}
				else
				{
					return db.QC_Itemss.Where(t => t.yqbh == yqbh && t.QCOID == qcoid).ToList();
				}
			}
		}
		/// <summary>
		/// Archives a copy of the object in QC_DELObjects with the deletion time and operator, then
		/// deletes the original; its items and values are left in place. If the delete throws after
		/// the insert, the archive row stays.
		/// </summary>
		public OperationResult deleteQCObject(QC_Object qco,string czy)
		{
			var result = new OperationResult();
			using (var db = new DbEntities())
			{
				try
				{
					
					var del = new  QC_DELObject();
					del.QCOID = qco.QCOID;
					del.yqbh = qco.yqbh;
					del.qybj = qco.qybj;
					del.pch = qco.pch;
					del.sccj = qco.sccj;
					del.ndName = qco.ndName;
					del.jyff = qco.jyff;
					del.hxsj = qco.hxsj;
					del.bz = qco.bz;
					del.strrq = qco.strrq;
					del.endrq = qco.endrq;
					del.delrq = DateTime.Now;
					del.delczy = czy;
					db.QC_DELObjects.Insert(del);
					db.QC_Objects.Delete(t => t.QCOID == qco.QCOID);
				}
				catch (Exception ex)
				{
					result.State = 0;
					result.Message = ex.Message;
					return result;
				}

				
				result.State = 1;
				result.Message = "删除成功！";
			}
			return result;
		}
		/// <summary>
		/// Does nothing when no item matches; only qybj, bzVar and sdVar are changed.
		/// </summary>
		public void qcItemUpdate(int xmbm, string yq,int qcoid, int qybj, string bzVar, string sdVar)
		{
			using (var db = new DbEntities())
			{
				var dl = db.QC_Itemss.Where(t => t.xmbm == xmbm && t.yqbh == yq && t.QCOID==qcoid).FirstOrDefault();
				if (dl == null)
				{
					return;
				}
				dl.qybj = qybj;
				dl.bzVar = bzVar;
				dl.sdVar = sdVar;
				db.QC_Itemss.Update(dl);
			}

		}
		public void qcValueUpdate(int id,string jg,double SD)
		{
			using (var db = new DbEntities())
			{
				var dl = db.QC_Values.Where(t => t.id == id).FirstOrDefault();
				if (dl == null)
				{
					return;
				}
				// Stores the result with four decimals, so "3.2" becomes "3.2000". Non-numeric
				// text throws here, and there is no catch.
				dl.jg = Convert.ToDouble(jg).ToString("F4");
				// SD is narrowed to float precision.
				dl.SD = (float)SD;
				db.QC_Values.Update(dl);
			}

		}

		/// <summary>
		/// Creates an empty result slot: jg is "", the computed fields are zero, the targets are
		/// copied from the item and ndName from its object ("" if the object is missing).
		/// </summary>
		public OperationResult insertQcValue(string rq, string time,QC_Items qcitems)
		{
			var result = new OperationResult();

			using (var db = new DbEntities())
			{
				try
				{
					var qc = new QC_Value();
					qc.xmbm = qcitems.xmbm;
					qc.DataValue = rq;
					qc.TimeValue = time;
					qc.QCOID = qcitems.QCOID;
					qc.yqbh = qcitems.yqbh;
					qc.jg = "";
					var qco = db.QC_Objects.Where(t => t.QCOID == qcitems.QCOID).FirstOrDefault();
					if (qco != null)
					{
						qc.ndName = qco.ndName;
					}
					else
					{
						qc.ndName = "";
					}
					qc.bzVar = qcitems.bzVar;
					qc.sdVar = qcitems.sdVar;
					qc.jsbzVar = 0;
					qc.jssdVar = 0;
					qc.QCRID = 0;
					qc.SD = 0;
					qc.id = new BasicBll().GetMax(qc.DbTableName, 1);
					db.QC_Values.Insert(qc);
				}
				catch (Exception ex)
				{
					result.State = 0;
					result.Message = ex.Message;
					return result;
				}

				result.State = 1;
				result.Message = "添加成功！";
			}
			return result;

		}
		/// <summary>
		/// Reports State 1 even if no row had this id.
		/// </summary>
		public OperationResult deleteQcvalue(int id)
		{
			var result = new OperationResult();
			using (var db = new DbEntities())
			{
				try
				{
					db.QC_Values.Delete(t => t.id == id);
				}
				catch (Exception ex)
				{
					result.State = 0;
					result.Message = ex.Message;
					return result;
				}

				result.State = 1;
				result.Message = "删除成功！";
			}
			return result;
		}
#endregion

        #region 获取某条码的某一仪器号处理的信息
        /// <summary>
        /// 获取某条码的某一仪器的处理情况。在手工添加仪器标本检验信息时需要用。
        /// </summary>
        /// <param name="bbh">条码号</param>
        /// <param name="querytime">检验日期</param>
        /// <param name="yqbm">仪器编号</param>
        /// <returns>信息</returns>
        public jy_yhxx getjyyhxxbybbh(int bbh, string querytime, string yqbm)
        {
            using (var db = new DbEntities())
            {
                // An unparsable querytime throws FormatException. The exact equality means any
                // time part must match the stored jyrq.
                var date = DateTime.Parse(querytime);
                return db.jy_yhxxs.Where(t => t.yqbh == yqbm && t.bbh == bbh && t.jyrq == date).FirstOrDefault();
            }
        }
        #endregion



    }
}
