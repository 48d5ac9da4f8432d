/*
 * Checks the sales-order workflow on a reset database: queries by review state, customer and
 * number; the sales and finance reviews that move ddzt from 1 to 2 to 3; scht, which copies a
 * finance-approved order with its customer, groups and items into the contract tables; and upkeep
 * of orders, groups, group item sets, customers and contacts. The constructor clears and seeds two
 * customers, three staff logins with roles and four orders at different stages. Services come from
 * ServiceContainer, and many checks read tables directly through Q.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Services;
using RENRABEX.BLL;
using RENRABEX.Entities;
using Xunit;

namespace RENRABEX.Tests
{
    /// <summary>Issue 8: customers, contacts, sales orders, their reviews and the order to contract.</summary>
    [Collection("db")]
    public class OrderTests
    {
        readonly Its_dd dd = ServiceContainer.GetService<Its_dd>();
        readonly Its_ddfzb fzb = ServiceContainer.GetService<Its_ddfzb>();
        readonly Its_ddxmb xmb = ServiceContainer.GetService<Its_ddxmb>();
        readonly Its_kh kh = ServiceContainer.GetService<Its_kh>();
        readonly Its_khlxr lxr = ServiceContainer.GetService<Its_khlxr>();
        readonly Its_khComm comm = ServiceContainer.GetService<Its_khComm>();

        public OrderTests()
        {
            // Staff 6 is retired and login qianys holds only role 3; both exist to be left out of
            // the salesperson list. Group 200 of order 102 has items 11 and 12, group 201 of order
            // 100 has item 13, and the delete tests count them.
            Db.Run("delete from ts_dd", "delete from ts_ddfzb", "delete from ts_ddxmb", "delete from ts_kh", "delete from ts_khlxr",
                   "delete from t_kh", "delete from t_ht", "delete from t_htfzb", "delete from t_htxmb", "delete from t_ygzd",
                   "delete from t_czygl", "delete from czyrole", "delete from Role", "delete from ts_khlx", "delete from ts_khly",
                   "delete from ts_khzt", "delete from ts_quyu", "delete from ts_hangye",
                   "insert into ts_kh(khbm,khmc,khdz,khdh,khzy,zjm,fddm) values (1,'华光机械厂','北京路1号','010-1','hg.cn','HGJXC',3),(2,'东方电子','广州路2号','020-2','df.cn','DFDZ',3)",
                   "insert into ts_khlxr(lxrbm,khbm,xm) values (1,1,'王经理'),(2,2,'陈主任')",
                   "insert into t_ygzd(bm,xm,zhuxiao) values (5,'李销售',0),(6,'赵销售',1),(7,'钱医生',0)",
                   "insert into t_czygl(czym,ygbm) values ('lixs',5),('zhaoxs',6),('qianys',7)",
                   "insert into Role(id,RoleNmae) values (1,'销售员'),(2,'销售经理'),(3,'医生')",
                   "insert into czyrole(czyid,roleid) values ('lixs',1),('lixs',2),('zhaoxs',1),('qianys',3)",
                   // 100: new order; 101: sales-approved; 102: finance-approved, with a group of two items; 103: no salesperson
                   "insert into ts_dd(ddbm,khbm,ddzt,xsshtg,cwshtg,nd,ddbj,yjtjrs,qsrq,jzrq,fddm,xsczy) values " +
                   "(100,1,1,0,0,2026,'A',10,'2026-01-01','2026-12-31',3,'lixs'),(101,2,2,1,0,2026,'B',20,'2026-01-01','2026-12-31',3,'lixs')," +
                   "(102,1,3,1,1,2026,'C',50,'2026-03-01','2026-09-30',3,'lixs'),(103,2,3,1,1,2026,'D',5,'2026-03-01','2026-09-30',3,null)",
                   "insert into ts_ddfzb(ddfzbm,ddbm,ddfzmc,xb,nlsx,nlxx,hyzk,tcbm,fzjg,ssjg,fzzl,mm) values (200,102,'男职工',0,60,18,2,4,30000,27000,90,'m'),(201,100,'女职工',1,55,18,2,4,20000,20000,100,null)",
                   "insert into ts_ddxmb(ddfzbm,zhbm,upflag) values (200,11,1),(200,12,1),(201,13,1)",
                   "insert into ts_khlx values (1,'国企')", "insert into ts_khly values (1,'电话')", "insert into ts_khzt values (1,'意向')",
                   "insert into ts_quyu values (1,'东区')", "insert into ts_hangye values (1,'制造')");
        }

        /// <summary>
        /// Shorthand for Db.Scalar; the concat queries pack several columns into one string so one
        /// comparison checks them all.
        /// </summary>
        static object Q(string sql) { return Db.Scalar(sql); }

        [Fact]
        public void Order_queries_filter_by_state_customer_and_number()
        {
            // Order 100, the only one at ddzt 1, belongs to customer 1; customer 2 has no
            // unreviewed order.
            Assert.Equal(new[] { 100 }, dd.Getwshdd("华光").Select(t => t.ddbm));
            Assert.Empty(dd.Getwshdd("东方"));
            // An empty name filter still yields order 100.
            Assert.Equal(new[] { 100 }, dd.Getwshdd2("").Select(t => t.ddbm));
            // Order 101 is sales-approved and not finance-approved, so it waits for finance.
            Assert.Equal(new[] { 101 }, dd.Getcwsh().Select(t => t.ddbm));
            // Orders 101 and 103 belong to customer 2; the sort makes the check independent of the
            // returned order.
            Assert.Equal(new[] { 101, 103 }, dd.GetList("东方", "").Select(t => t.ddbm).OrderBy(t => t));
            Assert.Equal(new[] { 100, 102 }, dd.GetListBykhbm(1).Select(t => t.ddbm).OrderBy(t => t));
            var o = dd.GetListByddbm(102).Single();
            Assert.Equal("C", o.ddbj);
            // the navigations, inside a query and on the loaded order
            Assert.Equal("华光机械厂", o.khbianma.khmc);
            Assert.Equal("李销售", o.xsczymc.yonggong.xm);
            // Inside a query the navigation counts orders 100, 101 and 102, whose login lixs
            // belongs to staff 5; order 103 has no login.
            using (var db = new DbEntities())
                Assert.Equal(3, db.ts_dds.Count(t => t.xsczymc.yonggong.xm == "李销售"));
        }

        [Fact]
        public void Sales_and_finance_reviews_record_status_and_reviewer()
        {
            // Sales approval sets ddzt 2 and records the flag, reviewer and verdict text.
            Assert.Equal(1, dd.xssh(100, "lixs").State);
            Assert.Equal("2|1|lixs|通过", Q("select concat(ddzt,'|',xsshtg,'|',xsshczy,'|',xsshyj) from ts_dd where ddbm=100"));
            // Order 100 now waits for finance beside 101.
            Assert.Equal(new[] { 100, 101 }, dd.Getcwsh().Select(t => t.ddbm).OrderBy(t => t));
            // Sales rejection also sets ddzt 2 but clears both flags, so order 101 drops out of
            // the finance list.
            Assert.Equal(1, dd.notxssh(101, "lixs").State);
            Assert.Equal("2|0|0|不通过", Q("select concat(ddzt,'|',xsshtg,'|',cwshtg,'|',xsshyj) from ts_dd where ddbm=101"));
            Assert.Equal(new[] { 100 }, dd.Getcwsh().Select(t => t.ddbm));
            // Finance approval and rejection both set ddzt 3; only the flag and verdict differ.
            Assert.Equal(1, dd.cwsh(100, "cw").State);
            Assert.Equal("3|1|cw|通过", Q("select concat(ddzt,'|',cwshtg,'|',cwshczy,'|',cwshyj) from ts_dd where ddbm=100"));
            Assert.Equal(1, dd.notcwsh(101, "cw2").State);
            Assert.Equal("3|0|cw2|不通过", Q("select concat(ddzt,'|',cwshtg,'|',cwshczy,'|',cwshyj) from ts_dd where ddbm=101"));
            // Order 9 does not exist, and each review call returns State 0 with the same message.
            foreach (var r in new[] { dd.xssh(9, "x"), dd.notxssh(9, "x"), dd.cwsh(9, "x"), dd.notcwsh(9, "x") })
            {
                Assert.Equal(0, r.State);
                Assert.Equal("合同不存在！", r.Message);
            }
        }

        [Fact]
        public void Scht_turns_a_finance_approved_order_into_a_contract()
        {
            var r = dd.scht(102, 1);
            Assert.Equal(1, r.State);
            // Customer 1 is copied into t_kh: its phone becomes khgddh, its contact's name khlxr,
            // and branch and short code carry over.
            Assert.Equal("1|华光机械厂|北京路1号|010-1|王经理|3|HGJXC", Q("select concat(khbm,'|',khmc,'|',khdz,'|',khgddh,'|',khlxr,'|',fddm,'|',zjm) from t_kh"));
            // The contract reuses order number 102 as htbm; ywdbdm holds the staff name reached
            // through the order's login, and khlxrdh the customer phone.
            Assert.Equal("102|1|2026|C|50|2026-03-01|2026-09-30|010-1|李销售|1|3",
                Q("select concat(htbm,'|',khbm,'|',nd,'|',htbj,'|',yjtjrs,'|',date(htqsrq),'|',date(htjzrq),'|',khlxrdh,'|',ywdbdm,'|',htzt,'|',fddm) from t_ht"));
            // Group 200 becomes contract group 200 with the settled price 27000, not the list
            // price 30000.
            Assert.Equal("200|102|男职工|0|60|18|2|4|27000.0000|90|m",
                Q("select concat(htfzbm,'|',htbm,'|',htfzmc,'|',xb,'|',nlsx,'|',nlxx,'|',hyzk,'|',tcbm,'|',ssjg,'|',fzzl,'|',mm) from t_htfzb"));
            // Both items of group 200 follow with their upflag.
            Assert.Equal("200:11:1,200:12:1", Q("select group_concat(htfzbm,':',zhbm,':',upflag order by zhbm) from t_htxmb"));
            Assert.Equal(102, ServiceContainer.GetService<It_ht>().GetListByparam("华光").Single().htbm);
            Assert.Equal("男职工", ServiceContainer.GetService<It_htfzb>().GetListByhtbm(102).Single().htfzmc);
            // Afterwards the order stands at ddzt 4 and group 200's fzzl is rewritten from 90 to
            // 1.
            Assert.Equal("4", Q("select concat(ddzt) from ts_dd where ddbm=102"));
            Assert.Equal("1", Q("select concat(fzzl) from ts_ddfzb where ddfzbm=200"));
            // an order not approved by finance makes no contract and reports it
            Db.Run("update ts_kh set khdh='010-9' where khbm=1");
            // Order 100 is at ddzt 1, so the call returns 0 and t_ht still holds one contract.
            Assert.Equal(0, dd.scht(100, 1).State);
            Assert.Equal(1, Q("select count(*) from t_ht"));
            // a customer already in t_kh is updated
            Db.Run("update ts_dd set ddzt=3 where ddbm=102");
            // Back at ddzt 3, order 102 runs again: the existing t_kh row takes the new phone and
            // khyb from the customer's khzy.
            Assert.Equal(1, dd.scht(102, 1).State);
            Assert.Equal("010-9|hg.cn", Q("select concat(khgddh,'|',khyb) from t_kh where khbm=1"));
            // an order without a salesperson fails and leaves nothing of its contract
            r = dd.scht(103, 2);
            // State 2 with this message ending marks the failure; t_ht still holds one contract
            // and order 103 keeps ddzt 3.
            Assert.Equal(2, r.State);
            Assert.EndsWith("生成合同出错！请联系管理员。", r.Message);
            Assert.Equal(1, Q("select count(*) from t_ht"));
            Assert.Equal("3", Q("select concat(ddzt) from ts_dd where ddbm=103"));
        }

        [Fact]
        public void Orders_are_inserted_updated_and_deleted_with_their_groups()
        {
            var r = dd.Insertdd(new ts_dd { khbm = 2, ddzt = 1, nd = 2027, ddbj = "E", qsrq = DateTime.Today, jzrq = DateTime.Today, fddm = 3 });
            Assert.Equal(1, r.State);
            // Insertdd returns the saved order as JSON in Tag, the way the generated ddbm is read
            // back.
            int ddbm = Newtonsoft.Json.JsonConvert.DeserializeObject<ts_dd>(r.Tag).ddbm;
            Assert.Equal("E", dd.GetListByddbm(ddbm).Single().ddbj);
            // an order change carries its status to the contract made from it
            Db.Run("insert into t_ht(htbm,khbm,htzt) values (100,1,1)");
            var o = dd.GetListByddbm(100).Single();
            o.ddzt = 4;
            o.ddbj = "A2";
            Assert.Equal(1, dd.Updatedd(o).State);
            Assert.Equal("4|A2", Q("select concat(ddzt,'|',ddbj) from ts_dd where ddbm=100"));
            // The contract's htzt follows the new ddzt 4.
            Assert.Equal("4", Q("select concat(htzt) from t_ht where htbm=100"));
            // Deleting order 100 also removes its group 201 and that group's item 13, leaving
            // group 200 with items 11 and 12 and the new order.
            Assert.Equal(1, dd.Deldd(new ts_dd { ddbm = 100 }).State);
            Assert.Equal("101,102,103," + ddbm, Q("select group_concat(ddbm order by ddbm) from ts_dd"));
            Assert.Equal("200", Q("select group_concat(ddfzbm) from ts_ddfzb"));
            Assert.Equal("11,12", Q("select group_concat(zhbm order by zhbm) from ts_ddxmb"));
        }

        [Fact]
        public void Order_groups_and_their_item_sets_are_kept()
        {
            var r = fzb.Insertdd(new ts_ddfzb { ddbm = 102, ddfzmc = "退休", xb = 2, fzjg = 100 });
            Assert.Equal(1, r.State);
            // As with orders, the generated ddfzbm is read from the JSON in Tag.
            int ddfzbm = Newtonsoft.Json.JsonConvert.DeserializeObject<ts_ddfzb>(r.Tag).ddfzbm;
            // Order 102 now has group 200 and the new group.
            Assert.Equal(new[] { 200, ddfzbm }, fzb.GetddfzbByddbm(102).Select(t => t.ddfzbm).OrderBy(t => t));
            var g = fzb.GetddfzbByddbm(102).Single(t => t.ddfzbm == 200);
            g.ddfzmc = "男工";
            Assert.Equal(1, fzb.Updatedd(g).State);
            Assert.Equal("男工", Q("select ddfzmc from ts_ddfzb where ddfzbm=200"));
            // the saved set replaces the group's items; a repeated item is kept twice
            Assert.Equal(1, xmb.Saveddxb(new List<t_zhxm> { new t_zhxm { zhbm = 13 }, new t_zhxm { zhbm = 14 }, new t_zhxm { zhbm = 14 } }, 200).State);
            Assert.Equal("13,14,14", Q("select group_concat(zhbm order by zhbm) from ts_ddxmb where ddfzbm=200"));
            // a failing save leaves the set as it was
            r = xmb.Saveddxb(new List<t_zhxm> { new t_zhxm { zhbm = 15 }, null }, 200);
            Assert.Equal(2, r.State);
            Assert.StartsWith("设置失败！请联系管理员！", r.Message);
            Assert.Equal("13,14,14", Q("select group_concat(zhbm order by zhbm) from ts_ddxmb where ddfzbm=200"));
            // Deleting group 200 takes its items with it; only item 13 of group 201 remains.
            Assert.Equal(1, fzb.Deldd(new ts_ddfzb { ddfzbm = 200 }).State);
            Assert.Equal(new[] { ddfzbm }, fzb.GetddfzbByddbm(102).Select(t => t.ddfzbm));
            Assert.Equal("13", Q("select group_concat(zhbm) from ts_ddxmb"));
        }

        [Fact]
        public void Customers_and_contacts_are_kept()
        {
            // The name already belongs to customer 1, so the insert returns 2 with a duplicate
            // message.
            var r = kh.Insert(new ts_kh { khmc = "华光机械厂" });
            Assert.Equal(2, r.State);
            Assert.Equal("客户名称重复！请重新填写。", r.Message);
            Assert.Equal(1, kh.Insert(new ts_kh { khmc = "南方化工", khdh = "0755-1", fddm = 3 }).State);
            // The new khbm is generated, so it is read back by name.
            int khbm = (int)Q("select khbm from ts_kh where khmc='南方化工'");
            var c = kh.GetkhBykhbm(khbm).Single();
            Assert.Equal("南方化工", c.khmc);
            c.khdz = "深圳路3号";
            Assert.Equal(1, kh.Update(c).State);
            Assert.Equal("深圳路3号", kh.GetkhBykhbm(khbm).Single().khdz);
            // Customer 99 does not exist, so the update returns 2.
            Assert.Equal(2, kh.Update(new ts_kh { khbm = 99, khmc = "无" }).State);

            Assert.Equal(1, lxr.Insert(new ts_khlxr { khbm = 1, xm = "孙秘书" }).State);
            // Ordered by lxrbm, the new contact follows contact 1 of customer 1.
            Assert.Equal(new[] { "王经理", "孙秘书" }, lxr.GetlxrBykhbm(1).OrderBy(t => t.lxrbm).Select(t => t.xm));
            var p = lxr.GetlxrBylxrbm(2).Single();
            p.xm = "陈处长";
            Assert.Equal(1, lxr.Update(p).State);
            Assert.Equal("陈处长", lxr.GetlxrBylxrbm(2).Single().xm);
        }

        [Fact]
        public void Customer_lookups_and_salespeople()
        {
            // Each lookup table was seeded with one row.
            Assert.Equal("国企", comm.Getkhlx().Single().khlxmc);
            Assert.Equal("电话", comm.Getkhly().Single().khlymc);
            Assert.Equal("意向", comm.Getkhzt().Single().khztmc);
            Assert.Equal("东区", comm.Getquyu().Single().quyumc);
            Assert.Equal("制造", comm.Gethangye().Single().hangyemc);
            // active staff with a sales role, once each however many such roles they hold
            var xsy = comm.GetXsy();
            // Login lixs holds both sales roles yet yields one row; zhaoxs has a sales role but
            // staff 6 is retired, and qianys holds only role 3.
            Assert.Equal(1, xsy.Rows.Count);
            Assert.Equal("lixs", xsy.Rows[0]["czym"]);
            Assert.Equal("李销售", xsy.Rows[0]["xm"]);
        }
    }
}
