/*
 * Maps Role rows keyed by id, which is marked both PrimaryKey and Identity; RoleCD.roleid is a
 * plain int.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("Role")]
    public class Role : DataEntity
    {
        [PrimaryKey, Identity] public int id { get; set; }
        public string RoleNmae { get; set; }
        public int tczl { get; set; }
    }
}
