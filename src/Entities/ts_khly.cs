/*
 * Maps ts_khly rows; khlybm is not Identity, so each insert must set it.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("ts_khly")]
    public class ts_khly : DataEntity
    {
        [PrimaryKey] public int khlybm { get; set; }
        public string khlymc { get; set; }
    }
}
