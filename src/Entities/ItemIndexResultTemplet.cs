/*
 * Maps ItemIndexResultTemplet rows keyed by the identity ID. ItemIndexID, FamiliarDiagnoseID,
 * AdviceID and IllnessSortID are plain ints with no Association, so no related row is loaded from
 * them.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("ItemIndexResultTemplet")]
    public class ItemIndexResultTemplet : DataEntity
    {
        [Identity, PrimaryKey] public int ID { get; set; }
        public int ItemIndexID { get; set; }
        public int FamiliarDiagnoseID { get; set; }
        public int AdviceID { get; set; }
        public int IllnessSortID { get; set; }
        public string Description { get; set; }
        public string DescriptionPY { get; set; }
        public int ShowIndex { get; set; }
        public int DefaultSelected { get; set; }
    }
}
