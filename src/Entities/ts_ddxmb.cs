using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("ts_ddxmb")]
    public class ts_ddxmb : DataEntity
    {
        [PrimaryKey] public int ddfzbm { get; set; }
        [PrimaryKey] public int zhbm { get; set; }
    }
}
