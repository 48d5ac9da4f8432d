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
    }
}
