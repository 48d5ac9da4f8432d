/*
 * Maps the t_bwwh table, a key-only row of jcxm and xssx.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_bwwh")]
    public class t_bwwh : DataEntity
    {
        [PrimaryKey] public int jcxm { get; set; }
        [PrimaryKey] public int xssx { get; set; }
    }
}
