/*
 * Maps the t_jglr table as plain columns; cksx and ckxx are strings here, not the doubles used in
 * t_jcxm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jglr")]
    public class t_jglr : DataEntity
    {
        public int jcbm { get; set; }
        public string dw { get; set; }
        public string xmmc { get; set; }
        public int flag { get; set; }
        public int zhbm { get; set; }
        public string zcjg { get; set; }
        /// <summary>
        /// zcjg and defzcjg are separate string columns, so each holds its own value.
        /// </summary>
        public string defzcjg { get; set; }
        public string cksx { get; set; }
        public string ckxx { get; set; }
        public int ksbm { get; set; }
    }
}
