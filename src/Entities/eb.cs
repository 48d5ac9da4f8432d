namespace RENRABEX.Entities
{
    /// <summary>An examinee's barcode, sex and name as getXb serialises them.</summary>
    public class eb<T1, T2, T3>
    {
        public eb(T1 tm, T2 xb, T3 xm)
        {
            this.tm = tm;
            this.xb = xb;
            this.xm = xm;
        }

        public T1 tm { get; set; }
        public T2 xb { get; set; }
        public T3 xm { get; set; }
    }
}
