/*
 * Maps FamiliarDiagnose rows keyed by the identity ID; apart from ID and the int R1, every column
 * is a string, and ItemIndexResultTemplet refers to them only by a plain int.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("FamiliarDiagnose")]
    public class FamiliarDiagnose : DataEntity
    {
        [Identity, PrimaryKey] public int ID { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public string RecheckAdvice { get; set; }
        public string MoreAdviceCheckItem { get; set; }
        public string PY { get; set; }
        public int R1 { get; set; }
    }
}
