/*
 * The middle level of the label tree: dto_tmdy.jymx holds these, and each one holds its dto_item
 * rows in xmlist, which is null until assigned.
 */
using System.Collections.Generic;

namespace RENRABEX.Entities.DTO
{
    /// <summary>A label's group of lab items.</summary>
    public class dto_tmmx
    {
        public short jydl { get; set; }
        public string note { get; set; }
        public int type { get; set; }
        public string value { get; set; }
        public List<dto_item> xmlist { get; set; }
    }
}
