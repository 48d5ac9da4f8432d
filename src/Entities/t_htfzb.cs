/*
 * Maps the t_htfzb table through the EAS ORM, keyed by htfzbm; t_ttgzb reaches rows of this type
 * through its htfzbm association.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_htfzb")]
    public class t_htfzb : DataEntity
    {
        [PrimaryKey] public int htfzbm { get; set; }
        public string htfzmc { get; set; }
        public int fzzl { get; set; }
        public int htbm { get; set; }
        public short xb { get; set; }
        public short nlsx { get; set; }
        public short nlxx { get; set; }
        public short hyzk { get; set; }
        public short sfzj { get; set; }
        public short gzfbj { get; set; }
        public short jxgzfbj { get; set; }
        public short tcbm { get; set; }
        public short jjx { get; set; }
        /// <summary>
        /// fzjg and ssjg are decimal, so their values keep exact decimal digits rather than binary
        /// floating-point approximations.
        /// </summary>
        public decimal fzjg { get; set; }
        public decimal ssjg { get; set; }
        public short jxzl { get; set; }
        public short tjlb { get; set; }
        public string mm { get; set; }
        public short qbfs { get; set; }
    }
}
