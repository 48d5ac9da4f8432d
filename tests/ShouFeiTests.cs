/*
 * Drives the billing service and its companion services for refunds, add-ons, major positives and
 * group payments against a real database. The constructor empties the tables these services read
 * and write, then reseeds one package, six items, personal and group examinees, a contract with
 * two groups, add-on rows and existing lab requests, so each fact starts from the same rows.
 * Payments go through Pay. Results are checked both through the services' own readers and through
 * raw SQL read with Q. The "db" collection keeps xUnit from running these facts alongside other
 * classes that reset the same tables.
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
    /// <summary>Billing, refunds, specimen labels, add-ons, major positives and group payments (issue 5).</summary>
    [Collection("db")]
    public class ShouFeiTests
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so this is resolved, and the constructor's
        /// reset runs, once per test.
        /// </summary>
        readonly IShouFei sf = ServiceContainer.GetService<IShouFei>();

        public ShouFeiTests()
        {
            // Taken once so every seeded temporary item row carries the same registration time. It
            // is formatted in the current culture's default form and spliced into the SQL text.
            string now = DateTime.Now.ToString();
            // Deletes run before inserts so reruns never hit duplicate keys. Item prices are
            // stored at 100 times the paid amount: paying 80 later shows as a total of 8000.
            // Package 2, used by examinee 30000004, has no t_tc row. Contract 9 has groups 11
            // (rate 80, items 101 and 103) and 12. Add-on rows 4 and 6 are already flagged paid
            // (ysfbz 1). The lab request ending in 04 already holds item 101 for 30000001.
            Db.Run("delete from sys_identity", "delete from t_tc", "delete from t_zhxm", "delete from t_tcxmmx", "delete from t_grgzb",
                "delete from t_ttgzb", "delete from t_jjxb", "delete from t_tempdjxm", "delete from t_sfmxb", "delete from T_drxpjl",
                "delete from t_tfb", "delete from t_jxysjl", "delete from t_ygzd", "delete from t_ht", "delete from t_kh",
                "delete from t_htfzb", "delete from t_htxmb", "delete from Lis_SampleConfig", "delete from jy_sqd", "delete from jy_sqd_mx",
                "delete from t_bqbd", "delete from t_gzb", "delete from ris_yyysq", "delete from t_zdyxsf", "delete from t_ttsfjl",
                "insert into t_tc(tcbm,tcmc) values (1,'入职套餐')",
                "insert into t_zhxm(zhbm,zhmc,jg,ksbm,jclb,cqxm,quyu,wlks,jydl,dytmsl,color,wsbj) values " +
                "(101,'血常规',2000,5,1,1,'二楼','检验科',1,1,'紫',0),(102,'肝功能',5000,5,1,1,'二楼','检验科',0,1,'紫',0)," +
                "(103,'心电图',3000,6,0,0,'三楼','心电室',0,2,'白',0),(104,'胸片',8000,7,0,0,'一楼','放射科',0,0,'',0)," +
                "(105,'健康咨询',0,8,2,0,'','',0,0,'',0),(106,'骨密度',1000,9,0,0,'','',0,1,'黄',0)",
                "insert into t_tcxmmx(tcbm,zhbm) values (1,101),(1,103),(1,105)",
                "insert into t_grgzb(tm,xm,xb,nl,hyh,tmztz,tcbm,tczl,xiaoshou,doctor,bz,fddm,hyzk,sfzh,dh,tjzje) values " +
                "(30000001,'王五',0,35,30000001,2,1,100,'小李','张医生','',3,1,'110','010-2',0)," +
                "(30000003,'王七',0,30,30000003,1,1,100,'小李','张医生','',3,0,'111','',0)," +
                "(30000004,'孙九',0,30,30000004,1,2,100,'','','',3,0,'',''  ,0)," +
                "(30000005,'周十',1,50,30000005,3,0,100,'','','',3,0,'','',8000)",
                "insert into t_jjxb(xh,tm,zhbm,ysfbz,zl,jjx,jjxlx,jjxje) values (1,30000003,102,0,100,0,0,5000),(2,30000004,102,0,100,0,0,5000)," +
                "(3,30000005,104,0,100,0,0,8000),(4,1030000001,104,1,100,0,0,8000),(5,1030000001,102,0,100,0,1,5000),(6,1030000003,103,1,100,0,0,3000)",
                "insert into t_jxysjl(tm,zhbm,ysbm,ywdb) values (30000005,104,2,'代表甲'),(30000003,102,1,'')",
                "insert into t_ygzd(bm,xm) values (1,'钱医生'),(2,'无')",
                "insert into t_ht(htbm,khbm,ywdbdm) values (9,5,'老赵')", "insert into t_kh(khbm,khmc) values (5,'某公司')",
                "insert into t_htfzb(htfzbm,htfzmc,fzzl) values (11,'男组',80),(12,'女组',100)", "insert into t_htxmb(htfzbm,zhbm) values (11,101),(11,103)",
                "insert into t_ttgzb(tm,xm,xb,nl,hyh,tmztz,htbm,htfzbm,bz,hyzk,tjzje,tel) values " +
                "(1030000001,'赵六',1,40,30000009,1,9,11,'记账',0,0,'139'),(1030000002,'钱二',0,28,0,0,9,11,'',1,0,'')," +
                "(1030000003,'赵八',0,45,0,2,9,12,'',1,0,'137')",
                "insert into t_tempdjxm(tm,zhbm,ztz,djrq) values (30000001,101,0,'" + now + "'),(30000001,102,0,'" + now + "')," +
                "(30000001,103,0,'" + now + "'),(30000001,104,2,'" + now + "'),(30000001,106,3,'" + now + "'),(1030000002,103,4,'" + now + "')",
                "insert into jy_sqd(tm,jytm,color) values (30000001,'003000000100000004','紫'),(1030000002,'103000000200000001','紫')",
                "insert into jy_sqd_mx(jytm,zhxmbm,zhxmmc,tm) values ('003000000100000004',101,'血常规',30000001),('103000000200000001',101,'血常规',1030000002)",
                "insert into Lis_SampleConfig(color,SampleName) values ('白','心电纸')", "insert into t_gzb(tm,wc) values (30000001,7)");
        }

        /// <summary>
        /// lx 1 is a personal examinee and sends the package code; any other lx sends package 0.
        /// The payment lines are JSON such as "[{je:50,lx:0}]", which Newtonsoft accepts without
        /// quoted names. je is the amount and lx the payment kind. The 3 passed here is the same
        /// value GetDrSfmx is later queried with. On success the result's Tag holds the receipt
        /// number that getXpjl reads.
        /// </summary>
        Data.OperationResult Pay(int tm, int lx, short tmztz, string lines, int zje, int tcbm = 1)
        {
            var g = new dto_gzb { tm = tm, lx = lx, tmztz = tmztz, tcbm = lx == 1 ? tcbm : 0, hyh = tm, xm = "某人", khmc = "某公司", tcmc = "男组" };
            return sf.ShouFei(g, JsonConvert.DeserializeObject<List<dto_sfmx>>(lines), 3, "op", zje, "0", "收费员");
        }

        /// <summary>
        /// Convert.ToString turns a missing row or a NULL column into "", which is why several
        /// asserts compare with an empty string.
        /// </summary>
        static string Q(string sql) { return Convert.ToString(Db.Scalar(sql)); }

        [Fact]
        public void ShouFei_pays_once_with_lines_items_and_receipt()
        {
            // Every personal examinee gets the flag, so the test can show that paying clears it
            // only on the charged barcode.
            Db.Run("update t_grgzb set jxqrzt=1");
            // Two lines of 50 (kind 0) and 30 (kind 3) add up to the 80 passed as the total.
            var r = Pay(30000003, 1, 1, "[{je:50,lx:0},{je:30,lx:3}]", 80);
            Assert.Equal(1, r.State);
            Assert.Equal("收费成功！", r.Message);
            // the charged barcode's add-on confirmation is cleared, no other
            Assert.Equal("", Q("select jxqrzt from t_grgzb where tm=30000003"));
            Assert.Equal("1", Q("select jxqrzt from t_grgzb where tm=30000001"));
            // The status moves from 1 to 2, and the total is the 80 paid times 100.
            Assert.Equal("2,8000", Q("select concat(tmztz,',',tjzje) from t_grgzb where tm=30000003"));
            // Lines are numbered 1, 2 in order, and each copies the examinee's seller from
            // t_grgzb.
            Assert.Equal("1:0:50.0000:小李,2:3:30.0000:小李", Q("select group_concat(concat(xh,':',sffs,':',je,':',hsname) order by xh) from t_sfmxb where tm=30000003"));
            // Package items 101, 103 and 105 plus the unpaid add-on 102 are written at list price.
            // The zero-priced item 105 is the only one stored with state 4.
            Assert.Equal("101:0:2000,102:0:5000,103:0:3000,105:4:0", Q("select group_concat(concat(zhbm,':',ztz,':',zhjg) order by zhbm) from t_tempdjxm where tm=30000003"));
            Assert.Equal("1", Q("select ysfbz from t_jjxb where tm=30000003"));
            var x = sf.getXpjl(int.Parse(r.Tag));
            // On this receipt the age slot carries the doctor and tcorfzname the package name. The
            // 30 paid with kind 3 shows under cash, and bank stays 0.
            Assert.Equal(new[] { "个人体检", "张医生", "入职套餐", "80", "50", "30", "0" }, new[] { x.dw, x.age, x.tcorfzname, x.shouldpay, x.pay, x.cash, x.bank });
            Assert.Equal(0, x.sfjx);
            Assert.Null(sf.getXpjl(99));
            // A day or branch with no lines yields null, not an empty list.
            Assert.Equal(2, sf.GetDrSfmx(3, DateTime.Now).Count);
            Assert.Null(sf.GetDrSfmx(3, DateTime.Today.AddDays(-1)));
            Assert.Null(sf.GetDrSfmx(4, DateTime.Now));

            // The barcode is now at status 2, so a second payment is refused and no third line is
            // written.
            var again = Pay(30000003, 1, 1, "[{je:80,lx:0}]", 80);
            Assert.Equal(0, again.State);
            Assert.Equal("当前条码状态不能进行收费操作!", again.Message);
            Assert.Equal("2", Q("select count(*) from t_sfmxb"));
        }

        [Fact]
        public void ShouFei_group_addon_and_failed_payments()
        {
            // a group examinee: the contract items at the group's rate, the receipt from the contract
            var r = Pay(1030000001, 2, 1, "[{je:40,lx:1}]", 40);
            Assert.Equal(1, r.State);
            // The total is the 40 paid times 100.
            Assert.Equal("2,4000", Q("select concat(tmztz,',',tjzje) from t_ttgzb where tm=1030000001"));
            // The contract items are priced at group 11's rate of 80: 2000 becomes 1600 and 3000
            // becomes 2400. Unpaid add-on row 5 (item 102) keeps its full 5000. Add-on row 4 (item
            // 104) was already paid and is not added.
            Assert.Equal("101:1600,102:5000,103:2400", Q("select group_concat(concat(zhbm,':',zhjg) order by zhbm) from t_tempdjxm where tm=1030000001"));
            var x = sf.getXpjl(int.Parse(r.Tag));
            // On a group receipt dw is the customer name and the age slot holds the contract's
            // representative. jzmoney carries the examinee's note, and the kind 1 line of 40 shows
            // under bank.
            Assert.Equal(new[] { "某公司", "老赵", "男组", "记账", "40" }, new[] { x.dw, x.age, x.tcorfzname, x.jzmoney, x.bank });

            // tmztz 3 pays the add-ons alone: named on the receipt, seller from the add-on record
            r = Pay(30000005, 1, 3, "[{je:80,lx:0}]", 80);
            Assert.Equal(1, r.State);
            x = sf.getXpjl(int.Parse(r.Tag));
            Assert.Equal(1, x.sfjx);
            // The seller comes from the t_jxysjl row of the add-on item 104.
            Assert.Equal("代表甲", x.age);
            // Each add-on name is followed by a CR LF.
            Assert.Equal("胸片\r\n", x.tcorfzname);

            // a personal examinee whose package has no row is charged, the receipt without a package name
            r = Pay(30000004, 1, 1, "[{je:50,lx:0}]", 50, 2);
            Assert.Equal(1, r.State);
            Assert.Null(sf.getXpjl(int.Parse(r.Tag)).tcorfzname);
            Assert.Equal("2,5000", Q("select concat(tmztz,',',tjzje) from t_grgzb where tm=30000004"));

            // a failure inside the payment (a group examinee whose contract is gone) undoes all of it
            Db.Run("insert into t_ttgzb(tm,xm,tmztz,htbm,htfzbm,tjzje) values (1030000004,'孙一',1,8,11,0)");
            r = Pay(1030000004, 2, 1, "[{je:50,lx:0}]", 50);
            Assert.Equal(0, r.State);
            // A failed payment returns an empty Tag. The status, total, payment lines and
            // temporary items all stay as they were.
            Assert.Equal("", r.Tag);
            Assert.Equal("1,0", Q("select concat(tmztz,',',tjzje) from t_ttgzb where tm=1030000004"));
            Assert.Equal("0", Q("select count(*) from t_sfmxb where tm=1030000004"));
            Assert.Equal("0", Q("select count(*) from t_tempdjxm where tm=1030000004"));
        }

        [Fact]
        public void Items_examinees_and_group_of_a_barcode()
        {
            // For a personal barcode every temporary item is returned, whatever its state.
            Assert.Equal(new[] { 101, 102, 103, 104, 106 }, sf.getdjxmbytm(30000001).Select(t => t.zhbm).OrderBy(t => t));
            // 1030000002 is at status 0, so its items come from its contract group 11 (101 and
            // 103), not from its own temporary row.
            var gr = sf.getdjxmbytm(1030000002).OrderBy(t => t.zhbm).ToList();
            Assert.Equal(new[] { 101, 103 }, gr.Select(t => t.zhbm));
            // The seeded cqxm flag 1 of item 101 becomes the first text, and flag 0 of item 103
            // the second.
            Assert.Equal(new[] { "餐前检查项目", "餐后检查项目" }, gr.Select(t => t.cqxm));
            Assert.Null(sf.getdjxmbytm(99));
            // getdjxmbytm2 leaves out 104, whose state is 2, but keeps 106 at state 3.
            Assert.Equal(new[] { 101, 102, 103, 106 }, sf.getdjxmbytm2(30000001).Select(t => t.zhbm).OrderBy(t => t));
            // No temporary rows gives null. After one row is inserted, only that row comes back.
            Assert.Null(sf.getdjxmbytm2(1030000001));
            Db.Run("insert into t_tempdjxm(tm,zhbm,ztz) values (1030000001,102,3)");
            Assert.Equal(3, sf.getdjxmbytm2(1030000001).Single().ztz);

            // Only 30000001 is returned, although 30000003's seeded name also contains the search
            // text. ygdh carries the seeded dh phone.
            var g = Assert.Single(sf.findgrbd("王"));
            Assert.Equal(30000001, g.tm);
            Assert.Equal("010-2", g.ygdh);
            // Of the two group names containing the text, only 1030000003 is returned. Its tcbm
            // field carries the group code 12.
            var t2 = Assert.Single(sf.findttbd("赵"));
            Assert.Equal(new[] { 1030000003, 12 }, new[] { t2.tm, t2.tcbm });
            Assert.Null(sf.findttbd("无此人"));

            var fz = sf.getkhfzbytm(1030000001);
            Assert.Equal(new[] { "男组", "某公司" }, new[] { fz.fzmc, fz.khmc });
            // A personal barcode still yields an object, but with no group name.
            Assert.Null(sf.getkhfzbytm(30000001).fzmc);
        }

        /// <summary>
        /// Asserts success, then reads the label list that the label methods serialize as JSON into
        /// Tag.
        /// </summary>
        static List<dto_tmdy> Labels(Data.OperationResult r)
        {
            Assert.Equal(1, r.State);
            return JsonConvert.DeserializeObject<List<dto_tmdy>>(r.Tag);
        }

        [Fact]
        public void Gettm_numbers_new_tubes_and_reprints_the_requests()
        {
            // 101 is already on request ...04; 102 gets the next number; 103 prints the examinee's barcode
            var l = Labels(sf.gettm(30000001, 0, 0));
            // A new request number is the barcode padded to 10 digits plus an 8-digit sequence.
            // 0030000001 followed by 00000005 comes right after the seeded request ending in 04.
            // Item 103 is printed under the padded examinee barcode instead.
            Assert.Equal(new[] { "003000000100000005", "0030000001" }, l.Select(t => t.jytm));
            Assert.Equal("肝功能", l[0].jymx[0].xmlist.Single().zhmc);
            // bs is item 103's seeded copy count dytmsl of 2.
            Assert.Equal(2, l[1].jymx[0].xmlist.Single().bs);

            // A second argument of 1 reprints: the existing request ending in 04 comes back with
            // its item 101. dytm holds the unpadded barcode.
            l = Labels(sf.gettm(30000001, 1, 0));
            Assert.Equal(new[] { "003000000100000004", "0030000001", "0030000001" }, l.Select(t => t.jytm));
            Assert.Equal("30000001", l[0].dytm);
            Assert.Equal("血常规", l[0].jymx[0].xmlist.Single().zhmc);
            // A third argument of 103 limits the result to that item's label.
            Assert.Single(Labels(sf.gettm(30000001, 1, 103)));
            // an item that stands twice on its request is named once
            Db.Run("insert into jy_sqd_mx(jytm,zhxmbm,zhxmmc,tm) values ('003000000100000004',101,'血常规',30000001)");
            Assert.Equal("血常规", Labels(sf.gettm(30000001, 1, 0))[0].jymx[0].xmlist.Single().zhmc);

            // a group examinee not yet confirmed: the contract's items; its request goes to the RIS
            l = Labels(sf.gettm(1030000002, 0, 0));
            Assert.Equal("心电图", l.Single().jymx[0].xmlist[0].zhmc);
            // The group request's number is written to ris_yyysq.
            Assert.Equal("103000000200000001", Q("select jytm from ris_yyysq"));
        }

        [Fact]
        public void Gettm2_writes_requests_and_labels_and_the_label_checks()
        {
            var l = Labels(sf.gettm2(30000001, 0, 0));
            // gettm2 uses a shorter request number: the padded barcode plus a 3-digit sequence,
            // 005. Item 103's two copies are labelled with the raw barcode.
            Assert.Equal(new[] { "0030000001005", "30000001", "30000001" }, l.Select(t => t.tm));
            // sj is the sample name for item 103's colour, taken from Lis_SampleConfig, followed
            // by the copy index for each of the dytmsl copies.
            Assert.Equal(new[] { "", "心电纸[1]", "心电纸[2]" }, l.Select(t => t.sj));
            Assert.Equal("0,紫", Q("select concat(bc,',',color) from jy_sqd where jytm='0030000001005'"));
            // The label row copies wc 7 from t_gzb and keeps the item name in hth.
            Assert.Equal("7,肝功能", Q("select concat(wc,',',hth) from t_bqbd where tm=30000001"));
            Assert.Equal("102:肝功能", Q("select group_concat(concat(zhxmbm,':',zhxmmc)) from jy_sqd_mx where jytm='0030000001005'"));
            // a second first print numbers no item again
            Assert.Equal(new[] { "30000001", "30000001" }, Labels(sf.gettm2(30000001, 0, 0)).Select(t => t.tm));
            Assert.Equal("2", Q("select count(*) from jy_sqd where tm=30000001"));

            l = Labels(sf.gettm2(30000001, 1, 0));
            Assert.Equal(new[] { "003000000100000004", "0030000001005", "30000001", "30000001", "30000001" }, l.Select(t => t.tm));
            // Request labels come back as record type 4 and barcode labels as type 3.
            Assert.Equal(new[] { 4, 4, 3, 3, 3 }, l.Select(t => t.jllx));
            Assert.Equal("[1]", l[4].sj);

            Assert.True(sf.checktmprint("30000001", 103));
            Assert.False(sf.checktmprint("30000001", 104));
            // A barcode that is not a number gives false rather than an exception.
            Assert.False(sf.checktmprint("x", 103));
            Assert.Equal(new[] { "心电图", "骨密度" }, sf.getycztm(30000001).Select(t => t.jymx[0].xmlist[0].zhmc).OrderBy(t => t));
            Assert.Equal("1030000002", sf.getycztm2(1030000002).Single().jytm);
            // A personal barcode yields an empty list here, not null.
            Assert.Empty(sf.getycztm2(30000001));
            // a group examinee not yet confirmed whose item has its request: the detail is not written again
            Assert.Equal(1, sf.gettm2(1030000002, 0, 0).State);
            // The count stays 1: the existing request detail row is not duplicated.
            Assert.Equal("1", Q("select count(*) from jy_sqd_mx where jytm='103000000200000001'"));
        }

        [Fact]
        public void TF_refunds_an_addon_and_refuses_empty_input()
        {
            // A payment is made first, so there is a charge to refund.
            Assert.Equal(1, Pay(30000003, 1, 1, "[{je:80,lx:0}]", 80).State);
            var tf = ServiceContainer.GetService<ITuiFei>();
            // Receipt 50 is marked as a refund and is read back below through getXpjl.
            var td = new T_drxpjl { xh = 50, tm = 30000003, sftf = 1, shouldpay = "-50", rq = DateTime.Now };
            var r = tf.TF(1, new List<t_tfb> { new t_tfb { zhbm = 102, tfje = 5000 } },
                new List<t_sfmxb> { new t_sfmxb { czy = "op", tm = 30000003, sffs = 0, je = -50 } }, td);
            Assert.Equal("退费成功", r.Message);
            // 8000 paid minus the 5000 refunded for item 102 leaves 3000.
            Assert.Equal("3000", Q("select tjzje from t_grgzb where tm=30000003"));
            // The refund row is given sequence number 1.
            Assert.Equal("1:102:5000", Q("select concat(xh,':',zhbm,':',tfje) from t_tfb"));
            // The negative line is stored with direction sffx 1.
            Assert.Equal("-50.0000", Q("select je from t_sfmxb where sffx=1"));
            Assert.Equal("1", Q("select jjx from t_jjxb where tm=30000003"));
            // The refunded item's temporary row and its seller record are both removed.
            Assert.Equal("0", Q("select count(*) from t_tempdjxm where tm=30000003 and zhbm=102"));
            Assert.Equal("0", Q("select count(*) from t_jxysjl where tm=30000003"));
            Assert.Equal(1, sf.getXpjl(50).sftf);

            var lts = new List<t_sfmxb> { new t_sfmxb { czy = "op", tm = 30000003 } };
            foreach (var bad in new[] { tf.TF(1, new List<t_tfb>(), lts, td), tf.TF(1, new List<t_tfb> { new t_tfb() }, null, td),
                                        tf.TF(1, new List<t_tfb> { new t_tfb() }, new List<t_sfmxb> { new t_sfmxb() }, td) })
                Assert.Equal("请求的参数不完整", bad.Message);
            Assert.Equal("1", Q("select count(*) from t_tfb"));
        }

        [Fact]
        public void Addons_per_contract_and_group()
        {
            var jjx = ServiceContainer.GetService<It_jjxb>();
            // Both group examinees of contract 9 with add-on rows are listed. A contract without
            // any yields an empty string, not "[]".
            Assert.Equal(new[] { 1030000001, 1030000003 }, JsonConvert.DeserializeObject<List<dto_jxfz>>(jjx.GetjjxByhtbm(9)).Select(t => t.tm).OrderBy(t => t));
            Assert.Equal("", jjx.GetjjxByhtbm(8));
            var paid = jjx.GetJxxxByHtbm(9).OrderBy(t => t.tm).ToList();
            Assert.Equal(new[] { "男组", "女组" }, paid.Select(t => t.htfzmc));
            // Ordered by barcode, 1030000001 (xb 1) reads as the first text and 1030000003 (xb 0)
            // as the second.
            Assert.Equal(new[] { "女", "男" }, paid.Select(t => t.xbmc));
            Assert.Null(jjx.GetJxxxByHtbm(8));
            // Group 11 has only 1030000001. Its paid add-on row 4 (8000) counts, and the unpaid
            // row 5 does not. A group with no rows sums to 0.
            Assert.Equal(8000, jjx.GetGfjxhjByHtfzbm(11));
            Assert.Equal(0, jjx.GetGfjxhjByHtfzbm(13));
        }

        [Fact]
        public void Major_positives_are_saved_once_and_listed()
        {
            var zd = ServiceContainer.GetService<It_zdyxsf>();
            var e = new t_zdyxsf { tm = 30000001, ksmc = "检验科", jcxm = "血糖", tel = "139", sbys = "张医生", sbrq = DateTime.Today };
            // The first Update for a barcode inserts. The second, for the same barcode,
            // overwrites, so the list still holds one row with the new phone.
            Assert.Equal(1, zd.Update(e).State);
            e.tel = "138";
            Assert.Equal("临时保存成功", zd.Update(e).Message);
            Assert.Equal("138", JsonConvert.DeserializeObject<List<t_zdyxsf>>(zd.GetAllZdyxList()).Single().tel);
            var gj = Newtonsoft.Json.Linq.JArray.Parse(zd.GetGjZdyxList(3)).Single();
            // Fields are joined from the examinee 30000001: xb 0 and hyzk 1 are given as text.
            Assert.Equal("王五,男,已婚,血糖", string.Join(",", new[] { "xm", "xb2", "hyzk2", "tjxm" }.Select(k => (string)gj[k])));
            // 30000001 has fddm 3. A value no seeded examinee has gives an empty JSON array.
            Assert.Equal("[]", zd.GetGjZdyxList(4));
        }

        [Fact]
        public void Group_payment_records()
        {
            var jl = ServiceContainer.GetService<It_ttsfjl>();
            // A contract with no records yields null rather than an empty list.
            Assert.Null(jl.GetList(9));
            Assert.Equal(1, jl.AddTtsfjl(new t_ttsfjl { htbm = 9 }).State);
            jl.AddTtsfjl(new t_ttsfjl { htbm = 9 });
            var list = jl.GetList(9);
            Assert.Equal(2, list.Count);
            Assert.Equal("删除团检收费记录成功", jl.DeleteTtsfjl(list[0]).Message);
            // Deleting a record that is already gone reports state 0, and only the second record
            // remains.
            Assert.Equal(0, jl.DeleteTtsfjl(list[0]).State);
            Assert.Equal(list[1].xh, jl.GetList(9).Single().xh);
        }
    }
}
