using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_sfmxb")]
    public class t_sfmxb : DataEntity
    {
        public int tm { get; set; }
    }
}
