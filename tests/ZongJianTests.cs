/*
 * Checks the final-review service IZongJian against a broad seed. The seed holds departments of
 * each kind and combination and check items with ranges per sex. It holds an individual examinee
 * with a year-old earlier check-up that shares its hyh and ID number, and a group examinee under
 * contract 100, client 9 and group 200. It also holds findings, results, lab requests, disease
 * records, and the diagnosis, advice and explanation templates. Most tests only read, matching the
 * JSON or DataTable each query returns against the seed. The summary, template and upload tests
 * also write: they move examinees through statuses, edit templates and generate a report file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using EAS.Services;
using Newtonsoft.Json.Linq;
using RENRABEX.BLL;
using RENRABEX.Entities;
using Xunit;

namespace RENRABEX.Tests
{
    /// <summary>The final review (IZongJian): an individual examinee 30000002 (a year-old check-up
    /// 30000001 before it) and a group examinee 1030000001, with findings, results, templates.</summary>
    [Collection("db")]
    public class ZongJianTests
    {
        readonly IZongJian zj = ServiceContainer.GetService<IZongJian>();

        public ZongJianTests()
        {
            // Every listed table is emptied and then seeded. Explain is wrapped in backticks
            // because it is a MySQL keyword. Department 50 is marked zhuxiao 1, and the 1900-01-01
            // dyrq of 30000002 is checked again after the summary is saved.
            Db.Run("t_ks t_zhxm t_jcxm t_zhxmmx t_grgzb t_ttgzb t_ht t_kh t_htfzb t_tc ts_dd t_tempdjxm t_tjjd t_tjjg t_czygl t_ygzd t_hzfx t_jbk t_jbtj1 t_jbtj ItemIndexResultTemplet FamiliarDiagnose Advice IllnessSort `Explain` t_jyms jy_sqd jy_sqd_jg t_fq T_drxpjl t_czylrqx t_ccbg".Split(' ').Select(t => "delete from " + t).Concat(new[] {
"insert into t_ks(ksbm,ksmc,xssx,lx,zhuxiao,fxsx,bglk,zdmc,ccks,bgbt) values (30,'内科',1,0,0,1,'内科检查','内科诊断',0,''),(21,'心电图',2,0,0,2,'心电图检查','心电图诊断',1,'心电图报告'),(29,'放射科',3,0,0,3,'','',0,''),(40,'血常规',4,1,0,4,'','',0,''),(41,'乙肝',5,1,0,5,'','',0,''),(50,'旧科室',6,0,1,6,'','',0,'')",
                "insert into t_zhxm(zhbm,zhmc,ksbm,xssx,jclb,zhuxiao,wsbj,wsjg) values (1,'内科检查',30,1,0,'0',0,''),(2,'心电图',21,2,0,'0',1,'未查'),(3,'血常规',40,3,1,'0',0,''),(4,'乙肝五项',41,4,1,'0',0,'')",
                "insert into t_jcxm(jcxmbm,jcxmmc,dw,zcjg,cksx,ckxx,cksx1,ckxx1,lis,ksbm,lx,xb,xssx) values (500,'血压','mmHg','正常',140,90,130,80,'BP',30,2,2,1),(501,'心律','','窦性心律',-1,-1,-1,-1,'',21,0,2,1),(600,'白细胞','10^9/L','',10,4,9.55,3.5,'WBC',40,0,2,1),(601,'HBsAg','','阴性',-2,-2,-2,-2,'HBSAG',41,0,2,1)",
                "insert into t_zhxmmx(zhbm,xmbm) values (1,500),(2,501),(3,600),(4,601)",
                "insert into t_tc(tcbm,tcmc) values (11,'基础套餐')",
                "insert into t_grgzb(sex1,sex2,tm,xm,xb,nl,csrq,hyh,dh,tmztz,sfzh,image,tjrq,hfbz,fddm,dyrq,dxtj,tcbm,bz,dz,zjm,dysj) values ('女','女',30000002,'李四',1,30,'1996-01-02',30000002,'13800000002',5,'110101199601020021','photo',now(),1,1,'1900-01-01',0,11,'','北京','ls',''), ('女','女',30000001,'李四',1,29,'1996-01-02',30000002,'13800000002',7,'110101199601020021','',now() - interval 1 year,0,1,now() - interval 360 day,0,11,'','北京','ls','10:00')",
                "insert into t_kh(khbm,khmc,khdz,khlxr) values (9,'某公司','某路1号','赵经理')",
                "insert into t_ht(htbm,khbm,htbj,fddm,ywdbdm) values (100,9,'北京',3,'业务员')",
                "insert into t_htfzb(htfzbm,htfzmc,ssjg,tcbm) values (200,'男职工组',12500,11)",
                "insert into ts_dd(ddbm,cjfw,zcyy) values (100,2,1)",
                "insert into t_ttgzb(sex1,sex2,tmztz2,tm,xm,xb,nl,csrq,hyh,tel,htbm,tmztz,sfzh,image,tjrq,htfzbm,hyzk,tjzje,dyrq,fddm,ygh,ssbm,bz,zjm,dysj) values ('男','男','待打印',1030000001,'张三',0,40,'1986-01-02',30000010,'13900000001',100,6,'110101198601020011','',now(),200,1,12500,null,3,'E01','销售部','','zs','')",
                "insert into t_tempdjxm(tm,zhbm,ztz,ksbm,djrq) values (30000002,1,3,30,now()),(30000002,2,3,21,now()),(30000002,3,4,40,now()),(30000002,4,4,41,now()),(1030000001,1,4,30,now()),(1030000001,2,1,21,now())",
                "insert into t_tjjd(tm,ksbm,zdjg,zdys,czy,czys,djsj) values (30000002,30,'血压偏高','王医生','wang','','2026-12-13 10:00:00'),(30000002,21,'窦性心律，未见异常','李医生','li','','2026-12-13 10:05:00'), (30000002,40,'白细胞偏高','检验师','jy','','2026-12-13 11:00:00'),(30000002,41,'乙肝表面抗原阴性','检验师','jy','',''),(30000001,30,'正常','王医生','wang','',''),(1030000001,30,'血压正常','王医生','wang','','')",
                "insert into t_tjjg(tm,xmbm,jg,czy) values (30000002,500,'150','wang'),(30000002,501,'窦性心律','li'),(30000002,600,'11.2','jy'),(30000002,601,'阴性 ','jy'),(1030000001,500,'120','wang')",
                "insert into t_ygzd(bm,xm) values (1,'王医生'),(2,'李医生'),(3,'检验师'),(4,'总检医生')",
                "insert into t_czygl(czym,ygbm,image,image1) values ('wang',1,x'FFD8',null),('li',2,null,null),('jy',3,null,null),('zj',4,null,null)",
                "insert into t_hzfx(tm,fx,fddm,zt,czy,shtg,upflag) values (30000001,'往年总检',1,0,'zj',0,0)",
                "insert into t_jbk(jbbm,jbmc,zjm,txnr) values (7,'高血压','gxy','高血压是动脉血压升高。'),(8,'心律不齐','xlbq','')",
                "insert into t_jbtj1(tm,jbbm) values (30000002,7),(30000002,8)",
                "insert into t_jbtj(tm,jbbm,upflag,fddm) values (30000002,1,500,30),(30000002,2,500,132)",
                "insert into IllnessSort(ID,Name) values (1,'心血管')",
                "insert into FamiliarDiagnose(ID,Name,Content,RecheckAdvice,MoreAdviceCheckItem,PY,R1) values (1,'高血压','血压升高','三月后复查血压','心电图','gxy',7),(2,'窦性心律不齐','心律不齐','','','dxxlbq',8)",
                "insert into Advice(ID,Name,Description,PY) values (1,'高血压','低盐饮食，监测血压','gxy'),(2,'窦性心律不齐','定期复查心电图','dxxlbq')",
                "insert into ItemIndexResultTemplet(ID,ItemIndexID,FamiliarDiagnoseID,AdviceID,IllnessSortID,Description,DescriptionPY,ShowIndex,DefaultSelected) values (1,500,1,1,1,'血压偏高','xypg',1,1),(2,501,2,2,1,'心律不齐','xlbq',2,0)",
                "insert into `Explain`(name,Description) values ('窦性心律不齐','窦性心律不齐是指心跳快慢不均。')",
                "insert into t_jyms(ksbm,zyzd,jcjy) values (30,'高血压','低盐饮食'),(30,'高血脂','少油饮食')",
                "insert into jy_sqd(jytm,tm) values ('J001',30000002)",
                "insert into jy_sqd_jg(id,jytm,xmmc,result) values (1,'J001','白细胞','11.2')",
                "insert into t_fq(tm,zhbm,fddm,czy) values (30000002,2,1,'wang')",
                "insert into t_czylrqx(czy,ksbm) values ('wang',30)",
                "insert into T_drxpjl(xh,rq,tm,xm,sex,age,dw,hyh,bank,cash,checkpaper,jzcard,jzmoney,nomoney,paper,pay,sfjx,sftf,shouldpay,tccard,tcorfzname,shouka,sfczy) values (1,now() - interval 1 hour,30000002,'李四',1,30,'',30000002,0,30000,0,'',0,0,0,30000,0,0,30000,'','基础套餐',0,'sf'),(2,now() - interval 1 hour,30000002,'李四',1,30,'',30000002,0,5000,0,'',0,0,0,5000,1,0,5000,'','加项',0,'sf')" }).ToArray());
        }

        static JArray J(string json) { return JArray.Parse(json); }

        /// <summary>
        /// Returns every row's value in one column as text, in table order.
        /// </summary>
        static string[] Col(DataTable t, string c) { return t.Rows.Cast<DataRow>().Select(r => r[c].ToString()).ToArray(); }

        static object Status(int tm) { return Db.Scalar("select tmztz from " + (tm > 1000000000 ? "t_ttgzb" : "t_grgzb") + " where tm=" + tm); }

        [Fact]
        public void Department_findings_for_the_summary_screen()
        {
            // normal findings and, for fddm 1, department 29 are left out
            Db.Run("insert into t_tjjd(tm,ksbm,zdjg) values (30000002,29,'肺纹理增多')");
            // Results follow xssx: 30, 29, 40, 41. Department 21, whose finding contains 未见异常, is
            // dropped, while department 41's negative result is kept.
            Assert.Equal(new[] { "内科", "放射科", "血常规", "乙肝" }, J(zj.GetTjjdList(30000002, 0)).Select(t => (string)t["ksmc"]));
            Assert.Equal(new[] { "内科", "血常规", "乙肝" }, J(zj.GetTjjdList(30000002, 1)).Select(t => (string)t["ksmc"]));
            // Only department 30's finding contains the search text.
            Assert.Equal(30, (int)J(zj.GetTjjdByTmAndZdjg(30000002, "血压")).Single()["ksbm"]);
            // All five findings come back, department 29 included, with nothing filtered out.
            Assert.Equal(5, J(zj.GetTjjdBytm(30000002)).Count);
            var t2 = zj.GetTjjdStringByTm2(30000002);
            Assert.Equal(new[] { "21", "30" }, Col(t2, "ksbm"));
            // The second row, department 30, carries the FF D8 bytes that its entering operator
            // has as the t_czygl image. Department 21's operator has no image.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, t2.Rows[1]["image"]);
            // Lab department 41 is absent here, even though GetTjjdList kept it.
            Assert.Equal(new[] { "内科", "心电图", "放射科", "血常规" }, J(zj.GetTjhzByTm(30000002, 1)).Select(t => (string)t["ksmc"]));
            Assert.Equal("乙肝表面抗原阴性", (string)J(zj.GetYiGanTjjdString(30000002, 41)).Single()["zdjg"]);
            Assert.Empty(J(zj.GetYiGanTjjdString(30000002, 30)));
            // These are the departments of the barcode's item rows, in xssx order. Department 29
            // has a finding but no item row, so it is missing.
            Assert.Equal(new[] { 30, 21, 40, 41 }, J(zj.getAllKss("30000002")).Select(t => (int)t["ksbm"]));
        }

        [Fact]
        public void Examinee_header_and_registration()
        {
            // Returns null for the group barcode at this point. Later, with a jy_sqd row for it
            // and its contract pointing at a missing client, the same call returns its name with
            // dwmc null.
            Assert.Null(zj.getGzbByTm(1030000001));
            var g = zj.getGzbByTm(30000002);
            Assert.Equal("个人体检", g.dwmc);
            Assert.Equal(0, g.hfbz);
            // getGzbByTm reports hfbz 0, while getGzbByTms reports the stored 1.
            Assert.Equal(1, zj.getGzbByTms(30000002).hfbz);
            var t = zj.getGzbByTmss(1030000001);
            Assert.Equal("某公司", t.dwmc);
            Assert.Equal("110101198601020011", t.sfzh);
            Assert.Equal("某公司", zj.getGzbByTms(1030000001).dwmc);
            Assert.Null(zj.getGzbByTmss(1039999999));
            Assert.Equal("李四", zj.GetGrgzbByTm(30000002).Single().xm);
            Assert.Equal(100, zj.GetTtgzbByTm(1030000001).Single().htbm);
            Assert.Single(J(zj.GetTtgzbBySfzh("110101198601020011")));
            Assert.Single(J(zj.GetAllTtgzbByHtbm(100)));
            Db.Run("update t_ttgzb set tmztz=3");
            // At status 3, GetAllTtgzbByHtbm finds nothing, while GetAllTtgzbByHtbm2 still lists
            // the examinee.
            Assert.Empty(J(zj.GetAllTtgzbByHtbm(100)));
            Assert.Single(J(zj.GetAllTtgzbByHtbm2(100)));
            Assert.Equal("某公司", zj.GetKhmcByHtbm(100));
            Assert.Equal("北京", zj.GetHtbjByHtbm(100));
            Assert.Null(zj.GetKhmcByHtbm(101));
            Assert.Equal(2, zj.GetcjfwByHtbm(100));
            Assert.Equal(1, zj.GetzcyyByHtbm(100));
            // A missing contract gives 0 rather than an error.
            Assert.Equal(0, zj.GetzcyyByHtbm(101));
            Assert.Equal("基础套餐", zj.GetTcByTcbm(1, "11"));
            // Type 2 reads code 200 as a group, whose tcbm 11 names the package. Type 2 with 11
            // finds no such group and gives "".
            Assert.Equal("基础套餐", zj.GetTcByTcbm(2, "200"));
            Assert.Equal("", zj.GetTcByTcbm(2, "11"));
            // a contract whose client is gone leaves the unit name empty
            Db.Run("update t_ht set khbm=99", "insert into jy_sqd(jytm,tm) values ('J002',1030000001)");
            Assert.Equal(new string[] { "张三", null, null, null }, new[] { zj.getGzbByTm(1030000001).xm, zj.getGzbByTm(1030000001).dwmc, zj.getGzbByTms(1030000001).dwmc, zj.getGzbByTmss(1030000001).dwmc });
        }

        [Fact]
        public void Lab_requests_and_results()
        {
            Assert.Equal("J001", zj.GetJydDtByTm(30000002).Rows[0]["jytm"]);
            Assert.Equal(new[] { "3", "4" }, Col(zj.GetJydDtByTmFromZhxm(30000002), "zhbm"));
            Assert.Equal(new[] { "40", "41" }, Col(zj.GetJydDtByTmFromKSbm(30000002), "ksbm"));
            Assert.Equal("血常规", zj.GetJydDtFromKSbm2(40).Rows[0]["ksmc"]);
            Assert.Equal("11.2", zj.GetJyjgByTm1(30000002).Rows[0]["result"]);
            // A barcode containing a quote gives no rows rather than an error.
            Assert.Equal(0, zj.GetJyjgByTm("J'1").Rows.Count);
            Assert.Equal("白细胞", zj.GetJyjgByTm("J001").Rows[0]["xmmc"]);
            Assert.Equal(new[] { "11.2" }, Col(zj.GetJyjgByTmFromZhxm(30000002, "3"), "jg"));
            // The combination code must parse as a number; any other text throws FormatException.
            Assert.Throws<FormatException>(() => zj.GetJyjgByTmFromZhxm(30000002, "3 or 1=1"));
            // The stored 4 comes back as 4.0.
            Assert.Equal(new[] { "4.0" }, Col(zj.GetJyjgByTmFromKSbm(30000002, "40"), "ckxx"));
            // the normal range of the sex: xb 0 ckxx/cksx, else ckxx1/cksx1, rounded to 3 or 1 places
            Assert.Equal(new[] { "4.000", "10.000" }, new[] { "ckxx", "cksx" }.Select(c => zj.GetJyjgByTmFromKSbm2(30000002, "40", 0).Rows[0][c].ToString()));
            Assert.Equal(new[] { "3.500", "9.550" }, new[] { "ckxx", "cksx" }.Select(c => zj.GetJyjgByTmFromKSbm2(30000002, "40", 1).Rows[0][c].ToString()));
            // Worked: 9.55 rounded to one place becomes 9.6.
            Assert.Equal("9.6", zj.GetJyjgByTmFromKSbm3(30000002, "40", 1).Rows[0]["cksx"].ToString());
            Assert.Equal(new[] { "白细胞", "HBsAg" }, Col(zj.GetJyjgAllByTmFromKSbm(30000002), "jcxmmc"));
            Assert.Equal(new[] { "jy", "jy" }, Col(zj.GetJyjgAllByTmFromKSbm2(30000002, 1), "czy"));
            Assert.Equal(2, zj.GetJyjgByTmFromZhxmAll(30000002).Rows.Count);
            // Only 30000002 has a result for item 601, and its stored value comes back without the
            // trailing space.
            Assert.Equal("阴性", (string)J(zj.GetYgwxTjjgBytm(new[] { 30000002, 1030000001 }, 601)).Single()["jg"]);
            // Contract 100's only examinee is the group one, with blood pressure 120.
            Assert.Equal(new[] { "120" }, Col(zj.GetExamResultByHtbm(100), "jg"));
            Assert.Equal("正常", (string)J(zj.GetZcjgMrz(500)).Single()["zcjg"]);
        }

        [Fact]
        public void Result_grid_items_and_packages()
        {
            var rows = zj.getjcjgs(30000002, new List<int> { 30 }, 1);
            // Department 30 gives four rows: combination (2), item (1), finding (3) and doctor
            // (4).
            Assert.Equal(new[] { 2, 1, 3, 4 }, rows.Select(r => r.flag));
            Assert.Equal(new[] { -1, 500, -2 }, rows.Take(3).Select(r => r.jcbm));
            // The result 150 is shown with sex 1's bounds, cksx1 130 and ckxx1 80.
            Assert.Equal(new[] { "150", "130", "80" }, new[] { rows[1].zcjg, rows[1].cksx, rows[1].ckxx });
            Assert.Equal(new[] { "mmHg", "mmHg" }, new[] { rows[1].dw, zj.getjcjgs(30000002, new List<int> { 30 }, 0)[1].dw });
            Assert.Equal(new[] { "血压偏高", "王医生" }, new[] { rows[2].zcjg, rows[3].zcjg });
            var w = zj.getjcjgs(1030000001, new List<int> { 21 }, 0);
            // With no result, zcjg falls back to the item's default text and the -1 bound shows
            // empty. The group barcode has no department 21 finding, so its finding and doctor
            // rows are empty.
            Assert.Equal(new[] { "窦性心律", "", "", "" }, new[] { w[1].zcjg, w[1].cksx, w[2].zcjg, w[3].zcjg });
            // Returns the departments of the items registered for contract 100's examinees.
            Assert.Equal(new[] { 30, 21 }, J(zj.GetTempdjxmByTms(100)).Select(t => (int)t["ksbm"]));
            Assert.Equal(4, J(zj.GetTempdjxmByTm(30000002)).Count);
            Assert.Equal("内科检查", (string)J(zj.GetZhxmByZhbm(1)).Single()["zhmc"]);
            Assert.Equal(new[] { 600 }, zj.GetJcxmbmListByZhbm(3));
            Assert.Equal(new[] { 3, 4 }, J(zj.GetYiGanZhxm(30000002)).Select(t => (int)t["zhbm"]));
            // Department 50, marked zhuxiao 1, is left out.
            Assert.Equal(new[] { 30, 21, 29, 40, 41 }, J(zj.GetKsList()).Select(t => (int)t["ksbm"]));
            // The t_fq row names combination 2.
            Assert.Equal("心电图", (string)J(zj.GetFqStringByTm(30000002)).Single()["zhmc"]);
            // items not done (wsbj 1) registered in the range, group rows first
            var ws = J(zj.GetMrwsxm(DateTime.Today, DateTime.Today.AddDays(1)));
            // Only combination 2 has wsbj 1, and both barcodes registered it today. wsjg is its
            // text from t_zhxm.
            Assert.Equal(new[] { 1030000001, 30000002 }, ws.Select(t => (int)t["tm"]));
            Assert.Equal("未查", (string)ws[0]["wsjg"]);
            Assert.Empty(J(zj.GetMrwsxm(DateTime.Today.AddDays(1), DateTime.Today.AddDays(2))));
        }

        [Fact]
        public void Advice_texts_and_the_disease_library()
        {
            Assert.Equal(2, J(zj.GetJianYiList()).Count);
            Assert.Equal(2, J(zj.GetJianYiByKsbmList(30)).Count);
            // Both zyzd values start with 高血.
            Assert.Equal(2, J(zj.GetJianYiByZyzd1("高血")).Count);
            // The field named zyzd carries 少油饮食, which is that row's jcjy.
            Assert.Equal("少油饮食", (string)J(zj.GetJianYiByZyzd2("少油")).Single()["zyzd"]);
            Assert.Single(J(zj.GetJianYiByZyzd3("高血压")));
            // GetJianYiByZyzd3 needs the whole text, so 高血 matches neither row.
            Assert.Empty(J(zj.GetJianYiByZyzd3("高血")));
            // The codes come from t_jbtj1 (7 and 8), not from t_jbtj (1 and 2).
            Assert.Equal(new[] { 7, 8 }, J(zj.GetJbtjByTm(30000002)).Select(t => (int)t["jbbm"]).OrderBy(x => x));
            Assert.Equal(2, J(zj.GetAllJiBing()).Count);
            Assert.Equal(2, zj.GetJbtj1Bytm(30000002).Rows.Count);
            Assert.Equal(new[] { 7, 8 }, zj.GetJbtjListByTm(30000002).OrderBy(x => x));
            // Code 9 is not in t_jbk, so two rows come back.
            Assert.Equal(2, zj.GetJbkByJbbm(new[] { 7, 8, 9 }).Count);
            Assert.Empty(zj.GetJbkByJbbm(new int[0]));
            // diseases without a text are left out; no codes give ""
            Assert.Equal(7, (int)J(zj.GetJbkByJbbmToStr(new[] { 7, 8 })).Single()["jbbm"]);
            // Disease 8's txnr is empty, so the string built for 7 and 8 holds only 7. No codes at
            // all give "".
            Assert.Equal("", zj.GetJbkByJbbmToStr(new int[0]));
            // Matches on part of jbmc.
            Assert.Equal("心律不齐", zj.SelectJbk("律").Single().jbmc);
        }

        [Fact]
        public void Diagnosis_records_and_their_templates()
        {
            // Returns the codes of the t_jbtj rows whose fddm equals the second argument, each
            // followed by a comma.
            Assert.Equal("1,", zj.fanhuiJbtj(30000002, 30));
            // Adds a code 9 row for another barcode, 30000001.
            Db.Run("insert into t_jbtj1(tm,jbbm) values (30000001,9)");
            var r = zj.JgGengXin(30000002, 500, new List<t_jbtj> { new t_jbtj { tm = 30000002, jbbm = 1, upflag = 500, fddm = 30 }, new t_jbtj { tm = 30000002, jbbm = 3, upflag = 500, fddm = 30 } },
                                 new List<t_jbtj1> { new t_jbtj1 { tm = 30000002, jbbm = 9 }, new t_jbtj1 { tm = 30000002, jbbm = 7 } });
            Assert.Equal(1, r.State);
            // the rows of item 500 are replaced (the fddm 132 one too); a disease already recorded is not added again
            Assert.Equal("1,3,", zj.fanhuiJbtj(30000002, 30));
            // Through the replacement, the fddm 132 row of item 500 is gone too.
            Assert.Equal("", zj.fanhuiJbtj(30000002, 132));
            // 7 was already recorded and 9 was added, even though 30000001 already has 9. So the
            // duplicate check is per barcode.
            Assert.Equal(new[] { 7, 8, 9 }, zj.GetJbtjListByTm(30000002).OrderBy(x => x));
            // jbbm 1 matches FamiliarDiagnose 1, and 3 has no such row.
            Assert.Equal(new[] { "高血压" }, Col(zj.GetJbtjByTmNew(30000002), "Name"));
            // The column 复查建议 holds the diagnosis's RecheckAdvice.
            Assert.Equal("三月后复查血压", zj.GetZdjymb(30000002, 30, "高血压").Rows[0]["复查建议"]);
            // A quote in the name gives no rows rather than an error.
            Assert.Equal(0, zj.GetZdjymb(30000002, 30, "高血'压").Rows.Count);
            // 描述 is the Description of item 500's template.
            Assert.Equal(new[] { "血压偏高" }, Col(zj.getKszdByKsbm(30000002, 30), "描述"));
            // No explanation is found yet.
            Assert.Equal("", zj.GetExplain(30000002, 1));
            Assert.Equal(1, zj.DeletJbtj(30000002, 30).State);
            // DeletJbtj removed the fddm 30 rows.
            Assert.Equal("", zj.fanhuiJbtj(30000002, 30));
            Db.Run("insert into t_jbtj(tm,jbbm,upflag,fddm) values (30000002,2,501,132)");
            // Code 2, recorded for item 501, leads to FamiliarDiagnose 2.
            Assert.Equal(new[] { "窦性心律不齐" }, Col(zj.GetZdjymbByCt(30000002), "诊断"));
            Assert.Equal(1, zj.GetZdjymbByCt1(30000002, 2).Rows.Count);
            Assert.Equal(0, zj.GetZdjymbByCt1(30000002, 1).Rows.Count);
            // Advice 2 is reached through item 501's template and has an Explain row. Each entry
            // is a heading line, the text and a blank line.
            Assert.Equal("●什么是窦性心律不齐?\r\n窦性心律不齐是指心跳快慢不均。\r\n\r\n", zj.GetExplain(30000002, 1));
            // an advice after the sinus arrhythmia one still gets its explanation
            Db.Run("insert into Advice(ID,Name,Description,PY) values (3,'高血脂','少油饮食','gxz')", "insert into ItemIndexResultTemplet(ID,ItemIndexID,AdviceID,Description) values (3,500,3,'血脂偏高')",
                   "insert into `Explain`(name,Description) values ('高血脂','高血脂是血脂高于正常。')", "insert into t_jbtj(tm,jbbm,upflag,fddm) values (30000002,3,500,30)");
            // The entries are appended one after another, each keeping its own heading and blank
            // line.
            Assert.Equal("●什么是窦性心律不齐?\r\n窦性心律不齐是指心跳快慢不均。\r\n\r\n●什么是高血脂?\r\n高血脂是血脂高于正常。\r\n\r\n", zj.GetExplain(30000002, 1));
        }

        [Fact]
        public void Summary_moves_the_examinee_on_and_printing_finishes_it()
        {
            var h = new t_hzfx { tm = 30000002, fx = "血压偏高", fddm = 2, czy = "wang" };
            var r = zj.Insert(h, new List<t_jbtj1> { new t_jbtj1 { tm = 30000002, jbbm = 12 } }, "30000002", false);
            // Passing false saves the summary with this message and sets status 10.
            Assert.Equal("现在进入审核流程！", r.Message);
            Assert.Equal((short)10, Status(30000002));
            // dyrq stays at 1900-01-01.
            Assert.Equal(1, Db.Scalar("select count(*) from t_grgzb where tm=30000002 and dyrq='1900-01-01'"));
            Assert.Equal("血压偏高", zj.gethzfxbytm1("30000002"));
            Assert.Equal("wang", (string)J(zj.GetHzfxByTm(30000002)).Single()["czy"]);
            // A second Insert while a summary exists returns State 2.
            Assert.Equal(2, zj.Insert(h, new List<t_jbtj1>(), "30000002", true).State);
            // Delete removes the summary and every t_jbtj1 code of the barcode: the seeded 7 and 8
            // as well as 12.
            Assert.Equal(1, zj.Delete(h).State);
            Assert.Empty(J(zj.GetHzfxByTm(30000002)));
            Assert.Empty(zj.GetJbtjListByTm(30000002));
            Assert.Equal("", zj.gethzfxbytm1("30000002"));
            r = zj.Insert(h, new List<t_jbtj1>(), "30000002", true);
            // Passing true gives this message and sets status 6.
            Assert.Equal("现在进入打印流程！", r.Message);
            Assert.Equal((short)6, Status(30000002));
            // a held examinee (-2) keeps the status; a group one moves the same way
            Db.Run("update t_ttgzb set tmztz=-2");
            Assert.Equal(1, zj.Insert(new t_hzfx { tm = 1030000001, fddm = 3 }, new List<t_jbtj1>(), "1030000001", true).State);
            // The call succeeds, but the status stays at -2.
            Assert.Equal((short)-2, Status(1030000001));
            r = zj.Insert(new t_hzfx { tm = 39999999 }, new List<t_jbtj1>(), "39999999", true);
            Assert.Equal(new object[] { (byte)0, "在团检记录和个检记录里都找不到当前条码" }, new object[] { r.State, r.Message });
            // No summary row is written for the unknown barcode.
            Assert.Empty(J(zj.GetHzfxByTm(39999999)));
            // printing: 6 becomes 7 (and starts the upload, which stores nothing without a mobile number),
            // the printer is kept, a reprint keeps 7
            Db.Run("update t_grgzb set dh='010-1'");
            Assert.Equal("打印完成！", zj.UpdateTmztzInDywc("30000002", "p1").Message);
            Assert.Equal((short)7, Status(30000002));
            Assert.Equal("p1", Db.Scalar("select printczy from t_grgzb where tm=30000002"));
            // Surrounding spaces are accepted, and the status stays at 7.
            Assert.Equal(1, zj.UpdateTmztzInDywc(" 30000002 ", "p2").State);
            Assert.Equal((short)7, Status(30000002));
            Assert.Equal(0, zj.UpdateTmztzInDywc("39999999", "p").State);
            // A barcode that is not a number gives State 2, where an unknown one gave 0.
            Assert.Equal(2, zj.UpdateTmztzInDywc("x", "p").State);
            Assert.Equal(1, zj.UpdatePrintDjd(1030000001, "djd").State);
            Assert.Equal("djd", Db.Scalar("select printczy from t_ttgzb where tm=1030000001"));
            // An unknown barcode still reports State 1.
            Assert.Equal(1, zj.UpdatePrintDjd(1039999999, "djd").State);
        }

        [Fact]
        public void Template_library()
        {
            var ad = new Advice { Name = "高血脂", Description = "少油", PY = "gxz" };
            Assert.Equal("添加成功", zj.InsertAdvice(ad).Message);
            // Insert fills in the new ID, which lands above the seeded 1 and 2.
            Assert.True(ad.ID > 2);
            var fd = new FamiliarDiagnose { Name = "高血脂", PY = "gxz", R1 = 12 };
            zj.InsertFd(fd);
            var it = new ItemIndexResultTemplet { ItemIndexID = 500, FamiliarDiagnoseID = fd.ID, AdviceID = ad.ID, Description = "血脂偏高", DescriptionPY = "xzpg", ShowIndex = 3 };
            zj.InsertItemIndexResultTemplet(it);
            Assert.Equal("高血脂", zj.GetADById(ad.ID).Name);
            // An unknown ID gives null.
            Assert.Null(zj.GetADById(99));
            Assert.Equal(12, zj.GetFDById(fd.ID).R1);
            ad.Description = "少油少糖";
            Assert.Equal("更新成功", zj.UpdateAdvice(ad).Message);
            fd.Name = "高脂血症";
            zj.UpdateFd(fd);
            it.Description = "血脂明显偏高";
            zj.UpdateIirt(it);
            // The search runs on DescriptionPY, and only xzpg contains xz.
            Assert.Equal(new[] { "血脂明显偏高" }, zj.GetItemIndexResultTempletList("xz").Select(t => t.Description));
            // An empty search returns all three.
            Assert.Equal(3, zj.GetAdviceList("").Count);
            Assert.Equal(new[] { "高血脂" }, zj.GetAdviceList("gxz").Select(t => t.Name));
            Assert.Equal(new[] { "高脂血症" }, zj.GetFamiliarDiagnoseList("gxz").Select(t => t.Name));
            Assert.Equal(3, zj.GetFDList().Count);
            Assert.Equal(3, zj.GetADList().Count);
            // Item 500's two templates give the seeded advice and the edited one.
            Assert.Equal(new[] { "低盐饮食，监测血压", "少油少糖" }, Col(zj.GetAdviceByItemindexId(500), "Description"));
            Assert.Equal(2, zj.GetFamiliarDiagnoseByItemindexId(500).Rows.Count);
            Assert.Equal(2, zj.GeitemIndexResultTempletByItemindexId(500).Rows.Count);
            var mb = zj.getAllMoban(500);
            // The new template has no IllnessSortID, so its 疾病分类 is empty.
            Assert.Equal(new[] { "心血管", "" }, Col(mb, "疾病分类"));
            Assert.Equal("高脂血症", mb.Rows[1]["诊断"]);
            // Item 501 has a template, yet getAllMoban returns no rows for it.
            Assert.Equal(0, zj.getAllMoban(501).Rows.Count);
            Assert.Equal("删除成功", zj.DelIirt(it).Message);
            zj.DelAdvice(ad);
            zj.DelFd(fd);
            // updating a record that is gone does not report success
            Assert.Equal(new byte[] { 0, 0, 0 }, new[] { zj.UpdateAdvice(ad).State, zj.UpdateIirt(it).State, zj.UpdateFd(fd).State });
            // Deleting the already deleted diagnosis again throws EAS's concurrency exception
            // rather than returning a state.
            Assert.Throws<EAS.Data.DataConcurrencyException>(() => zj.DelFd(fd));
            // Only the seeded template of item 500 remains.
            Assert.Single(zj.GeitemIndexResultTempletByItemindexId(500).Rows);
        }

        [Fact]
        public void Doctors_history_and_lists()
        {
            // "/9g=" is the Base64 form of the bytes FF D8 stored as the operator's t_czygl image.
            Assert.Equal("/9g=", (string)J(zj.GetZjysXm("wang")).Single()["image1"]);
            // The name is reached through t_czygl.ygbm 1 into t_ygzd.
            Assert.Equal("王医生", (string)J(zj.GetZjysXm3("wang")).Single()["xm"]);
            Assert.Equal("wang", (string)J(zj.GetZjysXm2("王医生")).Single()["czym"]);
            Assert.Equal("/9g=", (string)J(zj.GetTjjdZdysStringByXm("王医生")).Single()["imageZdys"]);
            // earlier check-ups past status 5, the latest first
            Assert.Equal(new[] { 30000001 }, zj.GetHisTmList(30000002));
            // Worked: before this update, 30000002 was at 5 and the earlier 30000001 at 7, so only
            // 30000001 qualified. Both share hyh 30000002.
            Db.Run("update t_grgzb set tmztz=6");
            // With both at 6, the current check-up is listed too, newest first.
            Assert.Equal(new[] { 30000002, 30000001 }, zj.GetHisTmList(30000002));
            Assert.Equal(new[] { 30000002, 30000001 }, zj.GetHisTmListBySfz("110101199601020021", "李四"));
            // The name must match in full.
            Assert.Empty(zj.GetHisTmListBySfz("110101199601020021", "李"));
            var his = J(zj.GetHisTable(new[] { 30000002, 30000001 }));
            // The five rows are four findings of 30000002 and one of 30000001. The older check-up
            // comes last, with its tjrq as yyyy-MM-dd.
            Assert.Equal(5, his.Count);
            Assert.Equal(new[] { "内科", "正常", DateTime.Today.AddYears(-1).ToString("yyyy-MM-dd") }, new[] { "ksmc", "kszd", "tjrq" }.Select(c => (string)his[4][c]));
            object d1 = DateTime.Today.AddDays(-1), d2 = DateTime.Today.AddDays(1);
            Assert.Equal("某公司", zj.GetTkhsByTjrq(d1, d2).Rows[0]["khmc"]);
            var tt = zj.GetTttgzbsByTjrq(d1, d2);
            // The columns are checked by position: 1 is the group name, 6 the contract's ywdbdm
            // and 7 the client's contact.
            Assert.Equal(new[] { "男职工组", "业务员", "赵经理" }, new[] { 1, 6, 7 }.Select(i => tt.Rows[0][i].ToString()));
            // Both amounts were seeded as 12500, and column 5's text reads 125 before its decimal
            // point.
            Assert.Equal("125", tt.Rows[0][5].ToString().Split('.')[0]);
            // Returns the findings of client 9's group examinee. Client 8 has none.
            Assert.Equal(new[] { "血压正常" }, Col(zj.GetTTHZJG("9"), "zdjg"));
            Assert.Equal(0, zj.GetTTHZJG("8").Rows.Count);
            var all = J(zj.selectTjztAll(d1, d2, 3));
            Assert.Equal("某公司", (string)all.Single()["khmc"]);
            Db.Run("update t_ttgzb set tjrq=curdate()");
            // Once tjrq is midnight today, a range from today to today includes it.
            Assert.Single(J(zj.selectTjztAll(DateTime.Today, DateTime.Today, 3)));
            // With no dates and type 1, both individual check-ups are listed.
            Assert.Equal(2, J(zj.selectTjztAll(null, null, 1)).Count);
            Assert.Equal("待打印", (string)J(zj.selectTjztAll(null, null, 1)).First(t => (int)t["tm"] == 30000001)["tmztz1"]);
            // Type 0 lists both receipts from the last hour. Type 1 gives the one with sfjx 0, and
            // type 2 the one with sfjx 1.
            Assert.Equal(2, J(zj.SelMeiRiShouFei(d1, d2, 0)).Count);
            Assert.Equal("5000", (string)J(zj.SelMeiRiShouFei(d1, d2, 2)).Single()["pay"]);
            Assert.Equal("30000", (string)J(zj.SelMeiRiShouFei(d1, d2, 1)).Single()["pay"]);
            // Names are matched by prefix.
            Assert.Equal(new[] { "窦性心律不齐" }, Col(zj.GetHysZdjymb("窦性"), "name"));
            Assert.Equal(new[] { "三月后复查血压" }, Col(zj.GetFcjy("高血"), "RecheckAdvice"));
        }

        [Fact]
        public void Report_tables_of_findings_and_results()
        {
            var jd = J(zj.GetTjjdStringByTm(30000002));
            // Returns departments 21 and 30. The second carries the entering operator's image as
            // Base64.
            Assert.Equal(new[] { 21, 30 }, jd.Select(t => (int)t["ksbm"]));
            Assert.Equal("/9g=", (string)jd[1]["image1"]);
            Assert.Equal(new[] { 40, 41 }, J(zj.GetHyTjjdStringByTm(30000002, 1)).Select(t => (int)t["ksbm"]));
            var jg = J(zj.GetTjjgStringByTm(30000002, 1)).Single();
            // A single row: blood pressure 150, with sex 1's upper bound 130 and the item's normal
            // text.
            Assert.Equal(new[] { "血压", "150", "130", "正常" }, new[] { "jcxmmc", "jg", "cksx", "zcjg" }.Select(c => (string)jg[c]));
            Assert.Equal("心律", (string)J(zj.GetTjjgWSStringByTm(30000002, 0)).Single()["jcxmmc"]);
            var hy = J(zj.GetHyTjjgStringByTm(30000002, 1, 0));
            // The white-cell row shows upper bound 10 and an empty bz.
            Assert.Equal(new[] { "10", "" }, new[] { "cksx", "bz" }.Select(c => (string)hy[0][c]));
        }

        [Fact]
        public void Finished_individual_examinee_uploads_the_report()
        {
            // the program reads BaseDirectory + "Report\\tjbg.frx"; .NET Framework ends the test
            // domain's base folder with a separator, Mono does not
            var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
            if (!setup.ApplicationBase.EndsWith("/")) setup.ApplicationBase += "/";
            var bmp = new Bitmap(60, 40);
            var ms = new MemoryStream();
            bmp.Save(ms, ImageFormat.Jpeg);
            // Stores a 60 × 40 JPEG for department 21 through the same image service the findings
            // tests use.
            ServiceContainer.GetService<It_tjjd>().setccbg(new List<t_ccbg> { new t_ccbg { tmh = 30000002, ksbm = 21, image = ms.ToArray() } }, 0, 21);
            // more departments with findings and 4, 5 or 6 red images each, all wide or all tall
            // and smaller than their cells; a heart rate with only an upper bound
            Db.Run("insert into t_ks(ksbm,ksmc,xssx,lx,zhuxiao,fxsx,bglk,zdmc,ccks,bgbt) values (31,'外科',7,0,0,7,'','',0,''),(32,'眼科',8,0,0,8,'','',0,''),(33,'耳鼻喉科',9,0,0,9,'','',0,'')",
                "insert into t_tjjd(tm,ksbm,zdjg,zdys,czy,czys,djsj) values (30000002,29,'未见异常','王医生','wang','',''),(30000002,31,'未见异常','王医生','wang','',''),(30000002,32,'未见异常','王医生','wang','',''),(30000002,33,'未见异常','王医生','wang','','')",
                "insert into t_jcxm(jcxmbm,jcxmmc,dw,zcjg,cksx,ckxx,cksx1,ckxx1,lis,ksbm,lx,xb,xssx) values (502,'心率','次/分','',100,null,100,null,'HR',30,0,2,2)",
                "insert into t_tjjg(tm,xmbm,jg,czy) values (30000002,502,'120','wang')");
            // Builds a solid red JPEG of the given width and height.
            Func<int, int, byte[]> red = (w, h) => { var b = new Bitmap(w, h); using (var gr = Graphics.FromImage(b)) gr.Clear(Color.Red); var m = new MemoryStream(); b.Save(m, ImageFormat.Jpeg); return m.ToArray(); };
            // Each entry is department, image count, width and height. Department 30 gets four 100
            // × 50 images, 29 five 60 × 150, and so on.
            foreach (var k in new[] { new[] { 30, 4, 100, 50 }, new[] { 29, 5, 60, 150 }, new[] { 31, 5, 100, 50 }, new[] { 32, 6, 60, 150 }, new[] { 33, 6, 100, 50 } })
                ServiceContainer.GetService<It_tjjd>().setccbg(Enumerable.Range(0, k[1]).Select(i => new t_ccbg { tmh = 30000002, ksbm = k[0], image = red(k[2], k[3]) }).ToList(), 0, k[0]);
            var folder = Path.GetFullPath(ConfigurationManager.AppSettings["ReportPlatformFolder"]);
            // The folder is removed first so that the file waited for below must come from this
            // run.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            // Saves the summary with fddm 1 and true, and expects State 1.
            Assert.Equal(1, zj.Insert(new t_hzfx { tm = 30000002, fx = "血压偏高", fddm = 1, czy = "wang" }, new List<t_jbtj1>(), "30000002", true).State);
            var file = Path.Combine(folder, "1-0.pdf");
            // Waits up to 100 × 200 ms, 20 seconds, for the file, then 200 ms more so a file still
            // being written can finish.
            for (int i = 0; i < 100 && !File.Exists(file); i++) Thread.Sleep(200);
            Thread.Sleep(200);
            var text = File.ReadAllText(file);
            Assert.StartsWith("Report tjbg.frx", text);
            Assert.Contains("bj = 个人体检", text);
            Assert.Contains("jg=150@", text);
            // 11.2 is above the upper bound 10 and carries the upward arrow.
            Assert.Contains("jg=11.2; zcjg=; bz=↑", text);
            // Department 21's bgbt title, then a line break and its result.
            Assert.Contains("bt=心电图报告; sj=\r\n窦性心律;", text);
            // Heart rate 120, against an upper bound of 100 and no lower bound.
            Assert.Contains("jg=120@", text);
            // each department's picture: cells of 349 x 202 (four images) or 229 x 202 (five, six)
            // in two rows, each image at its own size in the middle of its cell
            Func<int, Bitmap> pic = k => new Bitmap(new MemoryStream(Convert.FromBase64String(Regex.Match(text, "img=([^;]+); ksbm=" + k + "\\b").Groups[1].Value)));
            // The loose thresholds allow for the colour shift that JPEG compression introduces.
            Func<Bitmap, int, int, bool> isRed = (b, x, y) => { var c = b.GetPixel(x, y); return c.R > 200 && c.G < 80 && c.B < 80; };
            // Worked: four images make two rows of two 349-wide cells. The second row's second
            // cell spans x 349 to 698 and y 202 to 404. A centred 100 × 50 image there covers x
            // 473.5 to 573.5 and y 278 to 328, which holds (533, 303).
            Assert.True(isRed(pic(30), 533, 303));
            // Five images: three 229-wide cells on top, 687 in all, and two below. x 233 and 467
            // fit 60-wide images centred at 229 and 458, which is where two cells 114.5 in from
            // the left would put them.
            Assert.True(isRed(pic(29), 233, 308) && isRed(pic(29), 467, 308));
            // (350, 400) lies below the 50-tall images of the second row and is not red.
            Assert.True(isRed(pic(31), 233, 308) && !isRed(pic(31), 350, 400));
            // Six images: three per row, with centres 114.5, 343.5 and 572.5. x 119, 353 and 587
            // fall inside those 60-wide images.
            Assert.True(isRed(pic(32), 119, 308) && isRed(pic(32), 353, 308) && isRed(pic(32), 587, 308));
            Assert.True(isRed(pic(33), 119, 308) && !isRed(pic(33), 250, 400));
            // The huiyuan.json file written to the same folder holds the examinee's name.
            Assert.Contains("李四", File.ReadAllText(Path.Combine(folder, "huiyuan.json")));
        }
    }
}
