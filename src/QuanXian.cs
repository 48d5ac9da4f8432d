/*
 * Reads and writes assembly and module registrations, menu entries, the menus a user can reach
 * through roles, and each operator's department entry rights, returning entities, JSON strings or
 * OperationResult objects. Every method opens its own DbEntities context in a using block and
 * disposes it before returning, so no state carries over between calls. New ids come from
 * BasicBll().GetMax on the entity's table name, and an id of 0 on an incoming entity means insert
 * rather than update. The write methods catch exceptions and report them as State 0 with the
 * exception message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EAS.Services;
using EAS.Data.Linq;
using RENRABEX.Entities;
using RENRABEX.BLL;
using RENRABEX.Data;
using Newtonsoft.Json;
using System.Data;


namespace RENRABEX.BLL
{
    [ServiceObject("权限相关业务")]
    [ServiceBind(typeof(IQuanXian))]
    public class QuanXian : IQuanXian
    {
        public List<SYS_ASS> getAssList()
        {
            using (DbEntities db=new DbEntities())
            {
                // ToList runs the query while the context is still open, so the caller gets loaded
                // objects rather than a deferred query over a disposed context.
                return db.SYS_ASSs.ToList();
            }
        }

        /// <summary>
        /// Saves one assembly and its module list together, so either all rows are written or, on
        /// any exception, the commit is never reached.
        /// </summary>
        public OperationResult addASS(SYS_ASS ass)
        {
            using (DbEntities db=new DbEntities())
            {
                using (var trans = db.CreateTransaction())
                {
                    OperationResult re = new OperationResult();
                    try
                    {
                        // An id of 0 marks a new assembly, which is given an id before insert so
                        // that new modules below can point at it through assid.
                        if (ass.id == 0)
                        {
                            ass.id = new BasicBll().GetMax(ass.DbTableName, 1);
                            db.SYS_ASSs.Insert(ass);
                        }
                        else
                        {
                            db.SYS_ASSs.Update(ass);
                        }
                        //处理模块信息
                        foreach (modules m in ass.modules)
                        {
                            // Modules are matched by guid, not by id: an existing module takes its
                            // stored id so that Update targets the existing row. Only newly
                            // inserted modules get assid set to this assembly; updated ones keep
                            // whatever assid they arrive with.
                            if (db.moduless.Where(t => t.guid == m.guid).Any())
                            {
                                m.id = db.moduless.Where(t => t.guid == m.guid).First().id;
                                db.moduless.Update(m);
                            }
                            else
                            {
                                m.id = new BasicBll().GetMax(m.DbTableName, 1);
                                m.assid = ass.id;
                                db.moduless.Insert(m);
                            }
                        }
                        // The catch below returns without reaching Commit, so a failure on any
                        // module leaves the transaction uncommitted.
                        trans.Commit();
                    }
                    catch (Exception err)
                    {
                        re.State = 0;
                        re.Message = err.Message;
                        return re;
                    }
                    re.Message = "保存成功！";
                    re.State = 1;
                    return re;
                }
            }
        }

        public SYS_ASS getAss(string assguid)
        {
            using (DbEntities db=new DbEntities())
            {
                // Returns null when no assembly has this guid.
                return db.SYS_ASSs.FirstOrDefault(t => t.guid == assguid);
            }
        }

        /// <summary>
        /// lx selects the result shape: 0 gives mtype 0 menus, 1 gives mtype 1 menus with their
        /// module and assembly, and any other value gives every menu in the same shape as 0.
        /// </summary>
        public string getMunelist(byte lx)
        {
            using (DbEntities db=new DbEntities())
            {
                //类型：0分组 1功能
                if (lx == 0)
                {
                    var re = from p in db.SYS_MENUs
                             where p.mtype == lx
                             select new 
                             {
                                 id = p.id,
                                 cdname = p.menuname,
                                 pid=p.pid,
                                 px=p.px
                             };
                    return JsonConvert.SerializeObject(re.ToList());
                }
                else if(1 == lx)
                {
                    // Inner joins: a function menu whose module or whose module's assembly is
                    // missing is left out of the result.
                    var re = from t in db.SYS_MENUs
                             join p in db.moduless on t.modulesid equals p.id
                             join a in db.SYS_ASSs on p.assid equals a.id
                             where t.mtype == 1
                             select new
                             {
                                 // opentype 0 maps to the first label and every other value maps
                                 // to the second.
                                 mid=t.id,mname=t.menuname,mkid=p.guid,mkname=p.typename,
                                 pid=t.pid
                                 ,opentype=(t.opentype==0?"窗口":"对话框")
                                 ,assid=a.guid,assname=a.assname
                                 ,px = t.px
                             };
                    return JsonConvert.SerializeObject(re.ToList());
                }
                else
                {
                    var re = from p in db.SYS_MENUs
                             select new
                             {
                                 id = p.id,
                                 cdname = p.menuname,
                                 pid = p.pid,
                                 px = p.px
                             };
                    return JsonConvert.SerializeObject(re.ToList());
                }

            }
        }

        //获取程序集及对应模块列表
        //界面提供程序集列表和名称列表
        public string getAssModuleList()
        {
            using (DbEntities db=new DbEntities())
            {
                // Inner join, so an assembly with no modules yields no rows, and an assembly with
                // three modules yields three rows that repeat its guid and name; id is the
                // assembly's numeric id and mid the module's.
                var re = from t in db.SYS_ASSs
                         join p in db.moduless on t.id equals p.assid
                         select new
                         {
                             assid=t.guid,assname=t.assname,mkid=p.guid,id=t.id,
                             mkname=p.typename,mklm=p.FullName,mid=p.id
                         };
                return JsonConvert.SerializeObject(re.ToList());
            }
        }

        public OperationResult setMenu(SYS_MENU sm)
        {
            using (DbEntities db=new DbEntities())
            {
                OperationResult re = new OperationResult();
                try
                {
                    // No transaction is used here because only a single row is written.
                    if (sm.id == 0)
                    {
                        sm.id = new BasicBll().GetMax(sm.DbTableName, 1);
                        db.SYS_MENUs.Insert(sm);
                    }
                    else
                    {
                        // Checked only on update, since a newly inserted menu cannot yet have
                        // children. A menu that other menus name as pid cannot become mtype 1.
                        if (sm.mtype == 1 && db.SYS_MENUs.Where(t => t.pid == sm.id).Count() > 0)
                        {
                            re.Message = "当前菜单有下级菜单不能修改为功能!";
                            re.State = 0;
                            return re;
                        }
                        db.SYS_MENUs.Update(sm);
                    }
                }
                catch (Exception err)
                {
                    re.State = 0;
                    re.Message = err.Message;
                    return re;
                }
                re.Message = "操作成功！";
                re.State = 1;
                // Tag carries the saved menu as JSON, including an id that was just assigned on
                // insert.
                re.Tag = JsonConvert.SerializeObject(sm);
                return re;
            }
        }

        public OperationResult deleteMune(int mid)
        {
            OperationResult re = new OperationResult();
            using (DbEntities db=new DbEntities())
            {
                // Deletion is refused while any menu still names mid as its pid, so children must
                // be removed first.
                if (db.SYS_MENUs.Where(t => t.pid == mid).Count() > 0)
                {
                    re.State = 0;
                    re.Message = "你选择的菜单有下级菜单不能删除!";
                }
                else
                {
                    try
                    {
                        // If mid matches no row, no exception arises here and the method still
                        // reports success.
                        db.SYS_MENUs.Delete(t => t.id == mid);
                    }
                    catch (Exception err)
                    {
                        re.State = 0;
                        re.Message = err.Message;
                        return re;
                    }
                    re.State = 1;
                    re.Message = "删除成功!";
                }
            }
            return re;
        }

        public SYS_MENU getMenu(int mid)
        {
            using (DbEntities db=new DbEntities())
            {
                // Returns null when no menu has this id.
                return db.SYS_MENUs.FirstOrDefault(t => t.id == mid);
            }
        }

        /// <summary>
        /// Collects the menus granted to operator p through every role it holds, one row per menu,
        /// as JSON; returns null when p has no role-menu links at all.
        /// </summary>
        public string getUserMenu(string p)
        {
            using (DbEntities db=new DbEntities())
            {
                var query = from t in db.t_czygls
                            join r in db.czyroles on t.czym equals r.czyid
                            join r1 in db.RoleCDs on r.roleid equals r1.roleid
                            where t.czym == p
                            select new { r = r1 };

                // Any runs the joined query once for the empty check and ToList below runs it
                // again to load the rows.
                if (!query.Any()) return null;
                DataTable dt = new DataTable();
                dt.Columns.Add("cdname", typeof(string));
                dt.Columns.Add("cdlx", typeof(byte));
                dt.Columns.Add("dkfs", typeof(byte));
                dt.Columns.Add("px", typeof(int));
                dt.Columns.Add("pid", typeof(int));
                dt.Columns.Add("dll", typeof(string));
                dt.Columns.Add("fullname", typeof(string));
                dt.Columns.Add("assid", typeof(int));
                dt.Columns.Add("cdid", typeof(int));
                foreach (var m in query.ToList())
                {
                    // A menu granted through several roles appears once per role in the join; for
                    // example menu 12 reached through roles 3 and 5 gives two rows, and the second
                    // finds cdid=12 already present and is skipped.
                    if (dt.Select("cdid=" + m.r.menu.id.ToString()).Count() > 0) continue;
                    DataRow dr = dt.NewRow();
                    dr["cdname"] = m.r.menu.menuname;
                    dr["cdlx"] = m.r.menu.mtype;
                    dr["dkfs"] = m.r.menu.opentype;
                    dr["px"] = m.r.menu.px;
                    dr["pid"] = m.r.menu.pid;
                    // Only mtype 1 menus go through module and assembly, so rows for other types
                    // leave assid, dll and fullname empty.
                    if (m.r.menu.mtype == 1)
                    {
                        dr["assid"] = m.r.menu.module.assid;
                        dr["dll"] = m.r.menu.module.sys_ass.dllname;
                        dr["fullname"] = m.r.menu.module.FullName;
                    }
                    dr["cdid"] = m.r.menu.id;
                    dt.Rows.Add(dr);
                }
                // Json.NET writes the DataTable as an array of objects keyed by column name.
                return JsonConvert.SerializeObject(dt);
            }
        }

        public string getczylist(string fdid)
        {
            using (DbEntities db=new DbEntities())
            {
                // Keeps operators whose own zhuxiao is 0 and whose linked t_ygzd record also has
                // zhuxiao 0, then replaces ssks with the ksmc of the matching keshi; inner joins
                // drop operators lacking either match.
                var query = from t in db.t_czygls
                            where t.zhuxiao == 0
                            join p in db.t_ygzds on t.ygbm equals p.bm
                            select new
                            {
                                czy = t.czym,
                                rname = p.xm,
                                ssks = p.ssks,
                                fddm = p.yydm,
                                zhuxiao = p.zhuxiao
                            } into t
                            where t.zhuxiao == 0
                            join p in db.keshis on t.ssks equals p.ksbm
                            select new
                            {
                                czy = t.czy,
                                rname = t.rname,
                                ssks = p.ksmc,
                                fddm = t.fddm
                            };
                if (!string.IsNullOrEmpty(fdid))
                {
                    int ifd = 0;
                    // A non-numeric fdid such as "abc" fails TryParse and leaves ifd at 0, so the
                    // filter becomes fddm == 0 rather than being skipped.
                    int.TryParse(fdid, out ifd);
                    query = query.Where(t => t.fddm == ifd);
                }
                return JsonConvert.SerializeObject(query.ToList());
            }
        }

        public string getlrqx(string czy)
        {
            using (DbEntities db=new DbEntities())
            {
                // Lists the departments operator czy holds entry rights for, including departments
                // whose zhuxiao is not 0, which are labelled with the second text.
                var query = from t in db.t_czylrqxs
                            where t.czy == czy
                            join p in db.keshis on t.ksbm equals p.ksbm
                            select new { ksbm = p.ksbm, ksmc = p.ksmc, zxbz = (p.zhuxiao == 0 ? "未注销" : "已注销") };
                return JsonConvert.SerializeObject(query.ToList());
            }
        }

        /// <summary>
        /// Replaces the operator's whole set of department rights: all existing rows for _czy are
        /// deleted and one row per entry in ksbms is inserted, so an empty list clears every right
        /// and duplicate entries insert duplicate rows.
        /// </summary>
        public OperationResult setuserksqx(string _czy, List<int> ksbms)
        {
            OperationResult re = new OperationResult();
            using (DbEntities db=new DbEntities())
            {
                var trans = db.CreateTransaction();
                try
                {
                    db.t_czylrqxs.Delete(t => t.czy == _czy);
                    ksbms.ForEach(ksbm =>
                        {
                            t_czylrqx p = new t_czylrqx();
                            p.czy = _czy;
                            // In an unchecked context a value outside the short range wraps, for
                            // example 40000 becomes -25536.
                            p.ksbm = (short)ksbm;
                            db.t_czylrqxs.Insert(p);
                        });
                    trans.Commit();
                }
                catch (Exception err)
                {
                    // Undoes the delete and any inserts already made, so the operator keeps the
                    // earlier rights when an insert fails.
                    trans.Rollback();
                    re.State = 0;
                    re.Message = err.Message;
                    return re;
                }
                re.Message = "操作完成！";
                re.State = 1;
                return re;
            }
        }
    }
}
