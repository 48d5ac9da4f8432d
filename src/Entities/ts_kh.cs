/*
 * Maps a ts_kh row keyed by the identity khbm, the value that ts_dd.khbm and ts_khlxr.khbm refer
 * to.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("ts_kh")]
    public class ts_kh : DataEntity
    {
        [PrimaryKey, Identity] public int khbm { get; set; }
        public string khmc { get; set; }
        public string khdz { get; set; }
        public string khdh { get; set; }
        public string khzy { get; set; }
        public string zjm { get; set; }
        public short fddm { get; set; }
    }
}
