namespace RENRABEX.Entities.DTO
{
    /// <summary>An item of an analyser: measured (lx 1) or calculated by formula jsgs (lx 2).</summary>
    public class dto_jyxm
    {
        public int id { get; set; }
        public string yq { get; set; }
        public string cksx { get; set; }
        public string ckxx { get; set; }
        public string cksx1 { get; set; }
        public string ckxx1 { get; set; }
        public string dw { get; set; }
        public string dyckz { get; set; }
        public int dysx { get; set; }
        public string tdh { get; set; }
        public string xmdm { get; set; }
        public string xmmc { get; set; }
        public int lx { get; set; }
        public string jsgs { get; set; }
    }
}
