using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jyms")]
    public class t_jyms : DataEntity
    {
        public short ksbm { get; set; }
        public string zyzd { get; set; }
        public string jcjy { get; set; }
    }
}
