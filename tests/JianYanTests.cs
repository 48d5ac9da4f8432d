/*
 * Drives the lab service on a freshly seeded database through analysers and their measured and
 * calculated items, the catalogue linking combined items to lab codes, sample registration,
 * results and formulas, review with upload into the department finding, request cancellation and
 * quality control. The constructor empties every table these calls touch and seeds one analyser,
 * one blood-count order for two barcodes and one pending registered item, so each test starts from
 * the same rows. Sample and Results are shared steps, and the tests that use them call Sample
 * first so results land on a registered sample.
 */
using System;
using System.Data;
using System.Linq;
using EAS.Services;
using Newtonsoft.Json.Linq;
using RENRABEX.BLL;
using RENRABEX.Data;
using RENRABEX.Entities;
using Xunit;

namespace RENRABEX.Tests
{
    /// <summary>The lab: an analyser XN1000 with items WBC, RBC and the formula WR, a blood
    /// count (combined item 22) ordered for group examinee 1030000001 (lab barcode
    /// 1030000001001) and individual 30000002 (0030000002001).</summary>
    [Collection("db")]
    public class JianYanTests
    {
        readonly IJianYan jy = ServiceContainer.GetService<IJianYan>();
        /// <summary>
        /// Read once; every seeded date derives from it, and several calls add hours to it and
        /// still match the same day's rows.
        /// </summary>
        static readonly DateTime today = DateTime.Today;
        /// <summary>
        /// The first ten digits of each barcode are the examinee number seeded with it, 1030000001
        /// and 0030000002, followed by 001.
        /// </summary>
        const string tm1 = "1030000001001", tm2 = "0030000002001";

        public JianYanTests()
        {
            // Each measured item gets two reference range pairs; later checks read 9.5 for a
            // female sample and both 10 and 9.5 once male and female reports exist, so the second
            // pair serves women. WR has one formula per analyser: [WBC]/[RBC]*100 on XN1000 and
            // [WBC]*[RBC] on AU680. The t_tempdjxm row is the group examinee's pending item that
            // review completes; the individual has none. sys_identity is cleared too, and the
            // quality-control test expects its first lot to get QCOID 1.
            Db.Run("delete from sys_identity", "delete from jy_yiqi", "delete from jy_yiqi_xm", "delete from jy_yiqi_xm_calc",
                   "delete from jy_yhxx", "delete from jy_yssj", "delete from jy_sqd", "delete from jy_sqd_mx", "delete from jy_ltnr",
                   "delete from jy_bmzd_b", "delete from jy_sqd_jg", "delete from t_jcxm", "delete from t_zhxm", "delete from t_zhxmmx", "delete from t_ttgzb",
                   "delete from t_grgzb", "delete from t_tempdjxm", "delete from t_tjjd", "delete from lis_jydl", "delete from t_czygl",
                   "delete from t_ygzd", "delete from QC_Object", "delete from QC_Items", "delete from QC_Value", "delete from QC_DELObject",
                   "insert into jy_yiqi(yq,yqmc,dnname,zhuxiao) values ('XN1000','血球仪','PC1',0)",
                   "insert into jy_yiqi_xm(yq,tdh,xmdm,xmmc,cksx,ckxx,cksx1,ckxx1,dw,dysx) values ('XN1000','1','WBC','白细胞','10','4','9.5','3.5','10^9/L',1),('XN1000','2','RBC','红细胞','5.5','4.0','5.0','3.5','',2)",
                   "insert into jy_yiqi_xm_calc(yq,jsxm,jsgs,xmmc,dysx) values ('XN1000','WR','[WBC]/[RBC]*100','比值',3),('AU680','WR','[WBC]*[RBC]','比值',1)",
                   "insert into t_jcxm(jcxmbm,lis,jcxmmc) values (1001,'WBC','白细胞'),(1002,'RBC','红细胞'),(1003,'WR','比值')",
                   "insert into t_zhxm(zhbm,zhmc,ksbm) values (22,'血常规',5)",
                   "insert into t_zhxmmx(zhbm,xmbm) values (22,1001),(22,1002),(22,1003)",
                   "insert into t_ttgzb(tm,xm,xb,nl,csrq,tjrq) values (1030000001,'张三',1,40,'1986-01-02','" + today.AddHours(9) + "')",
                   "insert into t_grgzb(tm,xm,xb,nl,csrq,tjrq) values (30000002,'李四',0,30,'1996-01-02','" + today.AddHours(9) + "')",
                   "insert into jy_sqd(jytm,tm,state) values ('" + tm1 + "',1030000001,0),('" + tm2 + "',30000002,0)",
                   "insert into jy_sqd_mx(jytm,zhxmbm,zhxmmc) values ('" + tm1 + "',22,'血常规'),('" + tm2 + "',22,'血常规')",
                   "insert into t_tempdjxm(tm,zhbm,ztz,sqxm,jg,ksbm,xmdm,jyrq,shysgh,unit) values (1030000001,22,0,'比值','白细胞偏高',705,'00005385','" + today + "','D9','U1')",
                   "insert into t_czygl(czym,ygbm) values ('admin',1)", "insert into t_ygzd(bm,xm) values (1,'王医生')",
                   "insert into lis_jydl(lisdl) values (1)");
        }

