namespace RENRABEX.Data
{
    /// <summary>Result codes of OperationResult.State.</summary>
    public class OprState
    {
        public const byte Fail = 0;
        public const byte Success = 1;
    }
}
