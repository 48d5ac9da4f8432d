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
        public decimal fzjg { get; set; }
        public decimal ssjg { get; set; }
        public int fzzl { get; set; }
        public int gzfbj { get; set; }
        public int jxgzfbj { get; set; }
        public short tcbm { get; set; }
    }
}
