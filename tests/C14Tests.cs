/*
 * Tests the C14 service on a reset database holding one group examinee, two individual examinees
 * and C14 registrations for two of them dated with DateTime.Now, so they fall on the day the tests
 * run. GetGzb must give each barcode one daily number and take tcmc from the individual row's dh
 * column; uploadC14 must write the findings once and return messages for a repeat or an unknown
 * barcode.
 */
using System;
using EAS.Services;
using RENRABEX.BLL;
using Xunit;

namespace RENRABEX.Tests
{
    [Collection("db")]
    public class C14Tests
    {
        readonly IC14 c14 = ServiceContainer.GetService<IC14>();

        public C14Tests()
        {
            Db.Run("delete from sys_identity", "delete from t_ttgzb", "delete from t_grgzb", "delete from t_tempdjxm",
                   "delete from t_tjjg", "delete from t_tjjd",
                   "insert into t_ttgzb(tm,xm,xb,nl,csrq,hyh,tel) values (1030000001,'张三',0,40,'1986-01-02',30000001,'13800000000')",
                   "insert into t_grgzb(tm,xm,xb,nl,csrq,hyh,dh) values (30000002,'李四',1,30,'1996-01-02',30000002,'010-1'),(10000003,'王五',1,33,'1993-01-02',10000003,'010-3')",
                   "insert into t_tempdjxm(tm,zhbm,ztz,dytmsl,djrq) values (1030000001,29,0,0,'" + DateTime.Now + "')",
                   "insert into t_tempdjxm(tm,zhbm,ztz,dytmsl,djrq) values (30000002,29,0,0,'" + DateTime.Now + "')");
        }

        [Fact]
        public void GetGzb_draws_the_daily_number_once()
        {
            var g = c14.GetGzb("1030000001");
            Assert.Equal("张三", g.xm);
            Assert.Equal(1, g.tczl);
            // A repeated call keeps 1 rather than drawing again; the next barcode then gets 2, and
            // an unknown barcode gives null.
            Assert.Equal(1, c14.GetGzb("1030000001").tczl);
            var p = c14.GetGzb("30000002");
            Assert.Equal("010-1", p.tcmc);
            Assert.Equal(2, p.tczl);
            Assert.Null(c14.GetGzb("1039999999"));
            // an individual barcode of branch 1 also starts with "1"
            Assert.Equal("010-3", c14.GetGzb("10000003").tcmc);
        }

        [Fact]
        public void UploadC14_stores_the_result_once()
        {
            var r = c14.uploadC14(1030000001, DateTime.Today, "张三", "阳性", "doc");
            Assert.Null(r.Message);
            // One upload writes both the summary in t_tjjd under department 74 and the item result
            // in t_tjjg under item 5866.
            Assert.Equal("幽门螺杆菌检测（呼气试验）阳性", Db.Scalar("select zdjg from t_tjjd where tm=1030000001 and ksbm=74"));
            Assert.Equal("阳性", Db.Scalar("select jg from t_tjjg where tm=1030000001 and xmbm=5866"));
            Assert.Equal("数据已经审核！", c14.uploadC14(1030000001, DateTime.Today, "张三", "阴性", "doc").Message);
            Assert.Equal("没有找到C14登记信息", c14.uploadC14(1039999999, DateTime.Today, "", "阴性", "").Message);
        }
    }
}