        /// <summary>Registers sample 1 of today on XN1000 for the group examinee's barcode.</summary>
        void Sample(string xb = "女")
        {
            // xb defaults to female; the review test passes male to reach the other range pair.
            // state starts at 0 and review sets it to 1.
            Db.Run("insert into jy_yhxx(yqbh,jyrq,bbh,jytm,tm,xm,xb,state) values ('XN1000','" + today + "',1,'" + tm1 + "',1030000001,'张三','" + xb + "',0)");
        }

        /// <summary>Results of sample 1 as the analyser sends them: by channel, by code, by barcode.</summary>
        void Results()
        {
            // Channel 1 maps to WBC, so the first call inserts WBC 6 and the second, naming the
            // code, updates that result to 5; the third finds the sample through the barcode and
            // inserts RBC 4. The formula checks later rest on WBC 5 and RBC 4.
            Assert.Equal(JYRES.INSERT, jy.jyaddresult(today, "XN1000", "1", "1", "6"));
            Assert.Equal(JYRES.UPDATE, jy.jyaddresult(today, "XN1000", "1", "WBC", "5"));
            Assert.Equal(JYRES.INSERT, jy.jyaddresult(today, "XN1000", tm1, "RBC", "4"));
        }

        [Fact]
        public void Analysers_register_list_and_retire()
        {
            Assert.Equal(EXERESULT.SUCCESS, jy.regJYYQ("AU680", "PC2", "生化仪", "AU680", 2).State);
            // Registering AU680 again, even through the entity overload, returns ERROR instead of
            // replacing the first record.
            var dup = jy.regJYRQEntity(new jy_yiqi { yq = "AU680" });
            Assert.Equal(EXERESULT.ERROR, dup.State);
            Assert.Equal("PC2", jy.getJYYQ("AU680").dnname);
            // Both lists hold the seeded XN1000 and the new AU680.
            Assert.Equal(2, jy.getYQ().Count);
            Assert.Equal(2, jy.getAllYQ().Count);
            Assert.Equal("AU680", jy.getYQbyDNMC("PC2").Single().yq);
            // Retiring sets zhuxiao to 1 and returns State 1; an unknown code returns 0.
            Assert.Equal(1, jy.yiqizhuxiao("AU680").State);
            Assert.Equal(1, jy.getJYYQ("AU680").zhuxiao);
            Assert.Equal(0, jy.yiqizhuxiao("NONE").State);
        }

