namespace RENRABEX.Entities.DTO
{
    /// <summary>A registered item of a barcode, as the charging screens list it.</summary>
    public class dto_dxjm
    {
        public int tm { get; set; }
        public int zhbm { get; set; }
        public string zhmc { get; set; }
        public short jclb { get; set; }
        public short ztz { get; set; }
        public string cqxm { get; set; }
        public string quyu { get; set; }
        public string wlks { get; set; }
    }
}
