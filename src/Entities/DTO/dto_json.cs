using System.Collections.Generic;

namespace RENRABEX.Entities.DTO
{
    /// <summary>A label-printer message wrapping the labels in tag.</summary>
    public class dto_json
    {
        public int s { get; set; }
        public string message { get; set; }
        public int needqd { get; set; }
        public string tj { get; set; }
        public List<dto_tmdy> tag { get; set; }
    }
}
