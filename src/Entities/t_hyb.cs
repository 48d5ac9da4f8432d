/*
 * Maps the t_hyb table through the EAS ORM as a flat row keyed by hyh, with no association
 * properties.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_hyb")]
    public class t_hyb : DataEntity
    {
        [PrimaryKey] public int hyh { get; set; }
        public string sfz { get; set; }
        public short hybz { get; set; }
        public string xm { get; set; }
        public short xb { get; set; }
        public short nl { get; set; }
        public short hyzk { get; set; }
        /// <summary>
        /// Non-nullable, so an object created without csrq holds DateTime.MinValue.
        /// </summary>
        public DateTime csrq { get; set; }
        public string dw { get; set; }
        public string mz { get; set; }
        public short xx { get; set; }
        public string zw { get; set; }
        public string txdz { get; set; }
        public string yb { get; set; }
        /// <summary>
        /// tel1, tel2 and tel3 are three independent string columns; nothing in this type requires
        /// any of them to be set.
        /// </summary>
        public string tel1 { get; set; }
        public string tel2 { get; set; }
        public string tel3 { get; set; }
        public string email { get; set; }
        public short yhjb { get; set; }
        public string bz { get; set; }
        public short upflag { get; set; }
    }
}
