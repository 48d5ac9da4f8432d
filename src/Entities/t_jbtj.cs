/*
 * Maps the t_jbtj table with four plain columns: the ints tm, jbbm and upflag and the short fddm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jbtj")]
    public class t_jbtj : DataEntity
    {
        public int tm { get; set; }
        public int jbbm { get; set; }
        public int upflag { get; set; }
        public short fddm { get; set; }
    }
}
