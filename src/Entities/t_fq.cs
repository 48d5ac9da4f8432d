/*
 * Maps the t_fq table keyed by tm and zhbm together, with czy and fddm as columns.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_fq")]
    public class t_fq : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        [PrimaryKey] public int zhbm { get; set; }
        public string czy { get; set; }
        public short fddm { get; set; }
    }
}
