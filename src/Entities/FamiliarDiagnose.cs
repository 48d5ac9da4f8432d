using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("FamiliarDiagnose")]
    public class FamiliarDiagnose : DataEntity
    {
        [PrimaryKey] public int ID { get; set; }
    }
}
