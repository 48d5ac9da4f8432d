/*
 * A plain property bag with no mapping attributes or logic.
 */
using System;

namespace RENRABEX.Entities.DTO
{
    /// <summary>An examinee's personal data as the registration desk edits it.</summary>
    public class dto_tjdjxx
    {
        public string xm { get; set; }
        public int tm { get; set; }
        public int lx { get; set; }
        public short xb { get; set; }
        public short hyzk { get; set; }
        public string image { get; set; }
        /// <summary>
        /// An int here but a short in dto_gzb, so copying it there needs a cast that assumes the
        /// value fits in a short.
        /// </summary>
        public int nl { get; set; }
        /// <summary>
        /// An unset csrq holds DateTime.MinValue.
        /// </summary>
        public DateTime csrq { get; set; }
        public string sfzh { get; set; }
        public string tel { get; set; }
        public string txdz { get; set; }
        public short dxtj { get; set; }
        public int hyh { get; set; }
        public string ygh { get; set; }
        public string ssbm { get; set; }
    }
}
