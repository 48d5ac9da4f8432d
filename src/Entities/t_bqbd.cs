/*
 * Maps the t_bqbd table through the EAS ORM, keyed by the int tm; every column is non-nullable, so
 * bqrq holds DateTime.MinValue when unset.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_bqbd")]
    public class t_bqbd : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        public DateTime bqrq { get; set; }
        public int czzbm { get; set; }
        public int dyyb { get; set; }
        public string hth { get; set; }
        public int jl { get; set; }
        public int wc { get; set; }
        public int zhbm { get; set; }
        public int zt { get; set; }
    }
}
