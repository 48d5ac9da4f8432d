using EAS.Data.Linq;

namespace RENRABEX.Entities
{
    /// <summary>
    /// The database of the health-check centre: one queryable table a entity.
    /// </summary>
    public class DbEntities : DataContext
    {
        public DataEntityQuery<t_ttgzb> t_ttgzbs { get { return Table<t_ttgzb>(); } }
        public DataEntityQuery<t_grgzb> t_grgzbs { get { return Table<t_grgzb>(); } }
        public DataEntityQuery<t_tempdjxm> t_tempdjxms { get { return Table<t_tempdjxm>(); } }
        public DataEntityQuery<t_tjjg> t_tjjgs { get { return Table<t_tjjg>(); } }
        public DataEntityQuery<t_tjjd> t_tjjds { get { return Table<t_tjjd>(); } }
        public DataEntityQuery<FenDian> FenDians { get { return Table<FenDian>(); } }
        public DataEntityQuery<lis_jydl> list_jydls { get { return Table<lis_jydl>(); } }
        public DataEntityQuery<t_bwwh> t_bwwhs { get { return Table<t_bwwh>(); } }
        public DataEntityQuery<t_czygl> t_czygls { get { return Table<t_czygl>(); } }
        public DataEntityQuery<t_ygzd> t_ygzds { get { return Table<t_ygzd>(); } }
        public DataEntityQuery<t_jbk> t_jbks { get { return Table<t_jbk>(); } }
        public DataEntityQuery<t_ksjb> t_ksjbs { get { return Table<t_ksjb>(); } }
        public DataEntityQuery<t_jcxm> t_jcxms { get { return Table<t_jcxm>(); } }
        public DataEntityQuery<t_zhxmmx> t_zhxmmxs { get { return Table<t_zhxmmx>(); } }
        public DataEntityQuery<t_tcxmmx> t_tcxmmxs { get { return Table<t_tcxmmx>(); } }
        public DataEntityQuery<t_zhxm> t_zhxms { get { return Table<t_zhxm>(); } }
        public DataEntityQuery<t_ks> t_kss { get { return Table<t_ks>(); } }
        public DataEntityQuery<keshi> keshis { get { return Table<keshi>(); } }
        public DataEntityQuery<t_czylrqx> t_czylrqxs { get { return Table<t_czylrqx>(); } }
        public DataEntityQuery<t_jgwh> t_jgwhs { get { return Table<t_jgwh>(); } }
        public DataEntityQuery<t_jyms> t_jymss { get { return Table<t_jyms>(); } }
        public DataEntityQuery<FamiliarDiagnose> FamiliarDiagnoses { get { return Table<FamiliarDiagnose>(); } }
        public DataEntityQuery<SYS_ASS> SYS_ASSs { get { return Table<SYS_ASS>(); } }
        public DataEntityQuery<modules> moduless { get { return Table<modules>(); } }
        public DataEntityQuery<SYS_MENU> SYS_MENUs { get { return Table<SYS_MENU>(); } }
        public DataEntityQuery<Role> Roles { get { return Table<Role>(); } }
        public DataEntityQuery<czyrole> czyroles { get { return Table<czyrole>(); } }
        public DataEntityQuery<RoleCD> RoleCDs { get { return Table<RoleCD>(); } }
        public DataEntityQuery<t_htxmb> t_htxmbs { get { return Table<t_htxmb>(); } }
        public DataEntityQuery<ts_ddxmb> ts_ddxmbs { get { return Table<ts_ddxmb>(); } }
    }
}
