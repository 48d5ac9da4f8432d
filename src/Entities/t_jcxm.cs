using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jcxm")]
    public class t_jcxm : DataEntity
    {
        [PrimaryKey] public int jcxmbm { get; set; }
        public string lis { get; set; }
        public string jcxmmc { get; set; }
    }
}
