/*
 * Maps the jy_yhxx table through the EAS ORM with a three-part key of yqbh, jyrq and bbh; jytm and
 * tm are plain columns.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("jy_yhxx")]
    public class jy_yhxx : DataEntity
    {
        [PrimaryKey] public string yqbh { get; set; }
        [PrimaryKey] public DateTime jyrq { get; set; }
        [PrimaryKey] public int bbh { get; set; }
        public string jytm { get; set; }
        public int tm { get; set; }
        public string xm { get; set; }
        public string xb { get; set; }
        public byte state { get; set; }
        public string shyy { get; set; }
        /// <summary>
        /// Nullable, so rows without a shsj value map to null.
        /// </summary>
        public DateTime? shsj { get; set; }
        public string brlb { get; set; }
        public string jcyc { get; set; }
    }
}
