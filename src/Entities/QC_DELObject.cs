/*
 * Maps QC_DELObject rows, which repeat every QC_Object column and add delrq and delczy. QCOID is a
 * primary key with no Identity mark here or in QC_Object, so a row can keep the same QCOID value
 * in both tables.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("QC_DELObject")]
    public class QC_DELObject : DataEntity
    {
        [PrimaryKey] public int QCOID { get; set; }
        public string yqbh { get; set; }
        public int qybj { get; set; }
        public string pch { get; set; }
        public string sccj { get; set; }
        public string ndName { get; set; }
        public string jyff { get; set; }
        public string hxsj { get; set; }
        public string bz { get; set; }
        public DateTime strrq { get; set; }
        public DateTime endrq { get; set; }
        public DateTime delrq { get; set; }
        public string delczy { get; set; }
    }
}
