/*
 * Maps the t_gzb table: an int key tm and an int wc.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_gzb")]
    public class t_gzb : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        public int wc { get; set; }
    }
}
