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
        public DateTime csrq { get; set; }
        public int hyh { get; set; }
        public string dh { get; set; }
        public byte[] image { get; set; }
        public DateTime tjrq { get; set; }
    }
}
