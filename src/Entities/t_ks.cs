using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ks")]
    public class t_ks : DataEntity
    {
        [PrimaryKey] public int ksbm { get; set; }
        public string ksmc { get; set; }
    }
}
