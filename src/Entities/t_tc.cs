/*
 * Maps the t_tc table keyed by the short tcbm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_tc")]
    public class t_tc : DataEntity
    {
        [PrimaryKey] public short tcbm { get; set; }
        public string tcmc { get; set; }
        public short fddm { get; set; }
        /// <summary>
        /// upflag is a string here, while other entities such as t_htxmb store upflag as a short.
        /// </summary>
        public string upflag { get; set; }
        public short zhuxiao { get; set; }
        public short xb { get; set; }
        public short hyzk { get; set; }
    }
}
