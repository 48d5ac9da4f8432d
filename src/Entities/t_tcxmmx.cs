/*
 * Maps the t_tcxmmx table, a key-only pair of the short tcbm and the int zhbm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_tcxmmx")]
    public class t_tcxmmx : DataEntity
    {
        [PrimaryKey] public short tcbm { get; set; }
        [PrimaryKey] public int zhbm { get; set; }
    }
}
