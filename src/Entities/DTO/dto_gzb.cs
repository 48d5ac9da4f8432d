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
        public DateTime csrq { get; set; }
        public int hyh { get; set; }
        public string tcmc { get; set; }
        public int tczl { get; set; }
        public byte[] image { get; set; }
    }
}
