namespace RENRABEX.Data
{
    /// <summary>The state of a registered lab sample (jy_yhxx.state): USABLE while it may still be edited; review sets 1.</summary>
    public class STATEUSER
    {
        public const byte USABLE = 0;
    }
}
