/*
 * Maps ts_khlx rows; khlxbm is a plain key, not Identity, so inserts must supply it.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("ts_khlx")]
    public class ts_khlx : DataEntity
    {
        [PrimaryKey] public int khlxbm { get; set; }
        public string khlxmc { get; set; }
    }
}
