using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_zhxm")]
    public class t_zhxm : DataEntity
    {
        [PrimaryKey] public int zhbm { get; set; }
        public string zhmc { get; set; }
        public short jclb { get; set; }
        public int xssx { get; set; }
        public decimal jg_v { get; set; }
        public int ksbm { get; set; }
        public short xb { get; set; }
        public short hyzk { get; set; }
    }
}
