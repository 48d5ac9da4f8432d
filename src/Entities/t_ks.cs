/*
 * Maps the t_ks table keyed by ksbm; keshi maps the same table with a different set of columns, so
 * both can read and write the same rows.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ks")]
    public class t_ks : DataEntity
    {
        [PrimaryKey] public int ksbm { get; set; }
        public string ksmc { get; set; }
        public int lx { get; set; }
        public string kszdjg { get; set; }
        public int xssx { get; set; }
        public int zhuxiao { get; set; }
        public string bgbt { get; set; }
        public int fxsx { get; set; }
        public string bglk { get; set; }
        public string zdmc { get; set; }
    }
}
