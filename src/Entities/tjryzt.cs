using System.ComponentModel;

namespace RENRABEX.Entities
{
    /// <summary>States of an examinee (tmztz), with the text the lists show.</summary>
    public enum tjryzt
    {
        [Description("待查")] 待查 = -2,
        [Description("预约")] 预约 = -1,
        [Description("未检")] 未检 = 0,
        [Description("登记")] 登记 = 1,
        [Description("体检中")] 体检中 = 2,
        [Description("加项未交费")] 加项未交费 = 3,
        [Description("回收")] 回收 = 4,
        [Description("交本")] 交本 = 5,
        [Description("待打印")] 待打印 = 6,
        [Description("已打印")] 已打印 = 7,
        [Description("待审核")] 待审核 = 10
    }
}
