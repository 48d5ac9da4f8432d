/*
 * Maps the jy_sqd_jg table through the EAS ORM as a flat set of columns with no association
 * properties.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("jy_sqd_jg")]
    public class jy_sqd_jg : DataEntity
    {
        public int id { get; set; }
        public string sqdh { get; set; }
        public string xmmc { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an object built without setting time holds DateTime.MinValue
        /// rather than null; yxsj behaves the same way.
        /// </summary>
        public DateTime time { get; set; }
        public int jyid { get; set; }
        public string jybmmx { get; set; }
        /// <summary>
        /// restul is a bool, while result further down is a separate string column, so the two hold
        /// independent values.
        /// </summary>
        public bool restul { get; set; }
        public string fxxx { get; set; }
        public string bz { get; set; }
        public string cksx { get; set; }
        public string ckxx { get; set; }
        public string jyxm { get; set; }
        public DateTime yxsj { get; set; }
        public int jgsx { get; set; }
        public string result { get; set; }
        public string dw { get; set; }
        public int djxm { get; set; }
        public int jcxm { get; set; }
        public int wcxm { get; set; }
        public int gjqx { get; set; }
        public string jytm { get; set; }
        public string jcyc { get; set; }
    }
}
