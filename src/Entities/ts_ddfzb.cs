/*
 * Maps a ts_ddfzb row keyed by the identity ddfzbm and tied to a ts_dd row through ddbm. ts_ddxmb
 * rows point back to it through their own ddfzbm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("ts_ddfzb")]
    public class ts_ddfzb : DataEntity
    {
        [PrimaryKey, Identity] public int ddfzbm { get; set; }
        public int ddbm { get; set; }
        public string ddfzmc { get; set; }
        public short xb { get; set; }
        /// <summary>
        /// Nothing in this entity checks that nlsx and nlxx bound each other.
        /// </summary>
        public short nlsx { get; set; }
        public short nlxx { get; set; }
        public short hyzk { get; set; }
        public short sfzj { get; set; }
        public short gzfbj { get; set; }
        public short jxgzfbj { get; set; }
        public short tcbm { get; set; }
        public short jjx { get; set; }
        /// <summary>
        /// fzjg and ssjg are decimal, unlike the short and int fields around them, so they keep
        /// exact fractional values.
        /// </summary>
        public decimal fzjg { get; set; }
        public decimal ssjg { get; set; }
        public short fzzl { get; set; }
        public short jxzl { get; set; }
        public short tjlb { get; set; }
        public string mm { get; set; }
        public short qbfs { get; set; }
    }
}
