/*
 * Maps the t_kh table keyed by khbm; t_ht loads rows of this type lazily by matching its own khbm
 * to this key.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_kh")]
    public class t_kh : DataEntity
    {
        [PrimaryKey] public int khbm { get; set; }
        public string khmc { get; set; }
        public string khdz { get; set; }
        public string khgddh { get; set; }
        public string khyb { get; set; }
        public string khlxr { get; set; }
        public short fddm { get; set; }
        public string zjm { get; set; }
    }
}
