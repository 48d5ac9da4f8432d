/*
 * Maps the t_czygl table, keyed by czym, and lazily links each row to its t_ygzd row by matching
 * ygbm to bm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_czygl")]
    public class t_czygl : DataEntity
    {
        [PrimaryKey] public string czym { get; set; }
        public short ygbm { get; set; }

        /// <summary>
        /// Cache for yonggong; once filled on first read it is not reloaded if ygbm changes
        /// afterward.
        /// </summary>
        t_ygzd _yonggong;
        [Association(ThisKey = "ygbm", OtherKey = "bm"), Newtonsoft.Json.JsonIgnore]
        public t_ygzd yonggong { get { return _yonggong ?? (_yonggong = Load<t_ygzd>(y => y.bm == ygbm)); } set { _yonggong = value; } }
        public string czymm { get; set; }
        public int zhuxiao { get; set; }
        public byte[] image { get; set; }
        public byte[] image1 { get; set; }
    }
}
