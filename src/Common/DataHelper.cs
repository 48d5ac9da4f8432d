namespace RENRABEX.BLL.Common
{
    /// <summary>
    /// Helpers of the label printing.
    /// </summary>
    public static class DataHelper
    {
        /// <summary>The number of extra barcode labels for an extra-label count amksl.</summary>
        public static int getEnCount(int amksl)
        {
            return amksl;
        }
    }
}
