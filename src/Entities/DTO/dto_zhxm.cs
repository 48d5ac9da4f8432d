/*
 * jg and mzjg are decimal here, while dto_lsjx.jg is an int; an explicit cast to int truncates, so
 * 12.5 becomes 12.
 */
using System;

namespace RENRABEX.Entities.DTO
{
    /// <summary>A combined item with its price.</summary>
    public class dto_zhxm
    {
        public string zhmc { get; set; }
        public int zhbm { get; set; }
        public decimal jg { get; set; }
        public int ksbm { get; set; }
        public string ksmc { get; set; }
        public decimal mzjg { get; set; }
        public short xb { get; set; }
        public short hyzk { get; set; }
        public string zjm { get; set; }
    }
}
