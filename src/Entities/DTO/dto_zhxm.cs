namespace RENRABEX.Entities.DTO
{
    /// <summary>A combination item as the front desk books it, with its department's name.</summary>
    public class dto_zhxm
    {
        public int zhbm { get; set; }
        public string zhmc { get; set; }
        public int ksbm { get; set; }
        public string ksmc { get; set; }
        public decimal jg { get; set; }
        public decimal mzjg { get; set; }
        public short xb { get; set; }
        public short hyzk { get; set; }
        public string zjm { get; set; }
    }
}
