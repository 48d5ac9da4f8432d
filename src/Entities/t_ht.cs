using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ht")]
    public class t_ht : DataEntity
    {
        [PrimaryKey] public int htbm { get; set; }
        public int khbm { get; set; }
    }
}
