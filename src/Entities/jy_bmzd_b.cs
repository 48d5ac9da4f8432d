/*
 * Maps the jy_bmzd_b table through the EAS ORM; a row is identified by the yqbh and jybm pair
 * together.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("jy_bmzd_b")]
    public class jy_bmzd_b : DataEntity
    {
        [PrimaryKey] public string yqbh { get; set; }
        [PrimaryKey] public string jybm { get; set; }
        public string bz { get; set; }
        public string bb { get; set; }
    }
}
