namespace RENRABEX.Data
{
    /// <summary>The answer of a service call: State (1 success), Message and Tag.</summary>
    public class OperationResult
    {
        public byte State { get; set; }
        public string Message { get; set; }
        public string Tag { get; set; }
    }
}