        [Fact]
        public void Analyser_items_measured_and_calculated()
        {
            jy.addyiqixm(new jy_yiqi_xm { yq = "XN1000", tdh = "1", xmdm = "DUP" });      // channel taken: ignored
            jy.addyiqixm(new jy_yiqi_xm { yq = "XN1000", tdh = "3", xmdm = "PLT", dysx = 4 });
            jy.addyiqixmcalc(new jy_yiqi_xm_calc { yq = "XN1000", jsxm = "WR", jsgs = "x" }); // ignored
            // regyqxm adds an item without id and updates the one carrying the id read back from
            // the list, as the two messages show.
            Assert.Equal("添加成功！", jy.regyqxm(new jy_yiqi_xm { yq = "XN1000", tdh = "4", xmdm = "HGB", dysx = 0 }).Message);
            var hgb = jy.getyiqixmbyyqbm("XN1000").First(x => x.xmdm == "HGB");
            Assert.Equal("更新成功！", jy.regyqxm(new jy_yiqi_xm { id = hgb.id, yq = "XN1000", tdh = "4", xmdm = "HGB", xmmc = "血红蛋白", dysx = 0 }).Message);
            // For calculated items the match is by analyser and code: MCV is new and added, while
            // WR without an id still updates the seeded row.
            Assert.Equal("添加成功！", jy.regyqjsxm(new jy_yiqi_xm_calc { yq = "XN1000", jsxm = "MCV", jsgs = "[RBC]", dysx = 0 }).Message);
            Assert.Equal("更新成功！", jy.regyqjsxm(new jy_yiqi_xm_calc { yq = "XN1000", jsxm = "WR", jsgs = "[WBC]+[RBC]", dysx = 3 }).Message);
            // measured items by dysx, then calculated items by dysx
            var items = jy.getyiqixmbyyqbm("XN1000");
            // Sort keys: HGB dysx 0, WBC 1, RBC 2, PLT 4, then MCV 0 and WR 3; lx is 1 for
            // measured and 2 for calculated rows, so one list holds both kinds.
            Assert.Equal(new[] { "HGB", "WBC", "RBC", "PLT", "MCV", "WR" }, items.Select(x => x.xmdm));
            Assert.Equal(new[] { 1, 1, 1, 1, 2, 2 }, items.Select(x => x.lx));
            Assert.Equal("血红蛋白", items[0].xmmc);
            Assert.Equal("[WBC]+[RBC]", items[5].jsgs);
            Assert.Equal(EXERESULT.SUCCESS, jy.deleteJyxm(hgb.id).State);
            Assert.DoesNotContain(jy.getyiqixmbyyqbm("XN1000"), x => x.xmdm == "HGB");
        }

        [Fact]
        public void Catalogue_and_order_lookups()
        {
            // The combined-item code goes in as a string: item 22 has members 1001 to 1003, and a
            // non-numeric code gives an empty table rather than an error.
            Assert.Equal(3, jy.hqjcxm("22").Rows.Count);
            Assert.Equal(0, jy.hqjcxm("x").Rows.Count);
            // The lis codes of members 1001, 1002 and 1003 come back in that order.
            Assert.Equal(new[] { "WBC", "RBC", "WR" }, jy.getjyxmbyzhxm(22).Select(j => j.lis));
            Assert.Equal("血常规", jy.getzhxmsbyjytm(tm1).Single().zhmc);
            Assert.Equal(22, jy.hqsqdmx(tm1).Single().zhxmbm);
            // An unknown barcode gives null here, not an empty list.
            Assert.Null(jy.hqsqdmx("none"));
            Assert.Equal(1030000001, jy.getsqdbyjytm(tm1).tm);
            Assert.Single(jy.getjydl());
            // only the ordered tests mapped on this analyser (WR is calculated, not mapped)
            Assert.Equal(new[] { "WBC", "RBC" }, jy.getjyxmbytm(tm1, "XN1000").Select(x => x.xmdm));
            // tm1 resolves through the group table t_ttgzb and tm2 through the individual table
            // t_grgzb, each by its seeded examinee number.
            Assert.Equal("张三", jy.getGzbByJytmh(tm1).xm);
            Assert.Equal("李四", jy.getGzbByJytmh(tm2).xm);
            Assert.Null(jy.getGzbByJytmh("none"));
        }

