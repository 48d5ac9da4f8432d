/*
 * Maps the t_zhxm table through the EAS ORM, keyed by zhbm, as a flat row with no association
 * properties.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_zhxm")]
    public class t_zhxm : DataEntity
    {
        [PrimaryKey] public int zhbm { get; set; }
        public string zhmc { get; set; }
        /// <summary>
        /// jg is an int while jg_v and mzjg_v are decimals, so the three are separate columns of
        /// different types.
        /// </summary>
        public int jg { get; set; }
        public int ksbm { get; set; }
        public short jclb { get; set; }
        public short cqxm { get; set; }
        public string quyu { get; set; }
        public string wlks { get; set; }
        public short jydl { get; set; }
        public short dytmsl { get; set; }
        public string color { get; set; }
        public short wsbj { get; set; }
        public int xssx { get; set; }
        public decimal jg_v { get; set; }
        public short xb { get; set; }
        public short hyzk { get; set; }
        public string yzbm { get; set; }
        public int fddm { get; set; }
        /// <summary>
        /// zhuxiao is a string here, while t_jcxm and t_tc store zhuxiao as a short.
        /// </summary>
        public string zhuxiao { get; set; }
        public string zjm { get; set; }
        public decimal mzjg_v { get; set; }
        public string wsjg { get; set; }
    }
}
