/*
 * Maps the t_czylrqx table, a key-only pair of czy and ksbm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_czylrqx")]
    public class t_czylrqx : DataEntity
    {
        [PrimaryKey] public string czy { get; set; }
        [PrimaryKey] public short ksbm { get; set; }
    }
}
