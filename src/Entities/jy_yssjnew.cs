namespace RENRABEX.Entities
{
    /// <summary>A result in memory while hyjglrjsgs computes formulas: item lis code, result,
    /// item code.</summary>
    public class jy_yssjnew
    {
        public string xmbm { get; set; }
        public string jg { get; set; }
        public int jcxmbm { get; set; }
    }
}
