/*
 * Maps the t_grgzb table through the EAS ORM as one flat row keyed by tm, with no association
 * properties; hyh is a plain int column.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_grgzb")]
    public class t_grgzb : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        public string xm { get; set; }
        public short xb { get; set; }
        public short nl { get; set; }
        /// <summary>
        /// Non-nullable, so a new object holds DateTime.MinValue here until set; tjrq behaves the
        /// same way.
        /// </summary>
        public DateTime csrq { get; set; }
        public int hyh { get; set; }
        public string dh { get; set; }
        public short tmztz { get; set; }
        public short upflag { get; set; }
        public DateTime tjrq { get; set; }
        public int tjzje { get; set; }
        public string xiaoshou { get; set; }
        public string doctor { get; set; }
        public string bz { get; set; }
        public short tcbm { get; set; }
        public short tczl { get; set; }
        public short hyzk { get; set; }
        public string sfzh { get; set; }
        public short fddm { get; set; }
        /// <summary>
        /// One of the few nullable columns, along with dyrq and dcrq, so these can map a missing
        /// value as null.
        /// </summary>
        public short? jxqrzt { get; set; }
        public string sex1 { get; set; }
        public string sex2 { get; set; }
        public string zjm { get; set; }
        public DateTime? dyrq { get; set; }
        public string dz { get; set; }
        public short dxtj { get; set; }
        /// <summary>
        /// A string here, whereas t_czygl stores image as a byte array.
        /// </summary>
        public string image { get; set; }
        public short czjjxbj { get; set; }
        public string dysj { get; set; }
        public string djczy { get; set; }
        public DateTime? dcrq { get; set; }
        public int khlx { get; set; }
        public int hfbz { get; set; }
        public string printczy { get; set; }
    }
}