        [Fact]
        public void Samples_register_on_an_analyser()
        {
            // With no sample yet the next free number is 1; the added hours do not matter.
            Assert.Equal(1, jy.getMaxBBH(today.AddHours(15), "XN1000"));
            var s = new jy_yhxx { yqbh = "XN1000", jyrq = today, bbh = 1, jytm = tm1, tm = 1030000001, xm = "张三" };
            Assert.Equal(EXERESULT.SUCCESS, jy.regyhxx(s).State);
            // Registering the sample marks the pending item: ztz and lissuccess both become 1.
            Assert.Equal("1 1", Db.Scalar("select concat(ztz,' ',lissuccess) from t_tempdjxm where tm=1030000001"));
            s.xm = "张三丰";
            Assert.Equal(EXERESULT.SUCCESS, jy.regyhxx(s).State);   // again: updated
            Assert.Equal("张三丰", jy.getyhxxbyjytm(tm1).xm);
            // a barcode without a request rolls the sample back
            Assert.Equal(EXERESULT.ERROR, jy.regyhxx(new jy_yhxx { yqbh = "XN1000", jyrq = today, bbh = 2, jytm = "none" }).State);
            Assert.Null(jy.getyhxxbyyqrqbh("XN1000", today, 2));
            // The next free number is the highest plus one: sample 1 exists, so 2, because the
            // rejected sample 2 left no row.
            Assert.Equal(2, jy.getMaxBBH(today, "XN1000"));
            Assert.Single(jy.getjyyhxx("XN1000", today.AddHours(10)));
            Assert.Equal(1, jy.getjyyhxxbytm(tm1).bbh);
            Assert.Equal(tm1, jy.getyhxxbyyqrqbh("XN1000", today.AddHours(11), 1).jytm);
            // The date goes in as a string here and still finds sample 1.
            Assert.Equal(tm1, jy.getjyyhxxbybbh(1, today.ToString(), "XN1000").jytm);
            Assert.True(jy.jycanmodifybytm("XN1000", today, tm1));
            Assert.False(jy.jycanmodifybytm("XN1000", today, "none"));
            Assert.True(jy.jycanmodify("XN1000", today, 5));             // creates sample 5
            // Sample 5 now exists, so the next free number jumps from 2 to 6.
            Assert.Equal(6, jy.getMaxBBH(today, "XN1000"));
            // State 1 is what review sets; after it neither check allows changes, by number or by
            // barcode.
            Db.Run("update jy_yhxx set state=1");
            Assert.False(jy.jycanmodify("XN1000", today, 1));
            Assert.False(jy.jycanmodifybytm("XN1000", today, tm1));
            // a sample with results stays; one without goes
            jy.jyaddresult(today, "XN1000", "1", "1", "6");
            // Sample 1 now holds a result, so deleting it returns 0; the empty sample 5 is deleted
            // with 1, leaving only sample 1.
            Assert.Equal(0, jy.delyhxx("XN1000", today.AddHours(8), "1").State);
            Assert.Equal(1, jy.delyhxx("XN1000", today.AddHours(8), "5").State);
            Assert.Equal(new[] { 1 }, jy.getjyyhxx("XN1000", today).Select(y => y.bbh));
        }

        [Fact]
        public void Cancel_a_request_and_count_cancellations()
        {
            // Cancelling sets the request state to 1 and ztz of the pending item to 1, and the
            // barcode no longer resolves to an examinee.
            var r = jy.cxdj(tm1, "admin");
            Assert.Equal(1, r.State);
            Assert.Equal(1, jy.getsqdbyjytm(tm1).state);
            Assert.Equal("1", Db.Scalar("select ztz from t_tempdjxm where tm=1030000001").ToString());
            Assert.Null(jy.getGzbByJytmh(tm1));
            // the individual has no registered item: nothing changes
            Assert.Equal(0, jy.cxdj(tm2, "admin").State);
            Assert.Equal(0, jy.getsqdbyjytm(tm2).state);
            // getCXTJ returns JSON rows for the day with the operator's staff name, found from
            // login admin through t_czygl staff 1; tm2 also appears, with an empty name, and three
            // days back there are no rows.
            var rows = JArray.Parse(jy.getCXTJ(today));
            Assert.Equal("王医生", (string)rows.Single(x => (string)x["jytm"] == tm1)["ygxm"]);
            Assert.Equal("", (string)rows.Single(x => (string)x["jytm"] == tm2)["ygxm"]);
            Assert.Empty(JArray.Parse(jy.getCXTJ(today.AddDays(-3))));
        }

