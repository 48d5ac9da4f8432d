/*
 * Tests the operator account, staff, rights and role services against seeded tables. Two classes
 * share the "db" collection, so xUnit runs them one at a time, and each class's constructor
 * empties and reseeds its tables before every fact. OperatorTests covers login, account upkeep and
 * the staff dictionary. RightsTests covers assemblies and their modules, the menu tree, per-user
 * menus, department entry rights, navigation properties used inside LINQ queries, and the
 * role-to-menu and operator-to-role links.
 */
using System.Linq;
using EAS.Services;
using Newtonsoft.Json.Linq;
using RENRABEX.BLL;
using RENRABEX.Entities;
using Xunit;

namespace RENRABEX.Tests
{
    /// <summary>
    /// Seeds staff 1 on branch 3 and staff 2 on branch 4, both active, plus staff 3, which is
    /// cancelled. Operators zs and ls link to staff 1 and 2, and cancelled zx links to staff 3.
    /// </summary>
    [Collection("db")]
    public class OperatorTests
    {
        readonly It_czygl czygl = ServiceContainer.GetService<It_czygl>();
        readonly It_ygzd ygzd = ServiceContainer.GetService<It_ygzd>();

        public OperatorTests()
        {
            Db.Run("delete from FenDian", "delete from t_ygzd", "delete from t_czygl", "delete from t_ks",
                   "insert into FenDian(fddm) values (3),(4)",
                   "insert into t_ygzd(bm,zjm,zhuxiao,xm,ssks,yydm) values (1,'ZS',0,'张三',10,3),(2,'LS',0,'李四',11,4),(3,'ZSX',1,'赵四',10,3)",
                   "insert into t_czygl(czym,czymm,zhuxiao,ygbm) values ('zs','123',0,1),('ls','456',0,2),('zx','1',1,3)");
        }

        [Fact]
        public void Login_needs_the_password_an_active_account_and_its_branch()
        {
            // A login needs the right password, an account not cancelled, and a linked staff
            // member whose yydm matches the branch. Any mismatch gives null.
            Assert.Equal("zs", czygl.Login("zs", "123", 3).czym);
            Assert.Null(czygl.Login("zs", "000", 3));
            Assert.Null(czygl.Login("zs", "123", 4));
            Assert.Null(czygl.Login("zx", "1", 3));
            // Login2 applies the same account and branch checks without a password.
            Assert.Equal("ls", czygl.Login2("ls", 4).czym);
            Assert.Null(czygl.Login2("ls", 3));
            Assert.Null(czygl.Login2("zx", 3));
        }

        [Fact]
        public void Operators_are_listed_added_and_their_passwords_and_images_changed()
        {
            // The list includes the cancelled account, so all three are counted.
            Assert.Equal(3, czygl.GetList().Count);
            Assert.Equal("zs", czygl.GetczyglBybm(1).Single().czym);
            // A name that is already taken is refused with state 2.
            var dup = czygl.Insert(new t_czygl { czym = "zs", czymm = "x", ygbm = 2 });
            Assert.Equal(2, dup.State);
            Assert.Equal("账号已存在", dup.Message);
            Assert.Equal(1, czygl.Insert(new t_czygl { czym = "ww", czymm = "9", ygbm = 2 }).State);
            Assert.Equal(4, czygl.GetList().Count);

            // Here a wrong old password returns 1 and leaves the password alone. A correct one
            // returns 2 and stores the new password.
            Assert.Equal(1, czygl.UpdatePass("zs", "bad", "new").State);
            Assert.Equal("123", Db.Scalar("select czymm from t_czygl where czym='zs'"));
            Assert.Equal(2, czygl.UpdatePass("zs", "123", "new").State);
            Assert.Equal("new", Db.Scalar("select czymm from t_czygl where czym='zs'"));

            // A first argument of 2 returns 0. With 1 the password is written and 2 is returned.
            Assert.Equal(0, czygl.SuperUpdatePass(2, "p", "zs").State);
            Assert.Equal(2, czygl.SuperUpdatePass(1, "p", "zs").State);
            Assert.Equal(2, czygl.SuperUpdatePass2(1, "q", "zs", new byte[] { 1, 2 }).State);
            // An empty password here keeps the "q" written by SuperUpdatePass2 and stores only the
            // second image.
            Assert.Equal(2, czygl.SuperUpdateImage1(1, "", "zs", new byte[] { 3 }).State);
            var zs = czygl.GetczyglBybm(1).Single();
            Assert.Equal("q", zs.czymm);
            Assert.Equal(new byte[] { 1, 2 }, zs.image);
            Assert.Equal(new byte[] { 3 }, zs.image1);
            // yonggong reaches the linked staff row.
            Assert.Equal("张三", zs.yonggong.xm);
        }

