/*
 * Maps the t_hzfx table keyed by the int tm; zt, shtg, upflag and fddm are short columns, and czy
 * and fx are strings.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_hzfx")]
    public class t_hzfx : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        public short zt { get; set; }
        public short shtg { get; set; }
        public short upflag { get; set; }
        public string czy { get; set; }
        public string fx { get; set; }
        public short fddm { get; set; }
    }
}
