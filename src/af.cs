namespace RENRABEX.BLL
{
    /// <summary>An analyser item as the review reads it: code, upper and lower reference
    /// values, unit and name.</summary>
    public class af<T1, T2, T3, T4, T5>
    {
        public af(T1 jyxm, T2 cksx, T3 ckxx, T4 dw, T5 xmmc)
        {
            this.jyxm = jyxm;
            this.cksx = cksx;
            this.ckxx = ckxx;
            this.dw = dw;
            this.xmmc = xmmc;
        }

        public T1 jyxm { get; }
        public T2 cksx { get; }
        public T3 ckxx { get; }
        public T4 dw { get; }
        public T5 xmmc { get; }
    }
}
