/*
 * Maps the jy_yssj table through the EAS ORM with a four-part key of yqbh, jyrq, bbh and xmbm; the
 * other columns are strings, nullable times and a nullable double.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("jy_yssj")]
    public class jy_yssj : DataEntity
    {
        [PrimaryKey] public string yqbh { get; set; }
        [PrimaryKey] public DateTime jyrq { get; set; }
        [PrimaryKey] public int bbh { get; set; }
        [PrimaryKey] public string xmbm { get; set; }
        /// <summary>
        /// Nullable and outside the key, so a row can exist with no id.
        /// </summary>
        public int? id { get; set; }
        public string tdh { get; set; }
        public string czk { get; set; }
        public string jg { get; set; }
        public DateTime? jssj { get; set; }
        public string bz { get; set; }
        public string bb { get; set; }
        public int isfail { get; set; }
        public string jyys { get; set; }
        public DateTime? jysj { get; set; }
        public string yys { get; set; }
        public DateTime? yssj { get; set; }
        public string cksx { get; set; }
        public string ckxx { get; set; }
        /// <summary>
        /// A nullable double kept beside the string jg, so a row can hold jg with no numjg value.
        /// </summary>
        public double? numjg { get; set; }
        public string jytm { get; set; }
        public string xmmc { get; set; }
        public string bldw { get; set; }
        public short yydm { get; set; }
        public string bgqbz { get; set; }
        /// <summary>
        /// A string here, while tm is an int in jy_yhxx and jy_sqd.
        /// </summary>
        public string tm { get; set; }
    }
}
