/*
 * Maps Advice rows keyed by the identity ID; ItemIndexResultTemplet keeps only a plain int
 * AdviceID, with no association.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("Advice")]
    public class Advice : DataEntity
    {
        [Identity, PrimaryKey] public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PY { get; set; }
    }
}
