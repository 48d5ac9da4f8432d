using System;

namespace RENRABEX.Entities.DTO
{
    /// <summary>An add-on item as the add-on desk sends it.</summary>
    public class dto_lsjx
    {
        public int zhbm { get; set; }
        public short zl { get; set; }
        public int jg { get; set; }
        public int zhj { get; set; }
        public short jyysbm { get; set; }
        public string jyys { get; set; }
        public int ksbm { get; set; }
    }
}
