/*
 * Implements the Its_dd order service. It reads ts_dd orders by status, customer name, customer
 * code or order code, and drives each order through the numeric states in ddzt. xssh and notxssh
 * record the first review and set ddzt to 2. cwsh and notcwsh record the second review and set
 * ddzt to 3. scht copies an order at 3 with cwshtg 1 into contract tables and sets ddzt to 4. Each
 * method opens and disposes its own DbEntities, so calls share no state, and only scht wraps its
 * writes in a transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS;
using EAS.Data.ORM;
using EAS.Data;
using EAS.Data.Linq;
using EAS.Services;
using RENRABEX.Data;
using RENRABEX.Entities;
namespace RENRABEX.BLL
{
    /// <summary>
    /// Registered as the service object behind Its_dd; the class has no fields, so one instance can
    /// serve any number of calls without carrying data between them.
    /// </summary>
    [ServiceObject("体检部位维护"), ServiceBind(typeof(Its_dd))]
    public class ts_ddBll :Its_dd
    {
      /// <summary>
      /// Matches orders at ddzt 1 whose customer, reached through the khbianma navigation, has a
      /// name containing p; ToList runs inside the using block because the query must execute
      /// before the context is disposed.
      /// </summary>
      public List<ts_dd>  Getwshdd(string p)
      { 
          using (var db=new DbEntities())
          {
              var wsh1=from t in db.ts_dds where t.ddzt == 1 && t.khbianma.khmc.Contains(p) select t;
              return wsh1.ToList();
          
          }
      }
      /// <summary>
      /// Same state filter as Getwshdd, with no customer-name condition.
      /// </summary>
      public List<ts_dd> Getwshdd2(string p)
      {
          using (var db = new DbEntities())
          {
              var wsh1 = from t in db.ts_dds where t.ddzt == 1  select t;
              return wsh1.ToList();
              
          }
      }
      /// <summary>
      /// Lists orders waiting for the second review: exactly the ddzt 2 and xsshtg 1 combination
      /// that xssh writes, while notxssh writes xsshtg 0 and so keeps an order out of this list.
      /// </summary>
      public List<ts_dd> Getcwsh()
      {
          using (var db = new DbEntities())
          {
              var cwsh1 = from t in db.ts_dds where t.ddzt == 2 && t.xsshtg == 1 select t;
              return cwsh1.ToList();

          }
      }
      /// <summary>
      /// Sets ddzt to 2 and records a passed first review for order ddbm whatever its current
      /// state; when no row matches, only the message is filled and State keeps the value the new
      /// OperationResult started with.
      /// </summary>
      public OperationResult xssh(int ddbm, string xsshczy)
      {
          var result = new OperationResult();
     
          using (var _context = new DbEntities())
          {

              var wsh = from a in _context.ts_dds where a.ddbm == ddbm select a;
              if (wsh.Any())
              {
                  // ddbm is treated as unique; if several rows matched, only the first would be
                  // changed.
                  var model = wsh.ToList()[0];
                  model.ddzt = 2;
                  model.xsshczy = xsshczy;
                  model.xsshtg = 1;
                  model.xsshyj = "通过";
                  _context.ts_dds.OrmAccessor.Update(model);
                  result.State = 1;
                  result.Message = "该订单审核结果：通过!";
              }
              else
              {
                  result.Message = "合同不存在！";
              }
              return result;
          }
      } 
      /// <summary>
      /// Same lookup as xssh but records a failed first review; it also writes cwshtg 0, so scht,
      /// which needs cwshtg 1, refuses the order unless cwsh is called on it later.
      /// </summary>
      public OperationResult notxssh(int ddbm, string xsshczy)
      {  
          var result=new OperationResult();
          using (var _context=new DbEntities())
          {
              var wsh=from a in _context.ts_dds where a.ddbm==ddbm select a;
              if(wsh.Any())
              {
                 var model=wsh.ToList()[0];
                 model.ddzt=2;
                 model.xsshczy=xsshczy;
                 model.xsshtg=0;
                 model.cwshtg=0;
                 model.xsshyj="不通过";
                 _context.ts_dds.OrmAccessor.Update(model);
                 result.State=1;
                result.Message="该订单审核结果：不通过!";
              }
              else
              {
                  result.Message="合同不存在！";
              }
              return result;
          }
      }

      /// <summary>
      /// Filters on a substring of the customer name only.
      /// </summary>
      public List<ts_dd> GetList(string param, string tj)
      {
          using (var db = new DbEntities())
          {
              var orders = from t in db.ts_dds where t.khbianma.khmc.Contains(param) select t;
              return orders.ToList();
          }
      }




      /// <summary>
      /// Sets ddzt to 3 and cwshtg to 1, the exact pair scht looks for; it does not read xsshtg, so
      /// the first review result is not checked here.
      /// </summary>
      public OperationResult cwsh(int ddbm, string cwshczy)
      {
          var result = new OperationResult();

          using (var _context = new DbEntities())
          {

              var wsh = from a in _context.ts_dds where a.ddbm == ddbm select a;
              if (wsh.Any())
              {
                  var model = wsh.ToList()[0];
                  model.ddzt = 3;
                  model.cwshczy = cwshczy;
                  model.cwshtg = 1;
                  model.cwshyj = "通过";
                  _context.ts_dds.OrmAccessor.Update(model);
                  result.State = 1;
                  result.Message = "该订单审核结果：通过!";
              }
              else
              {
                  result.Message = "合同不存在！";
              }
              return result;
          }
      }
      /// <summary>
      /// Sets ddzt to 3 like cwsh but cwshtg to 0, so a later scht on this order returns its
      /// not-approved message.
      /// </summary>
      public OperationResult notcwsh(int ddbm, string cwshczy)
      {
          var result=new OperationResult();
          using (var _context=new DbEntities())
          {
              var wsh=from a in _context.ts_dds where a.ddbm==ddbm select a;
              if(wsh.Any())
              {
                 var model=wsh.ToList()[0];
                 model.ddzt=3;
                 model.cwshczy=cwshczy;
                 model.cwshtg=0;
                 model.cwshyj="不通过";
                 _context.ts_dds.OrmAccessor.Update(model);
                 result.State=1;
                result.Message="该订单审核结果：不通过!";
              }
              else
              {
                  result.Message="合同不存在！";
              }
              return result;
          }
      }
      /// <summary>
      /// Builds or refreshes the t_kh customer from ts_kh and its first ts_khlxr contact. Then, if
      /// order ddbm is at ddzt 3 with cwshtg 1, it writes a t_ht contract, one t_htfzb per order
      /// group and one t_htxmb per group item, and commits. The customer write happens before the
      /// approval check, so an unapproved order returns without reaching Commit.
      /// </summary>
      public OperationResult scht(int ddbm,int khbm)
      {
       var result=new OperationResult();
        using (var _context=new DbEntities())
        {
            try
            {
            using(var dbtransaction=_context.CreateTransaction())
            {
                var tyhdx=from t in _context.t_khs where t.khbm==khbm select t;
                var modeltyh=new t_kh();
                // First is used for both the ts_kh row and the contact, so a customer code with no
                // source row or no contact raises an exception that the catch reports with State
                // 2.
                var modelyhd=_context.ts_khs.Where(t=>t.khbm==khbm).First();
                if(!tyhdx.Any())
                {
                  
                  modeltyh.khbm=modelyhd.khbm;
                  modeltyh.khdz=modelyhd.khdz;
                  modeltyh.khgddh=modelyhd.khdh;
                  var model= _context.ts_khlxrs.Where(t=>t.khbm==modeltyh.khbm).First();
                  modeltyh.khlxr=model.xm;
                  modeltyh.khmc=modelyhd.khmc;
                  modeltyh.fddm=modelyhd.fddm;
                  modeltyh.zjm=modelyhd.zjm;
                  _context.t_khs.Insert(modeltyh);
                }
                else
                {
                  // For an existing customer a new t_kh object, not the loaded row, is filled and
                  // passed to Update; unlike the insert branch it also copies khzy into khyb.
                  modeltyh.khbm=modelyhd.khbm;
                  modeltyh.khdz=modelyhd.khdz;
                  modeltyh.khgddh=modelyhd.khdh;
                  modeltyh.khyb=modelyhd.khzy;
                  var model= _context.ts_khlxrs.Where(t=>t.khbm==modeltyh.khbm).First();
                  modeltyh.khlxr=model.xm;
                  modeltyh.khmc=modelyhd.khmc;
                  modeltyh.fddm=modelyhd.fddm;
                  modeltyh.zjm=modelyhd.zjm;
                  _context.t_khs.Update(modeltyh);
                }
                // Requiring ddzt 3 makes the call one-shot: after it sets ddzt to 4 below, a
                // second scht on the same order falls to the not-approved branch.
                var approvedOrders=from t in _context.ts_dds where t.ddbm==ddbm&&t.ddzt==3&&t.cwshtg==1 select t;
                if(approvedOrders.Any())
                {
                   var model=approvedOrders.First();
                        var contract=new t_ht();
                        // The contract code reuses the order code, which is how the t_hts
                        // existence check here and Updatedd find the contract again.
                        contract.htbm=model.ddbm;
                        contract.khbm=model.khbm;
                        contract.nd=model.nd;
                        contract.htbj=model.ddbj;
                        contract.yjtjrs=model.yjtjrs;
                        contract.htqsrq=model.qsrq;
                        contract.htjzrq=model.jzrq;
                        contract.khhtlxr="未通过";
                        contract.khlxrdh=model.khbianma.khdh;
                        contract.ywdbdm=model.xsczymc.yonggong.xm;
                        contract.htzt=1;
                        contract.fddm=model.fddm;
                        model.ddzt=4;
                        _context.ts_dds.Update(model);
                        // Updates the contract when one already has this code, otherwise inserts
                        // it, so calling again refreshes rather than duplicates.
                        var hw=from t in _context.t_hts where t.htbm==ddbm select t;
                        if(hw.Any())
                        {
                           _context.t_hts.Update(contract);
                        }
                        else
                        {
                           _context.t_hts.Insert(contract);  
                        }
                        
                        var mfz=from t in _context.ts_ddfzbs where t.ddbm==ddbm select t;
                        if(mfz.Any())
                        {
                           var mfz1=mfz.ToList();
                           foreach (var t in mfz1)
                            {
                              var contractGroup=new t_htfzb();
                              // Each order group code becomes the contract group code, so the
                              // t_htfzbs existence check can match on ddfzbm directly.
                              contractGroup.htfzbm=t.ddfzbm;
                              contractGroup.htbm=t.ddbm;
                              contractGroup.htfzmc=t.ddfzmc;
                              contractGroup.xb=t.xb;
                              contractGroup.nlsx=t.nlsx;
                              contractGroup.nlxx=t.nlxx;
                              contractGroup.hyzk=t.hyzk;
                              contractGroup.sfzj=t.sfzj;
                              contractGroup.gzfbj=t.gzfbj;
                              contractGroup.jxgzfbj=t.jxgzfbj;
                              contractGroup.tcbm=t.tcbm;
                              contractGroup.jjx=t.jjx;
                              contractGroup.fzjg=t.fzjg;
                              contractGroup.ssjg=t.ssjg;
                              contractGroup.fzzl=t.fzzl;
                              contractGroup.jxzl=t.jxzl;
                              contractGroup.tjlb=t.tjlb;
                              contractGroup.mm=t.mm;
                              contractGroup.qbfs=t.qbfs;
                              // The source group's fzzl is changed to 1 and saved back, while the
                              // contract group keeps the value copied just above.
                              t.fzzl=1;
                              var gf=from r in _context.t_htfzbs where r.htfzbm==t.ddfzbm select r;
                              if(gf.Any())
                               {
                                   _context.t_htfzbs.Update(contractGroup);
                               }
                               else
                               {
                                   _context.t_htfzbs.Insert(contractGroup);
                               }
                               _context.ts_ddfzbs.Update(t);
                               var mxz=from r in _context.ts_ddxmbs where r.ddfzbm==t.ddfzbm select r;
                               // All contract items of this group are deleted before copying, so
                               // items removed from the order group do not remain on the contract.
                               _context.t_htxmbs.Delete(r=>r.htfzbm==t.ddfzbm);
                               if(mxz.Any())
                               {
                                   var mxzm=mxz.ToList();
                                   foreach(var r in mxzm)
                                   {
                                    var mui=new t_htxmb();
                                    mui.htfzbm=r.ddfzbm;
                                    mui.zhbm=r.zhbm;
                                    mui.upflag=1;
                                    // If a matching item row is still present it is deleted and
                                    // inserted again; either way the stored item carries upflag 1.
                                    var mxr=from fd in _context.t_htxmbs where fd.htfzbm==r.ddfzbm&&fd.zhbm==r.zhbm select fd;
                                    if(mxr.Any())
                                    {
                                        _context.t_htxmbs.Delete(mui);
                                        _context.t_htxmbs.Insert(mui);
                                    }
                                    else
                                    {
                                        _context.t_htxmbs.Insert(mui);
                                    }
                                   }
                               }  
                            }
                        }
                  // Commit is reached only on the approved path, after the customer, contract,
                  // groups and items have all been written.
                  dbtransaction.Commit();       
                 
                }
                else
                {
                   // State is not assigned here, so the caller gets neither 1 nor 2 but the
                   // default of a new OperationResult.
                   result.Message="订单未通过财务审核，不能生成合同！";
                   return result;
                }
            }
            }
            catch(Exception ex)
            {
                // State 2 marks a failure, and the exception text is put before the fixed message.
                result.State=2;
                result.Message=ex.Message+" 生成合同出错！请联系管理员。";
                return result;
            } 
        }
        // Reached only after the approved path commits, since every other path has already
        // returned.
        result.State=1;
        result.Message="合同生成成功！";
        return result;
      }
      
      /// <summary>
      /// Returns every order of one customer code in any state.
      /// </summary>
      public List<ts_dd> GetListBykhbm(int khbm)
        { 
            using (var db=new DbEntities())
            {
                var orders=from t in db.ts_dds where t.khbm==khbm  select t;
                return orders.ToList();
          
            }
      }

      /// <summary>
      /// Returns a list even though ddbm is used as a single-order key, so an unknown code gives an
      /// empty list.
      /// </summary>
      public List<ts_dd> GetListByddbm(int ddbm)
        {
            using (var db = new DbEntities())
            {
                var orders = from t in db.ts_dds where t.ddbm == ddbm select t;
                return orders.ToList();

            }
        }
        
        /// <summary>
        /// Saves the edited order, then copies its ddzt, cast to short, into htzt of each t_ht
        /// whose htbm equals the order code; the two writes run without a transaction.
        /// </summary>
        public OperationResult Updatedd(ts_dd o)
        {
            
            using (var _context = new DbEntities())
            {
                _context.ts_dds.OrmAccessor.Update(o);
                var query1=from t in _context.t_hts where t.htbm==o.ddbm select t;
                if(query1.Any())
                {
                    foreach (var ht in query1.ToList())
                    {
                        ht.htzt = (short)o.ddzt;
                        _context.t_hts.Update(ht);
                    }
                }
            }
            var result = new OperationResult();
            result.State = 1;
            result.Message = "修改成功";
            // The Tag is the JSON of the object as passed in, not a fresh read from the database.
            result.Tag = Newtonsoft.Json.JsonConvert.SerializeObject(o);//把传进来的修改后的对象，传回给客户端
            return result;
        }
        /// <summary>
        /// Inserts the order as given and echoes it back as JSON in Tag.
        /// </summary>
        public OperationResult Insertdd(ts_dd o)
        {
            using (var _context = new DbEntities())
            {
                _context.ts_dds.OrmAccessor.Insert(o);
            }
            var result = new OperationResult();
            result.State = 1;
            result.Message = "添加成功";
            result.Tag = Newtonsoft.Json.JsonConvert.SerializeObject(o);
            return result;
        }
        /// <summary>
        /// Deletes bottom-up: for each ts_ddfzb group of the order its ts_ddxmb items go first,
        /// then the group, and the order last, so no child row points at a deleted parent; contract
        /// rows made by scht are not touched.
        /// </summary>
        public OperationResult Deldd(ts_dd o)
        {
            using (var _context = new DbEntities())
            {
                var query1 = from yhh1 in _context.ts_ddfzbs where o.ddbm==yhh1.ddbm select yhh1;
                
                var listyh1 = query1.ToList();
                foreach(var t in listyh1)
                {
                       var query2 = from yhh2 in _context.ts_ddxmbs where t.ddfzbm==yhh2.ddfzbm select yhh2;
                       var listyh2 = query2.ToList();
                       #region 删除操作...
                       foreach (ts_ddxmb p in listyh2)
                        {
                           _context.ts_ddxmbs.OrmAccessor.Delete(p);
                        }
                         _context.ts_ddfzbs.OrmAccessor.Delete(t);
                 }
                _context.ts_dds.OrmAccessor.Delete(o);
     
                
                #endregion
            }
            var result = new OperationResult();
            result.State = 1;
            result.Message = "删除成功";
            result.Tag = Newtonsoft.Json.JsonConvert.SerializeObject(o);
            return result;
        }
    }
}
