using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ygzd")]
    public class t_ygzd : DataEntity
    {
        [PrimaryKey] public short bm { get; set; }
        public string xm { get; set; }
        public short zhuxiao { get; set; }
    }
}
