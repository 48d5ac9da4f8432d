using System;
using System.Linq;
using EAS.Data.Access;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    /// <summary>
    /// 排队叫号：把体检人员排到下一个要去的科室
    /// </summary>
    public static class PaiDuiJiaoHaoBLL
    {
        /// <summary>
        /// Queues the examinee of barcode tm for the department of their first pending item
        /// (ztz 0, in display order) and returns that department's name; "" when nothing is
        /// pending. The queue keeps one row per barcode (qtxtid) in pd_yssj (the examinee) and
        /// in pd_rylb (the department queued for).
        /// </summary>
        public static string sendPaiduixinxi(int tm)
        {
            using (var db = new DbEntities())
            {
                var next = (from a in db.t_tempdjxms
                            join b in db.t_zhxms on a.zhbm equals b.zhbm
                            join k in db.t_kss on b.ksbm equals k.ksbm
                            where a.tm == tm && a.ztz == 0
                            orderby b.xssx, a.zhbm
                            select new { k.ksbm, k.ksmc }).FirstOrDefault();
                if (next == null) return "";
                string xm = db.t_ttgzbs.Where(t => t.tm == tm).Select(t => t.xm).FirstOrDefault()
                    ?? db.t_grgzbs.Where(t => t.tm == tm).Select(t => t.xm).FirstOrDefault() ?? "";

                var tran = db.CreateTransaction();
                var key = new ParameterCollection();
                key.Add("qtxtid", tm);
                db.DataAccessor.Execute("delete from pd_yssj where qtxtid=?", key);
                db.DataAccessor.Execute("delete from pd_rylb where qtxtid=?", key);
                var yssj = new ParameterCollection();
                yssj.Add("qtxtid", tm);
                yssj.Add("xm", xm);
                yssj.Add("txm", xm);
                db.DataAccessor.Execute("insert into pd_yssj(qtxtid,xm,txm) values(?,?,?)", yssj);
                var rylb = new ParameterCollection();
                rylb.Add("qtxtid", tm);
                rylb.Add("xm", xm);
                rylb.Add("txm", xm);
                rylb.Add("ksbm", next.ksbm);
                rylb.Add("pdsj", DateTime.Now);
                db.DataAccessor.Execute("insert into pd_rylb(qtxtid,xm,txm,ksbm,pdsj) values(?,?,?,?,?)", rylb);
                tran.Commit();
                return next.ksmc;
            }
        }
    }
}
