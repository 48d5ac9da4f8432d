/*
 * Exposes each database table as a queryable property of this data context. Each property calls
 * Table<T>() again on every access with its own entity type, and the context declares no fields of
 * its own. The entities mapped with Table attributes, such as Advice or QC_Value, are queried
 * through these properties, while the lazy properties on RoleCD, SYS_ASS and SYS_MENU load their
 * related rows themselves. Most property names add an s to the type name, but not all of them, so
 * find a table by its type rather than by guessing the name.
 */
using EAS.Data.Linq;

namespace RENRABEX.Entities
{
    /// <summary>
    /// The database of the health-check centre: one queryable table an entity.
    /// </summary>
    public class DbEntities : DataContext
    {
        public DataEntityQuery<t_ttgzb> t_ttgzbs { get { return Table<t_ttgzb>(); } }
        public DataEntityQuery<t_grgzb> t_grgzbs { get { return Table<t_grgzb>(); } }
        public DataEntityQuery<t_tempdjxm> t_tempdjxms { get { return Table<t_tempdjxm>(); } }
        public DataEntityQuery<t_tjjg> t_tjjgs { get { return Table<t_tjjg>(); } }
        public DataEntityQuery<t_tjjd> t_tjjds { get { return Table<t_tjjd>(); } }
        public DataEntityQuery<FenDian> FenDians { get { return Table<FenDian>(); } }
        /// <summary>
        /// Named list_jydls, although its type is lis_jydl.
        /// </summary>
        public DataEntityQuery<lis_jydl> list_jydls { get { return Table<lis_jydl>(); } }
        public DataEntityQuery<t_sfmxb> t_sfmxbs { get { return Table<t_sfmxb>(); } }
        public DataEntityQuery<T_drxpjl> T_drxpjls { get { return Table<T_drxpjl>(); } }
        public DataEntityQuery<t_ttsfjl> t_ttsfjls { get { return Table<t_ttsfjl>(); } }
        public DataEntityQuery<t_zdyxsf> t_zdyxsfs { get { return Table<t_zdyxsf>(); } }
        public DataEntityQuery<t_bqbd> t_bqbds { get { return Table<t_bqbd>(); } }
        public DataEntityQuery<jy_sqd> jy_sqds { get { return Table<jy_sqd>(); } }
        public DataEntityQuery<jy_sqd_mx> jy_sqd_mxs { get { return Table<jy_sqd_mx>(); } }
        public DataEntityQuery<t_jxysjl> t_jxysjls { get { return Table<t_jxysjl>(); } }
        public DataEntityQuery<t_htfzb> t_htfzbs { get { return Table<t_htfzb>(); } }
        public DataEntityQuery<t_htxmb> t_htxmbs { get { return Table<t_htxmb>(); } }
        public DataEntityQuery<t_jjxb> t_jjxbs { get { return Table<t_jjxb>(); } }
        public DataEntityQuery<t_zhxm> t_zhxms { get { return Table<t_zhxm>(); } }
        public DataEntityQuery<t_ygzd> t_ygzds { get { return Table<t_ygzd>(); } }
        public DataEntityQuery<t_ht> t_hts { get { return Table<t_ht>(); } }
        public DataEntityQuery<t_kh> t_khs { get { return Table<t_kh>(); } }
        public DataEntityQuery<t_tcxmmx> t_tcxmmxs { get { return Table<t_tcxmmx>(); } }
        public DataEntityQuery<t_gzb> t_gzbs { get { return Table<t_gzb>(); } }
        /// <summary>
        /// Keyed by the string color rather than by a number.
        /// </summary>
        public DataEntityQuery<Lis_SampleConfig> Lis_SampleConfigs { get { return Table<Lis_SampleConfig>(); } }
        public DataEntityQuery<ts_dd> ts_dds { get { return Table<ts_dd>(); } }
        public DataEntityQuery<ts_ddfzb> ts_ddfzbs { get { return Table<ts_ddfzb>(); } }
        public DataEntityQuery<ts_ddxmb> ts_ddxmbs { get { return Table<ts_ddxmb>(); } }
        public DataEntityQuery<ts_kh> ts_khs { get { return Table<ts_kh>(); } }
        public DataEntityQuery<ts_khlxr> ts_khlxrs { get { return Table<ts_khlxr>(); } }
        public DataEntityQuery<ts_khlx> ts_khlxs { get { return Table<ts_khlx>(); } }
        public DataEntityQuery<ts_khly> ts_khlys { get { return Table<ts_khly>(); } }
        public DataEntityQuery<ts_khzt> ts_khzts { get { return Table<ts_khzt>(); } }
        public DataEntityQuery<ts_quyu> ts_quyus { get { return Table<ts_quyu>(); } }
        public DataEntityQuery<ts_hangye> ts_hangyes { get { return Table<ts_hangye>(); } }
        public DataEntityQuery<t_czygl> t_czygls { get { return Table<t_czygl>(); } }
        public DataEntityQuery<czyrole> czyroles { get { return Table<czyrole>(); } }
        /// <summary>
        /// Role.id is an identity key; RoleCD.roleid is a plain key with no association to it.
        /// </summary>
        public DataEntityQuery<Role> Roles { get { return Table<Role>(); } }
        public DataEntityQuery<t_czylrqx> t_czylrqxs { get { return Table<t_czylrqx>(); } }
        public DataEntityQuery<t_ks> t_kss { get { return Table<t_ks>(); } }
        public DataEntityQuery<t_zhxmmx> t_zhxmmxs { get { return Table<t_zhxmmx>(); } }
        public DataEntityQuery<t_jcxm> t_jcxms { get { return Table<t_jcxm>(); } }
        public DataEntityQuery<t_fq> t_fqs { get { return Table<t_fq>(); } }
        /// <summary>
        /// Named CCBG rather than after its type, t_ccbg.
        /// </summary>
        public DataEntityQuery<t_ccbg> CCBG { get { return Table<t_ccbg>(); } }
        public DataEntityQuery<t_tc> t_tcs { get { return Table<t_tc>(); } }
        public DataEntityQuery<t_hyb> t_hybs { get { return Table<t_hyb>(); } }
        public DataEntityQuery<t_hzfx> t_hzfxs { get { return Table<t_hzfx>(); } }
        public DataEntityQuery<t_tfb> t_tfbs { get { return Table<t_tfb>(); } }
        public DataEntityQuery<t_bwwh> t_bwwhs { get { return Table<t_bwwh>(); } }
        public DataEntityQuery<t_jbk> t_jbks { get { return Table<t_jbk>(); } }
        public DataEntityQuery<t_ksjb> t_ksjbs { get { return Table<t_ksjb>(); } }
        public DataEntityQuery<keshi> keshis { get { return Table<keshi>(); } }
        public DataEntityQuery<t_jgwh> t_jgwhs { get { return Table<t_jgwh>(); } }
        public DataEntityQuery<t_jyms> t_jymss { get { return Table<t_jyms>(); } }
        /// <summary>
        /// ItemIndexResultTemplet rows refer to these only through the plain int
        /// FamiliarDiagnoseID, and nothing loads them automatically.
        /// </summary>
        public DataEntityQuery<FamiliarDiagnose> FamiliarDiagnoses { get { return Table<FamiliarDiagnose>(); } }
        /// <summary>
        /// Reading modules on a row runs one LoadAll the first time, so touching modules while
        /// iterating this query costs one extra load per row.
        /// </summary>
        public DataEntityQuery<SYS_ASS> SYS_ASSs { get { return Table<SYS_ASS>(); } }
        /// <summary>
        /// The extra s follows the type name, modules; SYS_ASS.modules and SYS_MENU.module also
        /// load rows of this type through their own lazy getters.
        /// </summary>
        public DataEntityQuery<modules> moduless { get { return Table<modules>(); } }
        public DataEntityQuery<SYS_MENU> SYS_MENUs { get { return Table<SYS_MENU>(); } }
        /// <summary>
        /// Keyed by the pair roleid and menuid; reading menu on a row runs one Load of SYS_MENU
        /// unless it was already loaded or set.
        /// </summary>
        public DataEntityQuery<RoleCD> RoleCDs { get { return Table<RoleCD>(); } }
        public DataEntityQuery<jy_yiqi> jy_yiqis { get { return Table<jy_yiqi>(); } }
        public DataEntityQuery<jy_yiqi_xm> jy_yiqi_xms { get { return Table<jy_yiqi_xm>(); } }
        public DataEntityQuery<jy_yiqi_xm_calc> jy_yiqi_xm_calcs { get { return Table<jy_yiqi_xm_calc>(); } }
        public DataEntityQuery<jy_yhxx> jy_yhxxs { get { return Table<jy_yhxx>(); } }
        public DataEntityQuery<jy_yssj> jy_yssjs { get { return Table<jy_yssj>(); } }
        /// <summary>
        /// Uses the type name as it is, with no s added; jy_bmzd_b below does the same.
        /// </summary>
        public DataEntityQuery<jy_ltnr> jy_ltnr { get { return Table<jy_ltnr>(); } }
        public DataEntityQuery<jy_bmzd_b> jy_bmzd_b { get { return Table<jy_bmzd_b>(); } }
        public DataEntityQuery<xmhz> xmhzs { get { return Table<xmhz>(); } }
        /// <summary>
        /// QC_Objects, QC_Itemss and QC_Values share the QCOID and yqbh columns but declare no
        /// associations, so nothing loads related QC rows automatically.
        /// </summary>
        public DataEntityQuery<QC_Object> QC_Objects { get { return Table<QC_Object>(); } }
        public DataEntityQuery<QC_Items> QC_Itemss { get { return Table<QC_Items>(); } }
        public DataEntityQuery<QC_Value> QC_Values { get { return Table<QC_Value>(); } }
        /// <summary>
        /// Has every QC_Object column plus delrq and delczy.
        /// </summary>
        public DataEntityQuery<QC_DELObject> QC_DELObjects { get { return Table<QC_DELObject>(); } }
        /// <summary>
        /// Calls the same Table&lt;t_zhxmmx&gt;() as t_zhxmmxs, so both names query one table.
        /// </summary>
        public DataEntityQuery<t_zhxmmx> t_zhxmmx { get { return Table<t_zhxmmx>(); } }
        public DataEntityQuery<t_jbtj> t_jbtjs { get { return Table<t_jbtj>(); } }
        public DataEntityQuery<t_jbtj1> t_jbtj1s { get { return Table<t_jbtj1>(); } }
        public DataEntityQuery<t_kszdjg> t_kszdjgs { get { return Table<t_kszdjg>(); } }
        /// <summary>
        /// ItemIndexResultTemplet keeps AdviceID as a plain int, and no association loads the
        /// Advice row from it.
        /// </summary>
        public DataEntityQuery<Advice> Advices { get { return Table<Advice>(); } }
        public DataEntityQuery<ItemIndexResultTemplet> ItemIndexResultTemplets { get { return Table<ItemIndexResultTemplet>(); } }
    }
}
