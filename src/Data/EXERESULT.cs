namespace RENRABEX.Data
{
    /// <summary>The result of a lab operation.</summary>
    public class EXERESULT
    {
        public const byte ERROR = 0;
        public const byte SUCCESS = 1;
    }
}
