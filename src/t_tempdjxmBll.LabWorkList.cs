/*
 * Returns, as JSON, a department's item rows dated within a range, optionally for one tm, joined
 * with group (团检) or individual (个检) records and re-joined to that department's item rows for
 * status fields; group rows come first.
 */
using System;
using System.Data;
using System.Linq;
using EAS.Data;
using EAS.Data.Linq;
using EAS.Services;
using RENRABEX.Entities;
using EAS;
using System.Linq.Expressions;
using Newtonsoft.Json;  

namespace RENRABEX.BLL
{
    /// <summary>
    /// 查体项目表
    /// </summary>
    public partial class t_tempdjxmBll : It_tempdjxm
    {
        public string getHuaYanInfo(DateTime startTime, DateTime endTime, int ksbm, int tm)
        {
            var param = new{startTime = startTime,endTime = endTime,ksbm = ksbm,tm =tm};
          using (RENRABEX.Entities.DbEntities db = new RENRABEX.Entities.DbEntities())
          {
            // First throws if no t_kss row has this ksbm; the name is copied into every output
            // row.
            var ksmc = db.t_kss.Where(t => t.ksbm == param.ksbm).Select(t => t.ksmc).First();

            var cpInfo = db.t_tempdjxms
                        .Join(db.t_zhxms,t => t.zhbm,p => p.zhbm,(t,p) => new {t.djrq,t.ksbm,t.ztz,t.tm,t.v_ztz,p.wsbj})
                        .Where(t => t.djrq.CompareTo(param.startTime) >= 0 && t.djrq.CompareTo(param.endTime) <= 0 && t.ksbm == param.ksbm && t.ztz != 2 && t.wsbj == 0);
            // -999 means no tm filter; any other value keeps only that tm.
            if(param.tm != -999)
            {
                cpInfo = cpInfo.Where(t => t.tm == param.tm);
            }

            var tjInfo1 = cpInfo.Join(db.t_ttgzbs,t => t.tm,p => p.tm,(t,p) => new {t.tm,t.djrq,p.xm,ksmc,xb = p.sex1,p.nl,p.zjm,ksbm = param.ksbm,p.tmztz,lxdh = p.tel,tjlx ="团检",p.tjrq});
            // Each pair of rows sharing tm yields one output row, and ztz, ztz1 and bbh come from
            // this second row.
            var tjInfo2 = tjInfo1.Join(db.t_tempdjxms.Where(t => t.ksbm == param.ksbm),t => t.tm,p => p.tm,(t,p) => new {t.tm,t.djrq,t.xm,ksmc,t.xb,t.nl,t.zjm,p.ztz,ztz1 = p.v_ztz,bbh = p.lissuccess ,t.tmztz,t.lxdh,t.tjlx,t.tjrq});

            var cpInfo2 = cpInfo.Join(db.t_grgzbs,t => t.tm,p => p.tm,(t,p) => new {t.tm,ztz1 = t.v_ztz,t.djrq,p.xm,t.ztz,ksmc ,xb = p.sex1,p.nl,p.zjm,p.tmztz,lxdh = p.dh,tjlx ="个检",p.tjrq});
            // Unlike the group branch, djrq loses its milliseconds, e.g. 10:00:00.250 becomes
            // 10:00:00.000.
            var tjInfo3 = cpInfo2.Join(db.t_tempdjxms.Where(t => t.ksbm == param.ksbm),t => t.tm,p => p.tm,(t,p) => new {t.tm,djrq = t.djrq.AddMilliseconds(-t.djrq.Millisecond),t.xm,ksmc,t.xb,t.nl,t.zjm,p.ztz,ztz1 = p.v_ztz,bbh = p.lissuccess ,t.tmztz,t.lxdh,t.tjlx,t.tjrq});

            // ToArray runs both queries separately before they are concatenated in memory.
            var tjInfo = tjInfo2.ToArray().Concat(tjInfo3.ToArray());
            return JsonConvert.SerializeObject(tjInfo);
          }
        }
    }
}
