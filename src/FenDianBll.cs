/*
 * Lists, reads, adds, updates and deletes FenDian rows. Each method opens and disposes its own
 * DbEntities, so no state is shared between calls. The write methods report through an
 * OperationResult in which State 1 means success and State 0 carries a concurrency error's
 * message.
 */
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;
using EAS.Services;
using EAS.Data.Linq;
using RENRABEX.Data;
using Newtonsoft.Json;

namespace RENRABEX.BLL
{
    [ServiceBind(typeof(IFenDian))]
    [ServiceObject("分店维护模块")]
    public class FenDianBll : IFenDian
    {
        /// <summary>
        /// 获取所有分店信息
        /// </summary>
        /// <returns></returns>
        public List<RENRABEX.Entities.FenDian> getAllFenDian()
        {
            using(DbEntities dbe=new DbEntities())
            {
                // ToList loads every row before the context is disposed.
                return dbe.FenDians.ToList();
            }
        }

        public FenDian getFenDianById(int fdid)
        {
            using (DbEntities dbe = new DbEntities())
            {
                // The id is compared with fddm. When nothing matches, Any is false and null is
                // returned; otherwise First issues a second query for the row.
                var fd = dbe.FenDians.Where(f=>f.fddm==fdid);
                FenDian fenDian = null;
                if (fd.Any())
                {
                    fenDian = fd.First();
                }
                return fenDian;
            }
        }

        /// <summary>
        /// No exception is caught here, so an Insert failure propagates. State 1 is set once Insert
        /// returns, and Tag holds fd serialized to JSON after the insert.
        /// </summary>
        public OperationResult AddFenDian(FenDian fd)
        {
            OperationResult or = new OperationResult();
            using (DbEntities dbe = new DbEntities())
            {
                dbe.FenDians.Insert(fd);
            }
                or.State = 1;
                or.Message = "添加成功";
                or.Tag = JsonConvert.SerializeObject(fd);
                return or;
        }

        public OperationResult Modify(FenDian fd)
        {
            OperationResult or = new OperationResult();
            using (DbEntities dbe = new DbEntities())
            {
                try
                {
                    // Only DataConcurrencyException becomes State 0 with its message. Any other
                    // exception propagates to the caller.
                    dbe.FenDians.Update(fd);
                    or.State = 1;
                    or.Message = "修改成功";
                }
                catch (EAS.Data.DataConcurrencyException ex)
                {
                    or.State = 0;
                    or.Message = ex.Message;
                }
            }
            return or;

        }

        public OperationResult Delete(FenDian fd)
        {

            OperationResult or = new OperationResult();
            using (DbEntities dbe = new DbEntities())
            {
                try
                {
                    // Failures are handled as in Modify: concurrency errors give State 0 and
                    // anything else propagates.
                    dbe.FenDians.Delete(fd);
                    or.State = 1;
                    or.Message = "删除成功";
                }
                catch (EAS.Data.DataConcurrencyException ex)
                {
                    or.State = 0;
                    or.Message = ex.Message;
                }
            }
            return or;
        }
    }
}
