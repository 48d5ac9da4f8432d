/*
 * Maps the t_htxmb table keyed by the pair htfzbm and zhbm, plus a short upflag.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_htxmb")]
    public class t_htxmb : DataEntity
    {
        [PrimaryKey] public int htfzbm { get; set; }
        [PrimaryKey] public int zhbm { get; set; }
        public short upflag { get; set; }
    }
}
