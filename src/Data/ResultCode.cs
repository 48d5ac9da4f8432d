namespace RENRABEX.Data
{
    /// <summary>Result codes of OperationResult.State: 1 success.</summary>
    public class ResultCode
    {
        public const byte Success = 1;
        public const byte Fail = 0;
        public const byte Error = 2;
    }
}
