/*
 * Maps the t_ks table, the same table as the t_ks entity, but exposes a different set of columns
 * such as kszjm, fddm and ccks.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ks")]
    public class keshi : DataEntity
    {
        [PrimaryKey] public int ksbm { get; set; }
        public int zhuxiao { get; set; }
        public string ksmc { get; set; }
        public int lx { get; set; }
        public int fddm { get; set; }
        public string kszjm { get; set; }
        public string upflag { get; set; }
        public string zoom { get; set; }
        public int ccks { get; set; }
        public string bgbt { get; set; }
    }
}
