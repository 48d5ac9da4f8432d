/*
 * Tests the contract, contract group, group examinee and individual examinee services against one
 * seeded database. The constructor clears every table the tests read, including the archive twin
 * of each entry in Tables, then seeds two clients, two contracts, two groups of contract 101,
 * three group and two individual examinees with their registrations, and child rows for two
 * examinees. Tests assert on lists, JSON strings and DataTables; the helpers turn these into
 * barcode arrays, row counts or a snapshot of every live and archived row of one barcode, which
 * the archive tests compare before and after a restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Data.Linq;
using EAS.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RENRABEX.BLL;
using RENRABEX.Entities;
using Xunit;

namespace RENRABEX.Tests
{
    /// <summary>Contracts, their groups, group and individual examinees (issue 7): one seed of
    /// two clients, two contracts, two groups, three group and two individual examinees.</summary>
    [Collection("db")]
    public class ContractTests
    {
        /// <summary>
        /// Resolved for every test, since xUnit builds a new instance of the class for each test.
        /// </summary>
        readonly It_ht ht = ServiceContainer.GetService<It_ht>();
        readonly It_htfzb fz = ServiceContainer.GetService<It_htfzb>();
        readonly It_ttgzb tt = ServiceContainer.GetService<It_ttgzb>();
        readonly It_grgzb gr = ServiceContainer.GetService<It_grgzb>();

        /// <summary>
        /// Each of these has an archive twin named by inserting del after the second character, so
        /// t_ttgzb pairs with t_delttgzb and T_drxpjl with T_deldrxpjl.
        /// </summary>
        static readonly string[] Tables = { "t_ttgzb", "t_grgzb", "t_jjxb", "t_sfmxb", "t_tfb", "t_tjjg", "t_tjjd", "T_drxpjl" };
        static readonly DateTime D1 = new DateTime(2026, 3, 1), D2 = new DateTime(2026, 3, 10);

        public ContractTests()
        {
            // sys_identity is emptied so numbers drawn during a test start fresh, as the member
            // numbers in Group_examinee_writes show.
            var sql = new List<string> { "delete from sys_identity", "delete from t_kh", "delete from t_ht", "delete from t_htfzb",
                "delete from t_htxmb", "delete from t_tc", "delete from t_zhxm", "delete from t_ks", "delete from t_tempdjxm",
                "delete from t_czygl", "delete from t_ygzd", "delete from t_hyb", "delete from t_czrz" };
            foreach (var t in Tables) { sql.Add("delete from " + t); sql.Add("delete from " + t.Insert(2, "del")); }
            sql.AddRange(new[] {
                "insert into t_kh(khbm,zjm,khmc,khgddh,khlxr,khdz) values (1,'JGS','甲公司','010-1','王经理','北京路1号'),(2,'YGS','乙公司','010-2','李经理','上海路2号')",
                "insert into t_ht(htbm,khbm,ywdbdm,htqsrq,htjzrq,nd,htbj,yjtjrs,fddm) values (101,1,'张三','2026-01-01','2026-12-31','2026','甲2026',10,3),(102,2,'李四','2025-01-01','2025-12-31','2025','乙2025',5,3)",
                "insert into t_htfzb(htfzbm,htbm,htfzmc,fzjg,ssjg,fzzl,gzfbj,jxgzfbj,tcbm) values (201,101,'男组',50000,40000,80,0,1,5),(202,101,'女组',60000,45000,90,1,0,5)",
                "insert into t_htxmb(htfzbm,zhbm) values (201,11),(201,12),(202,11)",
                "insert into t_tc(tcbm,tcmc) values (5,'入职套餐')",
                "insert into t_zhxm(zhbm,zhmc,jclb,yzbm) values (11,'血常规',1,'A'),(12,'胸片',0,'B')",
                "insert into t_ks(ksbm,ksmc) values (1,'检验科'),(2,'放射科')",
                "insert into t_ttgzb(tm,xm,xb,nl,csrq,hyh,tel,sex2,tjrq,tmztz,tmztz2,ygh,ssbm,zjm,dyrq,dysj,djczy,beizhu,khlx,htbm,htfzbm,sfzh,tjzje,xh,fddm,hyzk,hyzk2) values " +
                " (1030000001,'张三',0,40,'1986-01-02',30000001,'138','男','2026-03-01 10:00',2,'体检中','G1','财务','ZS','2026-03-05','10:30','czy1','备注',1,101,201,'110',40000,1,3,1,'已婚')," +
                " (1030000002,'王五',1,30,'1996-01-02',30000003,'139','女','2026-03-01 11:00',0,'未检','G2','人事','WW',null,null,'czy1','',0,101,202,'111',45000,2,3,0,'未婚')," +
                " (1030000003,'赵六',0,50,'1976-01-02',30000004,'137','男','2026-03-02 11:00',-2,'待查','G3','财务','ZL',null,null,'czy1','',0,101,201,'112',40000,3,3,1,'已婚')",
                "insert into t_grgzb(tm,xm,xb,nl,csrq,hyh,dh,sex2,tjrq,tmztz,fddm,sfzh,dz,djczy,xiaoshou,doctor,zjm,bz,khlx,tcbm,hfbz,hyzk,dxtj) values " +
                " (30000002,'李四',1,30,'1996-01-02',30000002,'010-1','女','2026-03-02 09:00',6,3,'220','南京路3号','czy1','小王','刘医生','LS','个检',1,5,0,1,0)," +
                " (30000005,'孙七',0,60,'1966-01-02',30000005,'010-5','男','2026-03-03 09:00',5,3,'221','','czy1','','','SQ','',0,5,0,0,0)",
                "insert into t_tempdjxm(tm,zhbm,ztz,ksbm,djrq,czy,v_ztz) values (1030000001,11,1,1,'2026-03-01 10:00','czy1','已检'),(1030000001,12,0,2,'2026-03-01 10:00','czy1','未检')," +
                " (30000002,11,3,1,'2026-03-02 09:00','czy1','已检'),(30000002,12,1,2,'2026-03-02 09:00','','已检')",
                "insert into t_czygl(czym,ygbm) values ('czy1',7)", "insert into t_ygzd(bm,xm) values (7,'医生甲')",
                "insert into t_hyb(hyh,sfz) values (30000009,'110101199001011234')" });
            // Barcodes 30000002 and 1030000001 get one row in each of six child tables, xh being
            // the last digit (2 and 1); with the main row that makes seven rows per barcode, the
            // count the archive tests expect. Only the T_drxpjl row of 30000002 has sfjx 1.
            foreach (var tm in new[] { 30000002, 1030000001 })
                sql.AddRange(new[] { "insert into T_drxpjl(xh,tm,rq,sfjx) values (" + tm % 10 + "," + tm + ",'2026-03-02 09:30'," + (tm == 30000002 ? 1 : 0) + ")",
                    "insert into t_jjxb(xh,tm,zhbm) values (" + tm % 10 + "," + tm + ",12)", "insert into t_sfmxb(xh,tm) values (" + tm % 10 + "," + tm + ")", "insert into t_tfb(xh,tm) values (" + tm % 10 + "," + tm + ")",
                    "insert into t_tjjg(tm,xmbm,jg) values (" + tm + ",5866,'阴性')", "insert into t_tjjd(tm,ksbm,zdjg) values (" + tm + ",74,'正常')" });
            Db.Run(sql.ToArray());
        }

        static JArray A(string json) { return JArray.Parse(json); }

        /// <summary>
        /// Reads tm from each row of a JSON array, keeping the row order.
        /// </summary>
        static int[] Tms(string json) { return A(json).Select(r => (int)r["tm"]).ToArray(); }

        static int[] Tms(IEnumerable<t_ttgzb> list) { return list.Select(t => t.tm).ToArray(); }

        /// <summary>Every row of the examinee in the seven live tables and the seven archives.</summary>
        static string Rows(int tm)
        {
            // Each table's rows are serialized under its name, so two snapshots are equal only if
            // every live and archived row came back with the same values.
            using (var db = new DataContext())
                return string.Join("|", Tables.SelectMany(t => new[] { t, t.Insert(2, "del") })
                    .Select(t => t + JsonConvert.SerializeObject(db.DataAccessor.QueryDataTable("select * from " + t + " where tm=" + tm))));
        }

        /// <summary>
        /// The argument is the table name plus any where clause, appended after select count(*)
        /// from.
        /// </summary>
        static long Count(string sql) { return Convert.ToInt64(Db.Scalar("select count(*) from " + sql)); }

        [Fact]
        public void SelectTjzt_joins_group_and_individual_rows_under_its_filters()
        {
            // Positions, as the calls below show: name text, zjm, a hyh range, a tjrq range, a
            // dyrq range, contract, status, branch, dh, id number and a khlx filter; null, 0, -3
            // and empty leave a filter open.
            var all = A(tt.selectTjzt(null, null, 0, 0, null, null, null, null, 0, -3, 3, null, null, ""));
            // Group rows come first in no fixed order, so the first three are sorted; the two
            // individual rows follow in barcode order.
            Assert.Equal(new[] { 1030000001, 1030000002, 1030000003, 30000002, 30000005 }, all.Select(r => (int)r["tm"]).Take(3).OrderBy(t => t).Concat(all.Skip(3).Select(r => (int)r["tm"])));
            // Sorting by flag and then barcode puts 1030000001 at index 0 and 30000002 at index 3.
            all = new JArray(all.OrderBy(r => (int)r["flag"]).ThenBy(r => (int)r["tm"]));
            // For a printed row, tjrq carries the exam date followed by the print date and time in
            // brackets.
            Assert.Equal("2026-03-01【2026-03-05  10:30】", (string)all[0]["tjrq"]);
            Assert.Equal(new[] { "体检中", "待打印" }, new[] { (string)all[0]["tmztz1"], (string)all[3]["tmztz1"] });
            Assert.Equal(new[] { "甲公司", "男组", "入职套餐" }, new[] { (string)all[0]["khmc"], (string)all[0]["htfzmc"], (string)all[3]["htfzmc"] });
            Assert.Equal(new[] { 0, 1 }, new[] { (int)all[0]["flag"], (int)all[3]["flag"] });
            Assert.Equal(new[] { 1030000001, 30000002 }, Tms(tt.selectTjzt("张", null, 0, 0, null, null, null, null, 0, -3, 3, null, null, "")).Concat(
                Tms(tt.selectTjzt("李", null, 0, 0, null, null, null, null, 0, -3, 3, null, null, ""))));
            Assert.Equal(new[] { 1030000001, 1030000002, 1030000003 }, Tms(tt.selectTjzt(null, null, 0, 0, null, null, null, null, 101, -3, 3, null, null, "")).OrderBy(t => t));
            // The last filter keeps khlx 1, which only 1030000001 and 30000002 have.
            Assert.Equal(new[] { 1030000001, 30000002 }, Tms(tt.selectTjzt(null, null, 0, 0, null, null, null, null, 0, -3, 3, null, null, "1")));
            // Status 0 instead of -3 keeps only the row whose tmztz is 0.
            Assert.Equal(new[] { 1030000002 }, Tms(tt.selectTjzt(null, null, 0, 0, null, null, null, null, 0, 0, 3, null, null, "")));
            // Both bounds are exclusive: 1030000001, registered exactly at the lower bound, and
            // 30000005, exactly at the upper one, are left out.
            Assert.Equal(new[] { 30000002, 1030000002, 1030000003 }, Tms(tt.selectTjzt(null, null, 0, 0, "2026-03-01 10:00", "2026-03-03 09:00", null, null, 0, -3, 3, null, null, "")).OrderBy(t => t));
            // Only 1030000001 has a print date, so the print-date range returns it alone.
            Assert.Equal(new[] { 1030000001 }, Tms(tt.selectTjzt(null, null, 0, 0, null, null, "2026-03-01", "2026-03-10", 0, -3, 3, null, null, "")));
            Assert.Equal(new[] { 30000005 }, Tms(tt.selectTjzt(null, "SQ", 30000005, 30000005, null, null, null, null, 0, -3, 3, "010-5", "221", "")));
            // No seeded row belongs to branch 4.
            Assert.Empty(A(tt.selectTjzt(null, null, 0, 0, null, null, null, null, 0, -3, 4, null, null, "")));
        }

        [Fact]
        public void SelectBgcjl_lists_examined_rows_of_the_branch_in_the_range()
        {
            // Rows with status 0 and -2 are left out, so of the five rows only 1030000001,
            // 30000002 and 30000005 appear, in that order.
            Assert.Equal(new[] { 1030000001, 30000002, 30000005 }, Tms(tt.selectBgcjl(D1, D2, 3)));
            // As in selectTjzt, rows lying exactly on either bound are excluded, leaving 30000002.
            Assert.Equal(new[] { 30000002 }, Tms(tt.selectBgcjl(new DateTime(2026, 3, 1, 10, 0, 0), new DateTime(2026, 3, 3, 9, 0, 0), 3)));
            Assert.Empty(A(tt.selectBgcjl(D1, D2, 4)));
        }

        [Fact]
        public void Clients_and_contract_lists()
        {
            Assert.Equal(new[] { 102, 101 }, A(tt.getTthts("")).Select(r => (int)r["htbm"]));
            Assert.Equal("甲2026", (string)A(tt.getTthts("甲"))[0]["htbj"]);
            // GetListByparam finds contract 101 both by the client mnemonic fragment JG and by the
            // first character of the client name.
            Assert.Equal(new[] { 101, 101 }, ht.GetListByparam("JG").Concat(ht.GetListByparam("甲")).Select(h => h.htbm));
            // The first argument is compared with ywdbdm and the second with the client name or
            // mnemonic; an empty first argument matches any agent, and the client comes back
            // loaded in khbianma.
            var byXsy = ht.GetListByxsy("", "公司");
            Assert.Equal(new[] { 101, 102 }, byXsy.Select(h => h.htbm));
            Assert.Equal("甲公司", byXsy[0].khbianma.khmc);
            Assert.Equal(new[] { 102 }, ht.GetListByxsy("李四", "YG").Select(h => h.htbm));
            Assert.Empty(ht.GetListByxsy("张三", "乙"));
            // Passing admin still returns contract 101, whose ywdbdm holds another value, so admin
            // does not act as an agent filter; null for both returns both contracts.
            var l2 = A(ht.GetListByxsy2("admin", "甲"));
            Assert.Equal(new object[] { 101, "2026-01-01", "王经理" }, new object[] { (int)l2.Single()["合同编码"], (string)l2[0]["开始日期"], (string)l2[0]["客户经理"] });
            Assert.Equal(2, A(ht.GetListByxsy2(null, null)).Count);
            Assert.Empty(A(ht.GetListByxsy2("张三", "YGS")));
            var w = A(ht.GetListByxsyWjrs("", "")).Single();
            // Contract 101 has one status-0 examinee, three entered and two at other statuses;
            // contract 102 is not listed.
            Assert.Equal(new[] { 101, 1, 3, 2 }, new[] { (int)w["合同编码"], (int)w["未检人数"], (int)w["录入人数"], (int)w["到检人数"] });
            // Amounts are tjzje divided by 100: the unexamined 45000 gives 450, and the two
            // examined 40000 give 800.
            Assert.Equal(new[] { 450m, 800m }, new[] { (decimal)w["未检金额"], (decimal)w["到检金额"] });
            Assert.Equal("2026-12-31", (string)w["结束日期"]);
            Assert.Empty(A(ht.GetListByxsyWjrs("李四", "")));
            // The title joins the client name, the contract year and fixed text; an unknown
            // contract gives an empty string.
            Assert.Equal("甲公司2026年度团检合同结算", ht.GetTitleByHtbm(101));
            Assert.Equal("", ht.GetTitleByHtbm(999));
        }

        [Fact]
        public void Contract_statistics()
        {
            var tj = A(tt.GetListtj(101));
            Assert.Equal(2, tj.Count);
            var man = tj.Single(r => (string)r["htfzmc"] == "男组");
            // Money fields are the stored values over 100 with two decimals (50000 gives 500.00,
            // 40000 gives 400.00), and the flags 0 and 1 come out as text.
            Assert.Equal(new[] { "500.00", "400.00", "公费", "自费", "800.00", "800.00", "1000.00" },
                new[] { "fzyj", "ssjg", "gzfbj", "jxgzfbj", "jzz", "hj", "ye" }.Select(k => (string)man[k]));
            Assert.Equal(new[] { 1, 1 }, new[] { (int)man["hgrs"], (int)man["wjrs"] });
            // The second group's only examinee has status 0, and its jzz stays at zero.
            Assert.Equal("0.00", (string)tj.Single(r => (string)r["htfzmc"] == "女组")["jzz"]);
            // Each group's fzzl is paired with the sum of its examinees' tjzje over 100: 80000 for
            // the first group, 45000 for the second.
            Assert.Equal(new[] { "80:800.00", "90:450.00" }, A(tt.GetListtjAll(101)).Select(r => r["zl"] + ":" + r["sju"]).OrderBy(s => s));
            // GetListtjAll2 returns 45000 unscaled for contract 101 and a null sjje for contract
            // 102, which has no examinees.
            Assert.Equal(45000m, (decimal)A(tt.GetListtjAll2(101))[0]["sjje"]);
            Assert.Equal(JTokenType.Null, A(tt.GetListtjAll2(102))[0]["sjje"].Type);
            // 1030000002 is the only status-0 row and the single row returned.
            Assert.Equal("[{\"tm\":1030000002,\"htbm\":101}]", tt.GetListAll2());
        }

        [Fact]
        public void Group_examinee_lists_and_reads()
        {
            // Rows with status 2 and -2 count as examined, 0 as not examined and -2 alone as
            // pending; any other list name returns all three rows.
            Assert.Equal(new[] { 1030000001, 1030000003 }, Tms(tt.GetList(101, "已检名单")).OrderBy(t => t));
            Assert.Equal(new[] { 1030000002 }, Tms(tt.GetList(101, "未检名单")));
            Assert.Equal(new[] { 1030000003 }, Tms(tt.GetList(101, "待查名单")));
            Assert.Equal(3, tt.GetList(101, "其他").Count);
            // Given only a group code, GetList also loads the group into htfzb.
            Assert.Equal(new[] { 1030000001, 1030000003 }, Tms(tt.GetList(201)).OrderBy(t => t));
            Assert.Equal("男组", tt.GetList(201)[0].htfzb.htfzmc);
            var l2 = A(tt.GetList2(202)).Single();
            // GetList2 turns the sex, marriage and status codes of 1030000002 into text.
            Assert.Equal(new[] { "女", "未婚", "未检" }, new[] { (string)l2["xb"], (string)l2["hyzk"], (string)l2["tjzt"] });
            Assert.Equal("王五", tt.GetModelBytm(1030000002).xm);
            // These reads give null, not an empty list, for an unknown barcode.
            Assert.Null(tt.GetModelBytm(5));
            Assert.Single(tt.GetModelListBytm(1030000002));
            Assert.Null(tt.GetModelListBytm(5));
            Assert.Single(tt.GetTtgzbsByTXTtm(1030000003));
            Assert.Null(tt.GetTtgzbsByTXTtm(5));
            Assert.Equal(201, (int)A(tt.GetTtgzbListByTm(1030000001)).Single()["htfzbm"]);
            Assert.Single(A(tt.SelectDdybgByTtgzb("张三", "ZS", 1030000001)));
            Assert.Empty(A(tt.SelectDdybgByTtgzb("张三", "WW", 1030000001)));
            // A second argument of 7 returns rows of every status and another value returns rows
            // of that status; no row has status 6, which gives null.
            Assert.Equal(3, tt.GetTtgzbsByHtbm(101, 7).Count);
            Assert.Equal(new[] { 1030000003 }, Tms(tt.GetTtgzbsByHtbm(101, -2)));
            Assert.Null(tt.GetTtgzbsByHtbm(101, 6));
            // For a group, 1 returns both rows and 2 only the status-2 row; group 201 has no
            // status-0 row, so 0 gives null.
            Assert.Equal(2, tt.GetTtgzbsByHtfzbm(201, 1).Count);
            Assert.Equal(new[] { 1030000001 }, Tms(tt.GetTtgzbsByHtfzbm(201, 2)));
            Assert.Null(tt.GetTtgzbsByHtfzbm(201, 0));
            // GetWjryByHtfzbm returns a group's status-0 rows, or null when there are none.
            Assert.Equal(new[] { 1030000002 }, Tms(tt.GetWjryByHtfzbm(202)));
            Assert.Null(tt.GetWjryByHtfzbm(201));
            var wj = tt.GetWJRYByHtbm(101).Single();
            // Only group 202 has an unexamined member, and it is counted once.
            Assert.Equal(new object[] { 202, "女组", 1 }, new object[] { wj.htfzbm, wj.htfzmc, wj.wjrs });
            Assert.Null(tt.GetWJRYByHtbm(102));
            // A missing barcode reads as status -5.
            Assert.Equal(new short[] { -2, -5 }, new[] { tt.GetTmztzByTm(1030000003), tt.GetTmztzByTm(5) });
            // GetMaxxh returns the contract's highest xh, or 0 when the contract has no examinees.
            Assert.Equal(3, tt.GetMaxxh(101));
            Assert.Equal(0, tt.GetMaxxh(102));
        }

        [Fact]
        public void A_barcodes_package_group_and_items()
        {
            // For a group barcode, tjlb is the group name and xz a fixed group text; the exam time
            // is serialized in ISO form.
            Assert.Equal("[{\"hyh\":30000001,\"xm\":\"张三\",\"tjrq\":\"2026-03-01T10:00:00\",\"tjlb\":\"男组\",\"xz\":\"团体\",\"tcmc\":\"入职套餐\"}]", tt.GetTtTcByTm(1030000001));
            // For an individual barcode, tjlb is the package name and xz a fixed individual text.
            Assert.Equal(new[] { "入职套餐", "个人" }, new[] { (string)A(tt.GetTtTcByTm(30000002))[0]["tjlb"], (string)A(tt.GetTtTcByTm(30000002))[0]["xz"] });
            // An unknown barcode yields an empty string, not an empty JSON array.
            Assert.Equal(new[] { "", "" }, new[] { tt.GetTtTcByTm(5), tt.getInfo(5) });
            Assert.Equal(new[] { "男组:0", "入职套餐:1" }, new[] { 1030000001, 30000002 }.Select(tm => A(tt.getInfo(tm))[0]).Select(r => r["tjlb"] + ":" + r["xb"]));
            var xm = A(tt.getTjxm("1030000001"));
            // The sort key is false for rows not starting with 放 and true for the rest, so the row
            // of that department comes second.
            Assert.Equal(new[] { "检验科:血常规:已检", "放射科:胸片:未检" }, xm.Select(r => r["ksmc"] + ":" + r["mc"] + ":" + r["tjzt"]).OrderBy(x => x.Length > 0 && x[0] == '放'));
            var cc = A(tt.getTjxmByTmCc("30000002"));
            // getTjxmByTmCc reports the raw ztz of each registration, 3 and 1 for 30000002.
            Assert.Equal(new[] { "11:血常规:3", "12:胸片:1" }, cc.Select(r => r["zhbm"] + ":" + r["mc"] + ":" + r["ztz"]).OrderBy(x => x, StringComparer.Ordinal));
        }

        [Fact]
        public void Individual_report_print_lists()
        {
            // The print list holds the status-6 individual row, with sex as text and dw filled
            // with fixed text.
            var dy = A(tt.GetGjDdyList()).Single();
            Assert.Equal(new[] { "30000002", "女", "个检报告" }, new[] { (string)dy["tm"], (string)dy["xb1"], (string)dy["dw"] });
            // The status-5 row comes back with text for its codes and a fixed dwmc; branch 4 has
            // no such row.
            var fx = A(tt.GetGjDfxList(3)).Single();
            Assert.Equal(new[] { "30000005", "男", "未婚", "散客" }, new[] { (string)fx["tm"], (string)fx["xb2"], (string)fx["hyzk2"], (string)fx["dwmc"] });
            Assert.Empty(A(tt.GetGjDfxList(4)));
            // GetDdyList returns an empty string when no seeded group row qualifies.
            Assert.Equal("", tt.GetDdyList());
        }

        [Fact]
        public void Group_examinee_writes()
        {
            // Rows with an empty or unknown id number draw new member numbers from the emptied
            // counter, 30000001 and then 30000002, while the id found in t_hyb reuses 30000009.
            var r = tt.InsertModel(new List<t_ttgzb> {
                new t_ttgzb { tm = 1030000010, xm = "新甲", sfzh = "", htbm = 102, htfzbm = 201, tjrq = D1 },
                new t_ttgzb { tm = 1030000011, xm = "新乙", sfzh = "110101199001011234", htbm = 102, htfzbm = 201, tjrq = D1 },
                new t_ttgzb { tm = 1030000012, xm = "新丙", sfzh = "999", htbm = 102, htfzbm = 201, tjrq = D1 } }, 3);
            Assert.Equal(1, r.State);
            Assert.Equal(new[] { 30000001, 30000009, 30000002 }, new[] { 1030000010, 1030000011, 1030000012 }.Select(tm => tt.GetModelBytm(tm).hyh));
            // Barcode 1030000010 is repeated in position 2: the call returns state 2, the message
            // ends with that position, and the valid first row is not kept either.
            r = tt.InsertModel(new List<t_ttgzb> { new t_ttgzb { tm = 1030000013, xm = "后", sfzh = "", tjrq = D1 }, new t_ttgzb { tm = 1030000010, xm = "重", sfzh = "", tjrq = D1 } }, 3);
            Assert.Equal(2, r.State);
            Assert.EndsWith("号码：2重", r.Message);
            Assert.Null(tt.GetModelBytm(1030000013));

            var m = tt.GetModelBytm(1030000010);
            m.xm = "新甲改";
            Assert.Equal(1, tt.UpdateModel(m).State);
            Assert.Equal("新甲改", tt.GetModelBytm(1030000010).xm);
            // Updating an unknown barcode returns state 0.
            Assert.Equal(0, tt.UpdateModel(new t_ttgzb { tm = 5, tjrq = D1 }).State);

            var a = tt.GetModelBytm(1030000010); a.htfzbm = 202;
            var b = tt.GetModelBytm(1030000011); b.htfzbm = 202;
            // Updatefz saves the group changes of both lists.
            Assert.Equal(1, tt.Updatefz(new List<t_ttgzb> { a }, new List<t_ttgzb> { b }).State);
            Assert.Equal(new[] { 202, 202 }, new[] { 1030000010, 1030000011 }.Select(tm => tt.GetModelBytm(tm).htfzbm));
            a.htfzbm = 201;
            // An unknown row in the second list fails the whole call with state 2, and the move of
            // a back to group 201 is not saved.
            Assert.Equal(2, tt.Updatefz(new List<t_ttgzb> { a }, new List<t_ttgzb> { new t_ttgzb { tm = 5, tjrq = D1 } }).State);
            Assert.Equal(202, tt.GetModelBytm(1030000010).htfzbm);

            Assert.Equal(1, tt.Delete(1030000010).State);
            Assert.Null(tt.GetModelBytm(1030000010));
        }

        [Fact]
        public void Group_examinee_archived_then_restored_comes_back_whole()
        {
            // Del moves all seven rows of 1030000001 into the archive tables and leaves the rows
            // of 30000002 alone; Hf brings them back identical to the snapshot.
            var before = Rows(1030000001);
            Assert.Equal(1, tt.Del(1030000001).State);
            Assert.Equal(0, Tables.Sum(t => Count(t + " where tm=1030000001")));
            Assert.Equal(7, Tables.Sum(t => Count(t.Insert(2, "del") + " where tm=1030000001")));
            Assert.Equal(1, Count("T_drxpjl where tm=30000002"));
            Assert.Equal(1, tt.Hf(1030000001).State);
            Assert.Equal(before, Rows(1030000001));
            Assert.Equal("张三", tt.GetModelBytm(1030000001).xm);
            // With an archive row already present for the barcode, Del returns Error and changes
            // neither live nor archived rows.
            Db.Run("insert into t_delttgzb(tm) values (1030000001)");
            before = Rows(1030000001);
            Assert.Equal(RENRABEX.Data.OperationResultType.Error, tt.Del(1030000001).State);
            Assert.Equal(before, Rows(1030000001));
        }

        [Fact]
        public void Individual_examinee_archived_then_restored_comes_back_whole()
        {
            // gr.Del archives the individual's seven rows as well.
            var before = Rows(30000002);
            Assert.Equal(1, gr.Del(30000002).State);
            Assert.Null(gr.GetGrgzbByTm(30000002));
            Assert.Equal(7, Tables.Sum(t => Count(t.Insert(2, "del") + " where tm=30000002")));
            // A live t_tjjd row for the barcode blocks the restore: Hf returns 0 and leaves every
            // row as it was; once that row is gone, Hf succeeds and the snapshot matches again.
            Db.Run("insert into t_tjjd(tm,ksbm) values (30000002,74)");
            var archived = Rows(30000002);
            Assert.Equal(0, gr.Hf(30000002).State);
            Assert.Equal(archived, Rows(30000002));
            Db.Run("delete from t_tjjd where tm=30000002");
            Assert.Equal(1, gr.Hf(30000002).State);
            Assert.Equal(before, Rows(30000002));
        }

        [Fact]
        public void Contract_groups()
        {
            // Groups of contract 101 come back as 201, 202; the array overload covers several
            // contracts at once.
            Assert.Equal(new[] { 201, 202 }, fz.GetListByhtbm(101).Select(f => f.htfzbm));
            Assert.Equal(2, fz.GetListByhtbm(new[] { 101, 102 }).Count);
            Assert.Equal("女组", fz.GetModelByfzbm(202).htfzmc);
            Assert.Null(fz.GetModelByfzbm(999));
            Assert.Single(fz.GetModelListByfzbm(201));
            Assert.Null(fz.GetModelListByfzbm(999));
            // The group name is matched only within the given contract.
            Assert.Equal(202, fz.GethtfzbmByhtbmAndhtfzmc(101, "女组").htfzbm);
            Assert.Null(fz.GethtfzbmByhtbmAndhtfzmc(102, "女组"));

            var g = new t_htfzb { htfzbm = 203, htbm = 102, htfzmc = "乙组", tcbm = 5 };
            Assert.Equal(1, fz.Insert(g, new List<t_htxmb> { new t_htxmb { htfzbm = 203, zhbm = 11 }, new t_htxmb { htfzbm = 203, zhbm = 12 } }).State);
            Assert.Equal(2, Count("t_htxmb where htfzbm=203"));
            // A duplicated item fails the insert with state 2, and neither the group nor any item
            // row is kept.
            Assert.Equal(2, fz.Insert(new t_htfzb { htfzbm = 204, htbm = 102 }, new List<t_htxmb> { new t_htxmb { htfzbm = 204, zhbm = 11 }, new t_htxmb { htfzbm = 204, zhbm = 11 } }).State);
            Assert.Equal(0, Count("t_htfzb where htfzbm=204") + Count("t_htxmb where htfzbm=204"));

            g.htfzmc = "乙组改";
            // Update replaces the group's item list: only item 12 remains, so group_concat yields
            // the single value 12.
            Assert.Equal(1, fz.Update(g, new List<t_htxmb> { new t_htxmb { htfzbm = 203, zhbm = 12 } }).State);
            Assert.Equal("乙组改", fz.GetModelByfzbm(203).htfzmc);
            Assert.Equal(12, Convert.ToInt32(Db.Scalar("select group_concat(zhbm) from t_htxmb where htfzbm=203")));
            Assert.Equal(2, fz.Update(new t_htfzb { htfzbm = 999 }, new List<t_htxmb>()).State);

            // Deleting a group also removes its item rows and its examinees; the other group's
            // examinee stays, and a second delete returns 2.
            Assert.Equal(1, fz.Delete(fz.GetModelByfzbm(201)).State);
            Assert.Equal(0, Count("t_htfzb where htfzbm=201") + Count("t_htxmb where htfzbm=201") + Count("t_ttgzb where htfzbm=201"));
            Assert.Equal(1, Count("t_ttgzb where htfzbm=202"));
            Assert.Equal(2, fz.Delete(new t_htfzb { htfzbm = 201 }).State);
        }

        [Fact]
        public void Individual_examinee_reads_writes_and_log()
        {
            // GetGrgzb and GetTtgzb take a branch and a time range; GetTtgzb leaves out the
            // status-0 row.
            Assert.Equal(new[] { 30000002, 30000005 }, gr.GetGrgzb(3, D1, D2).Select(g => g.tm).OrderBy(t => t));
            // Both rows lie exactly on a bound, so this range returns null.
            Assert.Null(gr.GetGrgzb(3, new DateTime(2026, 3, 2, 9, 0, 0), new DateTime(2026, 3, 3, 9, 0, 0)));
            Assert.Equal(new[] { 1030000001, 1030000003 }, Tms(gr.GetTtgzb(3, D1, D2)).OrderBy(t => t));
            Assert.Null(gr.GetTtgzb(4, D1, D2));
            Assert.Equal("南京路3号", gr.GetGrgzbByTm(30000002).dz);
            Assert.Null(gr.GetGrgzbByTm(5));
            var l = A(gr.GetGrgzbListByTm(30000002)).Single();
            // htbm comes back as an empty string, and an unknown barcode gives [].
            Assert.Equal(new[] { "", "5", "220" }, new[] { (string)l["htbm"], (string)l["tcbm"], (string)l["sfzh"] });
            Assert.Equal("[]", gr.GetGrgzbListByTm(5));
            var tc = JArray.Parse(gr.GetTcByTm(30000002));
            Assert.Equal("5 入职套餐", tc.Single()["tcbm"] + " " + tc.Single()["tcmc"]);
            var g = gr.GetGrgzbByTm(30000005);
            g.xm = "孙七改";
            Assert.Equal(1, gr.Updategrgzb(g).State);
            Assert.Equal("孙七改", gr.GetGrgzbByTm(30000005).xm);
            Assert.Equal(0, gr.Updategrgzb(new t_grgzb { tm = 5 }).State);

            Assert.Equal("删除成功！", gr.GrgzbCzrzDel("czy1", 6, 30000002).Message);
            // Single quotes in the operator and text are stored as given, which the doubled quotes
            // in the count query below match.
            Assert.Equal("分配成功", gr.CzrzFpks("czy'1", 5, "分配'科室", 30000005).Message);
            Assert.Equal(1, gr.GrgzbCzrzUpdate("czy1", 6, 30000002).State);
            Assert.Equal(1, gr.GrgzbCzrzHF("czy1", 6, 30000002).State);
            // In the MySQL ORDER BY a false comparison sorts before a true one, so the three
            // actions come out in a fixed order whatever the insert order.
            Assert.Equal("删除,修改,恢复", Db.Scalar("select group_concat(czfs order by czfs='恢复',czfs='修改') from t_czrz where tm=30000002 and czy='czy1' and tmztz=6"));
            // The row must be dated within the last minute of the database clock.
            Assert.Equal(1, Count("t_czrz where czy='czy''1' and czfs='分配''科室' and tmztz=5 and tm=30000005 and czrq > now() - interval 1 minute"));
        }

        [Fact]
        public void Statistics_over_a_date_range()
        {
            // Joins a table's rows with ; and each row's values with , so one string captures the
            // whole result.
            Func<System.Data.DataTable, string> s = t => string.Join(";", t.Rows.Cast<System.Data.DataRow>().Select(r => string.Join(",", r.ItemArray)));
            var noon = new DateTime(2026, 3, 2, 14, 30, 0);
            Assert.Equal("11,血常规,2", s(gr.GetHyxmMx(D1, D2)));
            // With both bounds at 14:30, the 09:00 registration of 30000002 on that day still
            // counts, so here the time of day does not cut the range.
            Assert.Equal("11,血常规,1", s(gr.GetHyxmMx(noon, noon)));
            Assert.Equal("12,胸片,1", s(gr.GetQtxmMx(D1, D2)));
            // The doctor is found through czy1 in t_czygl and employee 7 in t_ygzd.
            Assert.Equal("1;0", s(gr.GetYsgzlMan(D1, D2, "11", "医生甲")) + ";" + s(gr.GetYsgzlMan(D1, D2, "11", "某人")));
            Assert.Equal("11;11", s(gr.GetHyxm(D1, D2)));
            // GetHyxm returns nothing for the same afternoon bounds that GetHyxmMx accepts.
            Assert.Equal("", s(gr.GetHyxm(noon, noon)));
            Assert.Equal("11;12;11;12", s(gr.GetXmzs(D1, D2)));
            // Both registrations lie exactly on the bounds and are excluded.
            Assert.Equal("", s(gr.GetXmzs(new DateTime(2026, 3, 1, 10, 0, 0), new DateTime(2026, 3, 2, 9, 0, 0))));
            Assert.Equal("12", s(gr.GetQtxm(D1, D2)));
            Assert.Equal("12,胸片,1", s(gr.GetLsjxMx(D1, D2)));
            Assert.Equal("11,血常规,2", s(gr.GetYzbmMx(D1, D2, "A")));
            Assert.Equal("11,医生甲,血常规,2", s(gr.GetYsgzlMx(D1, D2)));
            var lsjx = gr.GetLsjx(D1, D2);
            // The one row is item 12 of 30000002, whose operator is empty.
            Assert.Equal("1:30000002,12", lsjx.Rows.Count + ":" + lsjx.Rows[0]["tm"] + "," + lsjx.Rows[0]["zhbm"]);
            // Row order is not fixed, so the rows are sorted before the comparison.
            Assert.Equal("2,A;2,B", string.Join(";", s(gr.GetYzbm(D1, D2)).Split(';').OrderBy(x => x, StringComparer.Ordinal)));
            // Item 12 of 30000002 has status 1 but an empty operator and is not counted; giving
            // item 12 of 1030000001 status 1 raises the count to 1.
            Assert.Equal("0;0", s(gr.GetQtMan(D1, D2, "11")) + ";" + s(gr.GetQtMan(D1, D2, "12")));
            Db.Run("update t_tempdjxm set ztz=1 where tm=1030000001 and zhbm=12");
            Assert.Equal("1", s(gr.GetQtMan(D1, D2, "12")));
        }
    }
}
