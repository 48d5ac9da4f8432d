using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("ts_dd")]
    public class ts_dd : DataEntity
    {
        [PrimaryKey] public int ddbm { get; set; }
        public short cjfw { get; set; }
        public short zcyy { get; set; }
    }
}
