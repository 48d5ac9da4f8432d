using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jbtj")]
    public class t_jbtj : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        [PrimaryKey] public int jbbm { get; set; }
        [PrimaryKey] public int upflag { get; set; }
        [PrimaryKey] public short fddm { get; set; }
    }
}
