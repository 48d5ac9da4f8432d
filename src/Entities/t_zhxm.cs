using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_zhxm")]
    public class t_zhxm : DataEntity
    {
        [PrimaryKey] public int zhbm { get; set; }
        public string zhmc { get; set; }
        public int ksbm { get; set; }
    }
}
