/*
 * Maps the t_jxysjl table as seven plain columns, including a non-nullable rq that holds
 * DateTime.MinValue when unset.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jxysjl")]
    public class t_jxysjl : DataEntity
    {
        public int tm { get; set; }
        public int zhbm { get; set; }
        public short ysbm { get; set; }
        public string ywdb { get; set; }
        public short upflag { get; set; }
        public short fddm { get; set; }
        public DateTime rq { get; set; }
    }
}