        [Fact]
        public void Staff_are_found_added_and_changed()
        {
            // GetList returns only staff 1. GetListByZX also returns staff 3, the cancelled one
            // with code ZSX.
            Assert.Equal(new short[] { 1 }, ygzd.GetList("ZS").Select(t => t.bm));
            Assert.Equal(2, ygzd.GetListByZX("ZS").Count);
            Assert.Equal("张三", ygzd.GetygmodelByCzym("zs").Single().xm);
            Assert.Null(ygzd.GetygmodelByCzym("nobody"));
            // Branch 3 has staff 1 and the cancelled staff 3, yet only staff 1 comes back. A
            // branch with no staff gives null.
            Assert.Equal(new short[] { 1 }, ygzd.GetListByFddm(3).Select(t => t.bm));
            Assert.Null(ygzd.GetListByFddm(9));
            Assert.Equal(4, ygzd.GetList("LS").Single().fendian.fddm);

            Assert.Equal(1, ygzd.Insert(new t_ygzd { bm = 5, zjm = "WW", xm = "王五", ssks = 10, yydm = 4 }).State);
            Assert.Equal("王五", Db.Scalar("select xm from t_ygzd where bm=5"));
            // On success Tag holds the saved staff row as JSON. An unknown bm returns state 0.
            var r = ygzd.Update(new t_ygzd { bm = 1, zjm = "ZS", xm = "张三丰", ssks = 10, yydm = 3 });
            Assert.Equal(1, r.State);
            Assert.Equal("张三丰", JObject.Parse(r.Tag)["xm"]);
            Assert.Equal("张三丰", Db.Scalar("select xm from t_ygzd where bm=1"));
            Assert.Equal(0, ygzd.Update(new t_ygzd { bm = 9, xm = "无" }).State);
        }
    }

    /// <summary>
    /// Seeds an assembly with one module, a menu tree, two roles held by zs, and entry rights for
    /// zs on department 10. sys_identity starts at 10 for the assembly, module and menu tables, so
    /// the next id handed out for each is 11.
    /// </summary>
    [Collection("db")]
    public class RightsTests
    {
        readonly IQuanXian qx = ServiceContainer.GetService<IQuanXian>();
        readonly IRole role = ServiceContainer.GetService<IRole>();
        readonly IRoleCD rolecd = ServiceContainer.GetService<IRoleCD>();
        readonly Iczyrole czyrole = ServiceContainer.GetService<Iczyrole>();

        public RightsTests()
        {
            // Menu 1 is a top-level group and menu 2 a function under it, linked to module 1. Menu
            // 3 is an empty group. Role 1 holds menus 1 and 2, and role 52 holds menu 2.
            // Department 11 is cancelled.
            Db.Run("delete from sys_identity", "delete from SYS_ASS", "delete from modules", "delete from SYS_MENU",
                   "delete from Role", "delete from czyrole", "delete from RoleCD", "delete from t_czygl", "delete from t_ygzd",
                   "delete from t_ks", "delete from t_czylrqx",
                   "insert into sys_identity(tablename,maxid) values ('dbo.SYS_ASS',10),('dbo.modules',10),('dbo.SYS_MENU',10)",
                   "insert into SYS_ASS(id,guid,assname,dllname) values (1,'A1','前台','qt.dll')",
                   "insert into modules(id,guid,assid,typename,FullName) values (1,'M1',1,'登记','QT.DJ')",
                   "insert into SYS_MENU(id,menuname,mtype,opentype,pid,px,modulesid) values (1,'前台',0,0,0,1,0),(2,'登记',1,1,1,2,1),(3,'空组',0,0,0,3,0)",
                   "insert into Role(id,RoleNmae,tczl) values (1,'销售员',5),(52,'总检',1)",
                   "insert into czyrole(czyid,roleid) values ('zs',1),('zs',52)",
                   "insert into RoleCD(roleid,menuid) values (1,1),(1,2),(52,2)",
                   "insert into t_ygzd(bm,zjm,zhuxiao,xm,ssks,yydm) values (1,'ZS',0,'张三',10,3),(2,'LS',0,'李四',11,4)",
                   "insert into t_czygl(czym,czymm,zhuxiao,ygbm) values ('zs','1',0,1),('ls','1',0,2)",
                   "insert into t_ks(ksbm,zhuxiao,ksmc) values (10,0,'内科'),(11,1,'化验')",
                   "insert into t_czylrqx(czy,ksbm) values ('zs',10)");
        }