        [Fact]
        public void Results_and_formulas()
        {
            Sample();
            Results();
            // An unknown item code and an unknown sample number are both answered with XMERROR.
            Assert.Equal(JYRES.XMERROR, jy.jyaddresult(today, "XN1000", "1", "ZZZ", "1"));
            Assert.Equal(JYRES.XMERROR, jy.jyaddresult(today, "XN1000", "99999999999", "1", "1"));
            jy.jycalcsample("XN1000", today, "1");
            // WR = 5 / 4 * 100 = 125, stored with four decimals.
            Assert.Equal("125.0000", Db.Scalar("select jg from jy_yssj where xmbm='WR'"));
            // RBC of sample 1 becomes 2; recalculating by barcode instead of sample number gives 5
            // / 2 * 100 = 250.
            jy.jyupdateresult(today.AddHours(9), "XN1000", 1, "2", "RBC");
            jy.jycalcsample("XN1000", today, tm1);
            Assert.Equal("250.0000", Db.Scalar("select jg from jy_yssj where xmbm='WR'"));
            // getjyxm: female ranges, measured then calculated, results joined
            var x = JArray.Parse(jy.getjyxm("XN1000", today.AddHours(14), "1"));
            Assert.Equal(new[] { "WBC", "RBC", "WR" }, x.Select(t => (string)t["xmdm"]));
            // RBC shows the updated 2, not the original 4.
            Assert.Equal(new[] { "5", "2", "250.0000" }, x.Select(t => (string)t["jg"]));
            Assert.Equal("9.5", (string)x[0]["cksx"]);
            Assert.Equal(2, (int)x[2]["zt"]);
            // The day's orders on XN1000 come back as JSON, here the single combined item 22.
            var o = JArray.Parse(jy.getyiqijyxm(today, "XN1000")).Single();
            Assert.Equal(22, (int)o["zhxmbm"]);
            // the AU680 formulas over the entry form's rows, by item code
            var t1 = new DataTable();
            t1.Columns.Add("jcbm");
            t1.Columns.Add("zcjg");
            t1.Rows.Add("1001", "1.5");
            t1.Rows.Add("1002", "2");
            t1.Rows.Add("1003", "");
            // With WBC 1.5 and RBC 2 the AU680 formula gives 1.5 * 2 = 3.00 in the empty row of
            // code 1003, written with two decimals.
            Assert.Equal("3.00", jy.hyjglrjsgs(t1).Rows[2]["zcjg"]);
        }

