/*
 * Maps the t_jbk table keyed by jbbm, with ksbm as a plain int column and three string columns.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jbk")]
    public class t_jbk : DataEntity
    {
        [PrimaryKey] public int jbbm { get; set; }
        public int ksbm { get; set; }
        public string jbmc { get; set; }
        public string zjm { get; set; }
        public string txnr { get; set; }
    }
}
