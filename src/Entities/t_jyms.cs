/*
 * Maps the t_jyms table keyed by the short ksbm and the string zyzd together, with two string
 * columns.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_jyms")]
    public class t_jyms : DataEntity
    {
        [PrimaryKey] public short ksbm { get; set; }
        [PrimaryKey] public string zyzd { get; set; }
        public string zjm { get; set; }
        public string jcjy { get; set; }
    }
}
