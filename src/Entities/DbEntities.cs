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
        public DataEntityQuery<jy_yiqi> jy_yiqis { get { return Table<jy_yiqi>(); } }
        public DataEntityQuery<jy_yiqi_xm> jy_yiqi_xms { get { return Table<jy_yiqi_xm>(); } }
        public DataEntityQuery<jy_yiqi_xm_calc> jy_yiqi_xm_calcs { get { return Table<jy_yiqi_xm_calc>(); } }
        public DataEntityQuery<jy_yhxx> jy_yhxxs { get { return Table<jy_yhxx>(); } }
        public DataEntityQuery<jy_yssj> jy_yssjs { get { return Table<jy_yssj>(); } }
        public DataEntityQuery<jy_sqd> jy_sqds { get { return Table<jy_sqd>(); } }
        public DataEntityQuery<jy_sqd_mx> jy_sqd_mxs { get { return Table<jy_sqd_mx>(); } }
        public DataEntityQuery<jy_ltnr> jy_ltnr { get { return Table<jy_ltnr>(); } }
        public DataEntityQuery<jy_bmzd_b> jy_bmzd_b { get { return Table<jy_bmzd_b>(); } }
        public DataEntityQuery<xmhz> xmhzs { get { return Table<xmhz>(); } }
        public DataEntityQuery<QC_Object> QC_Objects { get { return Table<QC_Object>(); } }
        public DataEntityQuery<QC_Items> QC_Itemss { get { return Table<QC_Items>(); } }
        public DataEntityQuery<QC_Value> QC_Values { get { return Table<QC_Value>(); } }
        public DataEntityQuery<QC_DELObject> QC_DELObjects { get { return Table<QC_DELObject>(); } }
        public DataEntityQuery<t_jcxm> t_jcxms { get { return Table<t_jcxm>(); } }
        public DataEntityQuery<t_zhxm> t_zhxms { get { return Table<t_zhxm>(); } }
        public DataEntityQuery<t_zhxmmx> t_zhxmmxs { get { return Table<t_zhxmmx>(); } }
        public DataEntityQuery<t_zhxmmx> t_zhxmmx { get { return Table<t_zhxmmx>(); } }
    }
}
