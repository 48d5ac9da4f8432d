/*
 * Maps the t_jcxm table through the EAS ORM, keyed by jcxmbm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jcxm")]
    public class t_jcxm : DataEntity
    {
        [PrimaryKey] public int jcxmbm { get; set; }
        public string jcxmmc { get; set; }
        public string zcjg { get; set; }
        public string dw { get; set; }
        /// <summary>
        /// The four bounds cksx, ckxx, cksx1 and ckxx1 are doubles, while t_jglr and jy_yiqi_xm
        /// hold such bounds as strings.
        /// </summary>
        public double cksx { get; set; }
        public double ckxx { get; set; }
        public double cksx1 { get; set; }
        public double ckxx1 { get; set; }
        public int xssx { get; set; }
        public int ksbm { get; set; }
        public short zhuxiao { get; set; }
        public string lis { get; set; }
        public int lx { get; set; }
        public short xb { get; set; }
    }
}
