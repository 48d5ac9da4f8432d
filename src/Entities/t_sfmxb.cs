/*
 * Maps the t_sfmxb table keyed by xh, with tm as a plain int column.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_sfmxb")]
    public class t_sfmxb : DataEntity
    {
        [PrimaryKey] public int xh { get; set; }
        public short fddm { get; set; }
        /// <summary>
        /// je is decimal, so its value keeps exact decimal digits.
        /// </summary>
        public decimal je { get; set; }
        public short sffs { get; set; }
        public string czy { get; set; }
        public DateTime tjrq { get; set; }
        public short hslx { get; set; }
        public string hsname { get; set; }
        public short sffx { get; set; }
        public int tm { get; set; }
    }
}
