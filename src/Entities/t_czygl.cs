using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_czygl")]
    public class t_czygl : DataEntity
    {
        [PrimaryKey] public string czym { get; set; }
        public string ygbm { get; set; }
    }
}
