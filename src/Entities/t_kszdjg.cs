/*
 * Maps the t_kszdjg table keyed by jcxmbm and zdjg together; ksbm is declared between them but is
 * not part of the key.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_kszdjg")]
    public class t_kszdjg : DataEntity
    {
        [PrimaryKey] public int jcxmbm { get; set; }
        public int ksbm { get; set; }
        [PrimaryKey] public string zdjg { get; set; }
        public int jbbm { get; set; }
        public int xssx { get; set; }
    }
}
