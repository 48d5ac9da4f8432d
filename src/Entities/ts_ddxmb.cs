/*
 * Maps a ts_ddxmb row, under its own identity key id, that joins one ts_ddfzb (ddfzbm) to one
 * zhbm.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("ts_ddxmb")]
    public class ts_ddxmb : DataEntity
    {
        [PrimaryKey, Identity] public int id { get; set; }
        public int ddfzbm { get; set; }
        public int zhbm { get; set; }
        public short upflag { get; set; }
    }
}
