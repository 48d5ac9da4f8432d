/*
 * Maps ts_hangye rows; hangyebm is a plain key, not Identity, so inserts must set it.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("ts_hangye")]
    public class ts_hangye : DataEntity
    {
        [PrimaryKey] public int hangyebm { get; set; }
        public string hangyemc { get; set; }
    }
}
