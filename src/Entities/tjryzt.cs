using System.ComponentModel;

namespace RENRABEX.Entities
{
    /// <summary>An examinee's status (tmztz of t_ttgzb and t_grgzb), with the text shown for it.</summary>
    public enum tjryzt
    {
        [Description("待查")] 待查 = -2,
        [Description("预约")] 预约 = -1,
        [Description("登记")] 登记 = 0,
        [Description("确认")] 确认 = 1,
        [Description("已收费")] 已收费 = 2,
        [Description("加项未收费")] 加项未收费 = 3,
        [Description("完成")] 完成 = 4,
        [Description("交本")] 交本 = 5,
        [Description("待打印")] 待打印 = 6,
        [Description("已打印")] 已打印 = 7,
        [Description("待审核")] 待审核 = 10
    }
}
