/*
 * Maps the jy_ltnr table through the EAS ORM with a single identity key, so the database assigns
 * id on insert.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("jy_ltnr")]
    public class jy_ltnr : DataEntity
    {
        [PrimaryKey, Identity] public long id { get; set; }
        public string ltz { get; set; }
        public int isnew { get; set; }
        public string unit { get; set; }
        public int tm { get; set; }
        /// <summary>
        /// Nullable, so a row can be stored without a jyrq value.
        /// </summary>
        public DateTime? jyrq { get; set; }
        public int ksys { get; set; }
    }
}
