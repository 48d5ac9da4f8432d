/*
 * Maps Lis_SampleConfig rows keyed by the string color, each with a SampleName.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("Lis_SampleConfig")]
    public class Lis_SampleConfig : DataEntity
    {
        [PrimaryKey] public string color { get; set; }
        public string SampleName { get; set; }
    }
}