        [Fact]
        public void Assemblies_and_their_modules_are_saved_by_guid()
        {
            Assert.Equal("前台", qx.getAssList().Single().assname);
            Assert.Equal("QT.DJ", qx.getAss("A1").modules.Single().FullName);
            var ass = new SYS_ASS { guid = "A2", assname = "总检", dllname = "zj.dll" };
            ass.modules = new System.Collections.Generic.List<modules> {
                new modules { guid = "M1", assid = 1, typename = "登记", FullName = "QT.DJ2" },
                new modules { guid = "M2", typename = "总检", FullName = "ZJ.ZJ" } };
            // The new assembly takes id 11. Module M1 already exists by guid, so it is updated in
            // place and keeps id 1. The new module M2 gets id 11 and the new assembly's id as
            // assid.
            Assert.Equal(1, qx.addASS(ass).State);
            Assert.Equal(11, qx.getAss("A2").id);
            Assert.Equal("QT.DJ2", Db.Scalar("select FullName from modules where id=1"));
            Assert.Equal(11, Db.Scalar("select assid from modules where guid='M2'"));
            Assert.Equal(11, Db.Scalar("select id from modules where guid='M2'"));
            // mkid carries the module guid and mklm its full name.
            var list = JArray.Parse(qx.getAssModuleList());
            Assert.Equal(2, list.Count);
            Assert.Equal("ZJ.ZJ", (string)list.Single(t => (string)t["mkid"] == "M2")["mklm"]);
        }

        [Fact]
        public void Menus_are_listed_set_and_deleted_but_not_under_children()
        {
            // 0 lists the two groups, 1 lists the single function and 2 lists all three menus. For
            // the function, opentype 1 is shown as text and assid as the assembly's guid.
            Assert.Equal(2, JArray.Parse(qx.getMunelist(0)).Count);
            var fun = JArray.Parse(qx.getMunelist(1)).Single();
            Assert.Equal("对话框", (string)fun["opentype"]);
            Assert.Equal("A1", (string)fun["assid"]);
            Assert.Equal(3, JArray.Parse(qx.getMunelist(2)).Count);
            Assert.Equal("QT.DJ", qx.getMenu(2).module.FullName);

            var r = qx.setMenu(new SYS_MENU { menuname = "收费", mtype = 0, pid = 0, px = 4 });
            Assert.Equal(1, r.State);
            // A menu without an id is inserted, taking id 11 from sys_identity.
            Assert.Equal(11, (int)JObject.Parse(r.Tag)["id"]);
            // Menu 1 has child 2, so changing its type is refused. The childless group 3 can be
            // renamed.
            Assert.Equal(0, qx.setMenu(new SYS_MENU { id = 1, menuname = "前台", mtype = 1 }).State);
            Assert.Equal(1, qx.setMenu(new SYS_MENU { id = 3, menuname = "改名", mtype = 0 }).State);
            Assert.Equal("改名", qx.getMenu(3).menuname);

            // Menu 1 still has a child and cannot be deleted. The function 2 can.
            Assert.Equal(0, qx.deleteMune(1).State);
            Assert.Equal(1, qx.deleteMune(2).State);
            Assert.Null(qx.getMenu(2));
        }

        [Fact]
        public void User_menus_come_once_from_all_roles()
        {
            // Role 1 brings menus 1 and 2 and role 52 brings menu 2 again, yet menu 2 is listed
            // once.
            var menus = JArray.Parse(qx.getUserMenu("zs"));
            Assert.Equal(2, menus.Count);
            var fun = menus.Single(t => (int)t["cdid"] == 2);
            Assert.Equal("qt.dll", (string)fun["dll"]);
            Assert.Equal("QT.DJ", (string)fun["fullname"]);
            // The group menu has no module, so its dll is a JSON null. An operator with no roles
            // gets null.
            Assert.Equal(JTokenType.Null, menus.Single(t => (int)t["cdid"] == 1)["dll"].Type);
            Assert.Null(qx.getUserMenu("ls"));
        }