        [Fact]
        public void Review_uploads_into_the_department_finding()
        {
            Sample("男");
            Results();
            // An unknown barcode returns State 0.
            Assert.Equal(0, jy.shenhe("none", "XN1000", "", "doc", 0).State);
            // WR (ordered) has no result yet
            var r = jy.shenhe(tm1, "XN1000", "张三", "doc", 0);
            // The message names the sample number, the examinee and the ordered item still without
            // a result, here only 比值.
            Assert.Equal("标本号：1 姓名：张三 【比值,】项目结果未完成，无法上传数据。", r.Message);
            jy.jycalcsample("XN1000", today, "1");
            r = jy.shenhe(tm1, "XN1000", "张三", "doc", 0);
            Assert.Equal(1, r.State);
            var s = jy.getjyyhxxbytm(tm1);
            Assert.Equal(1, s.state);
            Assert.Equal("doc", s.shyy);
            // results without a code-table entry or a finding of that date become report rows
            Assert.Equal("RBC 4,WBC 5,WR 125.0000", Db.Scalar("select group_concat(concat(xmmc,' ',result) order by xmmc) from jy_sqd_jg where sqdh='" + tm1 + "'"));
            // 比值 is the last item of 血常规: the finding is named by the group, in its department
            Assert.Equal("白细胞偏高|血常规|5", Db.Scalar("select concat(zdjg,'|',jcxm,'|',zxks) from t_tjjd where tm=1030000001 and ksbm=705"));
            // A second review of an uploaded sample is refused with a message.
            Assert.Equal("当前用户数据已经上传不能重复上传！", jy.shenhe(tm1, "XN1000", "张三", "doc", 0).Message);
            // without pending items the review alone is committed; AU680 skips the completeness
            // check; results of a category the finding already has go into its note
            Db.Run("delete from t_tempdjxm", "delete from t_tjjd", "update jy_yhxx set state=0,xb='女',brlb='A'", "delete from jy_yssj where xmbm='WR'",
                   "insert into t_tjjd(tm,ksbm,jyrq,jybmbb,unit) values (1030000001,705,'" + today + "','A','U1')");
            Assert.Equal(1, jy.shenhe(tm1, "AU680", "张三", "doc", 0).State);
            Assert.Equal(1, jy.getjyyhxxbytm(tm1).state);
            // One note: id 1, the results written value first as 4 RBC,5 WBC, and the finding's
            // department 705.
            Assert.Equal("1|4 RBC,5 WBC|705", Db.Scalar("select concat(id,'|',ltz,'|',ksys) from jy_ltnr"));
            // the male branch numbers no note itself: each review of another unit writes a new one
            foreach (var unit in new[] { "U2", "U3" })
            {
                Db.Run("update jy_yhxx set state=0,xb='男'", "update t_tjjd set unit='" + unit + "'");
                Assert.Equal("上传成功！", jy.shenhe(tm1, "AU680", "张三", "doc", 0).Message);
            }
            // U1 comes from the first note, U2 and U3 from the two male reviews, each writing a
            // note of its own.
            Assert.Equal("U1,U2,U3", Db.Scalar("select group_concat(distinct unit order by unit) from jy_ltnr"));
            // a female review with pending items keeps its stamp, and its report rows (female ranges)
            // stand beside those of the first review
            Db.Run("update jy_yhxx set state=0,xb='女'", "delete from t_tjjd",
                   "insert into t_tempdjxm(tm,zhbm,ztz,sqxm,jg,ksbm,xmdm,jyrq,shysgh,unit) values (1030000001,22,0,'比值','白细胞偏高',705,'00005385','" + today + "','D9','U1')");
            Assert.Equal("上传成功！", jy.shenhe(tm1, "AU680", "张三", "doc2", 0).Message);
            s = jy.getjyyhxxbytm(tm1);
            Assert.Equal("1 doc2", s.state + " " + s.shyy);
            // Five rows: the three of the first male review, plus WBC and RBC now, WR having been
            // deleted.
            Assert.Equal(5, Convert.ToInt32(Db.Scalar("select count(*) from jy_sqd_jg where sqdh='" + tm1 + "'")));
            // The WBC rows hold the male upper limit 10 from the first review and the female 9.5
            // from this one.
            Assert.Equal("10,9.5", Db.Scalar("select group_concat(cksx order by cksx) from jy_sqd_jg where xmmc='WBC'"));
        }

        [Fact]
        public void Review2_stamps_results_and_sums_up_the_department()
        {
            Sample();
            Results();
            jy.jycalcsample("XN1000", today, "1");
            // the WBC unit differs from the item's: nothing is stamped
            var r = jy.shenhe2(tm1, "XN1000", "张三", "doc", 0);
            // shenhe2 answers with OperationState and names the unit in its message; the sample
            // stays at state 0.
            Assert.Equal(OperationState.Error, r.State);
            Assert.Contains("单位", r.Message);
            Assert.Equal(0, jy.getjyyhxxbytm(tm1).state);
            // Giving the WBC result the item's unit 10^9/L lets the same review pass.
            Db.Run("update jy_yssj set bldw='10^9/L' where xmbm='WBC'");
            r = jy.shenhe2(tm1, "XN1000", "张三", "doc", 0);
            Assert.Equal(OperationState.Success, r.State);
            Assert.Equal("doc", jy.getjyyhxxbytm(tm1).shyy);
            // female ranges copied onto the results, numeric value kept
            Assert.Equal("doc 9.5 3.5 5", Db.Scalar("select concat(jyys,' ',cksx,' ',ckxx,' ',numjg) from jy_yssj where xmbm='WBC'"));
            // The finding takes the pending item's text and D9 from its shysgh, not the reviewing
            // user doc.
            Assert.Equal("白细胞偏高 |D9", Db.Scalar("select concat(zdjg,'|',ksys) from t_tjjd where tm=1030000001 and ksbm=705"));
            // An unknown barcode is an Error here too.
            Assert.Equal(OperationState.Error, jy.shenhe2("none", "XN1000", "", "doc", 0).State);
        }

