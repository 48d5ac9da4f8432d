/*
 * Looks up the group name and customer name linked to a tag number through two separate join
 * queries on one data context, and returns both in a dto_htfz.
 */
using System.Linq;
using EAS.Data;
using EAS.Services;
using System.Web.Configuration;
using System.Transactions;
using RENRABEX.Entities;
using EAS.Data.Linq;
using RENRABEX.BLL;
using RENRABEX.Entities.DTO;
namespace RENRABEX.BLL
{
    /// <summary>
    /// 收费模块
    /// </summary>
    public partial class ShouFeiBll:IShouFei
    {
        /// <summary>
        /// 通过电子标签获得对应的客户名称
        /// </summary>
        /// <param name="tmh"></param>
        /// <returns></returns>
        public dto_htfz getkhfzbytm(int tmh)
        {
            dto_htfz fz = new dto_htfz();
            using (DbEntities dbe = new DbEntities())//获取分组名称
            {
                // Takes only the first matching row; if no row matches tmh, the result is null.
                string name = dbe.t_ttgzbs.Where(t => t.tm == tmh).Join(dbe.t_htfzbs, t => t.htfzbm, p => p.htfzbm, (t, p) => p.htfzmc).FirstOrDefault();
                fz.fzmc = name;
                // Goes from the row to its contract by htbm, then to the customer by khbm. This
                // runs apart from the group query, so one name may be found while the other is
                // null.
                var khmc=dbe.t_ttgzbs.Where(t => t.tm == tmh).Join(dbe.t_hts, t => t.htbm, p => p.htbm, (t, p) => new { khbm = p.khbm }).Join(dbe.t_khs,t=>t.khbm,p=>p.khbm,(t,p)=>p.khmc).FirstOrDefault();
                fz.khmc = khmc;
            }
            return fz;
        }
    }
}
