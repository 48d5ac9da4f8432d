/*
 * Maps ts_quyu rows; quyubm is not Identity, so callers set it on insert.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("ts_quyu")]
    public class ts_quyu : DataEntity
    {
        [PrimaryKey] public int quyubm { get; set; }
        public string quyumc { get; set; }
    }
}