        [Fact]
        public void Quality_control_lots_items_and_values()
        {
            // The lot is valid for thirty days from today.
            var lot = new QC_Object { yqbh = "XN1000", pch = "P1", ndName = "高值", strrq = today, endrq = today.AddDays(30) };
            var r = jy.qcobject(lot);
            Assert.Equal(1, r.State);
            // The new lot's id comes back as JSON in the message.
            Assert.Equal(1, (int)JObject.Parse(r.Message)["QCOID"]);
            // A second lot with the same analyser and batch returns State 2 and is not stored, as
            // the single lot read below shows.
            Assert.Equal(2, jy.qcobject(new QC_Object { yqbh = "XN1000", pch = "P1" }).State);
            // With QCOID set, the same call updates the lot instead of adding one.
            lot.QCOID = 1;
            lot.ndName = "中值";
            Assert.Equal(1, jy.qcobject(lot).State);
            Assert.Equal("中值", jy.getQCObject("XN1000").Single().ndName);
            // first read makes one QC item a analyser item
            var items = jy.hqqcItems("XN1000", 1);
            Assert.Equal(new[] { "WBC", "RBC" }, items.Select(i => i.ywmc));
            // A second read returns the same two items instead of adding more.
            Assert.Equal(2, jy.hqqcItems("XN1000", 1).Count);
            var wbc = items[0];
            // Sets target 5.0 and deviation 0.2 on the WBC item of lot 1.
            jy.qcItemUpdate(wbc.xmbm, "XN1000", 1, 1, "5.0", "0.2");
            wbc = jy.hqqcItems("XN1000", 1)[0];
            Assert.Equal("5.0", wbc.bzVar);
            Assert.Equal(1, jy.insertQcValue(today.ToString("yyyy-MM-dd"), "08:00", wbc).State);
            Assert.Equal(1, jy.insertQcValue(today.AddDays(1).ToString("yyyy-MM-dd"), "08:00", wbc).State);
            // Values are read by date range, so today to today leaves out tomorrow's value; each
            // row also carries the lot's level name and the item's deviation.
            var v = jy.hqqcvalues(today.ToString("yyyy-MM-dd"), today.ToString("yyyy-MM-dd"), wbc);
            Assert.Equal(1, v.Rows.Count);
            Assert.Equal("中值|0.2", v.Rows[0]["ndName"] + "|" + v.Rows[0]["sdVar"]);
            int id = Convert.ToInt32(v.Rows[0]["id"]);
            // 5.12 is stored with four decimals as 5.1200.
            jy.qcValueUpdate(id, "5.12", 0.5);
            Assert.Equal("5.1200", Db.Scalar("select jg from QC_Value where id=" + id));
            Assert.Equal(1, jy.deleteQcvalue(id).State);
            // Only tomorrow's value remains.
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from QC_Value")));
            // Deleting the lot keeps a copy in QC_DELObject with batch, level name and the
            // deleting login.
            Assert.Equal(1, jy.deleteQCObject(lot, "admin").State);
            Assert.Empty(jy.getQCObject("XN1000"));
            Assert.Equal("P1|中值|admin", Db.Scalar("select concat(pch,'|',ndName,'|',delczy) from QC_DELObject"));
        }
    }
}
