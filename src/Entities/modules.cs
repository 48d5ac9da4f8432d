/*
 * Maps the modules table and links each row to a SYS_ASS row through assid, loading that row
 * lazily on first read.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("modules")]
    public class modules : DataEntity
    {
        [PrimaryKey] public int id { get; set; }
        public string guid { get; set; }
        public int assid { get; set; }
        public string typename { get; set; }
        public string FullName { get; set; }
        SYS_ASS _sys_ass;
        /// <summary>
        /// JsonIgnore keeps serialization from reading the getter and issuing a Load; if Load
        /// returns null the field stays null and the next read queries again.
        /// </summary>
        [Association(ThisKey = "assid", OtherKey = "id"), Newtonsoft.Json.JsonIgnore]
        public SYS_ASS sys_ass { get { return _sys_ass ?? (_sys_ass = Load<SYS_ASS>(x => x.id == assid)); } set { _sys_ass = value; } }
    }
}
