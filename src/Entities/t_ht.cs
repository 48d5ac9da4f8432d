using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ht")]
    public class t_ht : DataEntity
    {
        [PrimaryKey] public int htbm { get; set; }
        public int khbm { get; set; }
        public short fddm { get; set; }
        public string ywdbdm { get; set; }
        public string nd { get; set; }
        public string htbj { get; set; }
        public short htzt { get; set; }
        public DateTime htjzrq { get; set; }
    }
}
