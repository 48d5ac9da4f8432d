using System;

namespace RENRABEX.Entities.DTO
{
    /// <summary>A contract with its client, for label printing.</summary>
    public class dto_tjkhht
    {
        public int htbm { get; set; }
        public string htbj { get; set; }
        public int nd { get; set; }
        public string khmc { get; set; }
    }
}
