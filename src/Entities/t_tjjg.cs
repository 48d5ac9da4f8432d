/*
 * Maps the t_tjjg table keyed by tm and xmbm together; jg, cksx, ckxx and czy are string columns.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_tjjg")]
    public class t_tjjg : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        [PrimaryKey] public int xmbm { get; set; }
        public string jg { get; set; }
        public string cksx { get; set; }
        public string ckxx { get; set; }
        public string czy { get; set; }
    }
}
