/*
 * Stores raw and calculated lab instrument results and the registration records they depend on,
 * opening a fresh DbEntities context in each call. jyaddresult saves one instrument reading for a
 * sample, which it finds by barcode or by sample number. jycalcsample then loads that sample's
 * stored readings into a one-row DataTable, replaces each formula's bracketed item names with
 * their values, evaluates the text with DataTable.Compute and saves the results. hyjglrjsgs runs
 * the same expansion on rows passed in by the caller. The other methods check a sample's edit
 * state or insert, update or delete instruments, samples, formulas and instrument items, reporting
 * errors through an OperationResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EAS.Services;
using EAS.Data;
using EAS.Data.Linq;
using EAS.Data.Access;
using EAS.Loggers;
using Newtonsoft.Json;
using RENRABEX.Entities;
using RENRABEX.Data;

using System.Drawing.Imaging;
using EAS.Data.Mapping;

namespace RENRABEX.BLL
{
    public partial class JianYanBll : IJianYan
   {
        public int jyaddresult(DateTime sampledate, string yq, string sampleno, string itemno, string srcresult)
       {
           // Returns JYRES.INSERT when it creates a new row and JYRES.UPDATE when it overwrites an
           // existing one. It returns JYRES.XMERROR when the item or barcode is unknown, and also
           // when any step throws, including int.Parse on a short sampleno that is not numeric.
           using (var db = new DbEntities())
           {
               try
               {
                   // The item is looked up by channel number first and then by item code, so the
                   // instrument may send either one in itemno.
                   var jyxm = db.jy_yiqi_xms.FirstOrDefault(t => t.yq == yq && t.tdh == itemno);
                   if (jyxm == null)
                   {
                       jyxm = db.jy_yiqi_xms.FirstOrDefault(t => t.yq == yq && t.xmdm == itemno);
                       if (jyxm == null)
                           return JYRES.XMERROR;
                   }
                   var sampleBh = 0;
                   // A value longer than 10 characters is treated as a barcode and mapped to the
                   // sample number stored in jy_yhxx. Anything shorter is parsed directly, so "12"
                   // becomes sample 12.
                   if (sampleno.Length > 10)
                   {
                       jy_yhxx jytminfo =db.jy_yhxxs.FirstOrDefault(t=>t.jytm==sampleno);
                       if (jytminfo == null)
                           return JYRES.XMERROR;
                       sampleBh = jytminfo.bbh;
                   }
                   else
                   {
                       sampleBh = int.Parse(sampleno);
                   }
                   // One raw result exists per instrument, date, sample number and item code. jyrq
                   // is compared exactly with sampledate, so the time part must match as well.
                   var m = db.jy_yssjs.FirstOrDefault(t => t.yqbh == yq && t.jyrq == sampledate && t.bbh == sampleBh && t.xmbm == jyxm.xmdm);
                   if (m == null)
                   {
                       m = new jy_yssj();
                       m.bbh = sampleBh;
                       // Only a new row takes the reference range and channel from the item
                       // definition. An existing row keeps its values and gets only a new jg and
                       // jssj.
                       m.czk = jyxm.dyckz;
                       m.tdh = jyxm.tdh;
                       m.xmbm = jyxm.xmdm;
                       m.jg = srcresult;
                       m.jssj = DateTime.Now;
                       m.jyrq = sampledate;
                       m.yqbh = yq;
                       db.jy_yssjs.Insert(m);
                       return JYRES.INSERT;

                   }
                   else
                   {
                       m.jg = srcresult;
                       m.jssj = DateTime.Now;
                       db.jy_yssjs.Update(m);

                       return JYRES.UPDATE;
                   }
               }
               catch(Exception)
               {
                   // Every exception, database errors included, maps to the same XMERROR code as
                   // an unknown item.
                   return JYRES.XMERROR;
               }
           }
       }


        /// <summary>
        /// 血红蛋白数据的检验结果修改
        /// </summary>
        /// <param name="jglrList"></param>
        /// <returns></returns>
        public DataTable hyjglrjsgs(DataTable jglrList)
        {
            // The formulas come from instrument "AU680", and the values are the caller's rows,
            // matched on jcbm with zcjg as the value. Computed results are written back into
            // jglrList and the same table is returned. With no formulas, the table comes back
            // unchanged.
            using (var db = new DbEntities())
            {
                var jisuan = db.jy_yiqi_xm_calcs.Where(t=>t.yq == "AU680").ToList();
                if(jisuan.Count > 0)
                {
                    DataTable dt = new DataTable();
                    // Columns are the lis codes of the items in group 22. They are typed decimal
                    // so that Compute does numeric arithmetic. DataColumnCollection.Add throws on
                    // a duplicate column name.
                    var xmlist = db.t_zhxmmxs.Where(z => z.zhbm == 22).Join(db.t_jcxms, z => z.xmbm, p => p.jcxmbm, (z, p) => p).ToList();
                    xmlist.ForEach(
                      t =>
                      {
                          DataColumn c = new DataColumn(t.lis, typeof(decimal));
                          dt.Columns.Add(c);
                      }
                      );

                    List<jy_yssjnew> jy_yssjList = new List<jy_yssjnew>();
                    for ( int i = 0; i < jglrList.Rows.Count; i++)
                    {
                        jy_yssjnew yssjs = new jy_yssjnew();
                        // The same group query runs again for every input row. Each row whose jcbm
                        // matches an item is added to the list under that item's lis code.
                        var jcxms = db.t_zhxmmxs.Where(z => z.zhbm == 22).Join(db.t_jcxms, z => z.xmbm, p => p.jcxmbm, (z, p) => p).ToList();
                        jcxms.ForEach(
                            f =>
                            {
                                // Convert.ToInt32 throws on a non-numeric jcbm. This loop is
                                // outside any try, so the exception leaves the method.
                                if(f.jcxmbm == Convert.ToInt32(jglrList.Rows[i]["jcbm"].ToString()))
                                {
                                    yssjs.jg = jglrList.Rows[i]["zcjg"].ToString();
                                    yssjs.xmbm = f.lis;
                                    yssjs.jcxmbm = Convert.ToInt32(jglrList.Rows[i]["jcbm"].ToString());
                                    jy_yssjList.Add(yssjs);
                                }
                            }
                            );
                        
                    }

                    DataRow dr = dt.NewRow();
                    foreach (DataColumn dc in dt.Columns)
                    {
                       // Only the first entry per column is used. An item missing from the input
                       // gets 0, and so does zcjg text that does not parse, because TryParse
                       // leaves d at 0.
                       var jyssj = jy_yssjList.Where(t => t.xmbm == dc.ColumnName).FirstOrDefault();
                       if (jyssj == null)
                       {
                           dr[dc] = 0;
                       }
                       else
                       {
                           decimal d = 0;
                           decimal.TryParse(jyssj.jg, out d);
                           dr[dc] = d;
                       }
                    }
                    dt.Rows.Add(dr);
                    List<jy_yssjnew> jy_yssjList1 = new List<jy_yssjnew>();
                    // Each formula has its own try. A formula that throws, from an unknown column,
                    // no t_jcxm row for the target or a non-numeric result, is skipped and the
                    // other formulas are still computed and written back below.
                    jisuan.ForEach(
                        t =>
                        {
                            try
                            {
                                jy_yssjnew yssjs = new jy_yssjnew();
                                string sourcexm = t.jsgs;
                                string targetxm = ("");
                                // Builds the expression text. For "[A]/[B]*100" with A=5 and B=2,
                                // the prefix before '[' is copied, "A" is replaced by 5, then "/"
                                // is copied, "B" by 2, and the rest "*100" is appended, giving
                                // "5/2*100".
                                while (true)
                                {
                                    int istart = sourcexm.IndexOf("[");
                                    if (istart < 0)
                                    {
                                        targetxm += sourcexm;
                                        break;
                                    }
                                    targetxm += sourcexm.Substring(0, istart);
                                    sourcexm = sourcexm.Substring(istart + 1);
                                    istart = sourcexm.IndexOf("]");
                                    // For a '[' with no later ']', the bracket itself is dropped
                                    // and the next pass keeps the remaining text, copying it as
                                    // plain text if no further '[' follows.
                                    if (istart < 0)
                                        continue;
                                    var sc = sourcexm.Substring(0, istart);
                                    targetxm += (dt.Rows[0][sc].ToString());
                                    // When ']' is the last character nothing is left to copy, so
                                    // the loop ends here.
                                    if (istart + 1 == sourcexm.Length)
                                    {
                                        break;
                                    }
                                    else
                                        sourcexm = sourcexm.Substring(istart + 1);
                                }
                                // The target item is found by its lis code. Its jcxmbm is the key
                                // used below to match the caller's rows.
                                var jcxm = db.t_jcxms.Where(m => m.lis == t.jsxm).FirstOrDefault();
                                yssjs.xmbm = t.jsxm;
                                yssjs.jcxmbm = jcxm.jcxmbm;
                                // With the filter "1=1", Compute evaluates the expression over the
                                // single row. The result is reparsed as a double and formatted to
                                // two decimals, so 250 becomes "250.00".
                                yssjs.jg = (double.Parse(dt.Compute(targetxm, "1=1").ToString()).ToString("0.00"));
                                jy_yssjList1.Add(yssjs);
                            }
                            catch (Exception) { }
                        }
                    );
                    // Each input row whose jcbm equals a computed item's code has its zcjg
                    // replaced. If several formulas target the same item, the last one in jisuan
                    // order wins.
                    for ( int i = 0; i < jglrList.Rows.Count; i++)
                    {
                        jy_yssjList1.ForEach(
                                o =>
                                {
                                    if (jglrList.Rows[i]["jcbm"].ToString() == o.jcxmbm.ToString())
                                    {
                                        jglrList.Rows[i]["zcjg"] = o.jg;
                                    }
                                }
                            );
                    }
                }
            }

            return jglrList;
        }

        /// <summary>
        /// 进行检验项目计算
        /// </summary>
        /// <param name="yq"></param>
        /// <param name="rq"></param>
        /// <param name="sampleno"></param>
       public void jycalcsample(string yq, DateTime rq, string sampleno)
       {
           // Works out the sample number the same way jyaddresult does. An unknown barcode returns
           // with nothing calculated, while int.Parse on a non-numeric short value throws out of
           // the method.
           var isampleno = 0;
           using (var db = new DbEntities())
           {
               if (sampleno.Length > 10)
               {
                   jy_yhxx jytminfo = db.jy_yhxxs.FirstOrDefault(t => t.jytm == sampleno);
                   if (jytminfo == null)
                       return;
                   isampleno = jytminfo.bbh;
               }
               else
               {
                   isampleno = int.Parse(sampleno);
               }
               var jisuan = db.jy_yiqi_xm_calcs.Where(t => t.yq == yq).ToList();
               if (jisuan.Count > 0)
               {
                   DataTable dt = new DataTable();
                   // Columns are the instrument's item codes, the same values jyaddresult stores
                   // in xmbm, so formulas refer to items by item code.
                   var xmlist = db.jy_yiqi_xms.Where(t => t.yq == yq).ToList();
                   xmlist.ForEach(
                       t =>
                       {
                           DataColumn c = new DataColumn(t.xmdm, typeof(decimal));
                           dt.Columns.Add(c);
                       }
                       );

                   // Results calculated in this call are never added to dt. A formula that uses
                   // another calculated item therefore sees the value stored before this run, or 0
                   // if there is none.
                   List<jy_yssj> jy_yssjList = db.jy_yssjs.Where(t => t.yqbh == yq && t.jyrq == rq && t.bbh == isampleno).ToList();
                   DataRow dr = dt.NewRow();
                   foreach (DataColumn dc in dt.Columns)
                   {
                       var jyssj = jy_yssjList.Where(t => t.xmbm == dc.ColumnName).FirstOrDefault();
                       if (jyssj == null)
                       {
                           dr[dc] = 0;
                       }
                       else
                       {
                           decimal d = 0;
                           decimal.TryParse(jyssj.jg, out d);
                           dr[dc] = d;
                       }
                   }
                   dt.Rows.Add(dr);
                   Logger.Info(JsonConvert.SerializeObject(dt));
                   jisuan.ForEach(
                       t =>
                       {
                           // Each formula has its own try with an empty catch. A formula that
                           // fails is not saved, and the remaining formulas are still calculated
                           // and stored.
                           try
                           {
                               jy_yssj yssjs = new jy_yssj();
                               string sourcexm = t.jsgs;
                               string targetxm = ("");
                               while (true)
                               {
                                   int istart = sourcexm.IndexOf("[");
                                   if (istart < 0)
                                   {
                                       targetxm += sourcexm;
                                       break;
                                   }
                                   targetxm += sourcexm.Substring(0, istart);
                                   sourcexm = sourcexm.Substring(istart + 1);
                                   istart = sourcexm.IndexOf("]");
                                   if (istart < 0)
                                       continue;
                                   var sc = sourcexm.Substring(0, istart);
                                   Logger.Info(JsonConvert.SerializeObject(sc));
                                   targetxm += (dt.Rows[0][sc].ToString());
                                   if (istart + 1 == sourcexm.Length)
                                   {
                                       break;
                                   }
                                   else
                                       sourcexm = sourcexm.Substring(istart + 1);
                               }
                               Logger.Info(JsonConvert.SerializeObject(dt));
                               // Uses four decimals instead of hyjglrjsgs's two, so 250 is stored
                               // as "250.0000".
                               yssjs.jg = (double.Parse(dt.Compute(targetxm, "1=1").ToString()).ToString("f4"));
                               yssjs.yqbh = yq;
                               yssjs.xmbm = t.jsxm;
                               yssjs.tdh = t.jsxm;
                               yssjs.jssj = DateTime.Now;
                               yssjs.jyrq = rq;
                               yssjs.czk = t.dyckz;
                               yssjs.bbh = isampleno;
                               // The existing row is matched on tdh, and the new row sets both tdh
                               // and xmbm to the target item.
                               if (!db.jy_yssjs.Any(q => q.yqbh == yq && q.jyrq == rq && q.bbh == isampleno && q.tdh == t.jsxm))
                               {
                                   db.jy_yssjs.Insert(yssjs);
                               }
                               else
                               {
                                   db.jy_yssjs.Update(yssjs);
                               }
                           }
                           catch
                           {
                           }
                       }
                       );
               }
           }
       }

       /// <summary>
       /// 可编辑标志
       /// </summary>
       /// <param name="yq"></param>
       /// <param name="rq"></param>
       /// <param name="sampleno"></param>
       /// <returns></returns>
       public bool jycanmodify(string yq, DateTime rq, int sampleno)
       {
           // If no sample row exists, one is inserted with state USABLE and true is returned, so
           // this check also registers the sample. Otherwise the result is true only while the
           // state is USABLE.
           using (var db = new DbEntities())
           {
               var m = db.jy_yhxxs.Where(t => t.yqbh == yq && t.jyrq == rq && t.bbh == sampleno).FirstOrDefault();
               if (m == null)
               {
                   m = new jy_yhxx();
                   m.jyrq = rq;
                   m.yqbh = yq;
                   m.bbh = sampleno;
                   m.state = STATEUSER.USABLE;
                   db.jy_yhxxs.Insert(m);
                   return true;
               }
               if (m.state == STATEUSER.USABLE)
               {
                   return true;
               }
               return false;
           }
       }

       /// <summary>
       /// 根据条码查询是否可以编辑
       /// </summary>
       /// <param name="yq"></param>
       /// <param name="rq"></param>
       /// <param name="sampleno"></param>
       /// <returns></returns>
       public bool jycanmodifybytm(string yq, DateTime rq, string sampleno)
       {
           // Matches on barcode instead of sample number. Unlike jycanmodify, a missing row
           // returns false and nothing is inserted.
           using (var db = new DbEntities())
           {
               var m = db.jy_yhxxs.Where(t => t.yqbh == yq && t.jyrq == rq && t.jytm == sampleno).FirstOrDefault();
               if (m == null)
               {
                   return false;
               }
               if (m.state == STATEUSER.USABLE)
               {
                   return true;
               }
               return false;
           }
       }

       /// <summary>
       /// 仪器登记
       /// </summary>
       /// <returns></returns>
       public OperationResult regJYRQEntity(jy_yiqi jyyq)
       {
           // Only inserts, with no existence check. A rejected insert comes back as ERROR carrying
           // the exception message.
           var res = new OperationResult();
           using (var db = new DbEntities())
           {
               try
               {
                   db.jy_yiqis.Insert(jyyq);
               }
               catch (Exception ex)
               {
                   res.State = EXERESULT.ERROR;
                   res.Message = ex.Message;
                   return res;
               }
               res.State = EXERESULT.SUCCESS;
               res.Message = "操作成功！";
               return res;
           }
       }

       /// <summary>
       /// 仪器登记
       /// </summary>
       /// <param name="yqbm"></param>
       /// <param name="dnmc"></param>
       /// <param name="yqmc"></param>
       /// <param name="yqxh"></param>
       /// <param name="yqlb"></param>
       /// <returns></returns>
       public OperationResult regJYYQ(string yqbm,string dnmc,string yqmc,string yqxh,int yqlb)
       {
           // The install date is set to the current time, and saving is left to regJYRQEntity.
           var entity = new jy_yiqi();
           entity.yq = yqbm;
           entity.yqlb = yqlb;
           entity.yqmc = yqmc;
           entity.yqxh = yqxh;
           entity.dnname = dnmc;
           entity.azrq = DateTime.Now;
           return regJYRQEntity(entity);
       }

       /// <summary>
       /// 用户信息登记
       /// </summary>
       /// <param name="yhxx"></param>
       /// <returns></returns>
       public OperationResult regyhxx(jy_yhxx yhxx)
       {
           var res = new OperationResult();
           using (var db = new DbEntities())
           {
               // The sample save and the registration updates share one transaction. Any exception
               // rolls back all of them, including the jy_yhxx write.
               var trans = db.CreateTransaction();
               try
               {
                   // The sample is upserted on date, instrument and sample number. Other fields,
                   // such as jytm, do not decide between insert and update.
                   if (db.jy_yhxxs.Any(t=>t.jyrq == yhxx.jyrq && t.yqbh == yhxx.yqbh && t.bbh == yhxx.bbh))
                   {
                       db.jy_yhxxs.Update(yhxx);
                   }
                   else
                   {
                       db.jy_yhxxs.Insert(yhxx);
                   }
                   var sqdmxs = db.jy_sqd_mxs.Where(t => t.jytm == yhxx.jytm).ToList();
                   // First throws when the barcode has no request row, which rolls back the sample
                   // save.
                   var sqd = db.jy_sqds.Where(t => t.jytm == yhxx.jytm).First();
                   if (db.t_tempdjxms.Any(t=>t.tm==sqd.tm))
                   {
                       sqdmxs.ForEach(
                      t =>
                      {
                          // Each request detail must have a temporary registration row for the
                          // same barcode and group, or First throws and everything rolls back.
                          var tdjxm = db.t_tempdjxms.Where(p => p.tm == sqd.tm && p.zhbm == t.zhxmbm).First();
                          // Only rows with ztz still 0 are marked: the status becomes SUCCESS and
                          // the sample number is recorded. Rows already marked are left as they
                          // are.
                          if(tdjxm.ztz == 0)
                          {
                              tdjxm.ztz = EXERESULT.SUCCESS;
                              tdjxm.lissuccess = (short)yhxx.bbh;
                              db.t_tempdjxms.Update(tdjxm);
                          }
                      });
                   }
                

                   trans.Commit();
                   res.State = EXERESULT.SUCCESS;
                   res.Message = "操作成功!";
               }
               catch (Exception ex)
               {
                   trans.Rollback();
                   res.State = EXERESULT.ERROR;
                   res.Message = ex.Message;
                   return res;
               }
           }
           return res;
       }

       
       /// <summary>
       /// 删除仪器检验项目
       /// </summary>
       /// <param name="id"></param>
       /// <returns></returns>
       public OperationResult deleteJyxm(int id)
       {
           var res = new OperationResult();
           using (var db = new DbEntities())
           {
               try
               {
                   // Success is reported whenever Delete does not throw.
                   db.jy_yiqi_xms.Delete(t => t.id == id);
               }
               catch (Exception ex)
               {
                   res.State = EXERESULT.ERROR;
                   res.Message = ex.Message;
                   return res;
               }
               res.State = EXERESULT.SUCCESS;
               res.Message = "删除成功!";
               return res;
           }     
       }

       /// <summary>
       /// 计算项目操作
       /// </summary>
       /// <param name="xm"></param>
       /// <returns></returns>
       public OperationResult regyqjsxm(jy_yiqi_xm_calc xm)
       {
           var res = new OperationResult();
           using (var db = new DbEntities())
           {
               // Upserts keyed on instrument and target item. When every write goes through here,
               // each pair has one formula row, and jycalcsample stores one result per target.
               if (db.jy_yiqi_xm_calcs.Any(t => t.yq == xm.yq && t.jsxm == xm.jsxm))
               {
                   try
                   {
                       db.jy_yiqi_xm_calcs.Update(xm);
                   }
                   catch (Exception ex)
                   {
               
                       res.State = EXERESULT.ERROR;
                       res.Message = ex.Message;
                       return res;
                   }
                   res.State = EXERESULT.SUCCESS;
                   res.Message = "更新成功！";
                   return res;
               }
               else
               {
                   try
                   {
                       db.jy_yiqi_xm_calcs.Insert(xm);
                   }
                   catch (Exception ex)
                   {
                       res.State = EXERESULT.ERROR;
                       res.Message = ex.Message;
                       return res;
                   }
                   res.State = EXERESULT.SUCCESS;
                   res.Message = "添加成功！";
                   return res;
               }
               
           }

       }


       /// <summary>
       /// 仪器项目操作
       /// </summary>
       /// <param name="xm"></param>
       /// <returns></returns>
       public OperationResult regyqxm(jy_yiqi_xm xm)
       {

           var res = new OperationResult();
           using (var db = new DbEntities())
           {
               // Upserts keyed on instrument and item code. That code is what jyaddresult looks up
               // and what jycalcsample uses as column names.
               if (db.jy_yiqi_xms.Any(t => t.yq == xm.yq && t.xmdm == xm.xmdm))
               {
                   try
                   {

                       db.jy_yiqi_xms.Update(xm);
                   }
                   catch (Exception ex)
                   {

                       res.State = EXERESULT.ERROR;
                       res.Message = ex.Message;
                       return res;
                   }
                   res.State = EXERESULT.SUCCESS;
                   res.Message = "更新成功！";
                   return res;
               }
               else
               {
                   try
                   {
                       db.jy_yiqi_xms.Insert(xm);
                   }
                   catch (Exception ex)
                   {
                       res.State = EXERESULT.ERROR;
                       res.Message = ex.Message;
                       return res;
                   }
                   res.State = EXERESULT.SUCCESS;
                   res.Message = "添加成功！";
                   return res;
               }

           }
       }



    }
}
