using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("T_drxpjl")]
    public class T_drxpjl : DataEntity
    {
        [PrimaryKey] public int xh { get; set; }
        public DateTime rq { get; set; }
        public int tm { get; set; }
        public string xm { get; set; }
        public short sex { get; set; }
        public short age { get; set; }
        public string dw { get; set; }
        public int hyh { get; set; }
        public int bank { get; set; }
        public int cash { get; set; }
        public int checkpaper { get; set; }
        public string jzcard { get; set; }
        public int jzmoney { get; set; }
        public int nomoney { get; set; }
        public int paper { get; set; }
        public int pay { get; set; }
        public short sfjx { get; set; }
        public short sftf { get; set; }
        public int shouldpay { get; set; }
        public string tccard { get; set; }
        public string tcorfzname { get; set; }
        public int shouka { get; set; }
        public string sfczy { get; set; }
    }
}
