/*
 * Maps the lis_jydl table, holding only the int key lisdl.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("lis_jydl")]
    public class lis_jydl : DataEntity
    {
        [PrimaryKey] public int lisdl { get; set; }
    }
}
