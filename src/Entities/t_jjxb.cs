/*
 * Maps the t_jjxb table through the EAS ORM; only xh is marked as the key, while tm and zhbm are
 * ordinary columns.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jjxb")]
    public class t_jjxb : DataEntity
    {
        public int tm { get; set; }
        public int zhbm { get; set; }
        public short ysfbz { get; set; }
        public int zl { get; set; }
        public short jjx { get; set; }
        public short jjxlx { get; set; }
        public int jjxje { get; set; }
        public short upflag { get; set; }
        /// <summary>
        /// The attribute makes xh the key, not its position in the member list.
        /// </summary>
        [PrimaryKey] public int xh { get; set; }
        public short jglx { get; set; }
        public string czy { get; set; }
        public short fddm { get; set; }
    }
}
