/*
 * Maps the t_ttgzb table keyed by tm and lazily links each row to its t_htfzb row by matching
 * htfzbm on both sides; all other columns are flat.
 */
using System;
using EAS.Data.Mapping;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    [Table("t_ttgzb")]
    public class t_ttgzb : DataEntity
    {
        [PrimaryKey] public int tm { get; set; }
        public string xm { get; set; }
        public short xb { get; set; }
        public short nl { get; set; }
        public DateTime csrq { get; set; }
        public int hyh { get; set; }
        public string tel { get; set; }
        public short tmztz { get; set; }
        public short upflag { get; set; }
        public int tjzje { get; set; }
        public string bz { get; set; }
        public int htfzbm { get; set; }
        /// <summary>
        /// htbm is a plain column with no association, even though t_htfzb also carries an htbm.
        /// </summary>
        public int htbm { get; set; }
        public short hyzk { get; set; }
        public DateTime tjrq { get; set; }
        public string sfzh { get; set; }
        public string sex1 { get; set; }
        public string sex2 { get; set; }
        public string zjm { get; set; }
        public DateTime? dyrq { get; set; }
        public string image { get; set; }
        public string ygh { get; set; }
        public string ssbm { get; set; }
        public short fddm { get; set; }
        public string djczy { get; set; }
        public short tjjb { get; set; }
        public int xh { get; set; }
        public short dybz { get; set; }
        public short cs { get; set; }
        public short czjjxbj { get; set; }
        public string tmztz2 { get; set; }
        public string dysj { get; set; }
        public DateTime? dcrq { get; set; }
        public string beizhu { get; set; }
        public int khlx { get; set; }
        public string hyzk2 { get; set; }
        /// <summary>
        /// Cache for htfzb; a loaded row is kept even if htfzbm changes, and a null load result
        /// leaves the field null so the next read queries again.
        /// </summary>
        t_htfzb _htfzb;
        /// <summary>
        /// JsonIgnore keeps JSON serialization from reading htfzb, and so from issuing a Load for
        /// every serialized row.
        /// </summary>
        [Association(ThisKey = "htfzbm", OtherKey = "htfzbm"), Newtonsoft.Json.JsonIgnore]
        public t_htfzb htfzb { get { return _htfzb ?? (_htfzb = Load<t_htfzb>(f => f.htfzbm == htfzbm)); } set { _htfzb = value; } }
        public string printczy { get; set; }
    }
}
