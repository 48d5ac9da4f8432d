using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_tjjd")]
    public class t_tjjd : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        [PrimaryKey] public int ksbm { get; set; }
        public string zdjg { get; set; }
        public string zdys { get; set; }
        public string czy { get; set; }
        public string djsj { get; set; }
        public string czys { get; set; }
    }
}
