/*
 * Maps QC_Items rows keyed by xmbm; QCOID and yqbh repeat QC_Object columns without an
 * association. jsbzVar and jssdVar are strings here but doubles in QC_Value.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("QC_Items")]
    public class QC_Items : DataEntity
    {
        [PrimaryKey] public int xmbm { get; set; }
        public string yqbh { get; set; }
        public int QCOID { get; set; }
        public string xmmc { get; set; }
        public string ywmc { get; set; }
        public int qybj { get; set; }
        public string bzVar { get; set; }
        public string sdVar { get; set; }
        public string jsbzVar { get; set; }
        public string jssdVar { get; set; }
    }
}
