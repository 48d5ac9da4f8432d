namespace RENRABEX.Entities.DTO
{
    /// <summary>An item printed on a label, bs copies.</summary>
    public class dto_item
    {
        public string zhmc { get; set; }
        public string name { get; set; }
        public short jydl { get; set; }
        public string note { get; set; }
        public int bs { get; set; }
        public int zhbm { get; set; }
    }
}
