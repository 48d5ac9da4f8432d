namespace RENRABEX.Entities
{
    /// <summary>States of a group examinee (t_ttgzb.tmztz).</summary>
    public enum TtgzbEnum
    {
        登记信息确定 = 1
    }
}
