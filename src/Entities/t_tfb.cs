using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_tfb")]
    public class t_tfb : DataEntity
    {
        public int tm { get; set; }
    }
}
