using System.ComponentModel;

namespace RENRABEX.Entities
{
    /// <summary>The examinee's status (tmztz of t_grgzb/t_ttgzb), its text in [Description].</summary>
    public enum tjryzt
    {
        [Description("待查")] daicha = -2,
        [Description("预约")] yuyue = -1,
        [Description("登记")] dengji = 0,
        [Description("未收费")] weishoufei = 1,
        [Description("已收费")] yishoufei = 2,
        [Description("加项未收费")] jiaxiang = 3,
        [Description("已回收")] huishou = 4,
        [Description("已交本")] jiaoben = 5,
        [Description("待打印")] daidayin = 6,
        [Description("已打印")] yidayin = 7,
        [Description("待审核")] daishenhe = 10
    }
}
