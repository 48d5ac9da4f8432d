namespace RENRABEX.BLL
{
    /// <summary>
    /// The queue caller. This minimal version only lets the billing files build; it is replaced
    /// by the front-desk issue's (issue 4) src/PaiDuiJiaoHaoBLL.cs.
    /// </summary>
    public static class PaiDuiJiaoHaoBLL
    {
        public static string sendPaiduixinxi(int tm)
        {
            return "";
        }
    }
}
