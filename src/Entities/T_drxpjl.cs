using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("T_drxpjl")]
    public class T_drxpjl : DataEntity
    {
        public int tm { get; set; }
        public DateTime rq { get; set; }
        public short sfjx { get; set; }
    }
}
