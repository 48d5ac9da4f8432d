namespace RENRABEX.Data
{
    /// <summary>Result codes of an OperationResult's State: 1 success.</summary>
    public class ResultType
    {
        public const byte Success = 1;
        public const byte Error = 0;
    }
}
