namespace RENRABEX.Data
{
    /// <summary>The answer of jyaddresult: the result was inserted or updated, or the item or sample is unknown.</summary>
    public class JYRES
    {
        public const byte XMERROR = 0;
        public const byte INSERT = 1;
        public const byte UPDATE = 2;
    }
}
