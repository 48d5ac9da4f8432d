using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jjxb")]
    public class t_jjxb : DataEntity
    {
        [PrimaryKey] public int xh { get; set; }
        public int tm { get; set; }
        public int zhbm { get; set; }
        public short jjx { get; set; }
        public short ysfbz { get; set; }
        public short jjxlx { get; set; }
        public short zl { get; set; }
        public int jjxje { get; set; }
        public short jglx { get; set; }
        public string czy { get; set; }
        public short fddm { get; set; }
    }
}