        [Fact]
        public void Operators_and_their_entry_rights()
        {
            var czys = JArray.Parse(qx.getczylist(""));
            Assert.Equal(2, czys.Count);
            // A branch value filters the list. ssks shows the department name and rname the staff
            // name. An unknown branch gives an empty array, not null.
            var zs = JArray.Parse(qx.getczylist("3")).Single();
            Assert.Equal("内科", (string)zs["ssks"]);
            Assert.Equal("张三", (string)zs["rname"]);
            Assert.Empty(JArray.Parse(qx.getczylist("9")));

            Assert.Equal("未注销", (string)JArray.Parse(qx.getlrqx("zs")).Single()["zxbz"]);
            // The rights of zs are replaced by department 11 alone. That department's zhuxiao of 1
            // is shown as its text.
            Assert.Equal(1, qx.setuserksqx("zs", new System.Collections.Generic.List<int> { 11 }).State);
            var lrqx = JArray.Parse(qx.getlrqx("zs")).Single();
            Assert.Equal(11, (int)lrqx["ksbm"]);
            Assert.Equal("已注销", (string)lrqx["zxbz"]);
        }

        [Fact]
        public void Navigations_work_inside_queries()
        {
            // Each query filters through navigation properties inside the query itself, so these
            // would fail if the navigations could not be translated.
            using (var db = new DbEntities())
            {
                Assert.Equal("zs", db.t_czygls.Single(t => t.yonggong.xm == "张三").czym);
                Assert.Equal(new[] { 2, 2 }, db.RoleCDs.Where(t => t.menu.menuname == "登记").Select(t => t.menuid));
                Assert.Equal(2, db.SYS_MENUs.Single(t => t.module.sys_ass.dllname == "qt.dll").id);
                Assert.Equal("A1", db.SYS_ASSs.Single(t => t.modules.Any(m => m.guid == "M1")).guid);
            }
        }

        [Fact]
        public void Roles_their_menus_and_operators()
        {
            Assert.Equal("销售员", role.GetRoles("销").Single().RoleNmae);
            var r = new Role { RoleNmae = "前台", tczl = 3 };
            // Insert sets the new id on the passed Role, which Update then uses. An unknown id
            // returns 0.
            Assert.Equal(1, role.Insert(r).State);
            Assert.Equal(3, role.GetRoles("").Count);
            Assert.Equal(1, role.Update(new Role { id = r.id, RoleNmae = "前台2", tczl = 3 }).State);
            Assert.Single(role.GetRoles("前台2"));
            Assert.Equal(0, role.Update(new Role { id = 999, RoleNmae = "无" }).State);

            Assert.Equal(2, rolecd.GetListByRoleID("1").Count);
            Assert.Equal("登记", rolecd.GetListByRoleID("52").Single().menu.menuname);
            // Save replaces role 1's menus with the list given, so afterwards only menu 3 remains.
            Assert.Equal(1, rolecd.Save(new System.Collections.Generic.List<RoleCD> { new RoleCD { roleid = 1, menuid = 3 } }, 1).State);
            Assert.Equal(3, rolecd.GetListByRoleID("1").Single().menuid);

            Assert.Equal(2, czyrole.GetListByCzyID("zs").Count);
            // zs holds roles 1 and 52, and role 52 is the one returned. zbCzyQxYz is true while zs
            // holds role 52 and false once Save leaves only role 1.
            Assert.Equal(52, czyrole.GetRoleByczyid("zs").id);
            Assert.True(czyrole.zbCzyQxYz("zs"));
            Assert.Equal(1, czyrole.Save(new System.Collections.Generic.List<czyrole> { new czyrole { czyid = "zs", roleid = 1 } }, "zs").State);
            Assert.False(czyrole.zbCzyQxYz("zs"));
            Assert.Equal("销售员", czyrole.GetRoleByczyid("zs").RoleNmae);
            // A list with the same pair twice reports state 2 and leaves zs with a single role
            // row.
            Assert.Equal(2, czyrole.Save(new System.Collections.Generic.List<czyrole> { new czyrole { czyid = "zs", roleid = 52 }, new czyrole { czyid = "zs", roleid = 52 } }, "zs").State);
            Assert.Single(czyrole.GetListByCzyID("zs"));
        }
    }
}
