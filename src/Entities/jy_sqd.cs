using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("jy_sqd")]
    public class jy_sqd : DataEntity
    {
        [PrimaryKey] public string jytm { get; set; }
        public int tm { get; set; }
        public DateTime? cxsj { get; set; }
        public string cxyy { get; set; }
        public int state { get; set; }
    }
}
