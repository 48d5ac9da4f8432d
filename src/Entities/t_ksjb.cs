/*
 * Maps the t_ksjb table, holding only the int key jbbm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ksjb")]
    public class t_ksjb : DataEntity
    {
        [PrimaryKey] public int jbbm { get; set; }
    }
}
