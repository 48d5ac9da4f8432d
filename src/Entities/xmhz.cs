/*
 * Maps an xmhz row whose primary key is the three columns jcxmbm, yqbh and yydm together. A single
 * row is identified only when all three match.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("xmhz")]
    public class xmhz : DataEntity
    {
        [PrimaryKey] public string jcxmbm { get; set; }
        [PrimaryKey] public string yqbh { get; set; }
        [PrimaryKey] public short yydm { get; set; }
        public int lyhzs { get; set; }
        public int bcz { get; set; }
        public string lyzs { get; set; }
        public string bgqbz { get; set; }
    }
}
