/*
 * Maps FenDian rows, whose only mapped property is the primary key fddm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("FenDian")]
    public class FenDian : DataEntity
    {
        [PrimaryKey] public int fddm { get; set; }
    }
}
