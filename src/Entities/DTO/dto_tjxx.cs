using System;

namespace RENRABEX.Entities.DTO
{
    /// <summary>A contract with its client, for the group desk.</summary>
    public class dto_tjxx
    {
        public string ywdbdm { get; set; }
        public int htbm { get; set; }
        public int khbm { get; set; }
        public string khmc { get; set; }
        public int nd { get; set; }
        public string htbj { get; set; }
    }
}
