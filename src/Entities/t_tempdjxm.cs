using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_tempdjxm")]
    public class t_tempdjxm : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        [PrimaryKey] public int zhbm { get; set; }
        public short ztz { get; set; }
        public short dytmsl { get; set; }
        public short lissuccess { get; set; }
        public DateTime djrq { get; set; }
        public string djsj { get; set; }
        public int ksbm { get; set; }
        public string czy { get; set; }
        public short upflag { get; set; }
        public short fddm { get; set; }
        public int jg { get; set; }
        public int zhjg { get; set; }
        public string v_ztz { get; set; }
    }
}
