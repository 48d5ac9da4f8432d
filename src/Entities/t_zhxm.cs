using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_zhxm")]
    public class t_zhxm : DataEntity
    {
        [PrimaryKey] public int zhbm { get; set; }
        public int ksbm { get; set; }
        public int fddm { get; set; }
        public string zhuxiao { get; set; }
        public int xssx { get; set; }
        public string zjm { get; set; }
        public short xb { get; set; }
        public short hyzk { get; set; }
        public string zhmc { get; set; }
        public decimal jg_v { get; set; }
        public decimal mzjg_v { get; set; }
        public short wsbj { get; set; }
    }
}
