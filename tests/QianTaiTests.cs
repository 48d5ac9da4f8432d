/*
 * Integration tests for the front-desk services (IQianTai, IQianTai2, ITjtmdy, ITaoCan), run
 * against a live database. Each class resolves its service from ServiceContainer, and each test
 * calls FrontDesk.Seed from the class constructor, so every fact starts from the same rows. A test
 * calls a service, then checks the returned State, Message or Tag and reads the affected rows back
 * through FrontDesk.N and FrontDesk.S. Some tests change rows with Db.Run partway through to reach
 * other branches. All classes share the "db" xUnit collection, so their facts never run in
 * parallel against the shared tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Services;
using Newtonsoft.Json;
using RENRABEX.BLL;
using RENRABEX.Entities;
using RENRABEX.Entities.DTO;
using Xunit;

namespace RENRABEX.Tests
{
    /// <summary>The front desk's known state: departments, items, packages, a contract with one
    /// group, a registered team examinee A (1030000001), an unregistered one B (1030000002), one
    /// without a group C (1030000003) and a registered personal examinee P (30000001).</summary>
    static class FrontDesk
    {
        /// <summary>
        /// Clears every table the tests read, then inserts the fixed rows, so the tests never
        /// depend on each other's leftovers. sys_identity starts the counters at 100 and 10, and
        /// the tests expect the next codes drawn from them to be 30000101, 1030000101 and package
        /// 11.
        /// </summary>
        public static void Seed()
        {
            // Team rows, the personal row and temporary items are stamped with the current time so
            // that date-based lookups count them as today's.
            string now = DateTime.Now.ToString();
            // Some rows exist only to be filtered out. Package 3 has upflag '1', package 4 is
            // cancelled and package 5 belongs to branch 4. Contract 602 has htzt 2 and an end date
            // that has passed. Staff row 2 is cancelled. Package 1 also lists item 99, which has
            // no t_zhxm row. A's items 10 and 11 start at ztz 0 and item 12 at ztz 4, while P's
            // items 10 and 11 start at ztz 1.
            Db.Run("delete from sys_identity", "delete from t_ks", "delete from t_zhxm", "delete from t_tc", "delete from t_tcxmmx",
                "delete from t_kh", "delete from t_ht", "delete from t_htfzb", "delete from t_htxmb", "delete from t_ttgzb",
                "delete from t_grgzb", "delete from t_tempdjxm", "delete from t_jjxb", "delete from t_hyb", "delete from t_fq",
                "delete from t_hzfx", "delete from t_jxysjl", "delete from t_jjdtx", "delete from t_sfmxb", "delete from t_ygzd",
                "delete from t_jcxm", "delete from t_zhxmmx", "delete from pd_rylb", "delete from pd_yssj",
                "insert into sys_identity(tablename,maxid) values ('tm_3',100),('hy_3',100),('dbo.t_tc',10)",
                "insert into t_ks(ksbm,ksmc) values (1,'内科'),(2,'检验科'),(3,'导检台')",
                "insert into t_zhxm(zhbm,zhmc,jclb,xssx,jg_v,ksbm,xb,hyzk) values (10,'内科检查',1,1,50,1,2,2),(11,'血常规',0,2,30,2,2,2)," +
                    "(12,'导检单',2,3,0,3,2,2),(13,'妇科检查',1,4,80,1,1,1)",
                "insert into t_jcxm(jcxmbm,ksbm) values (100,1),(101,1),(200,2)",
                "insert into t_zhxmmx(zhbm,xmbm) values (10,100),(10,101),(11,200)",
                "insert into t_tc(tcbm,tcmc,fddm,upflag,zhuxiao,xb,hyzk) values (1,'入职套餐',3,'0',0,2,2),(2,'女性套餐',3,'0',0,1,1)," +
                    "(3,'旧套餐',3,'1',0,2,2),(4,'注销套餐',3,'0',1,2,2),(5,'四店套餐',4,'0',0,2,2)",
                "insert into t_tcxmmx(tcbm,zhbm) values (1,10),(1,11),(1,99)",
                "insert into t_kh(khbm,khmc) values (501,'甲公司'),(502,'乙公司')",
                "insert into t_ht(htbm,khbm,fddm,ywdbdm,nd,htbj,htzt,htjzrq) values (601,501,3,'王销售','2026','甲2026',1,'2099-01-01')," +
                    "(602,502,3,'李销售','2020','乙2020',2,'2021-01-01')",
                "insert into t_htfzb(htfzbm,htbm,htfzmc,jxzl,jxgzfbj,gzfbj) values (701,601,'男职工组',100,1,0)",
                "insert into t_htxmb(htfzbm,zhbm) values (701,10),(701,11),(701,12)",
                "insert into t_ttgzb(tm,xm,xb,nl,csrq,hyh,tel,tmztz,hyzk,sfzh,fddm,tjrq,htfzbm,htbm,xh,tjzje) values " +
                    "(1030000001,'张三',0,40,'1986-01-02',30000001,'138',2,1,'110101198601020011',3,'" + now + "',701,601,1,1000)," +
                    "(1030000002,'王五',0,30,'1996-01-02',30000050,'',0,1,'110101199601020055',3,'" + now + "',701,601,2,0)," +
                    "(1030000003,'赵六',0,30,'1996-01-02',30000060,'',1,1,'',3,'" + now + "',0,601,3,0)",
                "insert into t_grgzb(tm,xm,xb,nl,csrq,hyh,dh,tmztz,hyzk,sfzh,fddm,tjrq,tcbm,tczl) values " +
                    "(30000001,'李四',1,36,'1990-01-01',30000010,'010-1',2,1,'110101199001010022',3,'" + now + "',1,90)",
                "insert into t_tempdjxm(tm,zhbm,ksbm,ztz,djrq) values (1030000001,10,1,0,'" + now + "'),(1030000001,11,2,0,'" + now + "')," +
                    "(1030000001,12,3,4,'" + now + "'),(30000001,10,1,1,'" + now + "'),(30000001,11,2,1,'" + now + "')",
                "insert into t_hyb(hyh,sfz,xm,xb,csrq) values (30000001,'110101198601020011','张三',0,'1986-01-02'),(30000010,'110101199001010022','李四',1,'1990-01-01')",
                "insert into t_hzfx(tm,zt,shtg) values (1030000001,1,1)",
                "insert into t_jjdtx(tm) values (1030000001)",
                "insert into t_ygzd(bm,zhuxiao,yydm) values (1,0,3),(2,1,3),(3,0,4)");
        }

        /// <summary>
        /// Converts the scalar to long so that counts, codes and money totals compare the same way
        /// whatever numeric type the driver returns.
        /// </summary>
        public static long N(string sql) { return Convert.ToInt64(Db.Scalar(sql)); }

        /// <summary>
        /// A direct cast, so a query whose value is not a string throws InvalidCastException
        /// instead of being converted.
        /// </summary>
        public static string S(string sql) { return (string)Db.Scalar(sql); }
    }

    /// <summary>
    /// xUnit runs facts in the same collection one at a time. Sharing "db" across all four classes
    /// keeps one test's seed and writes from interleaving with another's.
    /// </summary>
    [Collection("db")]
    public class QianTaiTests
    {
        readonly IQianTai qt = ServiceContainer.GetService<IQianTai>();

        /// <summary>
        /// xUnit builds a new instance for each fact, so the constructor reseeds before every test.
        /// </summary>
        public QianTaiTests() { FrontDesk.Seed(); }

        [Fact]
        public void Booklet_return_gives_up_unchecked_items_and_undo_restores_them()
        {
            // A starts in state 1: registered, with items 10 and 11 still unchecked.
            var s = qt.gettmstate("1030000001");
            Assert.Equal(1, s.State);
            // The return acts on A's two unchecked items only. Both move to ztz 2 and each gets a
            // t_fq row for operator and branch 3. Item 12, already at 4, is left alone, and the
            // team record moves to 5.
            Assert.Equal(1, qt.tijianshouchehuishou("1030000001", "前台", 3).State);
            Assert.Equal(2, FrontDesk.N("select count(*) from t_tempdjxm where tm=1030000001 and ztz=2"));
            Assert.Equal(2, FrontDesk.N("select count(*) from t_fq where tm=1030000001 and czy='前台' and fddm=3"));
            Assert.Equal(5, FrontDesk.N("select tmztz from t_ttgzb where tm=1030000001"));
            // After the return, Tag carries the record as dto_gzb JSON, and the undo below is
            // given exactly that object.
            var back = qt.gettmstate("1030000001");
            Assert.Equal(4, back.State);

            // The undo reverses every side effect checked here. tmztz goes from 5 back to 2, the
            // items are no longer given up, t_fq and A's t_jjdtx row are deleted, and t_hzfx zt
            // drops from 1 to 0.
            Assert.Equal(1, qt.chexiaohuishou(JsonConvert.DeserializeObject<dto_gzb>(back.Tag)).State);
            Assert.Equal(2, FrontDesk.N("select tmztz from t_ttgzb where tm=1030000001"));
            Assert.Equal(0, FrontDesk.N("select count(*) from t_tempdjxm where tm=1030000001 and ztz=2"));
            Assert.Equal(0, FrontDesk.N("select count(*) from t_fq"));
            Assert.Equal(0, FrontDesk.N("select count(*) from t_jjdtx"));
            Assert.Equal(0, FrontDesk.N("select zt from t_hzfx where tm=1030000001"));
            Assert.Equal(1, qt.gettmstate("1030000001").State);
            // An unknown barcode is reported through Message rather than by throwing.
            Assert.Equal("没有找到当前条码！", qt.chexiaohuishou(new dto_gzb { tm = 1039999999, lx = 2 }).Message);
        }

        [Fact]
        public void Booklet_return_keeps_temp_saved_check_items_outstanding()
        {
            // P: item 10 (jclb 1) temp-saved stays 1, item 11 goes to 4; so P is only at 4
            Assert.Equal(1, qt.tijianshouchehuishou("30000001", "前台", 3).State);
            // P is a personal record, and unlike A it ends at 4, not 5, because one item remains
            // temp-saved.
            Assert.Equal(1, FrontDesk.N("select ztz from t_tempdjxm where tm=30000001 and zhbm=10"));
            Assert.Equal(4, FrontDesk.N("select ztz from t_tempdjxm where tm=30000001 and zhbm=11"));
            Assert.Equal(4, FrontDesk.N("select tmztz from t_grgzb where tm=30000001"));
            Assert.Equal(4, qt.gettmstate("30000001").State);
            // A numeric barcode found in neither table yields this message, while a non-numeric
            // one only yields State 0.
            Assert.Equal("在团检记录和个检记录里都找不到当前条码", qt.tijianshouchehuishou("1039999999", "前台", 3).Message);
            Assert.Equal(0, qt.tijianshouchehuishou("abc", "前台", 3).State);
        }

        [Fact]
        public void Booklet_state_codes()
        {
            // An unknown barcode gives 3, and C (tmztz 1, group 0) gives 0.
            Assert.Equal(3, qt.gettmstate("1039999999").State);
            Assert.Equal(0, qt.gettmstate("1030000003").State);
            // A personal record at tmztz 3 reports state 2.
            Db.Run("update t_grgzb set tmztz=3");
            Assert.Equal(2, qt.gettmstate("30000001").State);
            // With tmztz back at 2, an unpaid add-on row (ysfbz 0) also makes the state 2, which
            // matches the pay-later case in the add-on test.
            Db.Run("update t_grgzb set tmztz=2", "insert into t_jjxb(xh,tm,zhbm,jjx,ysfbz) values (1,30000001,13,0,0)");
            Assert.Equal(2, qt.gettmstate("30000001").State);
        }

        [Fact]
        public void Items_with_status_and_examinees_by_date_or_barcode()
        {
            // Only items 10 and 11 are listed, and item 12 (ztz 4) is not. Sorting by negative
            // length puts the four-character name before the three-character one, so the
            // comparison does not depend on the order the service returns.
            var items = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(qt.gettjxmbytm("1030000001"));
            Assert.Equal(new[] { "内科检查", "血常规" }, items.ConvertAll(i => (string)i["zhmc"]).OrderBy(n => -n.Length));
            // Both listed items are still at ztz 0.
            Assert.All(items, i => Assert.Equal("未检查", i["ztz_v"]));
            // asked again on the same service, each item is listed once
            Assert.Equal(2, JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(qt.gettjxmbytm("1030000001")).Count);
            // a record stamped at midnight belongs to that day; team rows are lx 2, personal rows lx 1
            Db.Run("update t_grgzb set tjrq=curdate()");
            // Four rows are expected: the three team rows A, B and C, then P. Team rows come first
            // and the personal row last.
            var byDay = JsonConvert.DeserializeObject<List<dto_gzb>>(qt.gettjxx(DateTime.Today, ""));
            Assert.Equal(4, byDay.Count);
            Assert.Equal(2, byDay[0].lx);
            Assert.Equal(1, byDay[3].lx);
            // A barcode narrows the same day's list to the one personal row.
            var one = JsonConvert.DeserializeObject<List<dto_gzb>>(qt.gettjxx(DateTime.Today, "30000001"));
            Assert.Equal("李四", one[0].xm);
            Assert.Equal(1, one[0].lx);
            // A day with no records gives an empty list, not null.
            Assert.Empty(JsonConvert.DeserializeObject<List<dto_gzb>>(qt.gettjxx(DateTime.Today.AddDays(1), "")));
        }

        [Fact]
        public void Add_on_desk_reads_the_examinee_and_items()
        {
            // For a team examinee, the group stands in for the package: its name and code come
            // back as tcmc and tcbm, and jxgzfbj is the group's flag.
            var team = qt.GetInfoByTm(1030000001);
            Assert.Equal("男职工组", team.tcmc);
            Assert.Equal(701, team.tcbm);
            Assert.Equal(2, team.lx);
            Assert.Equal(1, team.jxgzfbj);
            // For a personal examinee, the package name comes from t_tc, tczl from the record, and
            // the record's dh phone comes back as ygdh.
            var own = qt.GetInfoByTm(30000001);
            Assert.Equal("入职套餐", own.tcmc);
            Assert.Equal(90, own.tczl);
            Assert.Equal("010-1", own.ygdh);
            // An examinee with no group, or with a package code that has no t_tc row, gives null.
            Assert.Null(qt.GetInfoByTm(1030000003));
            Db.Run("update t_grgzb set tcbm=77");
            Assert.Null(qt.GetInfoByTm(30000001));
            // A's group 701 has three items (10, 11 and 12), and item 10's price comes from t_zhxm
            // jg_v.
            Assert.Equal(3, qt.GetZhxm_YJF_JJX(1030000001).Count);
            Assert.Equal(50m, qt.GetZhxm_YJF_JJX(1030000001).Find(z => z.zhbm == 10).jg);
            Assert.Null(qt.GetZhxm_YJF_JJX(1039999999));
        }

        [Fact]
        public void Add_on_paid_later_blocks_the_return_and_paid_now_queues()
        {
            // Called with the third argument set to 1, the add-on for P is saved unpaid (ysfbz 0,
            // jjxlx 1) with the doctor recorded in t_jxysjl. No temporary item is created, P moves
            // to tmztz 3 with czjjxbj 1, and the booklet state becomes 2.
            var later = new List<dto_lsjx> { new dto_lsjx { zhbm = 13, zl = 100, jg = 8000, zhj = 8000, jyysbm = 1, jyys = "李医生", ksbm = 1 } };
            Assert.Equal(1, qt.LSJX(later, 30000001, 1, 1, 3, "前台", "1").State);
            Assert.Equal(0, FrontDesk.N("select ysfbz from t_jjxb where tm=30000001"));
            Assert.Equal(1, FrontDesk.N("select jjxlx from t_jjxb where tm=30000001"));
            Assert.Equal("李医生", FrontDesk.S("select ywdb from t_jxysjl where tm=30000001 and zhbm=13"));
            Assert.Equal(0, FrontDesk.N("select count(*) from t_tempdjxm where tm=30000001 and zhbm=13"));
            Assert.Equal(3, FrontDesk.N("select tmztz from t_grgzb where tm=30000001"));
            Assert.Equal(1, FrontDesk.N("select czjjxbj from t_grgzb where tm=30000001"));
            Assert.Equal(2, qt.gettmstate("30000001").State);

            // Called with the third argument set to 0, both items are added to A's total at their
            // zhj prices: 1000 + 50 + 80 = 1130.
            var now = new List<dto_lsjx> {
                new dto_lsjx { zhbm = 13, zl = 100, jg = 8000, zhj = 50, ksbm = 1 },
                new dto_lsjx { zhbm = 14, zl = 90, jg = 7000, zhj = 80, ksbm = 1 } };
            var r = qt.LSJX(now, 1030000001, 0, 2, 3, "前台", "1");
            // The message names the department of the first pending item, and A stays at tmztz 2.
            Assert.Equal("临时加项成功！\r\n请到内科体检", r.Message);
            Assert.Equal(1130, FrontDesk.N("select tjzje from t_ttgzb where tm=1030000001"));
            Assert.Equal(2, FrontDesk.N("select tmztz from t_ttgzb where tm=1030000001"));
            Assert.Equal(2, FrontDesk.N("select count(*) from t_tempdjxm where tm=1030000001 and zhbm in (13,14) and ztz=0 and fddm=3"));
            // The pay-later row and A's two new rows take three consecutive xh values.
            Assert.Equal(3, FrontDesk.N("select max(xh)-min(xh)+1 from t_jjxb"));
            Assert.Equal(1, FrontDesk.N("select ksbm from pd_rylb where qtxtid=1030000001"));
            // With the last argument "0" no queue row is sent, and the message has no department
            // line.
            Assert.Equal("临时加项成功！", qt.LSJX(new List<dto_lsjx>(), 1030000001, 0, 2, 3, "前台", "0").Message);
            // An empty list with the third argument 1 still moves A to tmztz 3.
            Assert.Equal(1, qt.LSJX(new List<dto_lsjx>(), 1030000001, 1, 2, 3, "前台", "1").State);
            Assert.Equal(3, FrontDesk.N("select tmztz from t_ttgzb where tm=1030000001"));
            Assert.Equal("没有加项信息", qt.LSJX(null, 1030000001, 0, 2, 3, "前台", "1").Message);
            // a queue that cannot be told leaves the saved add-on a success
            Db.Run("rename table pd_rylb to pd_rylb_off");
            try { r = qt.LSJX(new List<dto_lsjx> { new dto_lsjx { zhbm = 15, zl = 100, jg = 1000, zhj = 10, ksbm = 1 } }, 1030000001, 0, 2, 3, "前台", "1"); }
            finally { Db.Run("rename table pd_rylb_off to pd_rylb"); }
            // The add-on is still saved: State 1, the message extended with the queue error, and
            // the total 1130 + 10 = 1140.
            Assert.Equal(1, r.State);
            Assert.StartsWith("临时加项成功！\r\n排队信息发送失败：", r.Message);
            Assert.Equal(1140, FrontDesk.N("select tjzje from t_ttgzb where tm=1030000001"));
            // the same pay-later add-on again is accepted
            Assert.Equal(1, qt.LSJX(later, 30000001, 1, 1, 3, "前台", "1").State);
            Assert.Equal(2, FrontDesk.N("select count(*) from t_jxysjl where tm=30000001 and zhbm=13"));
        }

        [Fact]
        public void Id_number_checks_before_registering()
        {
            // P's ID number is found in branch 3 with State 1.
            Assert.Equal(1, qt.IfExistGJBySFZH("110101199001010022", 3).State);
            // At tmztz -1 branch 3 gets a message, while branch 4 is still answered with State 1.
            Db.Run("update t_grgzb set tmztz=-1");
            Assert.Equal("预约人员请到预约处进行登记", qt.IfExistGJBySFZH("110101199001010022", 3).Message);
            Assert.Equal(1, qt.IfExistGJBySFZH("110101199001010022", 4).State);
            Db.Run("update t_grgzb set tmztz=-2");
            Assert.Equal("待查人员请到待查人员管理中登记", qt.IfExistGJBySFZH("110101199001010022", 3).Message);
            // The team check finds A by ID number until A's tmztz is set to -1, and then gives
            // State 0.
            Assert.Equal(1, qt.IfExistTJBySFZH("110101198601020011", 3).State);
            Db.Run("update t_ttgzb set tmztz=-1 where tm=1030000001");
            Assert.Equal(0, qt.IfExistTJBySFZH("110101198601020011", 3).State);
            // The second variant returns B's barcode in Message, and gives State 0 for A's ID
            // number at this point.
            Assert.Equal("1030000002", qt.IfExistTJBySFZH2("110101199601020055", 3).Message);
            Assert.Equal(0, qt.IfExistTJBySFZH2("110101198601020011", 3).State);
        }

        [Fact]
        public void Package_by_code_and_reopening_a_department()
        {
            Assert.Equal("入职套餐", qt.GetTcBytcbm(1).tcmc);
            // All items are moved to ztz 4 first, so the change made by sqxg is the only one
            // visible.
            Db.Run("update t_tempdjxm set ztz=4");
            // Only department 1's item 10 returns to ztz 1. Item 11 in department 2 stays at 4,
            // and A's record reads tmztz 4.
            var r = qt.sqxg(1030000001, 1);
            Assert.Equal("授权成功!", r.Message);
            Assert.Equal(1, FrontDesk.N("select ztz from t_tempdjxm where tm=1030000001 and zhbm=10"));
            Assert.Equal(4, FrontDesk.N("select ztz from t_tempdjxm where tm=1030000001 and zhbm=11"));
            Assert.Equal(4, FrontDesk.N("select tmztz from t_ttgzb where tm=1030000001"));
            Assert.Equal(1, qt.sqxg(30000001, 2).State);
            Assert.Equal(1, FrontDesk.N("select ztz from t_tempdjxm where tm=30000001 and zhbm=11"));
            // At tmztz 6 the request is refused with State 0 and a message starting with the
            // failure text.
            Db.Run("update t_grgzb set tmztz=6");
            var refused = qt.sqxg(30000001, 1);
            Assert.StartsWith("授权失败", refused.Message);
            Assert.Equal(0, refused.State);
            Assert.Equal(0, qt.sqxg(1039999999, 1).State);
        }
    }

    [Collection("db")]
    public class QianTai2Tests
    {
        readonly IQianTai2 qt = ServiceContainer.GetService<IQianTai2>();

        public QianTai2Tests() { FrontDesk.Seed(); }

        [Fact]
        public void Members_by_number_and_id_number_and_added()
        {
            Assert.Equal("李四", qt.GetHyInfoByHyh(30000010).xm);
            // A member number or ID number with no match, including an empty ID number, gives
            // null.
            Assert.Null(qt.GetHyInfoByHyh(1));
            Assert.Equal(30000010, qt.GetHyBySfzh("110101199001010022").hyh);
            Assert.Null(qt.GetHyBySfzh(""));
            Assert.Null(qt.GetHyBySfzh("x"));
            // A successful add returns a null Message, and the new member, given no hyh, is then
            // found under 1.
            Assert.Null(qt.AddHyb(new t_hyb { sfz = "110101199501010033", xm = "王五" }).Message);
            Assert.Equal("王五", qt.GetHyInfoByHyh(1).xm);
        }

        [Fact]
        public void Individual_registration_adds_member_record_and_add_ons()
        {
            // Both numbers are drawn from the sys_identity counters seeded at 100, so the barcode
            // is 30000101.
            int tm = new BasicBll().gettmh(3, 0, 1), hyh = new BasicBll().gethyh(3, 1);
            var hy = new t_hyb { hyh = hyh, sfz = "110101199501010033", xm = "钱七", xb = 1 };
            var gz = new t_grgzb { tm = tm, hyh = hyh, xm = "钱七", xb = 1, tmztz = 1, fddm = 3, tcbm = 1, tjrq = DateTime.Now, csrq = new DateTime(1995, 1, 1) };
            var jx = new List<t_jjxb> { new t_jjxb { xh = 1, tm = tm, zhbm = 13, zl = 100, jjxje = 8000 } };
            // One call writes the member, the personal record and the add-on rows.
            Assert.Equal(1, qt.GRDJ(hy, gz, jx, false).State);
            Assert.Equal(30000101, tm);
            Assert.Equal("钱七", qt.GetHyInfoByHyh(30000101).xm);
            Assert.Equal(1, FrontDesk.N("select count(*) from t_jjxb where tm=30000101"));
            // the member is known by ID number: not added twice; a second record of the same barcode rolls back
            var again = qt.GRDJ(hy, new t_grgzb { tm = 30000102, hyh = hyh, tjrq = DateTime.Now, csrq = DateTime.Today }, new List<t_jjxb>(), false);
            Assert.Equal(1, again.State);
            Assert.Equal(1, FrontDesk.N("select count(*) from t_hyb where sfz='110101199501010033'"));
            // Reusing barcode 30000101 makes the record insert fail, and member 30000200 is not
            // kept either, so the member insert rolls back with it.
            var dup = qt.GRDJ(new t_hyb { hyh = 30000200, sfz = "110101199501010099" }, gz, new List<t_jjxb>(), false);
            Assert.Equal(0, dup.State);
            Assert.Null(qt.GetHyInfoByHyh(30000200));
        }

        [Fact]
        public void Staff_and_packages_for_sex_and_marital_status()
        {
            // Branch 3 has one staff row that is not cancelled, and branch 5 has none, which gives
            // null.
            Assert.Single(qt.GetYgzdByFD(3));
            Assert.Null(qt.GetYgzdByFD(5));
            // For sex 0 and marital status 0 only package 1 qualifies, while codes 1 and 2 also
            // admit package 2. Packages 3, 4 and 5 are excluded by upflag, cancellation and
            // branch.
            Assert.Equal(new short[] { 1 }, qt.GetTCByCondition(0, 0, 3).ConvertAll(t => t.tcbm));
            Assert.Equal(new short[] { 1, 2 }, qt.GetTCByCondition(1, 1, 3).ConvertAll(t => t.tcbm));
            Assert.Equal(new short[] { 1, 2 }, qt.GetTCByCondition(2, 2, 3).ConvertAll(t => t.tcbm));
            // The second variant returns only package 3, the one with upflag '1', and gives null
            // for branch 4.
            Assert.Equal(new short[] { 3 }, qt.GetTCByCondition2(2, 2, 3).ConvertAll(t => t.tcbm));
            Assert.Null(qt.GetTCByCondition2(2, 2, 4));
        }

        [Fact]
        public void Contracts_groups_and_contract_state()
        {
            // The customer-name filter matches by fragment, an empty fragment lists both
            // contracts, and no match gives null.
            Assert.Equal("王销售", qt.GetTJXX(3, "甲").Find(x => true).ywdbdm);
            Assert.Equal(2, qt.GetTJXX(3, "").Count);
            Assert.Null(qt.GetTJXX(3, "丙"));
            // -1 lists all of contract 601's groups, 1 keeps groups with jxgzfbj 1, and 0 finds
            // none, which gives null.
            Assert.Equal("男职工组", qt.GetHtfz(601, -1)[0].htfzmc);
            Assert.Single(qt.GetHtfz(601, 1));
            Assert.Null(qt.GetHtfz(601, 0));
            // A's contract has htzt 1, while the personal barcode P has no contract and gives -1.
            Assert.Equal(1, qt.GetHtztByTm(1030000001));
            Assert.Equal(-1, qt.GetHtztByTm(30000001));
        }

        [Fact]
        public void Group_check_in_registers_items_member_and_queue()
        {
            var tg = new t_ttgzb { tm = 1030000002, fddm = 3, xm = "王五", sfzh = "110101199601020055", tel = "139", djczy = "前台", tjrq = DateTime.Now, bz = "" };
            // Check-in for B moves tmztz from 0 to 2, stores the operator, and writes member
            // 30000050 with the name of contract 601's customer. It copies group 701's items, with
            // 10 and 11 at ztz 0 and item 12 at ztz 4, and queues B for department 1.
            var r = qt.Tjdj_CK(tg, "1");
            Assert.Equal("登记成功\r\n请到内科体检", r.Message);
            Assert.Equal(2, FrontDesk.N("select tmztz from t_ttgzb where tm=1030000002"));
            Assert.Equal("前台", FrontDesk.S("select djczy from t_ttgzb where tm=1030000002"));
            Assert.Equal("甲公司", FrontDesk.S("select dw from t_hyb where hyh=30000050"));
            Assert.Equal(2, FrontDesk.N("select count(*) from t_tempdjxm where tm=1030000002 and ztz=0"));
            Assert.Equal(4, FrontDesk.N("select ztz from t_tempdjxm where tm=1030000002 and zhbm=12"));
            Assert.Equal(1, FrontDesk.N("select ksbm from pd_rylb where qtxtid=1030000002"));
            Assert.Equal("王五", FrontDesk.S("select txm from pd_yssj where qtxtid=1030000002"));
            // the queue follows the display order of the pending items, and is empty when none is left
            Db.Run("update t_tempdjxm set ztz=4 where zhbm=10");
            // The result is the department of the first pending item in display order. With item
            // 10 done this is department 2, whose name is returned; the queue row is replaced
            // rather than added, and nothing pending gives an empty string.
            Assert.Equal("检验科", PaiDuiJiaoHaoBLL.sendPaiduixinxi(1030000002));
            Assert.Equal(2, FrontDesk.N("select ksbm from pd_rylb where qtxtid=1030000002"));
            Assert.Equal(1, FrontDesk.N("select count(*) from pd_rylb"));
            Db.Run("update t_tempdjxm set ztz=4");
            Assert.Equal("", PaiDuiJiaoHaoBLL.sendPaiduixinxi(1030000002));
            // a second check-in with a member number already taken draws a new one
            Db.Run("update t_tempdjxm set ztz=0", "update t_ttgzb set hyh=30000001 where tm=1030000002");
            Assert.Equal("登记成功", qt.Tjdj_CK(new t_ttgzb { tm = 1030000002, fddm = 3, xm = "王五", sfzh = "", tel = "", tjrq = DateTime.Now }, "0").Message);
            Assert.Equal(30000101, FrontDesk.N("select hyh from t_ttgzb where tm=1030000002"));
            // a queue that cannot be told leaves the saved check-in a success
            Db.Run("update t_tempdjxm set ztz=0", "rename table pd_rylb to pd_rylb_off");
            try { r = qt.Tjdj_CK(new t_ttgzb { tm = 1030000002, fddm = 3, xm = "王五", sfzh = "", tel = "", tjrq = DateTime.Now }, "1"); }
            finally { Db.Run("rename table pd_rylb_off to pd_rylb"); }
            Assert.Equal(1, r.State);
            Assert.StartsWith("登记成功\r\n排队信息发送失败：", r.Message);
            // C has no group, so check-in stops with a message and leaves C's record unchanged.
            Assert.Equal("未能找到此客人对应的体检分组", qt.Tjdj_CK(new t_ttgzb { tm = 1030000003, fddm = 3, sfzh = "", tel = "" }, "1").Message);
            Assert.Equal("赵六", FrontDesk.S("select xm from t_ttgzb where tm=1030000003"));
            Assert.Equal(0, qt.Tjdj_CK(new t_ttgzb { tm = 1039999999, sfzh = "" }, "1").State);
        }

        [Fact]
        public void Cancelling_a_check_in_is_refused_for_its_reasons_then_done()
        {
            // A, at tmztz 2 with only unchecked items, can be cancelled, while B at tmztz 0
            // cannot.
            Assert.Equal("可以取消登记", qt.IfCanCancleDJ_TJ(1030000001).Message);
            Assert.Equal("该客户的状态无法取消登记", qt.IfCanCancleDJ_TJ(1030000002).Message);
            // Each step adds one more blocker while keeping the earlier ones, and the message
            // always names the newest. So payments are checked before add-ons, and add-ons before
            // checked items.
            Db.Run("update t_tempdjxm set ztz=1 where tm=1030000001 and zhbm=11");
            Assert.Equal("此客户已经有体检项目了，不能取消登记", qt.IfCanCancleDJ_TJ(1030000001).Message);
            Db.Run("insert into t_jjxb(xh,tm,zhbm) values (1,1030000001,13)");
            Assert.Equal("此客户存在加项信息，不能取消登记", qt.IfCanCancleDJ_TJ(1030000001).Message);
            Db.Run("insert into t_sfmxb(xh,tm) values (1,1030000001)");
            Assert.Equal("此客户存在交费信息，不能取消登记", qt.IfCanCancleDJ_TJ(1030000001).Message);
            // The cancel itself ignores those blockers: A goes to tmztz 0 and every temporary item
            // is deleted.
            Assert.Equal(1, qt.CancleDJByTm(1030000001).State);
            Assert.Equal(0, FrontDesk.N("select tmztz from t_ttgzb where tm=1030000001"));
            Assert.Equal(0, FrontDesk.N("select count(*) from t_tempdjxm where tm=1030000001"));
        }

        [Fact]
        public void Group_members_are_added_and_edited()
        {
            // With no barcode given, a member number and barcode are drawn and returned in Tag as
            // "hyh|tm". xh becomes 4, one past contract 601's three seeded rows.
            var add = qt.InsertTtgzb(new t_ttgzb { fddm = 3, xm = "孙八", htbm = 601, htfzbm = 701, csrq = DateTime.Today, tjrq = DateTime.Today });
            Assert.Equal("30000101|1030000101", add.Tag);
            Assert.Equal(4, FrontDesk.N("select xh from t_ttgzb where tm=1030000101"));
            // A contract with no rows starts xh at 1, and a given hyh is kept instead of being
            // drawn.
            Assert.Equal(1, qt.InsertTtgzb(new t_ttgzb { fddm = 3, hyh = 5, htbm = 603, csrq = DateTime.Today, tjrq = DateTime.Today }).State);
            Assert.Equal(1, FrontDesk.N("select xh from t_ttgzb where htbm=603"));
            Assert.Equal(5, FrontDesk.N("select hyh from t_ttgzb where htbm=603"));
            Assert.Equal("参数不完整", qt.InsertTtgzb(null).Message);
            // The apostrophe in the name and the image string must be stored unchanged.
            var up = new t_ttgzb { tm = 1030000001, xm = "张'三", sfzh = "x", hyzk = 0, nl = 41, csrq = new DateTime(1986, 1, 2), ygh = "E01", ssbm = "财务", bz = "", tel = "1", image = "aGk=" };
            Assert.Equal(1, qt.UpdateTtgzb(up).State);
            Assert.Equal("张'三", FrontDesk.S("select xm from t_ttgzb where tm=1030000001"));
            Assert.Equal("aGk=", FrontDesk.S("select image from t_ttgzb where tm=1030000001"));
            Assert.Equal("财务", FrontDesk.S("select ssbm from t_ttgzb where tm=1030000001"));
        }

        [Fact]
        public void Personal_data_edit_checks_sex_and_updates_member_and_queue()
        {
            // Adds an add-on with item 13 for P, plus queue rows for both examinees, so the edit
            // has conflicts to find and queue rows to update.
            Db.Run("insert into t_jjxb(xh,tm,zhbm) values (1,30000001,13)", "insert into pd_yssj(qtxtid,xm,txm) values (30000001,'李四','李四')",
                   "insert into pd_rylb(qtxtid,xm,txm) values (1030000001,'张三','张三')");
            // Item 13 is seeded with xb 1 and hyzk 1, so P's add-on makes xb 0 fail the sex check,
            // and hyzk 0 then fails the marital check.
            var dt = new dto_tjdjxx { tm = 30000001, lx = 0, xm = "李四'", xb = 0, hyzk = 2, nl = 37, csrq = new DateTime(1990, 1, 1), txdz = "地址", hyh = 30000010 };
            Assert.StartsWith("该人员存在与性别不符合", qt.UpdateGzbInfo(dt).Message);
            dt.xb = 2; dt.hyzk = 0;
            Assert.StartsWith("该人员存在与婚姻状况不符合", qt.UpdateGzbInfo(dt).Message);
            dt.xb = 1; dt.hyzk = 1;
            // On success the address goes to dz, the age to the member row, and the new name with
            // its apostrophe to pd_yssj txm.
            Assert.Equal("修改成功", qt.UpdateGzbInfo(dt).Message);
            Assert.Equal("地址", FrontDesk.S("select dz from t_grgzb where tm=30000001"));
            Assert.Equal(37, FrontDesk.N("select nl from t_hyb where hyh=30000010"));
            Assert.Equal("李四'", FrontDesk.S("select txm from pd_yssj where qtxtid=30000001"));
            // With lx 1 the team record, the member's tel1 and pd_rylb xm are updated, while
            // pd_rylb txm keeps the old name.
            var team = new dto_tjdjxx { tm = 1030000001, lx = 1, xm = "张三丰", xb = 0, hyzk = 1, nl = 41, csrq = new DateTime(1986, 1, 2), tel = "139", ssbm = "人事", hyh = 30000001 };
            Assert.Equal(1, qt.UpdateGzbInfo(team).State);
            Assert.Equal("人事", FrontDesk.S("select ssbm from t_ttgzb where tm=1030000001"));
            Assert.Equal("139", FrontDesk.S("select tel1 from t_hyb where hyh=30000001"));
            Assert.Equal("张三丰", FrontDesk.S("select xm from pd_rylb where qtxtid=1030000001"));
            Assert.Equal("张三", FrontDesk.S("select txm from pd_rylb where qtxtid=1030000001"));
            // An empty name is rejected first, and with lx 2 no record is found.
            Assert.Equal("姓名不能为空", qt.UpdateGzbInfo(new dto_tjdjxx { tm = 1 }).Message);
            Assert.Equal("请求参数不完整，未找到条码信息", qt.UpdateGzbInfo(new dto_tjdjxx { tm = 1, xm = "a", lx = 2 }).Message);
        }
    }

    [Collection("db")]
    public class TjtmdyTests
    {
        public TjtmdyTests() { FrontDesk.Seed(); }

        [Fact]
        public void Contracts_for_label_printing_are_open_and_current()
        {
            var tmdy = ServiceContainer.GetService<ITjtmdy>();
            // Only contract 601's customer is listed. Contract 602, with htzt 2 and an end date
            // that has passed, is filtered out.
            Assert.Equal("甲公司", tmdy.GetTjdwForTmdy(3, null)[0].khmc);
            Assert.Single(tmdy.GetTjdwForTmdy(3, "甲"));
            Assert.Null(tmdy.GetTjdwForTmdy(3, "乙"));
        }
    }

    [Collection("db")]
    public class TaoCanTests
    {
        readonly ITaoCan tc = ServiceContainer.GetService<ITaoCan>();

        public TaoCanTests() { FrontDesk.Seed(); }

        [Fact]
        public void Packages_are_set_with_their_items_and_cancelled()
        {
            // With no tcbm, a new package gets code 11 from the counter seeded at 10. Its detail
            // rows are stored under 11 even though the first one carries tcbm 1.
            var r = tc.SetTaoCan(new t_tc { tcmc = "新套餐", fddm = 3, upflag = "0", xb = 2, hyzk = 2 },
                new List<t_tcxmmx> { new t_tcxmmx { tcbm = 1, zhbm = 10 }, new t_tcxmmx { zhbm = 13 } });
            Assert.Equal(1, r.State);
            Assert.Equal("新套餐", tc.GetModelBytcbm(11).tcmc);
            Assert.Equal(new[] { 10, 13 }, tc.getTCMX(11).ConvertAll(z => z.zhbm).OrderBy(z => z));
            // An existing tcbm is updated in place, and its item list is replaced, not merged.
            Assert.Equal(1, tc.SetTaoCan(new t_tc { tcbm = 1, tcmc = "入职套餐二", fddm = 3, upflag = "0" }, new List<t_tcxmmx> { new t_tcxmmx { zhbm = 11 } }).State);
            Assert.Equal("入职套餐二", tc.GetModelBytcbm(1).tcmc);
            Assert.Equal(new[] { 11 }, tc.getTCMX(1).ConvertAll(z => z.zhbm).OrderBy(z => z));
            // A tcbm with no row gives State 2 and creates nothing.
            Assert.Equal(2, tc.SetTaoCan(new t_tc { tcbm = 88 }, new List<t_tcxmmx>()).State);
            Assert.Null(tc.GetModelBytcbm(88));
            Assert.Equal(1, tc.SetZhuxiao(2, 1).State);
            Assert.Equal(1, tc.GetModelBytcbm(2).zhuxiao);
            Assert.Equal("没有找到该套餐，请重新选择！", tc.SetZhuxiao(99, 1).Message);
        }

        [Fact]
        public void Package_lists_by_branch_upload_flag_and_cancellation()
        {
            // An empty argument lists all five packages, and "3" lists branch 3's four.
            Assert.Equal(5, tc.getTaoCanList("").Count);
            Assert.Equal(4, tc.getTaoCanList("3").Count);
            // This variant gives 4 for "x" and 3 for "3".
            Assert.Equal(4, tc.getTaoCanList2("x").Count);
            Assert.Equal(3, tc.getTaoCanList2("3").Count);
            // "0" gives four packages, and "4" gives package 5 alone.
            Assert.Equal(4, tc.getTaoCanListByZX("0").Count);
            Assert.Equal(new short[] { 5 }, tc.getTaoCanListByZX("4").ConvertAll(t => t.tcbm));
            // Package 1's item 99, which has no t_zhxm row, is not returned.
            Assert.Equal(new[] { 10, 11 }, tc.getTCMX(1).ConvertAll(z => z.zhbm).OrderBy(z => z));
        }
    }
}
