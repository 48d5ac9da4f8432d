namespace RENRABEX.Entities.DTO
{
    /// <summary>The contract group and customer of a group barcode.</summary>
    public class dto_htfz
    {
        public string fzmc { get; set; }
        public string khmc { get; set; }
    }
}
