using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jbk")]
    public class t_jbk : DataEntity
    {
        [PrimaryKey] public int jbbm { get; set; }
        public int ksbm { get; set; }
    }
}
