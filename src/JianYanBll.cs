/*
 * Lab-test service behind IJianYan that keeps instrument item mappings, reads a barcode's request
 * rows and test items, cancels a registration, and builds worksheet data for a barcode. Each
 * method opens and disposes its own DbEntities context, so nothing is shared between calls. A
 * request is keyed by its barcode jytm: the header in jy_sqds carries state and the worksheet
 * number tm, and its detail rows in jy_sqd_mxs list group item codes. Cancelling sets the header
 * state to 1, and getGzbByJytmh only matches headers still at state 0, so a cancelled barcode no
 * longer gets a worksheet.
 */
using EAS.Services;
using RENRABEX.Entities;
using EAS.Data.Linq;
using RENRABEX.Entities.DTO;
using System.Data;
using RENRABEX.Data;
using System.Collections.Generic;
using System;
using System.Linq;
using EAS.Data.Access;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 检验数据服务类，实现体检数据的增删改查的接口
    /// </summary>
    [ServiceObject("检验基本功能")]
    [ServiceBind(typeof(IJianYan))]

    public partial class JianYanBll : IJianYan
    {
        /// <summary>
        /// 保存血球仪检验项目到项目对照表
        /// </summary>
        /// <param name="xm"></param>
        public void addyiqixm(RENRABEX.Entities.jy_yiqi_xm xm)
        {
            using (var db = new DbEntities())
            {
                // A row with the same yq and tdh counts as a duplicate; the new item is then
                // skipped without updating the stored row and without telling the caller.
                var existing = db.jy_yiqi_xms.FirstOrDefault(t => t.yq == xm.yq && t.tdh == xm.tdh);
                if(existing==null)
                {
                    db.jy_yiqi_xms.Insert(xm);
                }
            }
        }

        /// <summary>
        /// 保存血球仪检验项目到计算项目对照表
        /// </summary>
        /// <param name="jsxm"></param>
        public void addyiqixmcalc(jy_yiqi_xm_calc jsxm)
        {
            using (var db = new DbEntities())
            {
                // Duplicates are keyed on yq and jsxm here; an existing match is left unchanged
                // and nothing is inserted.
                var existing = db.jy_yiqi_xm_calcs.FirstOrDefault(t => t.yq == jsxm.yq && t.jsxm == jsxm.jsxm);
                if (existing == null)
                {
                    db.jy_yiqi_xm_calcs.Insert(jsxm);
                }
            }
        }

        /// <summary>
        /// 获取该组检验项目，参数体检人检查项目编
        /// </summary>
        /// <param name="zhbm"></param>
        /// <returns></returns>
        public DataTable hqjcxm(string zhbm)
        {
            int zhbmValue;
            // Input that is not an int, such as "12a", returns an empty table with no columns
            // instead of throwing; "007" parses to 7, so only the parsed number is placed in the
            // SQL text.
            if (!int.TryParse(zhbm, out zhbmValue))
                return new DataTable();

            using (var db = new DbEntities())
            {
                // Returns every t_jcxm column for each test listed under the group in t_zhxmmx.
                string sql = "select * from t_jcxm where jcxmbm in (select xmbm from t_zhxmmx where zhbm="+zhbmValue.ToString()+")";
                return db.DataAccessor.QueryDataTable(sql);
            }

           

        }

        /// <summary>
        /// 获取申请单明细
        /// </summary>
        /// <param name="jytm"></param>
        public List<jy_sqd_mx> hqsqdmx(string jytm)
        {
            using (var db = new DbEntities())
            {
                // No matching rows gives null, not an empty list, so callers must check for null.
                if(db.jy_sqd_mxs.Any(t=>t.jytm==jytm))
                return db.jy_sqd_mxs.Where(t => t.jytm == jytm).ToList();

                else

                    return null;

            }

        }

        /// <summary>
        /// 撤销登记，恢复体检人到体检前，
        /// </summary>
        /// <param name="jytm"></param>
        /// <param name="czyh"></param>
        /// <returns></returns>
        public OperationResult cxdj(string jytm,string czyh)
        {
            OperationResult opr = new OperationResult();
             
            using (var db = new DbEntities())
            {

                // The detail rows are read before the transaction starts; each one drives one
                // t_tempdjxm update below.
                List<RENRABEX.Entities.jy_sqd_mx> list = db.jy_sqd_mxs.Where(t => t.jytm == jytm).ToList();

                //开启事务，批量更新总条码明细信息
                DbTransaction trans = db.CreateTransaction();
                // The request header and, for every detail row, a matching t_tempdjxm row must
                // exist. If one is missing, First throws and the catch rolls back all updates
                // made so far.
                try
                {
                    //体检人总条码信息
                    RENRABEX.Entities.jy_sqd sqd = db.jy_sqds.Where(t => t.jytm == jytm).First();

                    //逐条更改t_tempdjxm表的状态
                    list.ForEach(t =>
                    {
                        //定位总条码，项目记录
                        var tdjxm = db.t_tempdjxms.Where(p => p.tm == sqd.tm && p.zhbm == t.zhxmbm).First();

                        // Sets ztz to 1 on the row matched by the header's tm and the detail's
                        // group code.
                        tdjxm.ztz = 1; //状态置为1；

                        db.t_tempdjxms.Update(tdjxm);


                    });

                    // The cancellation time, plus czyh stored in cxyy, go on the header.
                    sqd.cxsj = DateTime.Now;

                    sqd.cxyy = czyh;

                    // State 1 keeps getGzbByJytmh from finding this barcode, since it only matches
                    // state 0.
                    sqd.state = 1;

                    db.jy_sqds.Update(sqd);

                    // Commit runs only after every row and the header are updated.
                    trans.Commit();

                    opr.State = 1;

                    opr.Message = "登记成功！";
                }
                catch (Exception ex )
                {
                    // The exception is not rethrown; the caller sees State 0 and the exception
                    // text in Message.
                    trans.Rollback();
                    opr.Message = ex.Message;
                    opr.State = 0;
                    
                }
               
            }

            // State is 1 only when the commit ran without throwing.
            return opr;

        }

        /// <summary>
        /// 根据条码号查询工作表,（待检项目查询条码查询）
        /// </summary>
        /// <param name="jytm"></param>
        /// <returns></returns>
        public dto_gzb getGzbByJytmh(string jytm)
        {


            using (DbEntities db = new DbEntities())
            {

                // Only headers still at state 0 count; a missing or cancelled barcode returns
                // null.
                var sqd = db.jy_sqds.Where(t => t.jytm == jytm && t.state == 0).FirstOrDefault();
                if (sqd==null)
                {
                    return null;
                }
                long tm = sqd.tm;

                // tm is zero-padded to ten digits and its first digit picks the table: 1234567890
                // starts with "1" and reads t_ttgzbs, while 12345 becomes "0000012345" and reads
                // t_grgzbs.
                string xh = tm.ToString("0000000000");

                dto_gzb gzb = new dto_gzb();

                if (xh.StartsWith("1"))//团体
                {
                    var tt = db.t_ttgzbs.Where(t => t.tm == tm).FirstOrDefault();


                    // A missing worksheet row also returns null, the same as a missing header.
                    if (tt == null)
                        return null;

                    gzb.xb = tt.xb;
                    gzb.xm = tt.xm;
                    gzb.nl = tt.nl;
                    gzb.csrq = tt.csrq;
                    gzb.tm = tt.tm;
                    gzb.image = tt.image;

                }
                else
                {

                    var gr = db.t_grgzbs.Where(t => t.tm == tm).FirstOrDefault();


                    // Same null result when the individual worksheet row is absent.
                    if (gr == null)
                        return null;

                    gzb.xb = gr.xb;
                    gzb.xm = gr.xm;
                    gzb.nl = gr.nl;
                    gzb.csrq = gr.csrq;
                    gzb.tm = gr.tm;
                    gzb.image = gr.image;

                }

                return gzb;

            }


        }

        /// <summary>
        /// 根据条码查询检验项目, 并且与对照表关联
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public List<jy_yiqi_xm> getjyxmbytm(string tm,string yqbm)
        {
            // The chain runs from the barcode's detail rows to group items, their tests, and then
            // instrument mappings where the test's lis code equals xmdm for instrument yqbm.
            using (var db = new DbEntities())
            {
           
                // These are inner joins, so tests with no instrument mapping for yqbm are dropped.
                // A test that appears in several group items comes back once.
                return (from mm in db.jy_sqd_mxs
                         where (mm.jytm == tm)
                         join g in db.t_zhxms
                         on mm.zhxmbm equals g.zhbm

                         join h in db.t_zhxmmxs
                         on g.zhbm equals h.zhbm

                         join t in db.t_jcxms
                         on h.xmbm equals t.jcxmbm
                            
                         join x in db.jy_yiqi_xms.Where(xm=>xm.yq==yqbm)
                         on t.lis equals x.xmdm
                         select x).Distinct().ToList();
            }
         }

        /// <summary>
        /// 检验大类查询
        /// </summary>
        /// <returns></returns>
        public List<lis_jydl> getjydl()
        {
            using (var db = new DbEntities())
            {
                // Returns every category row with no filter or ordering.
                return db.list_jydls.ToList();
            }
        }
    }
}
