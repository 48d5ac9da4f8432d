/*
 * Maps the t_ht table keyed by htbm and lazily links each row to its t_kh row by matching khbm on
 * both sides.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ht")]
    public class t_ht : DataEntity
    {
        [PrimaryKey] public int htbm { get; set; }
        public int khbm { get; set; }
        public string ywdbdm { get; set; }
        public int nd { get; set; }
        public string htbj { get; set; }
        public int yjtjrs { get; set; }
        public DateTime htqsrq { get; set; }
        public DateTime htjzrq { get; set; }
        public string khhtlxr { get; set; }
        public string khlxrdh { get; set; }
        public short htzt { get; set; }
        public short fddm { get; set; }

        /// <summary>
        /// Cache for khbianma; once loaded it is kept even if khbm later changes, and a null load
        /// result is retried on each read.
        /// </summary>
        t_kh _khbianma;
        [Association(ThisKey = "khbm", OtherKey = "khbm"), Newtonsoft.Json.JsonIgnore]
        public t_kh khbianma { get { return _khbianma ?? (_khbianma = Load<t_kh>(k => k.khbm == khbm)); } set { _khbianma = value; } }
    }
}
