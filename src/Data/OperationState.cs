namespace RENRABEX.Data
{
    /// <summary>Result codes of OperationResult.State.</summary>
    public class OperationState
    {
        public const byte Error = 0;
        public const byte Success = 1;
        public const byte Failure = 2;
    }
}
