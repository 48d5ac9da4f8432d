/*
 * Provides lookups and writes for t_jyms records behind the It_jyms service binding. Each method
 * opens its own DbEntities context in a using block, so calls share no state and each context is
 * disposed when the call ends. Reads return fully loaded lists, and writes report their outcome in
 * an OperationResult whose State is set to 1 on success.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RENRABEX.Entities;
using RENRABEX.Data;
using System.Linq;

namespace RENRABEX.BLL
{
    [EAS.Services.ServiceObject("建议描述模块")]
    [EAS.Services.ServiceBind(typeof(It_jyms))]
    public class t_jymsBll : It_jyms
    {

        public List<t_jyms> GetjymsList(string zyzd, string zjm)
        {
            List<t_jyms> list;
            using (DbEntities db = new DbEntities())
            {
                // The whole table comes back only when both filters are exactly empty. If just one
                // is empty, Contains("") matches every row, so that filter has no effect.
                if (zyzd == "" && zjm == "")
                {
                    list = db.t_jymss.ToList();

                }
                else
                {
                    // ToList runs the query inside the using block, before the context is
                    // disposed.
                    list = db.t_jymss.Where(t => t.zyzd.Contains(zyzd) && t.zjm.Contains(zjm)).ToList();

                }

            }
            return list;
        }
        public List<t_jyms> GetjymsListByKsbm(short ksbm)
        {
            List<t_jyms> list;
            using (DbEntities db = new DbEntities())
            {
                // A ksbm of 0 means no filter, and any other value returns only exact matches.
                if (ksbm == 0)
                {
                    list = db.t_jymss.ToList();

                }
                else
                {
                    list = db.t_jymss.Where(t => t.ksbm == ksbm).ToList();

                }

            }
            return list;
        }

        public OperationResult Del(t_jyms ms)
        {
            OperationResult opRst = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                db.t_jymss.OrmAccessor.Delete(ms);
            }
            opRst.State = 1;
            opRst.Message = "删除成功";
            return opRst;
        }

        public OperationResult Insert(t_jyms ms)
        {
            OperationResult opRst = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                db.t_jymss.OrmAccessor.Insert(ms);
            }
            opRst.State = 1;
            opRst.Message = "添加成功";
            // Tag carries the inserted record serialized to JSON.
            opRst.Tag = JsonConvert.SerializeObject(ms);
            return opRst;
        }

        public OperationResult Update(t_jyms ms)
        {
            OperationResult opRst = new OperationResult();
            using (DbEntities db = new DbEntities())
            {
                try
                {
                    db.t_jymss.OrmAccessor.Update(ms);
                }
                catch (Exception ex)
                {

                    // On failure, Message holds the full exception text, and neither State nor Tag
                    // is assigned here.
                    opRst.Message = ex.ToString();
                    return opRst;
                }
               
            }

            opRst.State = 1;
            opRst.Message = "更新成功";
            opRst.Tag = JsonConvert.SerializeObject(ms);
            return opRst;
        }
    }
}
