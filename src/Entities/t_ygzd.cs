using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ygzd")]
    public class t_ygzd : DataEntity
    {
        [PrimaryKey] public string bm { get; set; }
        public string xm { get; set; }
    }
}
