/*
 * Maps RoleCD rows keyed by the pair roleid and menuid.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("RoleCD")]
    public class RoleCD : DataEntity
    {
        [PrimaryKey] public int roleid { get; set; }
        [PrimaryKey] public int menuid { get; set; }
        SYS_MENU _menu;
        /// <summary>
        /// Loads and caches the SYS_MENU whose id equals menuid on the first read; JsonIgnore keeps
        /// serialization from triggering that load.
        /// </summary>
        [Association(ThisKey = "menuid", OtherKey = "id"), Newtonsoft.Json.JsonIgnore]
        public SYS_MENU menu { get { return _menu ?? (_menu = Load<SYS_MENU>(x => x.id == menuid)); } set { _menu = value; } }
    }
}
