namespace RENRABEX.Entities.DTO
{
    /// <summary>A contract group and how many of its examinees are not yet examined.</summary>
    public class dto_wjrs
    {
        public int htfzbm { get; set; }
        public string htfzmc { get; set; }
        public int wjrs { get; set; }
    }
}
