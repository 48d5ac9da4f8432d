/*
 * Checks the findings service It_tjjd and the diagnosis-text service It_kszdjg. The constructor
 * clears the tables and seeds two departments and diagnosis texts tied to disease codes. It also
 * seeds three individual examinees and one group examinee with branch codes and item statuses, and
 * FamiliarDiagnose rows keyed by R1. Tests save findings and then read back the disease rows,
 * examinee status, image files and the texts themselves. Inside the Update test the order matters,
 * because each save runs against the statuses and rows the earlier steps left.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EAS.Services;
using Newtonsoft.Json.Linq;
using RENRABEX.BLL;
using RENRABEX.Entities;
using Xunit;

namespace RENRABEX.Tests
{
    /// <summary>The department findings service (It_tjjd) and the diagnosis texts (It_kszdjg).</summary>
    [Collection("db")]
    public class TjjdTests
    {
        readonly It_tjjd tjjd = ServiceContainer.GetService<It_tjjd>();
        readonly It_kszdjg kszdjg = ServiceContainer.GetService<It_kszdjg>();

        public TjjdTests()
        {
            Db.Run("delete from t_tjjd", "delete from t_ks", "delete from t_kszdjg", "delete from t_jbtj", "delete from t_tempdjxm",
                   "delete from t_grgzb", "delete from t_ttgzb", "delete from t_ccbg", "delete from FamiliarDiagnose",
                   "insert into t_ks(ksbm,ksmc,xssx,lx,zhuxiao,fxsx) values (30,'内科',1,0,0,1),(21,'心电图',2,0,0,2)",
                   "insert into t_kszdjg(jcxmbm,ksbm,zdjg,jbbm,xssx) values (500,30,'心律不齐',8,2),(500,30,'高血压',7,1),(501,21,'窦性心律',9,1)",
                   "insert into t_grgzb(tm,xm,xb,fddm,dxtj,tmztz) values (30000002,'李四',1,3,0,2),(30000003,'王五',0,3,1,2),(30000004,'赵六',0,1,0,2)",
                   "insert into t_ttgzb(tm,xm,xb,fddm,tmztz) values (1030000001,'张三',0,3,2)",
                   "insert into t_tempdjxm(tm,zhbm,ztz,ksbm) values (30000002,1,3,30),(30000003,1,4,30),(30000003,2,1,21),(30000004,1,3,30),(1030000001,1,4,30)",
                   "insert into FamiliarDiagnose(ID,Name,R1) values (1,'高血压',7),(2,'冠心病',7),(3,'糖尿病',5)");
        }

        /// <summary>
        /// Barcodes above 1 000 000 000 are group examinees and live in t_ttgzb; the rest live in
        /// t_grgzb. The raw scalar is returned, so callers compare against a short.
        /// </summary>
        static object Status(int tm)
        {
            return Db.Scalar("select tmztz from " + (tm > 1000000000 ? "t_ttgzb" : "t_grgzb") + " where tm=" + tm);
        }

        [Fact]
        public void Update_saves_the_finding_derives_the_diseases_and_moves_the_status()
        {
            var r = tjjd.Update(new t_tjjd { tm = 30000002, ksbm = 30, zdjg = "高血压，心律不齐", zdys = "王医生", czy = "wang" }, true, 1);
            Assert.Equal(0, r.State);
            Assert.Equal("保存成功", r.Message);
            // The text is split on the full-width comma, and each piece is looked up among
            // department 30's texts: 高血压 gives code 7 and 心律不齐 gives 8. Both are recorded with
            // fddm 1 and upflag 0.
            Assert.Equal(2, Db.Scalar("select count(*) from t_jbtj where tm=30000002 and fddm=1 and upflag=0 and jbbm in (7,8)"));
            // Examinee 30000002 has fddm 3 and dxtj 0, and moves from status 2 to 5.
            Assert.Equal((short)5, Status(30000002));
            // saved again (a doctor correcting it), its diseases are recorded again
            r = tjjd.Update(new t_tjjd { tm = 30000002, ksbm = 30, zdjg = "高血压，心律不齐", zdys = "王医生", czy = "wang" }, true, 1);
            Assert.Equal("0 保存成功", r.State + " " + r.Message);
            // The second save adds two more rows, four in all, so earlier disease rows are kept,
            // not replaced.
            Assert.Equal(4, Db.Scalar("select count(*) from t_jbtj where tm=30000002"));
            // saving again updates the finding in place
            tjjd.Update(new t_tjjd { tm = 30000002, ksbm = 30, zdjg = "未见异常", zdys = "王医生" }, false, 1);
            Assert.Equal("未见异常", tjjd.getTjjd("30000002", 30).zdjg);
            Assert.Null(tjjd.getTjjd("30000002", 21));
            // a single-department check-up (dxtj 1) goes to print (6) once every item is done
            tjjd.Update(new t_tjjd { tm = 30000003, ksbm = 30, zdjg = "正常" }, true, 1);
            // Its department 21 item is still at 1, so the status stays at 2.
            Assert.Equal((short)2, Status(30000003));
            Db.Run("update t_tempdjxm set ztz=3 where tm=30000003");
            tjjd.Update(new t_tjjd { tm = 30000003, ksbm = 30, zdjg = "正常" }, true, 1);
            // With every item at 3, the save moves the status to 6.
            Assert.Equal((short)6, Status(30000003));
            // branch 1 and other sites leave the status alone; a group examinee goes to 5
            tjjd.Update(new t_tjjd { tm = 30000004, ksbm = 30, zdjg = "正常" }, true, 1);
            // This examinee has fddm 1, unlike 30000002 with fddm 3, and stays at 2.
            Assert.Equal((short)2, Status(30000004));
            tjjd.Update(new t_tjjd { tm = 1030000001, ksbm = 30, zdjg = "正常" }, true, 3);
            // With last argument 3 the group examinee stays at 2. With 1 it then moves to 5.
            Assert.Equal((short)2, Status(1030000001));
            tjjd.Update(new t_tjjd { tm = 1030000001, ksbm = 30, zdjg = "正常" }, true, 1);
            Assert.Equal((short)5, Status(1030000001));
            // a text without a disease (code 0) does not stop the diseases after it
            Db.Run("insert into t_kszdjg(jcxmbm,ksbm,zdjg,jbbm,xssx) values (400,30,'未见异常',0,1)");
            tjjd.Update(new t_tjjd { tm = 30000004, ksbm = 30, zdjg = "未见异常，高血压" }, true, 1);
            // The new code-0 text comes first by xssx, and 高血压 after it is still recorded as code
            // 7.
            Assert.Equal(1, Db.Scalar("select count(*) from t_jbtj where tm=30000004 and jbbm=7"));
        }

        [Fact]
        public void Findings_are_reviewed_and_read()
        {
            // No finding exists yet for this barcode and department, so Update1 returns no
            // message.
            Assert.Null(tjjd.Update1(new t_tjjd { tm = 30000002, ksbm = 30, zdjg = "x" }).Message);
            Db.Run("insert into t_tjjd(tm,ksbm,zdjg,zdys) values (30000002,30,'高血压','王医生'),(30000002,21,'窦性心律','李医生')");
            var r = tjjd.Update1(new t_tjjd { tm = 30000002, ksbm = 30, zdjg = "高血压1级", zdys = "王医生", czys = "审核" });
            Assert.Equal("审核成功", r.Message);
            // The review stores both the new text and czys.
            Assert.Equal("审核", tjjd.getTjjd("30000002", 30).czys);
            Assert.Equal("窦性心律", tjjd.getTjjdImage(30000002, 21).Rows[0]["zdjg"]);
            // For department 21, getAllTjjd lists the other departments' findings as key
            // (department name) and value (text), and the value already shows the reviewed text.
            var others = JArray.Parse(tjjd.getAllTjjd("30000002", 21));
            Assert.Equal("内科", (string)others.Single()["key"]);
            Assert.Equal("高血压1级", (string)others.Single()["value"]);
            // An individual examinee gets the fixed unit text 个人体检 in place of a client name.
            Assert.Equal(new[] { "李四", "个人体检" }, new[] { "xm", "dwmc" }.Select(c => (string)JObject.Parse(tjjd.getLsjl(30000002, 30))[c]));
            Assert.Equal("张三", (string)JObject.Parse(tjjd.getLsjl(1030000001, 30))["xm"]);
        }

        [Fact]
        public void Setccbg_stores_the_images_and_replaces_them()
        {
            tjjd.setccbg(new List<t_ccbg> { new t_ccbg { tmh = 30000002, ksbm = 21, image = new byte[] { 1, 2, 3 } } }, 0, 21);
            // The bytes are written to a file and its path is stored in t_ccbg.
            var first = (string)Db.Scalar("select image_path from t_ccbg where tmh=30000002 and ksbm=21");
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(first));
            tjjd.setccbg(new List<t_ccbg> { new t_ccbg { tmh = 30000002, ksbm = 21, image = new byte[] { 4 } },
                                            new t_ccbg { tmh = 30000002, ksbm = 21, image = new byte[] { 5 } } }, 30000002, 21);
            // Passing the barcode as the second argument removes the earlier file and its row,
            // leaving only the two new rows.
            Assert.False(File.Exists(first));
            Assert.Equal(2, Db.Scalar("select count(*) from t_ccbg where tmh=30000002"));
        }

        [Fact]
        public void Diagnosis_texts_are_listed_kept_and_linked_to_diseases()
        {
            // The texts come back in xssx order: 高血压 (1) before 心律不齐 (2).
            Assert.Equal(new[] { "高血压", "心律不齐" }, kszdjg.GetzdjgByjcxmID(500).Select(t => t.zdjg));
            Assert.Equal(2, kszdjg.GetzdjgByKs(30).Count);
            // Given 500, the method returns the two texts of check item 500, in xssx order, each
            // under the key jcjg.
            Assert.Equal("[{\"jcjg\":\"高血压\"},{\"jcjg\":\"心律不齐\"}]", kszdjg.GetzdjgStrByKs(500));
            var jg = new RENRABEX.Entities.t_kszdjg { jcxmbm = 501, ksbm = 21, zdjg = "窦性心动过速", jbbm = 10, xssx = 2 };
            Assert.Equal("添加成功！", kszdjg.Insert(jg).Message);
            // Inserting the same text a second time is refused with State 0.
            Assert.Equal(0, kszdjg.Insert(jg).State);
            jg.xssx = 0;
            Assert.Equal("更新成功！", kszdjg.Update(jg).Message);
            Assert.Equal("窦性心动过速", kszdjg.GetzdjgByjcxmID(501)[0].zdjg);
            // Both texts of item 501 get code 12, so two rows now carry it.
            Assert.Equal(1, kszdjg.Updatejbbm(kszdjg.GetzdjgByjcxmID(501), 12).State);
            Assert.Equal(2, kszdjg.GetzdjgByjbbm(12).Count);
            Assert.Equal("删除成功！", kszdjg.Del(jg).Message);
            Assert.Equal(new byte[] { 0, 0 }, new[] { kszdjg.Del(jg).State, kszdjg.Update(jg).State });
            Assert.Single(kszdjg.GetzdjgByjbbm(12));
            // GetzdjgByjbbmNew counts FamiliarDiagnose rows by R1. Two have R1 7, while t_kszdjg
            // holds only one text with code 7.
            Assert.Equal(2, kszdjg.GetzdjgByjbbmNew(7).Count);
            Assert.Equal(1, kszdjg.UpdatejbbmByNewJB(kszdjg.GetzdjgByjbbmNew(7), 5).State);
            // Moving those two rows to 5 joins the one already there, making three.
            Assert.Equal(3, kszdjg.GetzdjgByjbbmNew(5).Count);
        }
    }
}
