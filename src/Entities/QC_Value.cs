/*
 * Maps QC_Value rows keyed by id, which has no Identity mark. The column types are mixed:
 * DataValue, TimeValue, jg, bzVar and sdVar are strings, jsbzVar and jssdVar are doubles, and SD
 * is a float with about seven significant digits.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("QC_Value")]
    public class QC_Value : DataEntity
    {
        [PrimaryKey] public int id { get; set; }
        public int xmbm { get; set; }
        public string DataValue { get; set; }
        public string TimeValue { get; set; }
        public int QCOID { get; set; }
        public string yqbh { get; set; }
        public string jg { get; set; }
        public string ndName { get; set; }
        public string bzVar { get; set; }
        public string sdVar { get; set; }
        public double jsbzVar { get; set; }
        public double jssdVar { get; set; }
        public int QCRID { get; set; }
        public float SD { get; set; }
    }
}
