/*
 * Maps the jy_yiqi_xm table through the EAS ORM; id is an identity key assigned by the database,
 * and yq is an ordinary string column, not a declared association.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("jy_yiqi_xm")]
    public class jy_yiqi_xm : DataEntity
    {
        [PrimaryKey, Identity] public int id { get; set; }
        public string yq { get; set; }
        public string tdh { get; set; }
        public string xmdm { get; set; }
        public string xmmc { get; set; }
        /// <summary>
        /// The bounds are strings here, unlike the double cksx and ckxx in t_jcxm.
        /// </summary>
        public string cksx { get; set; }
        public string ckxx { get; set; }
        public string cksx1 { get; set; }
        public string ckxx1 { get; set; }
        public string dw { get; set; }
        public string dyckz { get; set; }
        public int dysx { get; set; }
    }
}
