/*
 * Counts the day's t_tempdjxms groups for an operator's departments by whether their summed ztz
 * equals 4, and returns a range's items with combination names as JSON; each method first loads
 * the codes linked to czym.
 */
using System;
using System.Linq;
using System.ServiceModel;
using EAS.Services;
using RENRABEX.Entities;
using EAS.Data.Linq;
using Newtonsoft.Json;

namespace RENRABEX.BLL
{
    public partial class t_tempdjxmBll : It_tempdjxm
    {
        /// <summary>
        /// 当日已完成查体的人数
        /// </summary>
        /// <param name="djrq"></param>
        /// <param name="czym"></param>
        /// <returns></returns>
        public Int32 getFinish(DateTime djrq, string czym)
        {
            using (DbEntities db = new DbEntities())
            {
                var kss = db.t_czylrqxs.Where(t => t.czy.Equals(czym)).Select(t => t.ksbm.ToString()).ToList();
                // Both bounds are exclusive, so a row stamped exactly at djrq is left out.
                var tempdj = db.t_tempdjxms.Where(t => kss.Contains(t.ksbm.ToString()) && t.djrq > djrq && t.djrq < djrq.AddDays(1));
                // Each tm group counts once, e.g. ztz values 1 and 3 sum to 4 and count as
                // finished.
                return tempdj.Select(t => new { t.tm, t.ztz }).GroupBy(t => t.tm).Select(t => new { t.Key, ztzsum = t.Sum(p => p.ztz) }).Where(t => t.ztzsum == 4).Count();
            }
        }
        /// <summary>
        /// Counts the same tm groups as getFinish, keeping those whose ztz sum is not 4.
        /// </summary>
        public Int32 getWait(DateTime djrq, string czym)
        {
            using (DbEntities db = new DbEntities())
            {
                var kss = db.t_czylrqxs.Where(t => t.czy.Equals(czym)).Select(t => t.ksbm.ToString()).ToList();
                var tempdj = db.t_tempdjxms.Where(t => kss.Contains(t.ksbm.ToString()) && t.djrq > djrq && t.djrq < djrq.AddDays(1));
                return tempdj.Select(t => new { t.tm, t.ztz }).GroupBy(t => t.tm).Select(t => new { t.Key, ztzsum = t.Sum(p => p.ztz) }).Where(t => t.ztzsum != 4).Count();
            }
        }

        /// <summary>
        /// 获取时间段内操作员所属科室的项目工作量
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="czym"></param>
        /// <returns></returns>
        public string getBksGzl(DateTime startTime, DateTime endTime, string czym)
        {
            using (DbEntities db = new DbEntities())
            {
                var zhxms = db.t_czylrqxs.Where(t => t.czy.Equals(czym)).Join(db.t_zhxms, t => t.ksbm, p => p.ksbm, (t, p) => p.zhbm).ToList();
                // Unlike getFinish, both ends of the range are inclusive; a zhbm matching several
                // t_zhxms rows yields one output row per match.
                var bksgzl = db.t_tempdjxms.Where(t => t.djrq >= startTime && t.djrq <= endTime && zhxms.Contains(t.zhbm)).Join(db.t_zhxms,t=>t.zhbm,p=>p.zhbm,(t,p)=>new {t.tm,t.ztz,xmmc = p.zhmc});
                // Serializing inside the using block runs the query before the context is
                // disposed.
                return JsonConvert.SerializeObject(bksgzl);
            }
        }
    }

}
