/*
 * Maps the t_ygzd table keyed by the short bm and lazily links each row to a FenDian row by
 * matching yydm to fddm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ygzd")]
    public class t_ygzd : DataEntity
    {
        [PrimaryKey] public short bm { get; set; }
        public string xm { get; set; }
        public short zhuxiao { get; set; }
        public short yydm { get; set; }
        public string zjm { get; set; }
        public int ssks { get; set; }
        /// <summary>
        /// Cache for fendian, filled on first read; changing yydm later does not reload it.
        /// </summary>
        FenDian _fendian;
        [Association(ThisKey = "yydm", OtherKey = "fddm"), Newtonsoft.Json.JsonIgnore]
        public FenDian fendian { get { return _fendian ?? (_fendian = Load<FenDian>(x => x.fddm == yydm)); } set { _fendian = value; } }
    }
}
