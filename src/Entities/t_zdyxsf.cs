/*
 * Maps the t_zdyxsf table with a three-part key of tm, ksmc and jcxm, so one tm can have several
 * rows that differ in ksmc or jcxm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_zdyxsf")]
    public class t_zdyxsf : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        [PrimaryKey] public string ksmc { get; set; }
        [PrimaryKey] public string jcxm { get; set; }
        public string tel { get; set; }
        public string sbys { get; set; }
        public DateTime sbrq { get; set; }
    }
}
