using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("jy_sqd_jg")]
    public class jy_sqd_jg : DataEntity
    {
        public string jytm { get; set; }
    }
}
