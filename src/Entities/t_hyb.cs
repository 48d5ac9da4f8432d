using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_hyb")]
    public class t_hyb : DataEntity
    {
        [PrimaryKey] public int hyh { get; set; }
        public string sfz { get; set; }
    }
}
