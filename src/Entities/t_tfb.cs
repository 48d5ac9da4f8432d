/*
 * Maps the t_tfb table keyed by xh, with tm, zhbm and tfje as plain int columns.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_tfb")]
    public class t_tfb : DataEntity
    {
        [PrimaryKey] public int xh { get; set; }
        public int tm { get; set; }
        public int zhbm { get; set; }
        public int tfje { get; set; }
        public string czy { get; set; }
        public DateTime tjrq { get; set; }
    }
}
