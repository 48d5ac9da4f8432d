namespace RENRABEX.Entities.DTO
{
    /// <summary>A payment line: amount je by method lx.</summary>
    public class dto_sfmx
    {
        public decimal je { get; set; }
        public int lx { get; set; }
    }
}
