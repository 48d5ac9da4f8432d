/*
 * Reads and updates t_ttgzbs records, filtered by htfzbm or tm. Each method opens and disposes its
 * own DbEntities, so no state is shared between calls. The read methods return either JSON of an
 * anonymous projection or the entities themselves, and Updatefz writes two lists inside one
 * transaction.
 */
using System.Collections.Generic;
using System.Linq;
using EAS.Data.Access;
using EAS.Data.Linq;
using Newtonsoft.Json;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL {

    public partial class t_ttgzbBll : It_ttgzb {
        public string GetList2(int htfzbm) {
            using (var db = new DbEntities()) {
                // Several JSON keys differ from the entity names: xb comes from sex2, hyzk from
                // hyzk2 and tjzt from tmztz2, while the raw hyzk value is kept as hyzk1.
                var query = db.t_ttgzbs.Where(d => d.htfzbm == htfzbm).Select(d => new {
                    d.tm,
                    d.hyh,
                    d.xm,
                    xb = d.sex2,
                    d.nl,
                    hyzk = d.hyzk2,
                    d.ygh,
                    d.ssbm,
                    d.sfzh,
                    tjzt = d.tmztz2,
                    d.tmztz,
                    d.csrq,
                    d.tel,
                    d.beizhu,
                    hyzk1 = d.hyzk,
                });
                // ToList runs the query before db is disposed; no matching rows serializes as
                // "[]".
                return JsonConvert.SerializeObject(query.ToList());
            }
        }

        /// <summary>
        /// Items in al are updated first, then items in al1, all in the same transaction.
        /// </summary>
        public OperationResult Updatefz(List<t_ttgzb> al, List<t_ttgzb> al1) {
            var oper = new OperationResult();
            using (var db = new DbEntities()) {
                using (var tran = db.DataAccessor.CreateTransaction()) {
                    try {
                        foreach (var item in al) {
                            db.t_ttgzbs.Update(item);
                        }
                        foreach (var item in al1) {
                            db.t_ttgzbs.Update(item);
                        }
                        // Commit is reached only after every update succeeds, so an exception
                        // skips it, including one from a null list.
                        tran.Commit();
                        oper.State = OperationState.Success;
                        oper.Message = "调整完成！";
                    } catch (System.Exception) {
                        oper.State = OperationState.Error;
                        oper.Message = "调整失败！请联系管理员。";
                    }
                }
            }
            return oper;
        }

        public t_ttgzb GetModelBytm(int tm) {
            using (var db = new DbEntities()) {
                var query = db.t_ttgzbs.Where(t => t.tm == tm);
                // Any and ToList each query the database; all matches are loaded and the first is
                // returned, or null when there are none.
                if (query.Any()) {
                    return query.ToList()[0];
                }
                return null;
            }
        }
        public List<t_ttgzb> GetModelListBytm(int tm) {
            using (var db = new DbEntities()) {
                var query = db.t_ttgzbs.Where(t => t.tm == tm);
                // Returns null rather than an empty list when nothing matches, so callers must
                // check for null.
                if (query.Any()) {
                    return query.ToList();
                }
                return null;
            }
        }
        public string GetTtgzbListByTm(int tm) {
            using (var db = new DbEntities()) {
                // Unlike GetList2, keeps xb as stored and adds tjrq, htbm, htfzbm and fddm.
                var query = db.t_ttgzbs.Where(t => t.tm == tm).Select(t => new {
                    t.tm,
                    t.hyh,
                    t.xm,
                    t.xb,
                    t.nl,
                    t.ssbm,
                    t.tjrq,
                    t.ygh,
                    t.htbm,
                    t.tel,
                    t.sfzh,
                    t.htfzbm,
                    t.fddm,
                });
                return JsonConvert.SerializeObject(query.ToList());
            }
        }
    }
}
