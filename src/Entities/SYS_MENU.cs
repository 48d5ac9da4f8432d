/*
 * Maps SYS_MENU rows keyed by id; modulesid selects the modules row that module loads.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("SYS_MENU")]
    public class SYS_MENU : DataEntity
    {
        [PrimaryKey] public int id { get; set; }
        public string menuname { get; set; }
        public byte mtype { get; set; }
        public byte opentype { get; set; }
        public int pid { get; set; }
        public int px { get; set; }
        public int modulesid { get; set; }
        modules _module;
        /// <summary>
        /// On the first read, loads and caches the modules row whose id equals modulesid, so
        /// changing modulesid later leaves the old row cached; JsonIgnore skips this property when
        /// serializing.
        /// </summary>
        [Association(ThisKey = "modulesid", OtherKey = "id"), Newtonsoft.Json.JsonIgnore]
        public modules module { get { return _module ?? (_module = Load<modules>(x => x.id == modulesid)); } set { _module = value; } }
    }
}
