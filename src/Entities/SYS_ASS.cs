/*
 * Maps SYS_ASS rows keyed by id, each owning the modules rows whose assid equals its id.
 */
using System;
using System.Collections.Generic;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("SYS_ASS")]
    public class SYS_ASS : DataEntity
    {
        [PrimaryKey] public int id { get; set; }
        public string guid { get; set; }
        public string assname { get; set; }
        public string dllname { get; set; }
        List<modules> _modules;
        /// <summary>
        /// Loaded once through LoadAll and then cached; serializing reads this getter, so it loads
        /// at that point. Replace makes deserialization assign a new list instead of adding to the
        /// list the getter returns.
        /// </summary>
        [Association(ThisKey = "id", OtherKey = "assid"), Newtonsoft.Json.JsonProperty(ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)]
        public List<modules> modules { get { return _modules ?? (_modules = LoadAll<modules>(x => x.assid == id)); } set { _modules = value; } }
    }
}
