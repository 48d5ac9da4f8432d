/*
 * These queries read health-check report data, each through its own DbEntities context that is
 * opened and disposed inside the method. Most methods serialize their results to a JSON string
 * with Newtonsoft. getTjxmByTmCc chains two inner joins to collect the items for one tm value. The
 * two list methods filter t_grgzbs by tmztz and add fixed display labels. GetList instead returns
 * t_ttgzb entities directly, and no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRABEX.Entities;
using EAS.Data.Linq;
using System.Linq.Expressions;
using EAS.Services;
using Newtonsoft.Json;

namespace RENRABEX.BLL
{
    public partial class t_ttgzbBll : It_ttgzb
    {
        /// <summary>
        /// 根据条码查询体检检查的项目
        /// </summary>
        /// <returns></returns>
        public string getTjxmByTmCc(string tm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Inner join on zhbm takes zhmc from t_zhxms as mc and keeps v_ztz as tjzt. The
                // outer join on ksbm then adds ksmc. A row with no matching zhbm or ksbm is
                // dropped.
                var query = from t in db.t_tempdjxms.Join(db.t_zhxms, t => t.zhbm, p => p.zhbm, (t, p) => new
                {
                    mc=p.zhmc,
                    ksbm=t.ksbm,
                    ztz=t.ztz,
                    tjzt=t.v_ztz,
                    tjrq=t.djrq,
                    tm=t.tm,
                    zhbm=t.zhbm
                })
                join p in db.t_kss on t.ksbm equals p.ksbm
                select new
                {
                    mc=t.mc,
                    ksmc=p.ksmc,
                    ztz=t.ztz,
                    tjzt=t.tjzt,
                    tjrq=t.tjrq,
                    tm=t.tm,
                    zhbm=t.zhbm
                };
                // The string tm is converted to an int before comparing, so "1024" selects rows
                // whose tm is 1024.
                query = query.Where(t => t.tm == Convert.ToInt32(tm));
                // ToList runs the query while db is still open, before the using block disposes
                // it.
                return JsonConvert.SerializeObject(query.ToList());
            }
        }
        /// <summary>
        /// 获取个体单位打印项的lisit
        /// </summary>
        /// <returns></returns>
        public string GetGjDdyList()
        {
            using (DbEntities db = new DbEntities())
            {
                // Only rows with tmztz 6 are listed. xb 0 maps to 男 and any other value to 女, and
                // every row gets the same dw label.
                var data = from g in db.t_grgzbs.Where(g => g.tmztz == 6)
                           select new
                           {
                               tm = g.tm,
                               xm = g.xm,
                               xb = g.xb,
                               xb1 = g.xb == 0 ? "男" : "女",
                               nl = g.nl,
                               tjrq = g.tjrq,
                               dw = "个检报告",
                           };
                return JsonConvert.SerializeObject(data.ToList());
            }
        }

        /// <summary>
        /// 获取个体单位打印项的lisit
        /// </summary>
        /// <param name="yydm"></param>
        /// <returns></returns>
        public string GetGjDfxList(short yydm)
        {
            using (DbEntities db = new DbEntities())
            {
                // A row must have tmztz 5 or 10, dxtj 0, and fddm equal to yydm.
                var data = from g in db.t_grgzbs.Where(g => (g.tmztz == 5 || g.tmztz == 10) && g.dxtj == 0 && g.fddm == yydm)
                           select new
                           {
                               tm = g.tm,
                               hyh = g.hyh,
                               xm = g.xm,
                               xb = g.xb,
                               xb2 = g.xb == 0 ? "男" : "女",
                               nl = g.nl,
                               hyzk = g.hyzk,
                               hyzk2 = g.hyzk == 0 ? "未婚" : g.hyzk == 1 ? "已婚" : "未知 ",
                               tjrq = g.tjrq,
                               tmztz = g.tmztz,
                               bj = "个检报告",
                               dwmc="散客"
                           };
                return JsonConvert.SerializeObject(data.ToList());
            }
        }
        /// <summary>
        /// 根据体检号条码项目，查体体组表中信息
        /// </summary>
        /// <param name="xm"></param>
        /// <param name="zjm"></param>
        /// <param name="tmh"></param>
        /// <returns></returns>
        public string SelectDdybgByTtgzb(string xm, string zjm, int tmh)
        {
            using (DbEntities db = new DbEntities())
            {
                // xm, zjm and tm must all match exactly, and whole entity rows are serialized.
                // When nothing matches, the JSON is an empty array.
                var data = from t in db.t_ttgzbs.Where(t => t.xm == xm && t.zjm == zjm && t.tm ==tmh)
                           select t;
                return JsonConvert.SerializeObject(data.ToList());
            }
        }
        /// <summary>
        /// 获取打印医嘱List
        /// </summary>
        /// <returns></returns>
        public string GetDdyList()
        {
            return "";
        }
        /// <summary>
        /// 提高返回数据类型。更具体化
        /// </summary>
        /// <param name="htfzbm"></param>
        /// <returns></returns>
        public List<RENRABEX.Entities.t_ttgzb> GetList(int htfzbm)
        {
            using (DbEntities db = new DbEntities())
            {
                // Every t_ttgzb row with the given htfzbm is returned. ToList loads them before
                // the context is disposed.
                var data = from d in db.t_ttgzbs
                           where d.htfzbm == htfzbm
                           select d;
                return data.ToList();

            }
        }
    }
}
