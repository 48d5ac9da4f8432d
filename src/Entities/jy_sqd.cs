/*
 * Maps the jy_sqd table through the EAS ORM; only jytm is marked as the key, and tm is an ordinary
 * int column.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("jy_sqd")]
    public class jy_sqd : DataEntity
    {
        public int tm { get; set; }
        [PrimaryKey] public string jytm { get; set; }
        public DateTime lrrq { get; set; }
        public short bc { get; set; }
        public string color { get; set; }
        public short type { get; set; }
        public short zf { get; set; }
        /// <summary>
        /// Nullable, unlike lrrq, so a row may carry no cxsj value.
        /// </summary>
        public DateTime? cxsj { get; set; }
        public string cxyy { get; set; }
        public int state { get; set; }
    }
}
