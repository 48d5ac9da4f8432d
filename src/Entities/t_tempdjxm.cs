/*
 * Maps the t_tempdjxm table through the EAS ORM as one wide row keyed by tm and zhbm together,
 * with no association properties; columns such as jytm, yqbh and bbh share names with columns of
 * the jy_ tables, but no link is declared.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_tempdjxm")]
    public class t_tempdjxm : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        [PrimaryKey] public int zhbm { get; set; }
        public short ztz { get; set; }
        public short dytmsl { get; set; }
        public short lissuccess { get; set; }
        public DateTime djrq { get; set; }
        public string djsj { get; set; }
        public int ksbm { get; set; }
        public string czy { get; set; }
        public short upflag { get; set; }
        public short fddm { get; set; }
        public string jg { get; set; }
        public int zhjg { get; set; }
        public string v_ztz { get; set; }
        public string st { get; set; }
        public string sqxm { get; set; }
        /// <summary>
        /// scsj and jyrq are nullable, so rows without them map to null; djrq is not nullable and
        /// holds DateTime.MinValue when unset.
        /// </summary>
        public DateTime? scsj { get; set; }
        public string brlb { get; set; }
        public string checkpoint { get; set; }
        public string isling { get; set; }
        public string jiapian { get; set; }
        public int jzks { get; set; }
        public string unit { get; set; }
        public string bbbh { get; set; }
        /// <summary>
        /// xb is a string here, unlike the short xb in t_grgzb and t_zhxm.
        /// </summary>
        public string xb { get; set; }
        public string xm { get; set; }
        public string yzztlx { get; set; }
        public string ksmc { get; set; }
        public string yjtj { get; set; }
        public DateTime? jyrq { get; set; }
        public int zxks { get; set; }
        public int jyzf { get; set; }
        public string jytm { get; set; }
        public string ptm { get; set; }
        public string yqbh { get; set; }
        public int bbh { get; set; }
        public string xmdm { get; set; }
        public string shysgh { get; set; }
    }
}
