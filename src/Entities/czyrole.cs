/*
 * Maps a row of the czyrole table, keyed jointly by czyid and roleid.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("czyrole")]
    public class czyrole : DataEntity
    {
        [PrimaryKey] public string czyid { get; set; }
        [PrimaryKey] public int roleid { get; set; }
    }
}
