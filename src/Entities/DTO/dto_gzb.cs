/*
 * Has no mapping attributes, so it is a plain property bag rather than a table entity; each member
 * is an auto-property with no logic.
 */
using System;

namespace RENRABEX.Entities.DTO
{
    /// <summary>An examinee as the front desk and the devices see it.</summary>
    public class dto_gzb
    {
        public int tm { get; set; }
        public string xm { get; set; }
        public short xb { get; set; }
        public short nl { get; set; }
        /// <summary>
        /// csrq and tjrq are non-nullable DateTime, so an unset one holds DateTime.MinValue.
        /// </summary>
        public DateTime csrq { get; set; }
        /// <summary>
        /// An int here but a string in T_drxpjl, so copying between them needs parsing or
        /// formatting.
        /// </summary>
        public int hyh { get; set; }
        public string tcmc { get; set; }
        public int tczl { get; set; }
        public short tmztz { get; set; }
        public int lx { get; set; }
        public int tcbm { get; set; }
        public string khmc { get; set; }
        public short hyzk { get; set; }
        public DateTime tjrq { get; set; }
        public string sfzh { get; set; }
        public string ygdh { get; set; }
        public string image { get; set; }
        public string ygbh { get; set; }
        public string ygbm { get; set; }
        public short jxgzfbj { get; set; }
        public short fddm { get; set; }
        public short gzfbj { get; set; }
        public short jxzl { get; set; }
        public string dwmc { get; set; }
        public int hfbz { get; set; }
    }
}
