using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_tc")]
    public class t_tc : DataEntity
    {
        [PrimaryKey] public short tcbm { get; set; }
        public string tcmc { get; set; }
    }
}
