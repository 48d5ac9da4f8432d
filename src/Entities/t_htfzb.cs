using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_htfzb")]
    public class t_htfzb : DataEntity
    {
        [PrimaryKey] public int htfzbm { get; set; }
        public string htfzmc { get; set; }
        public int fzzl { get; set; }
    }
}
