using System;

namespace RENRABEX.Entities.DTO
{
    /// <summary>A combined item with its price.</summary>
    public class dto_zhxm
    {
        public string zhmc { get; set; }
        public int zhbm { get; set; }
        public decimal jg { get; set; }
    }
}
