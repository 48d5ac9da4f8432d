/*
 * Maps the jy_yiqi table through the EAS ORM, keyed by the string yq.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("jy_yiqi")]
    public class jy_yiqi : DataEntity
    {
        [PrimaryKey] public string yq { get; set; }
        public int yqlb { get; set; }
        public string yqmc { get; set; }
        public string yqxh { get; set; }
        public string dnname { get; set; }
        /// <summary>
        /// Non-nullable, so an object created without azrq holds DateTime.MinValue.
        /// </summary>
        public DateTime azrq { get; set; }
        public int zhuxiao { get; set; }
    }
}
