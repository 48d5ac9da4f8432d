// Stand-in for the outside report platform's web-service client (namespace RENRABEX.BLL.ZalteLor:
// FuWuSoapClient and its member type HuiYuan), which no package registry serves. It keeps the
// members and reports as JSON files, and each uploaded report file, in the folder that
// appSetting "ReportPlatformFolder" names.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace RENRABEX.BLL.ZalteLor
{
    public class HuiYuan
    {
        public int id { get; set; }
        public string xm { get; set; }
        public string sjh { get; set; }
        public string sfzh { get; set; }
        public int xb { get; set; }
    }

    public class BaoGao
    {
        public int id { get; set; }
        public int huiyuan { get; set; }
        public string tcmc { get; set; }
        public DateTime tjrq { get; set; }
        public int fddm { get; set; }
        public string tm { get; set; }
        public List<string> files { get; set; } = new List<string>();
    }

    /// <summary>The platform's answer: State (non-zero success), Message, Tag.</summary>
    public class FuWuResult
    {
        public int State { get; set; }
        public string Message { get; set; }
        public string Tag { get; set; }
    }

    public class FuWuSoapClient
    {
        static readonly object sync = new object();

        static string Folder()
        {
            var dir = ConfigurationManager.AppSettings["ReportPlatformFolder"] ?? "reportplatform";
            Directory.CreateDirectory(dir);
            return dir;
        }

        static List<T> Read<T>(string name)
        {
            var path = Path.Combine(Folder(), name);
            return File.Exists(path) ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) : new List<T>();
        }

        static void Write<T>(string name, List<T> list)
        {
            File.WriteAllText(Path.Combine(Folder(), name), JsonConvert.SerializeObject(list, Formatting.Indented));
        }

        /// <summary>The member with this phone number, made when new; Tag holds it as JSON.</summary>
        public FuWuResult CreateHuiYuan(string xm, string sjh, string sfzh, int xb)
        {
            lock (sync)
            {
                var list = Read<HuiYuan>("huiyuan.json");
                var h = list.FirstOrDefault(x => x.sjh == sjh);
                if (h == null)
                {
                    h = new HuiYuan { id = list.Count + 1, xm = xm, sjh = sjh, sfzh = sfzh, xb = xb };
                    list.Add(h);
                    Write("huiyuan.json", list);
                }
                return new FuWuResult { State = 1, Message = h.id.ToString(), Tag = JsonConvert.SerializeObject(h) };
            }
        }

        /// <summary>A new report of the member; Message holds its number.</summary>
        public FuWuResult CreateBaoGao(int huiyuan, string tcmc, DateTime tjrq, int fddm, string tm)
        {
            lock (sync)
            {
                var list = Read<BaoGao>("baogao.json");
                var b = new BaoGao { id = list.Count + 1, huiyuan = huiyuan, tcmc = tcmc, tjrq = tjrq, fddm = fddm, tm = tm };
                list.Add(b);
                Write("baogao.json", list);
                return new FuWuResult { State = 1, Message = b.id.ToString() };
            }
        }

        /// <summary>Stores a file of the report as "report-sequence.pdf".</summary>
        public FuWuResult TianJiaBaoGaoMingXi(int baogao, int xh, byte[] file)
        {
            lock (sync)
            {
                var list = Read<BaoGao>("baogao.json");
                var b = list.FirstOrDefault(x => x.id == baogao);
                if (b == null) return new FuWuResult { State = 0, Message = "报告不存在" };
                var name = baogao + "-" + xh + ".pdf";
                File.WriteAllBytes(Path.Combine(Folder(), name), file);
                b.files.Add(name);
                Write("baogao.json", list);
                return new FuWuResult { State = 1, Message = name };
            }
        }

        /// <summary>Closes the client; the stand-in holds no connection.</summary>
        public void Close() { }
    }
}
