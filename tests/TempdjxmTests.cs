/*
 * Checks the registered-item service It_tempdjxm against a shared database. The constructor
 * empties every table the tests touch and then seeds the data: departments, combination items with
 * their check items, and one group and one individual examinee whose item rows sit in several
 * statuses. It also seeds operator department rights, results, findings and image records, and
 * writes the small file that one image record names. Each test then calls the service and checks
 * either what it returns or the rows it leaves, reading them back through Db.Scalar. xUnit builds
 * a new instance for every test and so reruns the constructor, which means no test sees another's
 * writes.
 */
using System;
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
    /// <summary>A group barcode 1030000001 and an individual 30000002, with lab (2), internal
    /// medicine (1) and ultrasound (3) items; operator doc enters departments 1 and 2.</summary>
    [Collection("db")]
    public class TempdjxmTests
    {
        readonly It_tempdjxm svc = ServiceContainer.GetService<It_tempdjxm>();
        /// <summary>
        /// Today's date as yyyy-MM-dd is spliced into the seed so that registration times and
        /// findings fall on today. The date-range queries below start at DateTime.Today and so
        /// include them. For example, item rows get djrq D + " 09:00".
        /// </summary>
        static readonly string D = DateTime.Today.ToString("yyyy-MM-dd");
        /// <summary>
        /// Only this path is ever written. The seed's records that point at Img + ".missing" and
        /// Img + ".other" name files that never exist, and the image test relies on that.
        /// </summary>
        static readonly string Img = Path.Combine(Path.GetTempPath(), "rx_i6_ccbg.jpeg");

        public TempdjxmTests()
        {
            // The deletes come first so that rows left by other test classes cannot change the
            // counts. Barcode 30000009 has an item row but no row in t_ttgzb or t_grgzb, and the
            // failure and lab-list cases depend on that. Seeded item statuses: group 101 is 0, 102
            // is 0, 201 is 3 and 301 is 0; individual 101 is 1, 201 is 3 and 301 is 4.
            Db.Run("delete from t_ks", "delete from t_zhxm", "delete from t_zhxmmx", "delete from t_jcxm", "delete from t_ttgzb",
                "delete from t_grgzb", "delete from t_ht", "delete from t_kh", "delete from t_tc", "delete from t_tempdjxm",
                "delete from t_czylrqx", "delete from t_tjjg", "delete from t_tjjd", "delete from t_ccbg", "delete from t_fq",
                "delete from t_deltjjg", "delete from t_deltjjd",
                "insert into t_ks(ksbm,ksmc,lx,kszdjg,xssx) values (1,'内科',0,'未见异常',2),(2,'化验科',1,'',1),(3,'超声科',0,'',3)",
                "insert into t_zhxm(zhbm,zhmc,xssx,ksbm,wsbj) values (101,'血常规',1,2,0),(102,'肝功能',2,2,1),(201,'内科检查',1,1,0),(301,'腹部B超',1,3,0)",
                "insert into t_jcxm(jcxmbm,jcxmmc,zcjg,dw,cksx,ckxx,cksx1,ckxx1,xssx) values (1001,'白细胞','','10^9/L',10,4,9.5,3.5,1),(1002,'红细胞','','10^12/L',5.5,4,5,3.5,2),(1003,'谷丙转氨酶','','U/L',40,0,35,0,1),(2001,'血压','正常','',-1,-1,-1,-1,1),(3001,'肝脏','未见异常','',-1,-1,-1,-1,1)",
                "insert into t_zhxmmx(zhbm,xmbm) values (101,1001),(101,1002),(102,1003),(201,2001),(301,3001)",
                "insert into t_ttgzb(tm,xm,xb,nl,tel,sex1,sex2,zjm,tmztz,tjrq,htbm) values (1030000001,'张三',0,40,'13800000000','男','男','ZS',2,'" + D + " 08:00',5)",
                "insert into t_grgzb(tm,xm,xb,nl,dh,sex1,sex2,zjm,tmztz,tjrq,tcbm) values (30000002,'李四',1,30,'010-1','女','女','LS',2,'" + D + " 08:30',7)",
                "insert into t_ht(htbm,khbm) values (5,9)", "insert into t_kh(khbm,khmc) values (9,'某公司')", "insert into t_tc(tcbm,tcmc) values (7,'入职套餐')",
                "insert into t_tempdjxm(tm,zhbm,ksbm,ztz,djrq,v_ztz,lissuccess) values (1030000001,101,2,0,'" + D + " 09:00','未检',1),(1030000001,102,2,0,'" + D + " 09:00','未检',0),(1030000001,201,1,3,'" + D + " 09:00','已检',0),(1030000001,301,3,0,'" + D + " 09:00','未检',0),(30000002,101,2,1,'" + D + " 09:30','已检',0),(30000002,201,1,3,'" + D + " 09:30','已检',0),(30000002,301,3,4,'" + D + " 09:30','完成',0),(30000009,101,2,0,'" + D + " 09:40','未检',0)",
                "insert into t_czylrqx(czy,ksbm) values ('doc',1),('doc',2),('lab',2)",
                "insert into t_tjjg(tm,xmbm,jg,czy) values (1030000001,1001,'6.5','lab'),(1030000001,1003,'30','lab')",
                "insert into t_tjjd(tm,ksbm,zdjg,zdys,czy,djsj) values (1030000001,2,'血常规未见异常','王医生','lab','" + D + "'),(1030000001,1,'血压正常','李医生','doc','" + D + "'),(1030000001,3,'肝脏未见异常','赵医生','doc','" + D + "')",
                "insert into t_ccbg(tmh,ksbm,image_path) values (1030000001,3,'" + Img + "'),(1030000001,3,'" + Img + ".missing'),(1030000001,1,'" + Img + ".other')");
            // The file is written after the seed so that getCCBG can read these three bytes for
            // the t_ccbg row that names it.
            File.WriteAllBytes(Img, new byte[] { 1, 2, 3 });
        }

        static string Ztz(int tm, int zhbm) { return Convert.ToString(Db.Scalar("select ztz from t_tempdjxm where tm=" + tm + " and zhbm=" + zhbm)); }

        static JArray Json(string s) { return JArray.Parse(s); }

        /// <summary>
        /// Joins one field of every row in the order the service returned them, so an assertion on
        /// the result also checks ordering.
        /// </summary>
        static string Col(JArray a, string name) { return string.Join(",", a.Select(r => (string)r[name])); }

        [Fact]
        public void Item_rows_of_a_barcode()
        {
            // With 0, the group barcode yields 101, 102 and 301, which are its rows at ztz 0. Item
            // 201, at 3, is not among them. Sorting makes the check independent of row order.
            Assert.Equal(new[] { 101, 102, 301 }, svc.GetModelBytm(1030000001, 0).Select(t => t.zhbm).OrderBy(z => z));
            // The individual yields 101 (ztz 1) and 201 (ztz 3), but not 301, which sits at 4.
            Assert.Equal(new[] { 101, 201 }, svc.GetModelBytm2(30000002).Select(t => t.zhbm).OrderBy(z => z));
            Assert.Equal("", svc.getInfo("1030000001"));
        }

        [Fact]
        public void Updatedjxm_moves_items_and_the_examinee_together()
        {
            // group barcode: 0 -> 3, the item at 3 stays; the examinee gets tmztz and a print date
            Assert.Equal(1, svc.Updatedjxm(1030000001, 3, 4).State);
            // 101, 102 and 301 moved from 0 to 3, and 201 was already at 3, so all four read 3.
            Assert.Equal("3,3,3,3", string.Join(",", new[] { 101, 102, 201, 301 }.Select(z => Ztz(1030000001, z))));
            // The examinee's tmztz takes the third argument, 4, and the next line shows the print
            // date reset to 1900-01-01.
            Assert.Equal("4", Convert.ToString(Db.Scalar("select tmztz from t_ttgzb where tm=1030000001")));
            Assert.Equal(new DateTime(1900, 1, 1), Convert.ToDateTime(Db.Scalar("select dyrq from t_ttgzb where tm=1030000001")));
            // individual barcode: any other ztz is reached only from 3
            Assert.Equal(1, svc.Updatedjxm(30000002, 1, 5).State);
            // Traced: 101 was already 1, 201 moved from 3 to 1, and 301 stayed at 4.
            Assert.Equal("1,1,4", Ztz(30000002, 101) + "," + Ztz(30000002, 201) + "," + Ztz(30000002, 301));
            Assert.Equal("5", Convert.ToString(Db.Scalar("select tmztz from t_grgzb where tm=30000002")));
            // no examinee row: the item change is rolled back
            var r = svc.Updatedjxm(30000009, 3, 4);
            // No t_ttgzb or t_grgzb row exists for this barcode. The failure shows as State 0 with
            // a fixed message.
            Assert.Equal(0, r.State);
            Assert.Equal("操作失败！", r.Message);
            Assert.Equal("0", Ztz(30000009, 101));
        }

        [Fact]
        public void Giving_up_an_item_and_taking_it_back()
        {
            // two items in the lab: the results move, the department conclusion stays
            Assert.Equal(1, svc.updateTjxmZtz(1030000001, 101, 2).State);
            Assert.Equal("2", Ztz(1030000001, 101));
            // updateTjxmZtz takes no operator argument, yet the t_fq row it writes names admin.
            Assert.Equal("admin", Db.Scalar("select czy from t_fq where tm=1030000001 and zhbm=101"));
            // Check item 1001, a member of combination 101, has its result copied to t_deltjjg and
            // removed from t_tjjg.
            Assert.Equal("6.5", Db.Scalar("select jg from t_deltjjg where tm=1030000001 and xmbm=1001"));
            Assert.Null(Db.Scalar("select jg from t_tjjg where tm=1030000001 and xmbm=1001"));
            // 1003 belongs to combination 102, which was not given up, so its result stays.
            Assert.Equal("30", Db.Scalar("select jg from t_tjjg where tm=1030000001 and xmbm=1003"));
            // Department 2 still has item 102, so its conclusion is neither removed nor archived.
            Assert.NotNull(Db.Scalar("select zdjg from t_tjjd where tm=1030000001 and ksbm=2"));
            Assert.Null(Db.Scalar("select zdjg from t_deltjjd where tm=1030000001 and ksbm=2"));
            // the sole item of a department takes its conclusion along
            Assert.Equal(1, svc.updateTjxmZtz(1030000001, 301, 2).State);
            // 301 is department 3's only item, so its conclusion leaves t_tjjd and lands in
            // t_deltjjd.
            Assert.Null(Db.Scalar("select zdjg from t_tjjd where tm=1030000001 and ksbm=3"));
            Assert.Equal("肝脏未见异常", Db.Scalar("select zdjg from t_deltjjd where tm=1030000001 and ksbm=3"));
            // giving up twice leaves one t_fq row; another status takes it back
            Assert.Equal(1, svc.updateTjxmZtz(1030000001, 101, 2).State);
            // The two rows are one for 101 and one for 301. Giving 101 up a second time added
            // none.
            Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from t_fq where tm=1030000001")));
            Assert.Equal(1, svc.updateTjxmZtz(1030000001, 101, 0).State);
            Assert.Equal("0", Ztz(1030000001, 101));
            Assert.Null(Db.Scalar("select czy from t_fq where tm=1030000001 and zhbm=101"));
            // taken back, given a new result and given up again: the archives keep both rows
            Assert.Equal(1, svc.updateTjxmZtz(1030000001, 301, 0).State);
            // Adds a fresh result for 1001 and a fresh conclusion for department 3, so giving the
            // items up again has something new to archive.
            Db.Run("insert into t_tjjg(tm,xmbm,jg) values (1030000001,1001,'7.0')", "insert into t_tjjd(tm,ksbm,zdjg) values (1030000001,3,'脂肪肝')");
            Assert.Equal(1, svc.updateTjxmZtz(1030000001, 101, 2).State);
            Assert.Equal(1, svc.updateTjxmZtz(1030000001, 301, 2).State);
            // The 6.5 archived earlier survived taking 101 back, and 7.0 was added beside it.
            // MySQL group_concat sorts the values, so the check holds whatever order the rows are
            // stored in.
            Assert.Equal("6.5,7.0", Db.Scalar("select group_concat(jg order by jg) from t_deltjjg where tm=1030000001 and xmbm=1001"));
            Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from t_deltjjd where tm=1030000001 and ksbm=3")));
            // This barcode has no item 999, so State is 0.
            Assert.Equal(0, svc.updateTjxmZtz(1030000001, 999, 2).State);
        }

        [Fact]
        public void UpdateZtz_keeps_the_registration_date()
        {
            // The djrq passed in is 2000-01-01, but the row keeps the seeded today 09:00, as the
            // check below shows. So updateZtz writes ztz and leaves djrq alone.
            var r = svc.updateZtz(new t_tempdjxm { tm = 1030000001, zhbm = 301, ksbm = 3, ztz = 1, djrq = new DateTime(2000, 1, 1), v_ztz = "已检" });
            Assert.Equal(1, r.State);
            Assert.Equal("1", Ztz(1030000001, 301));
            Assert.Equal(DateTime.Today.AddHours(9), Convert.ToDateTime(Db.Scalar("select djrq from t_tempdjxm where tm=1030000001 and zhbm=301")));
            // Item 301 is in department 3. Passing ksbm 2 matches no row, so nothing changes and
            // State is 0.
            Assert.Equal(0, svc.updateZtz(new t_tempdjxm { tm = 1030000001, zhbm = 301, ksbm = 2, ztz = 1 }).State);
        }

        [Fact]
        public void Departments_of_a_barcode()
        {
            // Marks 301, department 3's only item, as given up before the department lists are
            // read.
            Db.Run("update t_tempdjxm set ztz=2 where tm=1030000001 and zhbm=301");
            var own = Json(svc.getBenKeShi("1030000001", "doc"));
            // Operator doc holds rights to departments 1 and 2, and those are exactly the ones
            // returned.
            Assert.Equal("1,2", string.Join(",", own.Select(r => (int)r["ksbm"]).OrderBy(k => k)));
            // kszdjg is department 1's default conclusion text from t_ks.
            Assert.Equal("未见异常", own.First(r => (int)r["ksbm"] == 1)["kszdjg"]);
            Assert.Equal("2", string.Join(",", Json(svc.getBenKeShi("1030000001", "lab")).Select(r => (int)r["ksbm"])));
            // getAllKs lists all three departments of the barcode, and department 3 is included
            // despite its given-up item.
            Assert.Equal("1,2,3", string.Join(",", Json(svc.getAllKs("1030000001", "doc")).Select(r => (int)r["ksbm"]).OrderBy(k => k)));
            // The result is departments 2 and 1, ordered by their xssx of 1 and 2, with department
            // 3 absent.
            Assert.Equal("化验科,内科", Col(Json(svc.getQiTaKeShi("1030000001", "doc")), "ksmc"));
            // Every seeded department except 2 is returned, department 3 included.
            Assert.Equal("1,3", string.Join(",", Json(svc.getHuaYanQiTaKeShi("1030000001", 2, 1)).Select(r => (int)r["ksbm"]).OrderBy(k => k)));
        }

        [Fact]
        public void Result_grids_by_sex()
        {
            var male = svc.getZhxm(2, "1030000001", 0);
            // Department 2 comes back as a flat list: each combination row (flag 2) followed by
            // its check items (flag 1), with combinations and items in xssx order.
            Assert.Equal("血常规,白细胞,红细胞,肝功能,谷丙转氨酶", string.Join(",", male.Select(r => r.xmmc)));
            Assert.Equal("2,1,1,2,1", string.Join(",", male.Select(r => r.flag)));
            Assert.Equal(-1, male[0].jcbm);
            // Sex 0 applies the cksx/ckxx range, 10 and 4. Both zcjg and defzcjg show the stored
            // result 6.5, and the combination row above carries jcbm -1.
            Assert.Equal("6.5|6.5|10|4", male[1].zcjg + "|" + male[1].defzcjg + "|" + male[1].cksx + "|" + male[1].ckxx);
            // Check item 1002 has no result and an empty zcjg in t_jcxm, so it shows empty.
            Assert.Equal("", male[2].zcjg);
            var female = svc.getZhxm2(2, "1030000001", 1);
            // getZhxm2 with sex 1 uses cksx1/ckxx1, 9.5 and 3.5, and tags the item row with its
            // combination, 101.
            Assert.Equal("9.5|3.5|101", female[1].cksx + "|" + female[1].ckxx + "|" + female[1].zhbm);
            Db.Run("update t_tempdjxm set ztz=2 where tm=1030000001 and zhbm=102");
            // With 102 given up, its combination row and its one item drop out, so 5 rows become
            // 3.
            Assert.Equal(3, svc.getZhxm(2, "1030000001", 0).Count);
            Assert.Equal(3, svc.getZhxm2(2, "1030000001", 1).Count);
            // 30000009 has no item in department 1, so the list is empty.
            Assert.Empty(svc.getZhxm(1, "30000009", 0));

            var grid = svc.getjcjg(1030000001, new List<int> { 1, 2 }, 1);
            // For each listed department the grid holds its combinations with their items, then a
            // conclusion row and a doctor row named after the department. 102 was set to 2 above
            // yet still appears, so getjcjg does not drop given-up items the way getZhxm does.
            Assert.Equal("内科检查,血压,\"内科\"体检结果,\"内科\"体检医师,血常规,白细胞,红细胞,肝功能,谷丙转氨酶,\"化验科\"体检结果,\"化验科\"体检医师",
                string.Join(",", grid.Select(r => r.xmmc)));
            // The -1 bounds of the blood pressure item show as empty. With no result, zcjg falls
            // back to the item's default text.
            Assert.Equal("||正常", grid[1].cksx + "|" + grid[1].ckxx + "|" + grid[1].zcjg);
            // The conclusion row holds t_tjjd's zdjg and carries jcbm -2. The row after it holds
            // the doctor.
            Assert.Equal("血压正常|李医生|-2", grid[2].zcjg + "|" + grid[3].zcjg + "|" + grid[2].jcbm);
            // Sex 1 again selects cksx1, 9.5, shown beside the result 6.5.
            Assert.Equal("9.5|6.5", grid[5].cksx + "|" + grid[5].zcjg);
            Assert.Empty(svc.getjcjg(1030000001, new List<int>(), 0));
        }

        [Fact]
        public void Sex_and_name_of_a_barcode()
        {
            // The group barcode is read from t_ttgzb, and its JSON has exactly the fields tm, xb
            // and xm. The individual comes from t_grgzb, and an unknown barcode gives an empty
            // array rather than null.
            Assert.Equal("[{\"tm\":1030000001,\"xb\":0,\"xm\":\"张三\"}]", svc.getXb(1030000001));
            Assert.Equal("李四", (string)Json(svc.getXb(30000002))[0]["xm"]);
            Assert.Equal("[]", svc.getXb(30000009));
        }

        [Fact]
        public void Lab_work_lists()
        {
            DateTime from = DateTime.Today, to = DateTime.Today.AddDays(1);
            // -999 lists every barcode with department 2 items in the range. There are three rows:
            // the group barcode twice, one per item (101 and 102), and the individual once.
            // 30000009 has no examinee row and is absent.
            var inHouse = Json(svc.getHuaYanInfo(from, to, 2, -999));
            Assert.Equal("团检,团检,个检", Col(inHouse, "tjlx"));
            // xb is rendered as sex text, and lxdh is taken from t_grgzb.dh.
            Assert.Equal("李四|女|010-1", inHouse[2]["xm"] + "|" + inHouse[2]["xb"] + "|" + inHouse[2]["lxdh"]);
            Assert.Single(Json(svc.getHuaYanInfo(from, to, 2, 30000002)));
            // Everything is registered today, so a range starting tomorrow finds nothing.
            Assert.Empty(Json(svc.getHuaYanInfo(to, to.AddDays(1), 2, -999)));
            var sent = Json(svc.getHuaYanInfoWaiSong(from, to, 2, -999));
            // Both rows are the group barcode's department 2 items. The individual appears neither
            // here nor when asked for by barcode.
            Assert.Equal("1030000001,1030000001", Col(sent, "tm"));
            // Exactly one of the two rows has bbh 1.
            Assert.Equal("化验科|1", sent[0]["ksmc"] + "|" + sent.Count(r => (int)r["bbh"] == 1));
            Assert.Empty(Json(svc.getHuaYanInfoWaiSong(from, to, 2, 30000002)));
        }

        [Fact]
        public void Operators_day_and_workload()
        {
            var day = Json(svc.getDrtjr(DateTime.Today, "doc"));
            // There is one row per barcode and department among doc's departments 1 and 2: two for
            // the group barcode and two for the individual.
            Assert.Equal("团体,团体,个人,个人", Col(day, "tjxz"));
            // The unit column holds the client name for the group barcode, reached through
            // contract 5 and client 9. For the individual it holds the package name of tcbm 7.
            Assert.Equal("某公司|入职套餐", day[0]["khmc"] + "|" + day[2]["khmc"]);
            Assert.Empty(Json(svc.getDrtjr(DateTime.Today, "nobody")));
            // finished: the item statuses of the barcode in the operator's departments sum to 4
            Assert.Equal(1, svc.getFinish(DateTime.Today, "doc"));
            // Traced for getFinish: the individual's items in departments 1 and 2 are at 1 and 3,
            // summing to 4, so it counts. The group barcode's are at 0, 0 and 3, summing to 3, so
            // it does not. getWait reports 2 for the same day.
            Assert.Equal(2, svc.getWait(DateTime.Today, "doc"));
            Assert.Equal(0, svc.getFinish(DateTime.Today.AddDays(1), "doc"));
            // In department 2, combination 101 is registered on three barcodes, 30000009 included,
            // and 102 on one.
            var gzl = Json(svc.getBksGzl(DateTime.Today, DateTime.Today.AddDays(1), "lab"));
            Assert.Equal(3, gzl.Count(r => (string)r["xmmc"] == "血常规"));
            Assert.Equal("肝功能", (string)gzl.Single(r => (string)r["xmmc"] != "血常规")["xmmc"]);
            var ry = Json(svc.rygzl(DateTime.Today, DateTime.Today.AddDays(1), "doc"));
            // Department 3's finding also has czy doc but is not counted, while the department 2
            // finding with czy lab is. So the rows follow doc's departments, not the czy column.
            // The ordinal sort fixes the order.
            Assert.Equal("内科:李医生:1,化验科:王医生:1", string.Join(",", ry.Select(r => r["ksmc"] + ":" + r["zdys"] + ":" + r["wcrs"]).OrderBy(x => x, StringComparer.Ordinal)));
            // The findings are dated today at midnight, yet a range with both ends today returns
            // nothing.
            Assert.Empty(Json(svc.rygzl(DateTime.Today, DateTime.Today, "doc")));
        }

        [Fact]
        public void Ultrasound_images()
        {
            // Department 3 has two image records for this barcode.
            var bgs = svc.getCCBG(3, "1030000001");
            Assert.Equal(2, bgs.Count);
            Assert.Equal(new byte[] { 1, 2, 3 }, bgs.Single(b => b.image_path == Img).image);
            // The record that points at a missing file comes back with a null image rather than
            // failing the call.
            Assert.Null(bgs.Single(b => b.image_path != Img).image);
            // Department 0 returns the barcode's records from every department, while a
            // non-numeric barcode gives an empty list.
            Assert.Equal(3, svc.getCCBG(0, "1030000001").Count);
            Assert.Empty(svc.getCCBG(0, "x"));
        }
    }
}
