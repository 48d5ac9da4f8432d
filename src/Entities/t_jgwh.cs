/*
 * Maps the t_jgwh table keyed by zdxh and xssx together, with one string column jcjg.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jgwh")]
    public class t_jgwh : DataEntity
    {
        [PrimaryKey] public int zdxh { get; set; }
        [PrimaryKey] public int xssx { get; set; }
        public string jcjg { get; set; }
    }
}
