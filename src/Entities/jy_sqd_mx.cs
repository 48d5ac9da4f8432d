/*
 * Maps the jy_sqd_mx table through the EAS ORM; jytm, zhxmbm and tm are plain columns with no
 * association to other entities.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("jy_sqd_mx")]
    public class jy_sqd_mx : DataEntity
    {
        public string jytm { get; set; }
        public int zhxmbm { get; set; }
        public string zhxmmc { get; set; }
        public int tm { get; set; }
        public string fxxx { get; set; }
        public string bz { get; set; }
    }
}
