/*
 * Maps the t_ttsfjl table; xh is an identity key assigned by the database.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ttsfjl")]
    public class t_ttsfjl : DataEntity
    {
        [PrimaryKey, Identity] public int xh { get; set; }
        public int htbm { get; set; }
    }
}
