using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ttgzb")]
    public class t_ttgzb : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        public string xm { get; set; }
        public short xb { get; set; }
        public short nl { get; set; }
        public DateTime csrq { get; set; }
        public int hyh { get; set; }
        public string tel { get; set; }
        public short tmztz { get; set; }
        public short upflag { get; set; }
        public int tjzje { get; set; }
        public string bz { get; set; }
        public int htfzbm { get; set; }
        public int htbm { get; set; }
        public short hyzk { get; set; }
        public DateTime tjrq { get; set; }
        public string sfzh { get; set; }
        public string sex1 { get; set; }
        public string sex2 { get; set; }
        public string zjm { get; set; }
        public DateTime? dyrq { get; set; }
    }
}
