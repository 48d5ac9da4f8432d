/*
 * Maps the t_zhxmmx table, a key-only pair of zhbm and xmbm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_zhxmmx")]
    public class t_zhxmmx : DataEntity
    {
        [PrimaryKey] public int zhbm { get; set; }
        [PrimaryKey] public int xmbm { get; set; }
    }
}
