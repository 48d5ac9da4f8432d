using System;

namespace RENRABEX.Entities.DTO
{
    /// <summary>An examinee of a contract with paid add-ons, with the group's name.</summary>
    public class dto_jxfz
    {
        public string htfzmc { get; set; }
        public int tm { get; set; }
        public string xm { get; set; }
        public short xb { get; set; }
        public string xbmc { get; set; }
        public short nl { get; set; }
        public short hyzk { get; set; }
        public string hyzkmc { get; set; }
        public DateTime tjrq { get; set; }
    }
}
