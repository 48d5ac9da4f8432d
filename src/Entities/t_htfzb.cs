using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_htfzb")]
    public class t_htfzb : DataEntity
    {
        [PrimaryKey] public int htfzbm { get; set; }
        public int htbm { get; set; }
        public string htfzmc { get; set; }
        public short jxzl { get; set; }
        public short jxgzfbj { get; set; }
        public short gzfbj { get; set; }
    }
}
