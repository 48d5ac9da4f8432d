/*
 * Maps T_drxpjl rows keyed by xh, which, unlike Advice.ID, has no Identity mark. Apart from the
 * ints xh, tm and paper, the shorts sftf and sfjx and the DateTime rq, every column is a string.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("T_drxpjl")]
    public class T_drxpjl : DataEntity
    {
        [PrimaryKey] public int xh { get; set; }
        public int tm { get; set; }
        /// <summary>
        /// A string here while dto_gzb.hyh is an int, so copying between them needs parsing or
        /// formatting.
        /// </summary>
        public string hyh { get; set; }
        public string xm { get; set; }
        public string sfczy { get; set; }
        public string dw { get; set; }
        public string age { get; set; }
        public string tcorfzname { get; set; }
        public string jzmoney { get; set; }
        public string shouldpay { get; set; }
        public string pay { get; set; }
        public string nomoney { get; set; }
        public string jzcard { get; set; }
        public string bank { get; set; }
        public string checkpaper { get; set; }
        public string tccard { get; set; }
        public string shouka { get; set; }
        public string cash { get; set; }
        public string sex { get; set; }
        public short sftf { get; set; }
        public short sfjx { get; set; }
        public DateTime rq { get; set; }
        public int paper { get; set; }
    }
}
