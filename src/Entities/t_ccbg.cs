/*
 * Maps the t_ccbg table with a three-part key of tmh, ksbm and image_path.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ccbg")]
    public class t_ccbg : DataEntity
    {
        [PrimaryKey] public int tmh { get; set; }
        [PrimaryKey] public int ksbm { get; set; }
        [PrimaryKey] public string image_path { get; set; }
        /// <summary>
        /// NotColumn keeps these bytes out of the mapped columns, so only image_path is persisted
        /// through this type.
        /// </summary>
        [NotColumn] public byte[] image { get; set; }
    }
}
