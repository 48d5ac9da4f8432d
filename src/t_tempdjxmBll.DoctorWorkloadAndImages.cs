/*
 * Reports workload for the departments linked to one operator, and loads report records together
 * with their image files for one number. rygzl turns a time range into day strings, counts
 * distinct tm values per department name and zdys, and returns the counts as JSON. getCCBG reads
 * CCBG rows and attaches the bytes of each image file that exists. Each method opens and disposes
 * its own DbEntities context.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using RENRABEX.Entities;
using RENRABEX.BLL;
using EAS.Services;
using Newtonsoft.Json;
using System.Collections.Generic;



namespace RENRABEX.BLL
{    
	/// <summary>
	/// 查体项目表
	/// </summary>
    public partial class t_tempdjxmBll : It_tempdjxm
    {
        public string rygzl(DateTime startTime, DateTime endTime, string czym)
        {
            using (DbEntities db = new DbEntities())
            {

                // Builds one yyyy-MM-dd string per day, from startTime up to but not including
                // endTime; a midnight start with an end exactly two days later gives two strings,
                // and startTime >= endTime gives none, which serializes as an empty array.
                List<string> dates = new List<string>();
                while (startTime < endTime)
                {
                    dates.Add(startTime.ToString("yyyy-MM-dd"));
                    startTime = startTime.AddDays(1);
                }
                var kss = db.t_czylrqxs.Where(p => p.czy.Equals(czym)).Select(p => p.ksbm.ToString()).ToList();
                // djsj is compared as text, so only rows stored in exactly this format match; the
                // first grouping drops repeated tm, zdys and ksbm triples, so wcrs counts distinct
                // tm values.
                var data = db.t_tjjds.Where(t=>dates.Contains(t.djsj)&&kss.Contains(t.ksbm.ToString())).Select(t => new 
                {
                    tm = t.tm,
                    zdys = t.zdys,
                    ksbm = t.ksbm
                }).GroupBy(t => new
                {
                    tm = t.tm,
                    zdys = t.zdys,
                    ksbm = t.ksbm
                }).Select(t => new
                {
                    tm = t.Key.tm,
                    zdys = t.Key.zdys,
                    ksbm = t.Key.ksbm
                }).Join(db.t_kss, p => p.ksbm, p => p.ksbm, (t, p) => new 
                {
                    tm = t.tm,
                    ksmc = p.ksmc,
                    zdys = t.zdys
                }).GroupBy(t => new
                {
                    ksmc = t.ksmc,
                    zdys = t.zdys
                }).Select(t => new
                {
                    ksmc = t.Key.ksmc,
                    zdys = t.Key.zdys,
                    wcrs = t.Count()
                });

                // Serializing runs the deferred query, so it has to happen here, before the
                // context is disposed.
                return Newtonsoft.Json.JsonConvert.SerializeObject(data);
            }
        }

        public List<t_ccbg> getCCBG(int ksbm, string strBm)
        {
            List<t_ccbg> bgs = new List<t_ccbg>();

            int tmh = 0;
            // A strBm that is not a number leaves tmh at 0, so rows with tmh 0 are returned.
            int.TryParse(strBm, out tmh);
            List<t_ccbg> ccbgs;

            using (DbEntities db = new DbEntities())
            {
                ccbgs = db.CCBG.Where(t => t.tmh == tmh).ToList();
                // A ksbm of 0 means no department filter; any other value filters the loaded rows
                // in memory.
                if (ksbm != 0)
                {
                    ccbgs = ccbgs.Where(t => t.ksbm == ksbm).ToList();
                }
                

                ccbgs.ForEach(t =>
                {
                    t_ccbg bg = new t_ccbg();
                    bg.tmh = t.tmh;
                    bg.ksbm = t.ksbm;
                    bg.image_path = t.image_path;

                    // When the file is missing, image is not set, but the record is still added.
                    if (File.Exists(t.image_path))
                    {
                        FileStream fm = new FileStream(bg.image_path, FileMode.Open);
                        bg.image = new byte[fm.Length];
                        fm.Read(bg.image, 0, bg.image.Length);
                        fm.Close();
                    }
                    bgs.Add(bg);
                });
            }
            return bgs;
        }
           
    }
}
