/*
 * Maps the jy_yiqi_xm_calc table through the EAS ORM with a two-part key of yq and jsxm, so each
 * jsxm appears once per yq.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("jy_yiqi_xm_calc")]
    public class jy_yiqi_xm_calc : DataEntity
    {
        [PrimaryKey] public string yq { get; set; }
        [PrimaryKey] public string jsxm { get; set; }
        /// <summary>
        /// Held as a plain string; nothing in this type parses or evaluates it.
        /// </summary>
        public string jsgs { get; set; }
        public string xmmc { get; set; }
        public string cksx { get; set; }
        public string ckxx { get; set; }
        public string cksx1 { get; set; }
        public string ckxx1 { get; set; }
        public string dw { get; set; }
        public string dyckz { get; set; }
        public int dysx { get; set; }
    }
}
