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
        public DataEntityQuery<t_ht> t_hts { get { return Table<t_ht>(); } }
        public DataEntityQuery<t_kh> t_khs { get { return Table<t_kh>(); } }
        public DataEntityQuery<t_htfzb> t_htfzbs { get { return Table<t_htfzb>(); } }
        public DataEntityQuery<t_htxmb> t_htxmbs { get { return Table<t_htxmb>(); } }
        public DataEntityQuery<t_tc> t_tcs { get { return Table<t_tc>(); } }
        public DataEntityQuery<t_hyb> t_hybs { get { return Table<t_hyb>(); } }
        public DataEntityQuery<t_ks> t_kss { get { return Table<t_ks>(); } }
        public DataEntityQuery<t_zhxm> t_zhxms { get { return Table<t_zhxm>(); } }
        public DataEntityQuery<t_jjxb> t_jjxbs { get { return Table<t_jjxb>(); } }
        public DataEntityQuery<t_sfmxb> t_sfmxbs { get { return Table<t_sfmxb>(); } }
        public DataEntityQuery<t_tfb> t_tfbs { get { return Table<t_tfb>(); } }
        public DataEntityQuery<T_drxpjl> T_drxpjls { get { return Table<T_drxpjl>(); } }
        public DataEntityQuery<t_czygl> t_czygls { get { return Table<t_czygl>(); } }
        public DataEntityQuery<t_ygzd> t_ygzds { get { return Table<t_ygzd>(); } }
    }
}
