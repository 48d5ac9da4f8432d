/*
 * Supplies lookup data. Five methods return entire ts_ tables as lists, and GetXsy runs a raw SQL
 * query that returns a DataTable of czym and xm pairs. Each call opens and disposes its own
 * DbEntities context.
 */
using EAS.Services;
using RENRABEX.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace RENRABEX.BLL
{
    [ServiceObject("客户信息公用方法")]
    [ServiceBind(typeof(Its_khComm))]
    public class ts_khComm : Its_khComm
    {
        //企业性质（国企，集体，上市公司等）
        public List<ts_khlx> Getkhlx()
        {
            using (var ctx = new DbEntities())
            {
                return ctx.ts_khlxs.ToList();
            }
        }
        //客户来源
        public List<ts_khly> Getkhly()
        {
            using (var ctx = new DbEntities())
            {
                return ctx.ts_khlys.ToList();
            }
        }
        //客户状态
        public List<ts_khzt> Getkhzt()
        {
            using (var ctx = new DbEntities())
            {
                return ctx.ts_khzts.ToList();
            }
        }
        //区域
        public List<ts_quyu> Getquyu()
        {
            using (var ctx = new DbEntities())
            {
                return ctx.ts_quyus.ToList();
            }
        }
        //行业
        public List<ts_hangye> Gethangye()
        {
            using (var ctx = new DbEntities())
            {
                return ctx.ts_hangyes.ToList();
            }
        }

        public DataTable GetXsy()
        {
            using (var ctx = new DbEntities())
            {
                // Joins t_ygzd to t_czygl on bm = ygbm, then goes through czyrole to Role. The
                // RoleNmae condition drops rows with no matching role, so the left joins behave as
                // inner joins. GROUP BY removes duplicate pairs when one person holds several
                // matching roles.
                string sql = @"select czy.czym,ygzd.xm from t_ygzd ygzd left join t_czygl czy on ygzd.bm = czy.ygbm left join czyrole czyrole on czy.czym = czyrole.czyid left join Role ro on czyrole.roleid = ro.id where ro.RoleNmae like '%销售%'  and ygzd.zhuxiao=0group by czy.czym,ygzd.xm";//获取销售员
                return ctx.DataAccessor.QueryDataTable(sql);
            }

        }
    }
}
