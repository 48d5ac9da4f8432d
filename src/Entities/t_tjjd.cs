/*
 * Maps the t_tjjd table through the EAS ORM with a two-part key of tm and ksbm, so each ksbm has
 * at most one row per tm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_tjjd")]
    public class t_tjjd : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        [PrimaryKey] public int ksbm { get; set; }
        public string zdjg { get; set; }
        public string zdys { get; set; }
        public string czy { get; set; }
        /// <summary>
        /// djsj is a string, while jyrq, scsj and shrq are nullable DateTime values, so only those
        /// three map a missing time as null.
        /// </summary>
        public string djsj { get; set; }
        public DateTime? jyrq { get; set; }
        public string jybmbb { get; set; }
        public string unit { get; set; }
        /// <summary>
        /// jcxm is a string here, whereas t_bwwh stores jcxm as an int.
        /// </summary>
        public string jcxm { get; set; }
        public DateTime? scsj { get; set; }
        public string brlb { get; set; }
        public string checkpoint { get; set; }
        public string isling { get; set; }
        public string jiapian { get; set; }
        public int jzks { get; set; }
        public string xb { get; set; }
        public string xm { get; set; }
        public string yzlx { get; set; }
        public string ks { get; set; }
        public string yjtj { get; set; }
        public int zxks { get; set; }
        public string ksys { get; set; }
        public DateTime? shrq { get; set; }
        public string czys { get; set; }
    }
}
