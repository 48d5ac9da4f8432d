/*
 * Tests the dictionary services for body parts, diseases, check items, common results and advice
 * texts, and in a second class the department and combination-item services. Each constructor
 * empties the tables it uses and seeds small rows whose display orders, cancelled flags and
 * branches are chosen so that each filter visibly drops or keeps a row. Writes in these tests
 * return state 1 on success and 0 or 2 on failure, and several reads return null rather than an
 * empty list when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using EAS.Services;
using Newtonsoft.Json.Linq;
using RENRABEX.BLL;
using RENRABEX.Entities;
using Xunit;

namespace RENRABEX.Tests
{
    [Collection("db")]
    public class DictionaryTests
    {
        public DictionaryTests()
        {
            Db.Run("delete from t_bwwh", "delete from t_jbk", "delete from t_ksjb", "delete from t_jcxm", "delete from t_zhxmmx",
                   "delete from t_ks", "delete from t_jgwh", "delete from t_jyms",
                   "insert into t_bwwh(jcxm,xssx) values (1,2),(1,1),(2,1)",
                   "insert into t_jbk(jbbm,ksbm) values (1,10),(2,10),(3,11)",
                   "insert into t_ksjb(jbbm) values (1),(2)",
                   "insert into t_jcxm(jcxmbm,ksbm,xssx,zhuxiao,jcxmmc) values (101,10,2,0,'血压'),(102,10,1,0,'心率'),(103,10,3,1,'旧项'),(201,11,1,0,'血糖')",
                   "insert into t_zhxmmx(zhbm,xmbm) values (1,101),(1,102),(2,101)",
                   "insert into t_ks(ksbm,zhuxiao,ksmc) values (10,0,'内科')",
                   "insert into t_jgwh(zdxh,xssx,jcjg) values (5,2,'偏高'),(5,1,'正常'),(6,1,'阴性')",
                   "insert into t_jyms(ksbm,zyzd,zjm) values (10,'高血压','GXY'),(10,'低血压','DXY'),(11,'高血糖','GXT')");
        }

        [Fact]
        public void Body_parts_are_listed_in_order_added_and_deleted()
        {
            var bw = ServiceContainer.GetService<It_bwwh>();
            // Rows of one check item come back in xssx order, though seeded as 2 then 1.
            Assert.Equal(new[] { 1, 2 }, bw.getAllBwwh(1).Select(t => t.xssx));
            Assert.Equal(3, bw.getAllBwwhIn(new[] { 1, 2 }).Count);
            Assert.Equal(1, bw.Insert(new t_bwwh { jcxm = 2, xssx = 2 }).State);
            Assert.Equal(1, bw.Update(new t_bwwh { jcxm = 2, xssx = 2 }).State);
            // The delete names the row by jcxm and xssx, leaving only xssx 2 under item 1.
            Assert.Equal(1, bw.Delete(new t_bwwh { jcxm = 1, xssx = 1 }).State);
            Assert.Equal(new[] { 2 }, bw.getAllBwwh(1).Select(t => t.xssx));
            Assert.Equal(2, bw.getAllBwwh(2).Count);
        }

        [Fact]
        public void Diseases_and_their_department_links()
        {
            var jbk = ServiceContainer.GetService<It_jbk>();
            Assert.Equal(2, jbk.GetjbkByKsbm(10).Count);
            Assert.Equal(11, jbk.GetModels(3).ksbm);
            // GetjbkByjbbm returns null for an unknown code, while GetksjbByjbbm below returns an
            // empty list.
            Assert.Null(jbk.GetjbkByjbbm(9));
            Assert.Equal(1, jbk.Insert(new t_jbk { jbbm = 4, ksbm = 11 }).State);
            Assert.Equal(1, jbk.Update(new t_jbk { jbbm = 4, ksbm = 10 }).State);
            Assert.Equal(10, jbk.GetjbkByjbbm(4).ksbm);
            Assert.Equal(1, jbk.Del(new t_jbk { jbbm = 4 }).State);
            Assert.Null(jbk.GetModels(4));
            Assert.Single(ServiceContainer.GetService<It_ksjb>().GetksjbByjbbm(2));
            Assert.Empty(ServiceContainer.GetService<It_ksjb>().GetksjbByjbbm(9));
        }

        [Fact]
        public void Check_items_are_found_by_department_combination_and_name()
        {
            var jcxm = ServiceContainer.GetService<It_jcxm>();
            // getAllJcxm sorts department 10 by xssx and keeps the cancelled 103; the zhuxiao
            // argument of GetAllJcxm filters it out, and department 11 has no cancelled item,
            // which gives null.
            Assert.Equal(new[] { 102, 101, 103 }, jcxm.getAllJcxm(10).Select(t => t.jcxmbm));
            Assert.Equal(2, jcxm.GetAllJcxm(10, 0).Count);
            Assert.Null(jcxm.GetAllJcxm(11, 1));
            // Combination 1 reaches items 101 and 102 through t_zhxmmx and lists them in xssx
            // order.
            Assert.Equal(new[] { 102, 101 }, jcxm.getJcxmByjcxmbm(1).Select(t => t.jcxmbm));
            // The name search spans departments, finding the two names that begin with that
            // character but not the third.
            Assert.Equal(new[] { 201, 101 }, jcxm.getJcxmByjcxmmc("血").Select(t => t.jcxmbm));
            Assert.Equal("血糖", jcxm.getJcxm(201).jcxmmc);
            Assert.Null(jcxm.getJcxm(999));
            Assert.Equal("内科", jcxm.getKs(10).ksmc);
            Assert.Null(jcxm.getKs(99));
            // The JSON form leaves out the cancelled item and keeps the xssx order.
            Assert.Equal("[{\"jcxmmc\":\"心率\",\"jcxmbm\":102},{\"jcxmmc\":\"血压\",\"jcxmbm\":101}]", jcxm.getAllJcxmStr(10));
            Assert.Equal(1, jcxm.Insert(new t_jcxm { jcxmbm = 202, ksbm = 11, xssx = 2, jcxmmc = "血脂" }).State);
            Assert.Equal(1, jcxm.Update(new t_jcxm { jcxmbm = 202, ksbm = 11, xssx = 2, zhuxiao = 1, jcxmmc = "血脂" }).State);
            // After the update, item 202 is the only cancelled item of department 11.
            Assert.Equal(2, jcxm.GetAllJcxm(11, 1).Single().xssx);
        }

        [Fact]
        public void Common_results_are_kept_in_their_own_table()
        {
            var jgwh = ServiceContainer.GetService<It_jgwh>();
            Assert.Equal(new[] { "正常", "偏高" }, jgwh.GetAlljgwh(5).Select(t => t.jcjg));
            Assert.Equal("[{\"jcjg\":\"正常\"},{\"jcjg\":\"偏高\"}]", jgwh.GetAllJgwhStr(5));
            Assert.Equal(1, jgwh.Insert(new t_jgwh { zdxh = 6, xssx = 2, jcjg = "阳性" }).State);
            // The update finds the row by zdxh and xssx and changes its text, which then sorts
            // first.
            Assert.Equal(1, jgwh.Update(new t_jgwh { zdxh = 6, xssx = 1, jcjg = "弱阳性" }).State);
            Assert.Equal(new[] { "弱阳性", "阳性" }, jgwh.GetAlljgwh(6).Select(t => t.jcjg));
            // An unknown key returns state 0.
            Assert.Equal(0, jgwh.Update(new t_jgwh { zdxh = 9, xssx = 9 }).State);
            Assert.Equal(1, jgwh.Del(new t_jgwh { zdxh = 6, xssx = 2 }).State);
            Assert.Single(jgwh.GetAlljgwh(6));
            Assert.Equal(3, Db.Scalar("select count(*) from t_jyms"));
        }

        [Fact]
        public void Advice_texts_are_searched_by_diagnosis_mnemonic_and_department()
        {
            var jyms = ServiceContainer.GetService<It_jyms>();
            // Empty texts match all three rows; the pair below needs the diagnosis to hold the
            // first text and the mnemonic to match the second, so DXY drops out.
            Assert.Equal(3, jyms.GetjymsList("", "").Count);
            Assert.Equal("高血压", jyms.GetjymsList("血压", "G").Single().zyzd);
            // Department 0 leaves the department open.
            Assert.Equal(3, jyms.GetjymsListByKsbm(0).Count);
            Assert.Equal(2, jyms.GetjymsListByKsbm(10).Count);
            Assert.Equal(1, jyms.Insert(new t_jyms { ksbm = 11, zyzd = "低血糖", zjm = "DXT" }).State);
            Assert.Equal(1, jyms.Update(new t_jyms { ksbm = 11, zyzd = "低血糖", zjm = "DXTT" }).State);
            Assert.Equal("DXTT", jyms.GetjymsList("低血糖", "").Single().zjm);
            // An update that finds no row returns 0 with the exception name in the message.
            var missing = jyms.Update(new t_jyms { ksbm = 99, zyzd = "无" });
            Assert.Equal(0, missing.State);
            Assert.Contains("DataConcurrencyException", missing.Message);
            Assert.Equal(1, jyms.Del(new t_jyms { ksbm = 11, zyzd = "低血糖" }).State);
            Assert.Single(jyms.GetjymsListByKsbm(11));
        }
    }

    [Collection("db")]
    public class DepartmentTests
    {
        readonly It_ks ks = ServiceContainer.GetService<It_ks>();
        readonly It_zhxm zhxm = ServiceContainer.GetService<It_zhxm>();

        public DepartmentTests()
        {
            // Department 12 is cancelled, 13 belongs to branch 4 and 11 has lx 1; item 3 is
            // cancelled and item 5 is in branch 4, which the filters below depend on.
            Db.Run("delete from t_ks", "delete from t_czylrqx", "delete from t_zhxm", "delete from t_tcxmmx", "delete from t_zhxmmx",
                   "delete from t_htxmb", "delete from ts_ddxmb", "delete from FamiliarDiagnose",
                   "insert into t_ks(ksbm,zhuxiao,ksmc,lx,fddm,kszjm,ccks,kszdjg,bgbt) values (10,0,'内科',0,3,'NK',1,'内科正常','内科'),"
                       + "(11,0,'生化',1,3,'SH',0,'','化验室'),(12,1,'旧内科',0,3,'NKJ',1,'',''),(13,0,'外科',0,4,'WK',0,'','')",
                   "insert into t_czylrqx(czy,ksbm) values ('zs',10),('zs',11),('ls',11)",
                   "insert into t_zhxm(zhbm,ksbm,fddm,zhuxiao,xssx,zjm,xb,hyzk,zhmc,jg_v,mzjg_v,wsbj) values "
                       + "(1,11,3,'0',2,'XCG',2,2,'血常规',20,18,1),(2,11,3,'0',1,'GG',1,2,'肝功',50,45,1),(3,11,3,'1',3,'SG',2,2,'肾功',40,36,1),"
                       + "(4,10,3,'0',4,'NK',0,1,'内科检查',10,9,0),(5,13,4,'0',5,'WK',2,2,'外科检查',10,9,0)",
                   "insert into t_tcxmmx(tcbm,zhbm) values (7,1),(7,4)",
                   "insert into t_htxmb(htfzbm,zhbm) values (20,2),(20,1)",
                   "insert into ts_ddxmb(ddfzbm,zhbm) values (30,4)");
        }

        [Fact]
        public void Departments_are_filtered_added_changed_and_read()
        {
            // -1 and 0 leave type and branch open, yet the cancelled department 12 is still left
            // out.
            Assert.Equal(3, ks.GetAllks("", -1, 0).Count);
            Assert.Equal(new[] { 11 }, ks.GetAllks("", 1, 3).Select(t => t.ksbm));
            Assert.Equal(new[] { 10 }, ks.GetAllks("内", 0, 3).Select(t => t.ksbm));
            // The lowercase nk finds both NK and NKJ, cancelled department included.
            Assert.Equal(new[] { 10, 12 }, ks.GetKsByZJM("nk", 3).Select(t => t.ksbm));
            Assert.Null(ks.GetKsByZJM("xx", 3));
            // getccks keeps departments with ccks 1, cancelled ones included.
            Assert.Equal(new[] { 10, 12 }, ks.getccks().Select(t => t.ksbm));

            // Insert stores upflag as 1 although 0 was passed, returns the row as JSON in Tag, and
            // zoom reads back as 0.00 when not given.
            var r = ks.Insert(new keshi { ksbm = 14, ksmc = "眼科", fddm = 3, kszjm = "YK", upflag = "0" });
            Assert.Equal(1, r.State);
            Assert.Equal("1", JObject.Parse(r.Tag)["upflag"]);
            Assert.Equal("0.00", ks.Model(new keshi { ksbm = 14 }).zoom);
            // Update likewise sets upflag to 1.
            Assert.Equal(1, ks.Update(new keshi { ksbm = 14, ksmc = "五官科", fddm = 3, upflag = "0", zoom = "1" }).State);
            var yk = ks.Model(new keshi { ksbm = 14 });
            Assert.Equal("五官科", yk.ksmc);
            Assert.Equal("1", yk.upflag);
            Assert.Null(ks.Model(new keshi { ksbm = 99 }));
            Assert.Equal(0, ks.Update(new keshi { ksbm = 99 }).State);
        }

        [Fact]
        public void Lab_departments_of_an_operator_and_common_diagnoses()
        {
            // Of the departments granted to zs in t_czylrqx, only the lx 1 department is returned,
            // with the operator in czy.
            var hy = JArray.Parse(ks.getHuaYanKeshi("zs")).Single();
            Assert.Equal(11, (int)hy["ksbm"]);
            Assert.Equal("zs", (string)hy["czy"]);
            Assert.Empty(JArray.Parse(ks.getHuaYanKeshi("ww")));
            // For ls the send-out list returns department 11 with the operator in cczy and wsbj 1.
            var ws = JArray.Parse(ks.getHuaYanKeshiWaiSong("ls")).Single();
            Assert.Equal("生化", (string)ws["ksmc"]);
            Assert.Equal("ls", (string)ws["cczy"]);
            Assert.Equal(1, (int)ws["wsbj"]);
            // GetFLD returns null for an empty table.
            Assert.Null(ks.GetFLD());
            Db.Run("insert into FamiliarDiagnose(ID) values (1)");
            Assert.Single(ks.GetFLD());
        }

        [Fact]
        public void Combination_items_are_found_by_department_branch_and_links()
        {
            // -1 leaves the department open; item 3 (cancelled) and item 5 (branch 4) drop out.
            Assert.Equal(new[] { 1, 2, 4 }, zhxm.GetzhxmByks(-1, 3).Select(t => t.zhbm).OrderBy(t => t));
            Assert.Equal(2, zhxm.GetzhxmByks(11, 3).Count);
            // The All variant keeps cancelled items, and 0 leaves the branch open.
            Assert.Equal(5, zhxm.GetzhxmByksAll(-1, 0).Count);
            Assert.Equal(3, zhxm.GetzhxmByksAll(11, 3).Count);
            Assert.Equal(5, zhxm.GetzhxmByks1(-1, 0).Count);
            Assert.Equal(2, zhxm.GetzhxmByks1(11, 3).Count);
            // Items reached through ts_ddxmb and t_htxmb by group code.
            Assert.Equal(new[] { 4 }, zhxm.GetzhxmByddfzbm(30).Select(t => t.zhbm));
            Assert.Equal(new[] { 2, 1 }, zhxm.GetzhxmByhtfzbm(20).Select(t => t.zhbm));
            // An empty mnemonic returns every item, cancelled ones and other branches included.
            Assert.Equal(5, zhxm.GetzhxmByzjm("").Count);
            Assert.Equal(new[] { 2 }, zhxm.GetzhxmByzjm("GG").Select(t => t.zhbm));
        }

        [Fact]
        public void Bookable_combinations_follow_sex_marriage_and_mnemonic()
        {
            // Sex or marriage 2 matches every item; otherwise an item passes when its own value
            // equals the argument or is 2. For 1 and 2, item 4 (sex 0) drops; for 0 and 0, item 2
            // (sex 1) and item 4 (marriage 1) drop.
            Assert.Equal(new[] { 1, 2, 4 }, zhxm.GetZhxmByZjf(null, 3, 2, 2).Select(t => t.zhbm).OrderBy(t => t));
            Assert.Equal(new[] { 1, 2 }, zhxm.GetZhxmByZjf("", 3, 1, 2).Select(t => t.zhbm).OrderBy(t => t));
            Assert.Equal(new[] { 1 }, zhxm.GetZhxmByZjf("", 3, 0, 0).Select(t => t.zhbm));
            var gg = zhxm.GetZhxmByZjf("GG", 3, 2, 2).Single();
            Assert.Equal("生化", gg.ksmc);
            // jg and mzjg come from jg_v and mzjg_v, and ksmc from the department.
            Assert.Equal(50m, gg.jg);
            Assert.Equal(45m, gg.mzjg);
            Assert.Null(zhxm.GetZhxmByZjf("XX", 3, 2, 2));
            Assert.Equal(3, zhxm.GetZhxm(3).Count);
            Assert.Null(zhxm.GetZhxm(9));
            // Cancelling department 10 removes its item 4 from GetZhxm.
            Db.Run("update t_ks set zhuxiao=1 where ksbm=10");
            Assert.Equal(new[] { 1, 2 }, zhxm.GetZhxm(3).Select(t => t.zhbm).OrderBy(t => t));
        }

        [Fact]
        public void Combinations_and_their_details_are_saved()
        {
            Assert.Equal(1, zhxm.Insert(new t_zhxm { zhbm = 6, ksbm = 10, fddm = 3, zhuxiao = "0", zhmc = "心电图", zjm = "XDT" }).State);
            Assert.Equal(1, zhxm.Update(new t_zhxm { zhbm = 6, ksbm = 10, fddm = 3, zhuxiao = "1", zhmc = "心电图", zjm = "XDT" }).State);
            Assert.Equal("1", Db.Scalar("select zhuxiao from t_zhxm where zhbm=6"));
            Assert.Equal(0, zhxm.Update(new t_zhxm { zhbm = 99 }).State);

            var mx = ServiceContainer.GetService<It_zhxmmx>();
            Db.Run("insert into t_zhxmmx(zhbm,xmbm) values (6,1),(6,2)");
            // Insertxmmx replaces the combination's detail rows: 1 and 2 go, and 3, 4 and 5 come
            // in.
            Assert.Equal(1, mx.Insertxmmx(6, new List<int> { 3, 4, 5 }).State);
            Assert.Equal("3,4,5", Db.Scalar("select group_concat(xmbm order by xmbm) from t_zhxmmx where zhbm=6"));
            // A duplicated detail fails with state 2 and leaves the previous rows in place.
            Assert.Equal(2, mx.Insertxmmx(6, new List<int> { 7, 7 }).State);
            Assert.Equal("3,4,5", Db.Scalar("select group_concat(xmbm order by xmbm) from t_zhxmmx where zhbm=6"));
            // Combinations of package 7 are read from t_tcxmmx; an unknown package gives null.
            Assert.Equal(new[] { 1, 4 }, mx.GetZhxmmxByTcbm(7).Select(t => t.zhbm).OrderBy(t => t));
            Assert.Null(mx.GetZhxmmxByTcbm(8));
        }
    }
}
