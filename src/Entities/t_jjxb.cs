using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jjxb")]
    public class t_jjxb : DataEntity
    {
        public int tm { get; set; }
        public int zhbm { get; set; }
    }
}
