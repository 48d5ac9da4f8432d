/*
 * Maps ts_khzt rows; khztbm is a plain key, so inserts must give it a value.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("ts_khzt")]
    public class ts_khzt : DataEntity
    {
        [PrimaryKey] public int khztbm { get; set; }
        public string khztmc { get; set; }
    }
}
