namespace RENRABEX.Data
{
    /// <summary>Result codes of OperationResult.State: 1 success.</summary>
    public class DataState
    {
        public const byte Failure = 0;
        public const byte Successful = 1;
    }
}
