// Stand-in for FastReport (FastReport.Report, FastReport.PageRange, FastReport.Export.Pdf.PDFExport),
// the report designer and renderer that no package registry serves. The report keeps its
// template's name, the parameter values and the registered tables; Export writes them to the
// file as plain text instead of a rendered document (a picture as its bytes in Base64).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace FastReport
{
    public enum PageRange { All, Current, PageNumbers }

    public class Report : IDisposable
    {
        string template;
        readonly List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
        readonly List<KeyValuePair<string, DataTable>> data = new List<KeyValuePair<string, DataTable>>();

        /// <summary>Reads the template (an .frx XML file); a missing file throws. The program
        /// writes the path with backslashes.</summary>
        public void Load(string fileName)
        {
            fileName = fileName.Replace('\\', Path.DirectorySeparatorChar);
            XDocument.Load(fileName);
            template = Path.GetFileName(fileName);
        }

        public void RegisterData(DataTable data, string name)
        {
            this.data.RemoveAll(d => d.Key == name);
            this.data.Add(new KeyValuePair<string, DataTable>(name, data));
        }

        public void SetParameterValue(string complexName, object value)
        {
            parameters.RemoveAll(p => p.Key == complexName);
            parameters.Add(new KeyValuePair<string, object>(complexName, value));
        }

        public bool Prepare() { return template != null; }

        /// <summary>Writes the template name, the parameters and each registered table's rows.</summary>
        public void Export(Export.ExportBase export, string fileName)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Report " + template);
            foreach (var p in parameters) sb.AppendLine(p.Key + " = " + p.Value);
            foreach (var d in data)
            {
                sb.AppendLine("[" + d.Key + "] " + d.Value.Rows.Count + " rows");
                foreach (DataRow row in d.Value.Rows)
                    sb.AppendLine(string.Join("; ", d.Value.Columns.Cast<DataColumn>().Select(c =>
                        c.ColumnName + "=" + (row[c] is byte[] b ? Convert.ToBase64String(b) : row[c].ToString()))));
            }
            File.WriteAllText(fileName, sb.ToString());
        }

        public void Dispose() { }
    }
}

namespace FastReport.Export
{
    public class ExportBase
    {
        public PageRange PageRange { get; set; }
    }
}

namespace FastReport.Export.Pdf
{
    public class PDFExport : ExportBase
    {
        public int JpegQuality { get; set; }
    }
}
