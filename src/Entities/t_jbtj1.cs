/*
 * Maps the t_jbtj1 table, a key-only pair of tm and jbbm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jbtj1")]
    public class t_jbtj1 : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        [PrimaryKey] public int jbbm { get; set; }
    }
}
