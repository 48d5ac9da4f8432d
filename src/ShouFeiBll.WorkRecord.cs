using System.Linq;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public partial class ShouFeiBll
    {
        /// <summary>
        /// The work record of barcode tm, or null when it has none.
        /// </summary>
        private t_gzb getgzbbytm(string tm)
        {
            int itm = int.Parse(tm);
            using (DbEntities db = new DbEntities())
            {
                return db.t_gzbs.FirstOrDefault(t => t.tm == itm);
            }
        }
    }
}
