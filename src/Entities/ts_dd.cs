/*
 * Maps one row of table ts_dd through the EAS ORM, keyed by the identity column ddbm. It carries
 * two lazily loaded links: khbianma points to the ts_kh row with the same khbm, and xsczymc points
 * to the t_czygl row whose czym equals xsczy.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("ts_dd")]
    public class ts_dd : DataEntity
    {
        [PrimaryKey, Identity] public int ddbm { get; set; }
        public int khbm { get; set; }
        public int ddzt { get; set; }
        public int xsshtg { get; set; }
        public string xsshczy { get; set; }
        public string xsshyj { get; set; }
        public int cwshtg { get; set; }
        public string cwshczy { get; set; }
        public string cwshyj { get; set; }
        public int nd { get; set; }
        public string ddbj { get; set; }
        public int yjtjrs { get; set; }
        public DateTime qsrq { get; set; }
        public DateTime jzrq { get; set; }
        public short fddm { get; set; }
        public string xsczy { get; set; }

        ts_kh _khbianma;
        /// <summary>
        /// The getter loads on first read and caches the result. A null result is not cached, so
        /// every later read runs the query again. Changing khbm after a load does not reload the
        /// link; assign null to force a fresh query. JsonIgnore keeps it out of Newtonsoft
        /// serialisation.
        /// </summary>
        [Association(ThisKey = "khbm", OtherKey = "khbm"), Newtonsoft.Json.JsonIgnore]
        public ts_kh khbianma { get { return _khbianma ?? (_khbianma = Load<ts_kh>(k => k.khbm == khbm)); } set { _khbianma = value; } }

        t_czygl _xsczymc;
        /// <summary>
        /// Follows the same caching and reload rules as khbianma, matching xsczy against
        /// t_czygl.czym.
        /// </summary>
        [Association(ThisKey = "xsczy", OtherKey = "czym"), Newtonsoft.Json.JsonIgnore]
        public t_czygl xsczymc { get { return _xsczymc ?? (_xsczymc = Load<t_czygl>(c => c.czym == xsczy)); } set { _xsczymc = value; } }
        public short cjfw { get; set; }
        public short zcyy { get; set; }
    }
}
