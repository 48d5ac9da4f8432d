/*
 * Maps a ts_khlxr row with identity key lxrbm, attached to one ts_kh row through khbm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("ts_khlxr")]
    public class ts_khlxr : DataEntity
    {
        [PrimaryKey, Identity] public int lxrbm { get; set; }
        public int khbm { get; set; }
        public string xm { get; set; }
    }
}
