/*
 * Builds one examinee's examination report from the number passed in as tmh, fills a FastReport
 * template with it, and, when a usable phone number exists, uploads the report as a PDF through a
 * SOAP client. The header lookup runs first and sets fddm, xb, hyh, name, sjh, sfzh, tjrq and
 * tcmc, which steer the later lookups, the history section and the upload. The findings loop fills
 * ccTable with one composed picture per matching finding row. The two result loops that follow
 * then append their text to those rows, so that order has to stay. Sections register data sources
 * under fixed names and set yes/no switch parameters, and many of them register an empty
 * placeholder table with matching columns when there is no data. Every failure is caught and
 * logged at the end of the method, so a run either finishes quietly or stops partway with no
 * report.
 */
namespace RENRABEX.BLL
{
    using EAS.Services;
    using FastReport.Export.Pdf;
    using Newtonsoft.Json;
    using RENRABEX.BLL.ZalteLor;
    using RENRABEX.Entities;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;

    public partial class ZongJianBll : IZongJian
    {

        

        /// <summary>
        /// 报告生成上传线程
        /// </summary>
        /// <param name="tmh"></param>
        private void UploadReport(Object tmh) {

            

            // This is a thread entry point taking object, which fits ParameterizedThreadStart.
            // Every failure ends in the outer catch, which logs and returns, so the caller never
            // sees an error.
            try
            {

               

                // The context is disposed when this block ends, including when an exception leaves
                // it for the outer catch.
                using (DbEntities context = new DbEntities())
                {
                    
                    #region 基本数据和报告参数

                    // The department list supplies bgbt, which becomes the bt title of each
                    // ccTable row, and is matched on ksbm in the findings loop.
                    t_ksBll kb = new t_ksBll();
                    List<keshi> ksList = kb.getccks();

                    // getCCBG receives 0 and the raw tmh text. Its t_ccbg rows carry a ksbm and an
                    // image byte array, which the findings loop groups by ksbm.
                    t_tempdjxmBll tempdjxmBll = new t_tempdjxmBll();
                    // The image list and the department list are loaded once and filtered per
                    // finding row below.
                    List<t_ccbg> ccList = tempdjxmBll.getCCBG(0, tmh.ToString());

                    // ccTable collects one row per finding with images. bt comes from the
                    // department list, sj is the appended result text, jg is the finding's zdjg,
                    // and img is the composed picture. ksbm is kept as text for the Select filters
                    // below.
                    DataTable ccTable = new DataTable();
                    ccTable.Columns.Add("bt", typeof(String));
                    ccTable.Columns.Add("sj", typeof(String));
                    ccTable.Columns.Add("jg", typeof(String));
                    ccTable.Columns.Add("img", typeof(Byte[]));

                    ccTable.Columns.Add("ksbm", typeof(String));


                    //()新建报告模板
                    FastReport.Report report = new FastReport.Report();
                    // The template is read from the Report folder under the application base
                    // directory. A missing file throws, and the outer catch ends the run.
                    report.Load(AppDomain.CurrentDomain.BaseDirectory + "Report\\tjbg.frx");

                    int tm = 0;
                    // tm falls back to 0 when tmh is not an integer, while getCCBG above received
                    // the raw text.
                    int.TryParse(tmh.ToString(), out tm);
                    // These header values start empty or zero and are filled from the first header
                    // row. fddm picks lookups and switches, xb is passed to the result lookups,
                    // and sjh decides whether the upload runs at all.
                    int fddm = 0;
                    String name = "";
                    int xb = 0;
                    DateTime tjrq;
                    String title;
                    String bj = "";
                    String sjh = "";
                    String sfzh = "";

                    // tcmc is sent with CreateBaoGao when the report record is created. It is
                    // separate from the tcmc report parameter.
                    String tcmc = "";


                    // This starts as an empty table and is replaced by the deserialized doctor
                    // list when a summary exists.
                    DataTable hzfxTable = new DataTable();
                    // Both the personal and the group lookups run for every tm, even though only
                    // one of them supplies the header.
                    String gretjString = new t_grgzbBll().GetGrgzbListByTm(tm);
                    String httjString = new t_ttgzbBll().GetTtgzbListByTm(tm);

                    // hyh is read from the header row and later keys the history lookup
                    // GetHisTmList.
                    int hyh = 0;

                    // Json.NET writes an empty table as "[]", so a length over 2 means at least
                    // one personal row. Otherwise the group record is used. Both branches assign
                    // title and tjrq, which later code reads.
                    if (gretjString.Length > 2)
                    {
                        // bj and title become the bj and title report parameters once the header
                        // branch is done.
                        bj = "个人体检";
                        title = "个检";

                        DataTable dtgre = JsonConvert.DeserializeObject(gretjString, typeof(DataTable)) as DataTable;
                        // The whole header table is registered as xxTable, so the template can
                        // read any of its columns, not only the ones copied into locals.
                        report.RegisterData(dtgre, "xxTable");


                        // All header values come from the first row only.
                        hyh = Convert.ToInt32(dtgre.Rows[0]["hyh"]);
                        // Convert.ToInt32 on text throws FormatException for non-numeric or empty
                        // text, which ends the run in the outer catch. The same holds for xb
                        // below.
                        fddm = Convert.ToInt32(dtgre.Rows[0]["fddm"].ToString());
                        name = dtgre.Rows[0]["xm"].ToString();
                        // The phone number comes from column dh here and from tel in the group
                        // branch. Both feed sjh, which gates the upload.
                        sjh = dtgre.Rows[0]["dh"].ToString();
                        sfzh = dtgre.Rows[0]["sfzh"].ToString();
                        xb = Convert.ToInt32(dtgre.Rows[0]["xb"].ToString());

                        // A tjrq text that is not a date throws here. The parsed value is sent to
                        // CreateBaoGao.
                        tjrq = Convert.ToDateTime(dtgre.Rows[0]["tjrq"].ToString());

                        // GetTcByTcbm takes 1 with tcbm for a personal header, while the group
                        // branch passes 2 with htfzbm.
                        tcmc = GetTcByTcbm(1, dtgre.Rows[0]["tcbm"].ToString());
                    }
                    else
                    {

                        // If the group lookup is also empty, Rows[0] throws here, the catch
                        // rethrows, and the outer catch ends the run with no report.
                        DataTable httj = JsonConvert.DeserializeObject(httjString, typeof(DataTable)) as DataTable;
                        // Rethrowing with throw ee sends the same exception object on to the outer
                        // catch, and its logged stack trace then starts at the rethrow.
                        try
                        {

                            // title comes from GetKhmcByHtbm and bj from GetHtbjByHtbm, both keyed
                            // by the first row's htbm.
                            title = GetKhmcByHtbm(Convert.ToInt32(httj.Rows[0]["htbm"]));
                            bj = GetHtbjByHtbm(Convert.ToInt32(httj.Rows[0]["htbm"]));
                            report.RegisterData(httj, "xxTable");

                            hyh = Convert.ToInt32(httj.Rows[0]["hyh"]);
                            fddm = Convert.ToInt32(httj.Rows[0]["fddm"].ToString());
                            name = httj.Rows[0]["xm"].ToString();
                            // The group header holds the phone number in tel.
                            sjh = httj.Rows[0]["tel"].ToString();
                            sfzh = httj.Rows[0]["sfzh"].ToString();
                            xb = Convert.ToInt32(httj.Rows[0]["xb"].ToString());
                            tjrq = Convert.ToDateTime(httj.Rows[0]["tjrq"].ToString());

                            // The group branch looks up tcmc with 2 and the htfzbm column.
                            tcmc = GetTcByTcbm(2, httj.Rows[0]["htfzbm"].ToString());
                        }
                        catch (Exception ee)
                        {
                            throw ee;
                        }
                        
                    }
                    

                    // These three parameters are set once for both header kinds. sjh is also used
                    // later for the upload check.
                    report.SetParameterValue("bj", bj);
                    report.SetParameterValue("title", title);
                    report.SetParameterValue("sjh", sjh);


                    // This group lookup by tm runs whatever header kind was used, and it alone
                    // supplies the tcmc report parameter.
                    String ttptTmString = new t_ttgzbBll().GetTtTcByTm(tm);
                    DataTable ttptTmSignTable = JsonConvert.DeserializeObject(ttptTmString, typeof(DataTable)) as DataTable;

                    // A result of "[]" becomes a DataTable with no rows, which takes the blank
                    // tcmc path.
                    if (ttptTmSignTable.Rows.Count != 0)
                    {
                        // The report's tcmc parameter comes from this lookup and is blank when
                        // there is no row. The tcmc sent with the upload is the separate value
                        // from GetTcByTcbm above.
                        report.SetParameterValue("tcmc", ttptTmSignTable.Rows[0]["tcmc"].ToString().Trim());
                    }
                    else
                    {
                        report.SetParameterValue("tcmc", "");
                    }


                    // The image table for code 21 is loaded only when fddm is 2. For any other
                    // value, xdtImageOn is not set here.
                    if (fddm == 2)
                    {
                        // getTjjdImage returns a DataTable directly, with no JSON step, for tm and
                        // the code 21.
                        DataTable xdtbgTable = new t_tjjdBll().getTjjdImage(tm, 21);
                        if (xdtbgTable.Rows.Count != 0)
                        {
                            // xdtbgDt is registered only when rows exist. On the "no" path no
                            // source of that name is registered.
                            report.RegisterData(xdtbgTable, "xdtbgDt");
                            report.SetParameterValue("xdtImageOn", "yes");
                        }
                        else
                        {
                            report.SetParameterValue("xdtImageOn", "no");
                        }

                    }

                    #endregion

                    #region 总体检报告 疾病结论

                    // The summary for tm comes back as JSON and decides whether the doctor section
                    // is filled.
                    String hzfxSignTmString = GetHzfxByTm(tm);

                    DataTable hzfxSignTable = JsonConvert.DeserializeObject(hzfxSignTmString, typeof(DataTable)) as DataTable;
                    if (hzfxSignTable.Rows.Count != 0)
                    {
                        // The key passed to GetZjysXm is column index 4 of the first summary row,
                        // so the column order of that JSON matters.
                        string pcbmbs = hzfxSignTable.Rows[0][4].ToString();

                        // The doctor list is fetched by the value taken from the summary row, and
                        // its rows need xm and image1 columns for the loop below.
                        String zjysxmTmSignString = GetZjysXm(pcbmbs);
                        hzfxTable = JsonConvert.DeserializeObject(zjysxmTmSignString, typeof(DataTable)) as DataTable;

                        // When there is a summary but no doctor rows, only an empty hzfxImage
                        // source is registered. hzfxOn and zjys are not set on this path.
                        if (hzfxTable.Rows.Count == 0)
                        {
                            // This empty placeholder keeps the same name and columns as a filled
                            // hzfxImage source.
                            DataTable noData = new DataTable();
                            noData.Columns.Add("xm");
                            noData.Columns.Add("czym");
                            noData.Columns.Add("image");
                            report.RegisterData(noData, "hzfxImage");
                        }
                        else
                        {
                            // Each doctor's picture goes into this new byte column, while the
                            // stored text in image1 is left unchanged.
                            hzfxTable.Columns.Add(new DataColumn("image", typeof(Byte[])));
                            foreach (DataRow hzfxXmDr in hzfxTable.Rows)
                            {

                                // A DBNull image1 also gives "" from ToString, so a missing value
                                // and an empty one both take the drawn-name path.
                                if(hzfxXmDr["image1"].ToString() == "")
                                {
                                    String text = hzfxXmDr["xm"].ToString();
                                    // With no stored signature, the name is drawn into an 80 x 20
                                    // white JPEG so the image column is never empty. Text wider
                                    // than that is cut off.
                                    Bitmap bitmap = new Bitmap(80, 20);
                                    Graphics g = Graphics.FromImage(bitmap);
                                    g.Clear(Color.White);
                                    // The text is drawn in a 12-point font, in black, two pixels
                                    // in from the top-left corner of the white bitmap.
                                    g.DrawString(text, new System.Drawing.Font("宋体", 12), new SolidBrush(Color.Black), new System.Drawing.Point(2, 2));
                                    MemoryStream ms = new MemoryStream();
                                    // The bitmap is written as JPEG into memory, and ToArray
                                    // copies those bytes into the row.
                                    bitmap.Save(ms, ImageFormat.Jpeg);
                                    hzfxXmDr["image"] = ms.ToArray();
                                }
                                else
                                {
                                    // A stored signature is a Base64 string. A malformed one
                                    // throws FormatException, and the outer catch then abandons
                                    // the report.
                                    byte[] image = Convert.FromBase64String(hzfxXmDr["image1"].ToString());
                                    // The decoded bytes are stored as they are, with no check that
                                    // they form an image.
                                    hzfxXmDr["image"] = image;
                                }

                                

                            }



                            // Both the doctor pictures and the summary rows are registered only on
                            // this path. The no-doctor path registers only the placeholder.
                            report.RegisterData(hzfxTable, "hzfxImage");
                            report.RegisterData(hzfxSignTable, "hzfxTable");

                            // hzfxOn is "yes" only when the summary has rows and the doctor list
                            // is not empty.
                            report.SetParameterValue("hzfxOn", "yes");
                            // zjys and zjysImage read columns 0 and 2 of the first doctor row by
                            // position. image was added as the last column, so it does not shift
                            // them.
                            report.SetParameterValue("zjys", hzfxTable.Rows[0][0].ToString());
                            report.SetParameterValue("zjysImage", hzfxTable.Rows[0][2].ToString());
                        }
                    }
                    else
                    {

                        // With no summary, an empty hzfxImage source is still registered, so the
                        // name exists for the template.
                        DataTable noData = new DataTable();
                        noData.Columns.Add("xm");
                        noData.Columns.Add("czym");
                        noData.Columns.Add("image");
                        report.RegisterData(noData, "hzfxImage");

                        // On this path hzfxOn is "no" and zjys is blank, and zjysImage is not set.
                        report.SetParameterValue("hzfxOn", "no");
                        report.SetParameterValue("zjys", "");
                    }

                    #endregion

                    #region 排序科室

                    // Departmental summaries are fetched for tm and fddm and returned as JSON.
                    String tjhzString = GetTjhzByTm(tm, fddm);
                    DataTable tjhz = JsonConvert.DeserializeObject(tjhzString, typeof(DataTable)) as DataTable;
                    // Departments are numbered in the order returned, so "A" becomes "1、A:" and
                    // the next one "2、B:".
                    int serial = 1;
                    if (tjhz.Rows.Count != 0)
                    {
                        for (int i = 0; i < tjhz.Rows.Count; i++)
                        {
                            // The number and text are joined as strings. A DBNull ksmc gives just
                            // the number, the separator and ":".
                            tjhz.Rows[i]["ksmc"] = serial + "、" + tjhz.Rows[i]["ksmc"] + ":";
                            serial++;
                        }
                        // tjhzTable is registered only after every ksmc has been renumbered in
                        // place.
                        report.RegisterData(tjhz, "tjhzTable");
                        report.SetParameterValue("tjhzOn", "yes");

                        // explain and explainOn are set only when departmental summaries exist.
                        String explain = GetExplain(tm, fddm);
                        // An empty explanation sets explainOn to "no" and leaves the explain
                        // parameter unset.
                        if (explain.Length > 0)
                        {
                            report.SetParameterValue("explain", explain);
                            report.SetParameterValue("explainOn", "yes");
                        }
                        else
                        {
                            report.SetParameterValue("explainOn", "no");
                        }
                    }
                    else
                    {

                        // With no summaries, an empty tjhzTable with ksmc and zdjg columns is
                        // registered and tjhzOn is "no".
                        DataTable tjhzNot = new DataTable();
                        tjhzNot.Columns.Add("ksmc");
                        tjhzNot.Columns.Add("zdjg");
                        report.RegisterData(tjhzNot, "tjhzTable");

                        report.SetParameterValue("tjhzOn", "no");

                    }

                    #endregion

                    #region 病史（既往病历）

                    // notjbk is "yes" only when the lookup returns codes and GetJbkByJbbmToStr
                    // also yields rows.
                    List<int> tmJbs = GetJbtjListByTm(tm);
                    if (tmJbs.Count != 0)
                    {

                        DataTable jbk = new DataTable();
                        // The disease codes are passed as an array and come back as JSON.
                        string jbkString = GetJbkByJbbmToStr(tmJbs.ToArray());
                        jbk = JsonConvert.DeserializeObject(jbkString, typeof(DataTable)) as DataTable;
                        if (jbk.Rows.Count != 0)
                        {
                            // jbkDt is registered only when the disease lookup has rows. Otherwise
                            // no source of that name is registered.
                            report.RegisterData(jbk, "jbkDt");
                            report.SetParameterValue("notjbk", "yes");
                        }
                        else
                        {
                            report.SetParameterValue("notjbk", "no");
                        }

                    }
                    else
                    {
                        report.SetParameterValue("notjbk", "no");
                    }
                    #endregion

                    #region 个体检合同组  检查发现

                    // The findings for tm come back as JSON. The rows are expected to carry czy,
                    // image1, image2, zdys, ksbm, zdjg, fxsx and djsj, which the loops below read.
                    String tjjdTmSignString = GetTjjdStringByTm(tm);
                    DataTable tjjdTmSignTable = JsonConvert.DeserializeObject(tjjdTmSignString, typeof(DataTable)) as DataTable;
                    // The byte column must exist before the loop, because every row receives a
                    // picture there.
                    tjjdTmSignTable.Columns.Add(new DataColumn("image", typeof(Byte[])));
                    // Pictures are set on the unsorted table, before the sorted copy is made, so
                    // the copy receives them.
                    foreach (DataRow dr in tjjdTmSignTable.Rows)
                    {
                        // Rows whose czy equals one particular operator name take their signature
                        // from image2 and fall back to a fixed two-name label. Every other row
                        // uses image1 and falls back to its zdys.
                        if("李明".Equals(dr["czy"].ToString()))
                        {
                            if (dr["image2"].ToString() == "")
                            {
                                // For this operator the fallback label is a fixed text, not a
                                // value from the row.
                                String text = "赵强/李明";
                                Bitmap bitmap = new Bitmap(80, 20);
                                Graphics g = Graphics.FromImage(bitmap);
                                g.Clear(Color.White);
                                g.DrawString(text, new System.Drawing.Font("宋体", 12), new SolidBrush(Color.Black), new System.Drawing.Point(2, 2));
                                MemoryStream ms = new MemoryStream();
                                bitmap.Save(ms, ImageFormat.Jpeg);
                                dr["image"] = ms.ToArray();
                            }
                            else
                            {

                                // image2 must hold Base64 text. Anything else throws
                                // FormatException, which ends the whole run.
                                byte[] image = Convert.FromBase64String(dr["image2"].ToString());
                                dr["image"] = image;

                            }
                        }
                        else
                        {
                            // All other operators take image1, and fall back to drawing the row's
                            // zdys when it is empty.
                            if (dr["image1"].ToString() == "")
                            {
                                String text = dr["zdys"].ToString();
                                Bitmap bitmap = new Bitmap(80, 20);
                                Graphics g = Graphics.FromImage(bitmap);
                                g.Clear(Color.White);
                                g.DrawString(text, new System.Drawing.Font("宋体", 12), new SolidBrush(Color.Black), new System.Drawing.Point(2, 2));
                                MemoryStream ms = new MemoryStream();
                                bitmap.Save(ms, ImageFormat.Jpeg);
                                dr["image"] = ms.ToArray();
                            }
                            else
                            {

                                // The same Base64 rule applies to image1.
                                byte[] image = Convert.FromBase64String(dr["image1"].ToString());
                                dr["image"] = image;

                            }
                        }
                        

                    }
                    // A findings table with no rows skips the image canvases and the djsj cut, and
                    // takes the placeholder path below.
                    if (tjjdTmSignTable.Rows.Count != 0)
                    {
                        DataView dView = tjjdTmSignTable.DefaultView;
                        // Sorting copies the rows into dt, including the image column added above.
                        // The order follows the deserialized type of fxsx, so if fxsx arrives as
                        // text, "10" sorts before "9".
                        dView.Sort = "fxsx Asc";
                        DataTable dt = dView.ToTable();
                        // The loop walks the sorted copy, so ccTable rows are added in fxsx order.
                        foreach(DataRow dr in dt.Rows)
                        {
                            // ksbm must parse as an int. A value that does not throws, and the
                            // outer catch ends the whole report.
                            int ks = int.Parse(dr["ksbm"].ToString());
                            // Only findings whose ksbm has stored images from getCCBG get a
                            // ccTable row.
                            if (ccList.Where(t => t.ksbm == ks).Any())
                            {
                                // NewRow gives a row with ccTable's columns that is detached until
                                // Rows.Add, and sj stays DBNull until the result loops append to
                                // it.
                                DataRow row = ccTable.NewRow();
                                row["jg"] = dr["zdjg"];
                                row["ksbm"] = ks.ToString();
                                // FirstOrDefault returns null when no department has this ksbm,
                                // and bt then stays DBNull.
                                keshi kss = ksList.Where(t => t.ksbm == ks).FirstOrDefault();
                                if (kss != null)
                                {
                                    row["bt"] = kss.bgbt;
                                }
                                // Every finding row with a match gets one 718 x 425 white canvas
                                // that holds all images for its ksbm, laid out by how many there
                                // are. The canvas is saved into img as a JPEG. With more than six
                                // images nothing is drawn and the canvas stays blank. Several
                                // finding rows with the same ksbm each get their own canvas
                                // showing the same images, but sj text goes only to the first of
                                // them.
                                Bitmap bitmap = new Bitmap(718, 425);

                                // width and height start at the full canvas size. The branches
                                // below shrink them to the cell size for two or more images.
                                Graphics g = Graphics.FromImage(bitmap);
                                int width = 718;
                                int height = 425;
                                g.FillRectangle(Brushes.White, 0, 0, width, height);
                                // The images keep the order of ccList, and that order decides
                                // which cell each image takes.
                                List<t_ccbg> ccs = ccList.Where(t => t.ksbm == ks).ToList<t_ccbg>();
                                if (ccs.Count == 1)
                                {
                                    // Image.FromStream needs the stream to stay open while the
                                    // image is used, so ms is not closed before drawing.
                                    MemoryStream ms = new MemoryStream(ccs[0].image);
                                    System.Drawing.Image image = System.Drawing.Image.FromStream(ms);

                                    // b1 and b2 say how many times wider and taller the image is
                                    // than its cell. The larger one is the limiting side. Images
                                    // are only shrunk, never enlarged. Example: a 1436 x 425 image
                                    // in the 718 x 425 cell gives b1 = 2 and b2 = 1, so it is
                                    // drawn 718 x 212.5 at y 106.25.
                                    var b1 = ((float)image.Width / width);
                                    var b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            // h1 is the scaled height. The image fills the cell
                                            // width and is centred vertically.
                                            var h1 = (float)(image.Height / b1);
                                            // RectangleF sets the drawn size, so GDI+ scales the
                                            // image into width by h1.
                                            g.DrawImage(image, new RectangleF(0, ((height - h1) / 2), width, h1));
                                        }
                                        else
                                        {
                                            // An image that fits the cell is drawn without scaling
                                            // and centred. The offsets use integer division, so an
                                            // odd gap loses half a pixel.
                                            g.DrawImage(image, ((width - image.Width) / 2), ((height - image.Height) / 2));
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            // Here h1 holds the scaled width, so the image fills
                                            // the cell height and is centred horizontally.
                                            // Example: a 359 x 850 image gives b1 = 0.5 and b2 =
                                            // 2, so it is drawn 179.5 wide at x 269.25.
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2), 0, h1, height));
                                        }
                                        else
                                        {
                                            // This is the unscaled case for an image whose height
                                            // ratio is at least its width ratio and at most 1: it
                                            // is drawn at its own size and centred.
                                            g.DrawImage(image, ((width - image.Width) / 2), ((height - image.Height) / 2));
                                        }

                                    }

                                }
                                else if (ccs.Count == 2)
                                {
                                    // Both streams and images for the two-image layout are held in
                                    // the same two variables, one image after another.
                                    MemoryStream ms = new MemoryStream(ccs[0].image);
                                    
                                    System.Drawing.Image image = System.Drawing.Image.FromStream(ms);
                                    // Two images sit side by side. Each cell is 718 / 2 - 10 = 349
                                    // wide and the full 425 high. The first cell starts at x 5 and
                                    // the second at x 354.
                                    width = width / 2 - 10;

                                    // The ratios are now taken against the 349 x 425 cell, not the
                                    // whole canvas.
                                    var b1 = ((float)image.Width / width);
                                    var b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The first cell starts 5 pixels from the left edge,
                                            // and the image is centred vertically inside it.
                                            g.DrawImage(image, new RectangleF(5, ((height - h1) / 2), width, h1));
                                        }
                                        else
                                        {
                                            // The +5 moves the centred image into the first cell.
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2));
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            // In the height-limited case the image fills the full
                                            // 425 height and is centred horizontally inside the
                                            // first cell.
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 5, 0, h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2));
                                        }

                                    }

                                    
                                    // The second image reuses ms and image, and b1 and b2 are
                                    // reset against the same cell size.
                                    ms = new MemoryStream(ccs[1].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    

                                    // The ratios are computed again for this image, because each
                                    // image is scaled on its own.
                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The second cell starts at 5 + width, which is x 354.
                                            g.DrawImage(image , new RectangleF((5+width), ((height - h1) / 2), width, h1));
                                        }
                                        else
                                        {
                                            // The unscaled second image is centred inside the cell
                                            // that starts at 5 + width.
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5+width, ((height - image.Height) / 2));
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            // The height-limited second image fills the cell
                                            // height and is centred in the second cell.
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 5+width, 0, h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5+width, ((height - image.Height) / 2));
                                        }

                                    }

                                    

                                }
                                else if (ccs.Count == 3)
                                {
                                    MemoryStream ms = new MemoryStream(ccs[0].image);

                                    System.Drawing.Image image = System.Drawing.Image.FromStream(ms);

                                    // For three images the cells are 349 x 202, using 425 / 2 - 10
                                    // with integer division. The first two share the top row at x
                                    // 5 and x 354, and the third goes in the bottom row.
                                    width = width / 2 - 10;
                                    height = height / 2 - 10;

                                    // Both ratios use the reduced 349 x 202 cell, so images are
                                    // scaled down to fit quarter-canvas cells.
                                    var b1 = ((float)image.Width / width);
                                    var b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The first cell sits at the top-left, x 5 and y 0.
                                            g.DrawImage(image, new RectangleF(5, ((height - h1) / 2), width, h1));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2));
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 5, 0, h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2));
                                        }

                                    }

                                    
                                    // The second image goes into the top-right cell, which starts
                                    // at x 354.
                                    ms = new MemoryStream(ccs[1].image);
                                    image = System.Drawing.Image.FromStream(ms);



                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // 5 + 349 = 354 is the left edge of the second cell,
                                            // and its top is y 0.
                                            g.DrawImage(image, new RectangleF((5 + width), ((height - h1) / 2), width, h1));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5 + width, ((height - image.Height) / 2));
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 5 + width, 0, h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5 + width, ((height - image.Height) / 2));
                                        }

                                    }

                                    // The third image goes into the bottom row, centred between
                                    // the two top cells.
                                    ms = new MemoryStream(ccs[2].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The third image is shifted right by half a cell
                                            // width, which is 174 with integer division. In this
                                            // branch it starts at x 179, with its vertical
                                            // centring offset by one cell height of 202.
                                            g.DrawImage(image, new RectangleF((5 + width/2), ((height - h1) / 2)+height, width, h1));
                                        }
                                        else
                                        {
                                            // The unscaled third image uses the same 179 x shift
                                            // and the 202 vertical offset.
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5 + width/2,( (height - image.Height) / 2)+height);
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            // When height is the limiting side, the third image
                                            // starts at y 202 and fills one cell height.
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 5 + width/2,  (height), h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5 + width / 2, ((height - image.Height) / 2) + height);
                                        }

                                    }



                                }
                                else if (ccs.Count == 4)
                                {
                                    MemoryStream ms = new MemoryStream(ccs[0].image);

                                    System.Drawing.Image image = System.Drawing.Image.FromStream(ms);

                                    // For four images the cells are 349 x 202. The first three
                                    // start at x 5 / y 0, x 359 / y 0 and x 5 / y 207.
                                    width = width / 2 - 10;
                                    height = height / 2 - 10;

                                    var b1 = ((float)image.Width / width);
                                    var b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The first of four images takes the top-left cell at
                                            // x 5.
                                            g.DrawImage(image, new RectangleF(5, ((height - h1) / 2), width, h1));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2));
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 5, 0, h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2));
                                        }

                                    }

                                    ms = new MemoryStream(ccs[1].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // In the four-image layout the second column starts at
                                            // 10 + width, which is x 359, not at x 354 as in the
                                            // three-image layout.
                                            g.DrawImage(image, new RectangleF((10 + width), ((height - h1) / 2), width, h1));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 10 + width, ((height - image.Height) / 2));
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 10 + width, 0, h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 10 + width, ((height - image.Height) / 2));
                                        }

                                    }

                                    ms = new MemoryStream(ccs[2].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The third image starts in the bottom-left cell,
                                            // whose top is height + 5 = 207.
                                            g.DrawImage(image, new RectangleF((5), ((height - h1) / 2)+height+5, width, h1));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2)+height+5);
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            // The height-limited third image starts at y 207 and
                                            // is centred horizontally in the left cell.
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 5, height+5, h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2) + height+5);
                                        }

                                    }


                                    ms = new MemoryStream(ccs[3].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The fourth image sits at x 359, with its vertical
                                            // centring offset by 202.
                                            g.DrawImage(image, new RectangleF((10 + width), ((height - h1) / 2) + height, width, h1));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 10 + width, ((height - image.Height) / 2) + height);
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            // The height-limited fourth image starts at y 202 in
                                            // the right column.
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 10+width, (height), h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 10+width, ((height - image.Height) / 2) + height);
                                        }

                                    }

                                }
                                else if (ccs.Count == 5)
                                {
                                    MemoryStream ms = new MemoryStream(ccs[0].image);

                                    System.Drawing.Image image = System.Drawing.Image.FromStream(ms);

                                    // For five images the cells shrink to 718 / 3 - 10 = 229 wide
                                    // (integer division) and 202 high. The top row holds three
                                    // images at x 5, 239 and 473. The last two are shifted by half
                                    // a cell width, which is 114.
                                    width = width / 3 - 10;
                                    height = height / 2 - 10;

                                    var b1 = ((float)image.Width / width);
                                    var b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The first of five images takes the top-left cell of
                                            // width 229, at x 5.
                                            g.DrawImage(image, new RectangleF(5, ((height - h1) / 2), width, h1));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2));
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 5, 0, h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2));
                                        }

                                    }

                                    ms = new MemoryStream(ccs[1].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The second top-row cell starts at 10 + 229 = 239.
                                            g.DrawImage(image, new RectangleF((10 + width), ((height - h1) / 2), width, h1));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 10 + width, ((height - image.Height) / 2));
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 10 + width, 0, h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 10 + width, ((height - image.Height) / 2));
                                        }

                                    }

                                    ms = new MemoryStream(ccs[2].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The third top-row cell starts at 15 + 2 * 229 = 473.
                                            g.DrawImage(image, new RectangleF((15+2 * width), ((height - h1) / 2), width, h1));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 15 + 2 * width, ((height - image.Height) / 2));
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 15 + 2 * width, 0, h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 15 + 2 * width, ((height - image.Height) / 2));
                                        }

                                    }
                                    ms = new MemoryStream(ccs[3].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The fourth image starts at x 5 + 114 = 119, with its
                                            // vertical centring offset by 207.
                                            g.DrawImage(image, new RectangleF((5+width/2), ((height - h1) / 2)+5+height, width, h1));
                                        }
                                        else
                                        {
                                            // Like the other images that fit their cell, this
                                            // one keeps its own size, centred in its cell.
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5 + width / 2, ((height - image.Height) / 2)+5+height);
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 5 + width / 2, (5+height), h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5 + width / 2, ((height - image.Height) / 2)+5+height);
                                        }

                                    }

                                    ms = new MemoryStream(ccs[4].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The fifth image starts at x 10 + 229 + 114 = 353 in
                                            // the bottom row, offset by 207 vertically.
                                            g.DrawImage(image, new RectangleF((10+width+width/2), ((height - h1) / 2) + height+5, width, h1));
                                        }
                                        else
                                        {
                                            // In this unscaled branch the fifth image's vertical
                                            // offset is 202.
                                            g.DrawImage(image, ((width - image.Width) / 2) + 10 + width+ width/2, ((height - image.Height) / 2) + height);
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            // The height-limited fifth image starts at y 207 and
                                            // is centred around x 353 plus its cell.
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 10 + width+width/2, (5+height), h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 10 + width + width/2, ((height - image.Height) / 2) + 5 + height);
                                        }

                                    }

                                }
                                else if (ccs.Count == 6)
                                {
                                    MemoryStream ms = new MemoryStream(ccs[0].image);

                                    System.Drawing.Image image = System.Drawing.Image.FromStream(ms);

                                    // For six images there are three columns of 229 x 202 cells at
                                    // x 5, 239 and 473. In the scaled branches the second row
                                    // starts at y 207.
                                    width = width / 3 - 10;
                                    height = height / 2 - 10;

                                    var b1 = ((float)image.Width / width);
                                    var b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The first of six images takes the top-left cell at x
                                            // 5.
                                            g.DrawImage(image, new RectangleF(5, ((height - h1) / 2), width, h1));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2));
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 5, 0, h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2));
                                        }

                                    }

                                    ms = new MemoryStream(ccs[1].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The second column starts at 10 + 229 = 239.
                                            g.DrawImage(image, new RectangleF((10 + width), ((height - h1) / 2), width, h1));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 10 + width, ((height - image.Height) / 2));
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 10 + width, 0, h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 10 + width, ((height - image.Height) / 2));
                                        }

                                    }

                                    ms = new MemoryStream(ccs[2].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The third column starts at 15 + 2 * 229 = 473.
                                            g.DrawImage(image, new RectangleF((15 + 2 * width), ((height - h1) / 2), width, h1));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 15 + 2 * width, ((height - image.Height) / 2));
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 15 + 2 * width, 0, h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 15 + 2 * width, ((height - image.Height) / 2));
                                        }

                                    }
                                    ms = new MemoryStream(ccs[3].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The fourth image opens the bottom row at x 5, with
                                            // its vertical centring offset by 207.
                                            g.DrawImage(image, new RectangleF((5), ((height - h1) / 2) + 5 + height, width, h1));
                                        }
                                        else
                                        {
                                            // Like the five-image case, this image keeps its own
                                            // size, centred in its cell.
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2) + 5 + height);
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 5, (5 + height), h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 5, ((height - image.Height) / 2) + 5 + height);
                                        }

                                    }

                                    ms = new MemoryStream(ccs[4].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The fifth image uses the middle column at x 239 in
                                            // the bottom row.
                                            g.DrawImage(image, new RectangleF((10 + width), ((height - h1) / 2) + height + 5, width, h1));
                                        }
                                        else
                                        {
                                            // In this unscaled branch the fifth image's vertical
                                            // offset is 202.
                                            g.DrawImage(image, ((width - image.Width) / 2) + 10 + width, ((height - image.Height) / 2) + height);
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 10 + width, (5 + height), h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 10 + width, ((height - image.Height) / 2) + 5 + height);
                                        }

                                    }

                                    ms = new MemoryStream(ccs[5].image);
                                    image = System.Drawing.Image.FromStream(ms);

                                    b1 = ((float)image.Width / width);
                                    b2 = ((float)image.Height / height);
                                    if (b1 > b2)
                                    {
                                        if (b1 > 1)
                                        {
                                            var h1 = (float)(image.Height / b1);
                                            // The sixth image uses the right column at x 15 + 229
                                            // + 229 = 473 in the bottom row.
                                            g.DrawImage(image, new RectangleF((15 + width + width), ((height - h1) / 2) + height + 5, width, h1));
                                        }
                                        else
                                        {
                                            // In this unscaled branch the sixth image's vertical
                                            // offset is 202.
                                            g.DrawImage(image, ((width - image.Width) / 2) + 15 + width + width, ((height - image.Height) / 2) + height);
                                        }

                                    }
                                    else
                                    {

                                        if (b2 > 1)
                                        {
                                            var h1 = (float)(image.Width / b2);
                                            g.DrawImage(image, new RectangleF(((width - h1) / 2) + 15 + width + width, (5 + height), h1, height));
                                        }
                                        else
                                        {
                                            g.DrawImage(image, ((width - image.Width) / 2) + 15 + width + width, ((height - image.Height) / 2) + 5 + height);
                                        }

                                    }

                                }

                                

                                // The canvas is encoded as JPEG only after every image for this
                                // ksbm has been drawn.
                                MemoryStream ms2 = new MemoryStream();
                                bitmap.Save(ms2, ImageFormat.Jpeg);
                                row["img"] = ms2.ToArray();
                                // The graphics object and the bitmap are disposed after their
                                // bytes have been copied into the row.
                                g.Dispose();
                                bitmap.Dispose();
                                // The row joins ccTable only once img is set, and the result loops
                                // later find it by its text ksbm.
                                ccTable.Rows.Add(row);
                    
                            }
                            // djsj is cut to its first ten characters, and shorter values stay as
                            // they are. The edit goes into the sorted copy dt, which is the table
                            // that gets registered.
                            if(dr["djsj"].ToString().Length > 10)
                            {
                                // Substring(0, 10) keeps the first ten characters of whatever text
                                // djsj holds.
                                dr["djsj"] = dr["djsj"].ToString().Substring(0, 10);
                            }
                        }

                        // The sorted copy, holding both pictures and the cut dates, is what tjjg
                        // reads.
                        report.RegisterData(dt, "tjjg");
                        report.SetParameterValue("nothyxmOn", "yes");
                    }
                    else
                    {

                        // This empty placeholder has the same columns as a filled tjjg source,
                        // including image.
                        DataTable tjjgNot = new DataTable();

                        // This placeholder lists the columns the tjjg source is expected to have,
                        // as text columns with no rows.
                        tjjgNot.Columns.Add("tm");
                        tjjgNot.Columns.Add("ksbm");
                        tjjgNot.Columns.Add("zdjg");
                        tjjgNot.Columns.Add("zdys");
                        tjjgNot.Columns.Add("czy");
                        tjjgNot.Columns.Add("czys");
                        tjjgNot.Columns.Add("ksmc");
                        tjjgNot.Columns.Add("bglk");
                        tjjgNot.Columns.Add("zdmc");

                        tjjgNot.Columns.Add("shsj");
                        tjjgNot.Columns.Add("djsj");


                        tjjgNot.Columns.Add("fxsx");
                        tjjgNot.Columns.Add("image");


                        // With no findings, tjjg is this empty table and nothothyxmOn is "no" at
                        // this point.
                        report.RegisterData(tjjgNot, "tjjg");
                        report.SetParameterValue("nothyxmOn", "no");

                    }

                    // Stored results for tm and fddm come back as JSON and need zdys, image1, fxsx
                    // and djsj columns.
                    String hyTjStoreTmSignString = GetHyTjjdStringByTm(tm, fddm);
                    DataTable hyTjStoreTmSignTable = JsonConvert.DeserializeObject(hyTjStoreTmSignString, typeof(DataTable)) as DataTable;
                    // Two picture columns are added: image comes from the row's own image1, and
                    // imageZdys from the lookup below.
                    hyTjStoreTmSignTable.Columns.Add(new DataColumn("image", typeof(Byte[])));
                    hyTjStoreTmSignTable.Columns.Add(new DataColumn("imageZdys", typeof(Byte[])));
                    // Pictures are set on the unsorted table, so the sorted copy made below
                    // carries them.
                    foreach (DataRow dr in hyTjStoreTmSignTable.Rows)
                    {
                        // Each row makes its own lookup by zdys, which supplies a separate
                        // imageZdys signature. If the lookup returns no row or an empty image, the
                        // zdys text is rendered instead.
                        string tjjdzds = GetTjjdZdysStringByXm(dr["zdys"].ToString());
                        // An empty lookup gives a DataTable with no rows, which takes the
                        // drawn-text fallback for imageZdys.
                        DataTable jdzdys = JsonConvert.DeserializeObject(tjjdzds, typeof(DataTable)) as DataTable;



                        // image follows the same rule as in the findings loop: draw zdys when
                        // image1 is empty, otherwise decode the Base64 text.
                        if (dr["image1"].ToString() == "")
                        {
                            String text = dr["zdys"].ToString();
                            Bitmap bitmap = new Bitmap(80, 20);
                            Graphics g = Graphics.FromImage(bitmap);
                            g.Clear(Color.White);
                            g.DrawString(text, new System.Drawing.Font("宋体", 12), new SolidBrush(Color.Black), new System.Drawing.Point(2, 2));
                            MemoryStream ms = new MemoryStream();
                            bitmap.Save(ms, ImageFormat.Jpeg);
                            dr["image"] = ms.ToArray();
                        }
                        else
                        {

                            byte[] image = Convert.FromBase64String(dr["image1"].ToString());
                            dr["image"] = image;

                        }

                        // The && stops early, so Rows[0] is read only when the lookup has at least
                        // one row.
                        if (jdzdys.Rows.Count > 0&&jdzdys.Rows[0]["imageZdys"].ToString()!="")
                        {
                            // Only the first row of the lookup is used, and its imageZdys must be
                            // Base64 text.
                            byte[] image = Convert.FromBase64String(jdzdys.Rows[0]["imageZdys"].ToString());
                            dr["imageZdys"] = image;
                        }
                        else
                        {
                            // The fallback draws the same zdys text as the image column, so both
                            // pictures can look the same.
                            String text = dr["zdys"].ToString();
                            Bitmap bitmap = new Bitmap(80, 20);
                            Graphics g = Graphics.FromImage(bitmap);
                            g.Clear(Color.White);
                            g.DrawString(text, new System.Drawing.Font("宋体", 12), new SolidBrush(Color.Black), new System.Drawing.Point(2, 2));
                            MemoryStream ms = new MemoryStream();
                            bitmap.Save(ms, ImageFormat.Jpeg);
                            dr["imageZdys"] = ms.ToArray();

                        }

                    }
                    // The rows are sorted by fxsx only and copied, and the copy is what gets
                    // registered.
                    if (hyTjStoreTmSignTable.Rows.Count != 0)
                    {
                        DataView dView = hyTjStoreTmSignTable.DefaultView;
                        dView.Sort = "fxsx Asc";
                        DataTable dt = dView.ToTable();

                        foreach(DataRow dr in dt.Rows)
                        {
                            
                            // This is the same ten-character cut, applied to the registered copy.
                            if (dr["djsj"].ToString().Length > 10)
                            {
                                dr["djsj"] = dr["djsj"].ToString().Substring(0, 10);
                            }
                        }

                        // hytjjg is registered here with hyxmOn "yes", but the later detail
                        // section can still switch hyxmOn off.
                        report.RegisterData(dt, "hytjjg");
                        report.SetParameterValue("hyxmOn", "yes");
                    }
                    else
                    {

                        // This placeholder has both picture columns, image and imageZdys, but as
                        // text columns.
                        DataTable hyTjStoreTmSignTableNot = new DataTable();
                        hyTjStoreTmSignTableNot.Columns.Add("tm");
                        hyTjStoreTmSignTableNot.Columns.Add("ksbm");
                        hyTjStoreTmSignTableNot.Columns.Add("zdjg");
                        hyTjStoreTmSignTableNot.Columns.Add("zdys");
                        hyTjStoreTmSignTableNot.Columns.Add("czy");
                        hyTjStoreTmSignTableNot.Columns.Add("czys");
                        hyTjStoreTmSignTableNot.Columns.Add("ksmc");
                        hyTjStoreTmSignTableNot.Columns.Add("bglk");
                        hyTjStoreTmSignTableNot.Columns.Add("zdmc");
                        hyTjStoreTmSignTableNot.Columns.Add("djsj");

                        hyTjStoreTmSignTableNot.Columns.Add("fxsx");
                        hyTjStoreTmSignTableNot.Columns.Add("image");
                        hyTjStoreTmSignTableNot.Columns.Add("imageZdys");
                        report.RegisterData(hyTjStoreTmSignTableNot, "hytjjg");
                        report.SetParameterValue("hyxmOn", "no");

                    }

                    // The detail results are fetched for tm and xb. They carry jg, cksx, ckxx,
                    // zcjg, ksbm, fxsx and xssx, which the loop below reads.
                    String tjjgString = GetTjjgStringByTm(tm, xb);

                    
                    DataTable tjjgMxTable = JsonConvert.DeserializeObject(tjjgString, typeof(DataTable)) as DataTable;
                    if (tjjgMxTable.Rows.Count != 0)
                    {
                        DataView dView = tjjgMxTable.DefaultView;
                        // Without a direction fxsx sorts ascending, so the rows are ordered by
                        // fxsx and then by xssx.
                        dView.Sort = "fxsx,xssx Asc";
                        DataTable dt = dView.ToTable();
                       
                        foreach (DataRow dr in dt.Rows)
                        {

                            // An empty jg is never marked, but it is still appended to sj below as
                            // an empty line.
                            if (!string.IsNullOrEmpty(dr["jg"].ToString()))
                            {
                                // A cksx of "-1" or "-2" skips the numeric range test. Any other
                                // cksx, including an empty one, goes into the numeric branch.
                                if (!dr["cksx"].ToString().Trim().Equals("-1") && !dr["cksx"].ToString().Trim().Equals("-2"))
                                {
                                    double jg, ckxx, cksx;
                                    // Only a jg that parses as a double takes the range test.
                                    // Anything else goes to the zcjg comparison.
                                    if (Double.TryParse(dr["jg"].ToString().Trim(), out jg))
                                    {
                                        // A trailing "@" is added unless the value lies strictly
                                        // between ckxx and cksx, so a value equal to either bound
                                        // is marked. With ckxx 3.5 and cksx 5.5, "4.2" stays as it
                                        // is and "5.5" becomes "5.5@". A bound that is empty or
                                        // not a number sets no limit on its side.
                                        if ((!double.TryParse(dr["ckxx"].ToString().Trim(), out ckxx) || ckxx < jg) && (!double.TryParse(dr["cksx"].ToString().Trim(), out cksx) || cksx > jg))
                                        {

                                        }
                                        else
                                        {
                                            // The "@" suffix changes jg in the sorted copy, so the
                                            // registered tjjgmx and the sj text both carry the
                                            // mark.
                                            dr["jg"] = dr["jg"].ToString() + "@";
                                        }

                                    }
                                    else
                                    {
                                        // A result that does not parse as a number is marked when
                                        // it differs from zcjg after trimming. The comparison is
                                        // exact, character by character.
                                        if (!dr["zcjg"].ToString().Trim().Equals(dr["jg"].ToString().Trim()))
                                        {
                                            dr["jg"] = dr["jg"].ToString() + "@";
                                        }
                                    }
                                }
                                else
                                {
                                    // This branch is reached only for "-1" or "-2". Only "-1" is
                                    // compared with zcjg, so a "-2" row is never marked.
                                    if (!dr["cksx"].ToString().Trim().Equals("-2"))
                                    {
                                        if (!dr["zcjg"].ToString().Trim().Equals(dr["jg"].ToString().Trim()))
                                        {
                                            dr["jg"] = dr["jg"].ToString() + "@";
                                        }
                                    }
                                }
                            }

                            // Each result line is appended to the sj text of the first ccTable row
                            // with the same ksbm. ksbm is stored there as text, so the filter
                            // compares strings. Results with no matching row are dropped from sj.
                            // sj starts as DBNull, whose ToString() is empty, so the text always
                            // begins with a line break. This depends on the findings loop above
                            // having already filled ccTable.
                            DataRow[] xmrows = ccTable.Select("ksbm='" + dr["ksbm"].ToString() + "'");
                            if (xmrows.Count() > 0)
                            {
                                xmrows[0]["sj"] = xmrows[0]["sj"]?.ToString() + "\r\n" + dr["jg"].ToString();
                            }

                        }

                        // tjjgmx is registered after the marking, so the template sees the marked
                        // jg values.
                        report.RegisterData(dt, "tjjgmx");
                    }
                    else
                    {
                        // This placeholder has the detail columns as text columns with no rows.
                        DataTable tjjgmx = new DataTable();
                        tjjgmx.Columns.Add("jcxmmc");
                        tjjgmx.Columns.Add("ksbm");
                        tjjgmx.Columns.Add("cksx");
                        tjjgmx.Columns.Add("ckxx");
                        tjjgmx.Columns.Add("dw");
                        tjjgmx.Columns.Add("jc");
                        tjjgmx.Columns.Add("dyckfw");
                        tjjgmx.Columns.Add("jg");
                        tjjgmx.Columns.Add("fxsx");
                        tjjgmx.Columns.Add("xssx");
                        report.RegisterData(tjjgmx, "tjjgmx");
                        // This runs after the findings section. An empty tjjgmx therefore sets
                        // nothyxmOn to "no" even when findings set it to "yes".
                        report.SetParameterValue("nothyxmOn", "no");
                    }

                    // This lookup goes through ServiceContainer, not through the current instance,
                    // and passes the same tm and xb.
                    String tjjgwsString = ServiceContainer.GetService<IZongJian>().GetTjjgWSStringByTm(tm, xb);
                    

                    DataTable tjjgWSMxTable = JsonConvert.DeserializeObject(tjjgwsString, typeof(DataTable)) as DataTable;
                    if (tjjgWSMxTable.Rows.Count != 0)
                    {
                        DataView dView = tjjgWSMxTable.DefaultView;
                        // The same two-key ascending sort as the detail results is used here.
                        dView.Sort = "fxsx,xssx Asc";
                        DataTable dt = dView.ToTable();
                        foreach (DataRow dr in dt.Rows)
                        {
                            // This set is appended after the lines from tjjgmx, so sj holds those
                            // lines first and these after them.
                            DataRow[] xmrows = ccTable.Select("ksbm='" + dr["ksbm"].ToString() + "'");
                            if (xmrows.Count() > 0)
                            {
                                xmrows[0]["sj"] = xmrows[0]["sj"]?.ToString() + "\r\n" + dr["jg"].ToString();
                            }
                        }

                        // notwsxmOn is set only here and in the matching else branch, so no other
                        // section overrides it.
                        report.RegisterData(dt, "tjjgWSmx");
                        report.SetParameterValue("notwsxmOn", "yes");
                    }
                    else
                    {
                        // The placeholder reuses the detail column layout under the name tjjgWSmx.
                        DataTable tjjgmx = new DataTable();
                        tjjgmx.Columns.Add("jcxmmc");
                        tjjgmx.Columns.Add("ksbm");
                        tjjgmx.Columns.Add("cksx");
                        tjjgmx.Columns.Add("ckxx");
                        tjjgmx.Columns.Add("dw");
                        tjjgmx.Columns.Add("jc");
                        tjjgmx.Columns.Add("dyckfw");
                        tjjgmx.Columns.Add("jg");
                        tjjgmx.Columns.Add("fxsx");
                        tjjgmx.Columns.Add("xssx");
                        report.RegisterData(tjjgmx, "tjjgWSmx");
                        report.SetParameterValue("notwsxmOn", "no");
                    }

                    //影音返回储存结果。


                    report.RegisterData(ccTable, "ccbg");

                    // These results are fetched for tm, fddm and xb and must include bz, jg, cksx
                    // and ckxx columns.
                    String hyTjjgString = GetHyTjjgStringByTm(tm, fddm, xb);
                    

                    DataTable hyTjjgTable = JsonConvert.DeserializeObject(hyTjjgString, typeof(DataTable)) as DataTable;
                    if (hyTjjgTable.Rows.Count != 0)
                    {
                        DataView dView = hyTjjgTable.DefaultView;
                        dView.Sort = "fxsx,xssx Asc";
                        DataTable dt = dView.ToTable();

                        foreach(DataRow dr in dt.Rows)
                        {
                            // The three values start at zero but are used only after all three
                            // parses succeed.
                            double minNum = 0, maxNum = 0,numResult= 0;
                            // bz gets an arrow only when the value and both bounds all parse. A
                            // value equal to a bound gets no arrow, and if any parse fails bz
                            // keeps what the data brought. With ckxx 3.5 and cksx 5.5, 3.4 gives
                            // "↓", 5.6 gives "↑" and 5.5 is left unchanged.
                            if(double.TryParse(dr["jg"].ToString(),out numResult) &&  double.TryParse(dr["cksx"].ToString(), out maxNum) &&  double.TryParse(dr["ckxx"].ToString(), out minNum))
                            {
                                // Writing bz throws ArgumentException if the data has no bz
                                // column, and that ends the run in the outer catch.
                                if (numResult < minNum)
                                    dr["bz"] = "↓";
                                else if (numResult > maxNum)
                                    dr["bz"] = "↑";
                            }
                        }

                        // The sorted copy with the arrows is registered. Unlike the branches
                        // above, hyxmOn is not set on this path.
                        report.RegisterData(dt, "hytjjgmx");
                    }
                    else
                    {
                        // The empty placeholder takes the place of the deserialized table and
                        // includes a bz column.
                        hyTjjgTable = new DataTable();
                        hyTjjgTable.Columns.Add("jcxmmc");
                        hyTjjgTable.Columns.Add("ksbm");
                        hyTjjgTable.Columns.Add("cksx");
                        hyTjjgTable.Columns.Add("ckxx");
                        hyTjjgTable.Columns.Add("dw");
                        hyTjjgTable.Columns.Add("jc");
                        hyTjjgTable.Columns.Add("dyckfw");
                        hyTjjgTable.Columns.Add("jg");
                        hyTjjgTable.Columns.Add("bz");
                        hyTjjgTable.Columns.Add("fxsx");
                        hyTjjgTable.Columns.Add("xssx");
                        report.RegisterData(hyTjjgTable, "hytjjgmx");
                        // This runs after the stored-results section, so an empty table here sets
                        // hyxmOn to "no" whatever that section chose.
                        report.SetParameterValue("hyxmOn", "no");
                    }

                    #endregion

                    #region 肺功能
                    // Lung-function data for tm is checked by string length before it is parsed.
                    String fqString = GetFqStringByTm(tm);
                    // "[]" has length 2, so only a non-empty result turns fqOn on.
                    if (fqString.Length > 2)
                    {
                        // The table is deserialized only when the JSON has content, so fqTable is
                        // absent when fqOn is "no".
                        DataTable fqTable = JsonConvert.DeserializeObject(fqString, typeof(DataTable)) as DataTable;
                        report.RegisterData(fqTable, "fqTable");
                        report.SetParameterValue("fqOn", "yes");
                    }
                    else
                    {
                        report.SetParameterValue("fqOn", "no");
                    }
                    #endregion


                    #region 病史对比

                    // GetHisTmList returns an array of earlier tm values for hyh.
                    int[] hisTmList = GetHisTmList(hyh);
                    // A comparison needs more than one entry for hyh. Otherwise the code falls
                    // back to a lookup by sfzh plus name. With an empty sfzh, the history section
                    // is switched off.
                    if (hisTmList.Length > 1)
                    {
                        // The history table is built through ServiceContainer from every tm in the
                        // list.
                        DataTable tableResult = JsonConvert.DeserializeObject(ServiceContainer.GetService<IZongJian>().GetHisTable(hisTmList),typeof(DataTable)) as DataTable;
                        if (tableResult.Rows.Count == 0)
                        {
                            // A history lookup with no rows is replaced by an empty table with the
                            // three columns ksmc, kszd and tjrq.
                            tableResult = new DataTable();
                            tableResult.Columns.Add("ksmc");
                            tableResult.Columns.Add("kszd");
                            tableResult.Columns.Add("tjrq");
                        }
                        // t_lndb is registered on every history path, filled or empty.
                        report.RegisterData(tableResult, "t_lndb");
                        // With fddm 1 the history table is still registered, but hisfxOn stays
                        // "no".
                        if (fddm == 1)
                        {
                            report.SetParameterValue("hisfxOn", "no");
                        }
                        else
                        {
                            report.SetParameterValue("hisfxOn", "yes");
                        }
                        
                    }
                    else
                    {
                        // The check compares only with "", so a sfzh made of spaces still triggers
                        // the lookup.
                        if(sfzh!="")
                        {
                            
                            // This fallback uses both sfzh and name, so a match needs both values
                            // to line up.
                            int[] hisTmListSfz = GetHisTmListBySfz(sfzh,name);
                            if (hisTmListSfz.Length > 1)
                            {
                                // Here the deserialized table is registered as it is, with no
                                // placeholder for zero rows.
                                DataTable tableResult = JsonConvert.DeserializeObject(ServiceContainer.GetService<IZongJian>().GetHisTable(hisTmListSfz), typeof(DataTable)) as DataTable;
                                report.RegisterData(tableResult, "t_lndb");
                                if (fddm == 1)
                                {
                                    report.SetParameterValue("hisfxOn", "no");
                                }
                                else
                                {
                                    report.SetParameterValue("hisfxOn", "yes");
                                }
                                
                            }
                            else
                            {
                                // One entry or none for the sfzh lookup gives an empty t_lndb and
                                // hisfxOn "no".
                                DataTable tableResult = new DataTable();
                                tableResult.Columns.Add("ksmc");
                                tableResult.Columns.Add("kszd");
                                tableResult.Columns.Add("tjrq");
                                report.RegisterData(tableResult, "t_lndb");

                                report.SetParameterValue("hisfxOn", "no");
                            }
                        }
                        else
                        {
                            // An empty sfzh skips both lookups and registers the empty history
                            // table.
                            DataTable tableResult = new DataTable();
                            tableResult.Columns.Add("ksmc");
                            tableResult.Columns.Add("kszd");
                            tableResult.Columns.Add("tjrq");
                            report.RegisterData(tableResult, "t_lndb");

                            report.SetParameterValue("hisfxOn", "no");

                        }
                        
                    }
                    



                    #endregion

                    // ccImageOn depends on whether any finding had stored images.
                    if (ccTable.Rows.Count > 0)
                    {
                        // ccImageOn reflects the ccTable row count after the findings loop.
                        report.SetParameterValue("ccImageOn", "yes");
                    }
                    else
                    {
                        report.SetParameterValue("ccImageOn", "no");
                    }

                    // ccTable is registered again here, after both result loops have filled sj and
                    // ccImageOn has been set from its row count.
                    report.RegisterData(ccTable, "ccbg");
                    // The client is created whether or not the upload runs, and is closed at the
                    // end of the using block.
                    FuWuSoapClient client = new FuWuSoapClient();
                    // Upload happens only for a phone number of exactly 11 characters. Otherwise
                    // the report is filled but never prepared or exported.
                    if(!string.IsNullOrEmpty(sjh) && sjh.Length == 11)
                    {
                       
                        // CreateHuiYuan receives the header name, phone number, ID number and xb,
                        // and returns a result with State and Tag.
                        var result = client.CreateHuiYuan(name, sjh, sfzh, xb);
                        // Only a non-zero State continues. Tag must hold the member as JSON, and
                        // its id keys the new report record.
                        if (result.State != 0)
                        {
                            // A Tag that is not valid member JSON throws here, and the outer catch
                            // ends the run with no report record.
                            HuiYuan huiy = Newtonsoft.Json.JsonConvert.DeserializeObject<HuiYuan>(result.Tag);

                            // The report record is created with the member id, tcmc, tjrq, fddm
                            // and the raw tmh text, not the parsed tm.
                            var baoGaoResult = client.CreateBaoGao(huiy.id, tcmc, tjrq, fddm, tmh+"");

                            // The PDF exporter covers every prepared page.
                            PDFExport pdfExport = new PDFExport();

                            pdfExport.PageRange = FastReport.PageRange.All;
                            // JpegQuality 100 applies to the images the PDF export embeds as JPEG.
                            pdfExport.JpegQuality = 100;

                            // GetTempPath ends with a separator, so appending the name gives a
                            // sub-folder.
                            string pathDir = System.IO.Path.GetTempPath();
                            
                            // baoGaoResult.Message names the temporary folder. Parsed as int, it also
                            // names the report record that the PDF is attached to, so it must be a
                            // number for any attempt to succeed.
                            pathDir = pathDir + baoGaoResult.Message + @"\";

                            // The folder is created only if it does not exist, and the PDF is
                            // written into it.
                            if (!Directory.Exists(pathDir))
                            {
                                Directory.CreateDirectory(pathDir);
                            }

                            // filedir keeps the folder path, because pathDir is extended to the
                            // file path below and the folder is deleted at the end.
                            var filedir = pathDir;

                            // Prepare builds the pages that Export then writes.
                            report.Prepare();

                            // The "N" format gives 32 hex digits without dashes, so each export
                            // gets its own file name.
                            string filename = Guid.NewGuid().ToString("N");

                            // The export writes the prepared report to the folder under the new
                            // name.
                            report.Export(pdfExport, pathDir + filename + ".pdf");

                            // fileSequence stays 0, so one file is sent for each report.
                            int fileSequence = 0;

                            // From here on pathDir names the PDF file, not the folder.
                            pathDir = pathDir + filename + ".pdf";

                            Console.WriteLine(pathDir);

                            // If the export produced no file, the upload loop is skipped and only
                            // the folder delete runs.
                            if (File.Exists(pathDir))
                            {
                                Console.WriteLine("开始上传报告"+ pathDir +"！\r\n");

                                // errorTime counts attempts and is the loop's only exit besides a
                                // successful upload.
                                int errorTime = 0;
                                // There are up to 11 attempts: errorTime is checked before it is
                                // incremented, so attempts 1 to 11 run and the 12th check breaks.
                                // There is no delay between attempts. The PDF is deleted only
                                // after a successful upload, so it remains after the last failure.
                                while (true)
                                {
                                    // The limit is checked before the count is increased, which
                                    // allows the eleven attempts.
                                    if (errorTime > 10)
                                        break;

                                    errorTime++;

                                    try
                                    {
                                        // The whole PDF is read into one byte array and sent with
                                        // sequence number 0.
                                        FileStream fs = new FileInfo(pathDir).OpenRead();
                                        byte[] btFile = new byte[fs.Length];
                                        fs.Read(btFile, 0, (int)fs.Length);
                                        // The stream is closed before the upload, so the file is
                                        // no longer open when it is deleted.
                                        fs.Close();

                                        //生成了pdf文件，调用附件添加方法，添加到报告中
                                        client.TianJiaBaoGaoMingXi(int.Parse(baoGaoResult.Message), fileSequence, btFile);
                                        // File.Delete sits inside the same try, so an exception
                                        // from it also counts as a failed attempt and the upload
                                        // runs again.
                                        File.Delete(pathDir);

                                        // Leaving the loop after the first success keeps the file
                                        // from being sent twice.
                                        break;
                                    }
                                    catch (Exception eee)
                                    {
                                        // Each failed attempt writes its message and stack trace
                                        // to the console and to a new text logger, then the loop
                                        // tries again.
                                        Console.WriteLine(eee.Message);

                                        Console.WriteLine(eee.StackTrace);

                                        EAS.Loggers.ILogger rootLogger = new EAS.Loggers.TextLogger();

                                        rootLogger.Info(eee.Message);
                                        rootLogger.Info(eee.StackTrace);

                                        //重试
                                        Console.WriteLine(eee.Message);
                                    }
                                }
                                

                            }

                            try
                            {
                                // Directory.Delete without recursion fails on a folder that is not
                                // empty. A PDF left after failed attempts therefore keeps the
                                // folder, and the error is only written to the console.
                                Directory.Delete(filedir);
                            }
                            catch (Exception ee)
                            {
                                // A failed folder delete writes the folder path and the message to
                                // the console, and the run goes on.
                                Console.WriteLine(filedir);
                                Console.WriteLine(ee.Message);
                            }

                            // fddm is written to the console after the upload step, whether the
                            // upload succeeded or not.
                            Console.WriteLine(fddm);
                        }

                    }
                    // Close runs whether or not the phone check passed, provided nothing threw
                    // before this point.
                    client.Close();

                }


            }

            catch(Exception eee)
            {
                // Any failure from template loading through upload ends up here. It is written to
                // the console and the text log and is not rethrown.
                Console.WriteLine(eee.Message);

                Console.WriteLine(eee.StackTrace);

                // A new text logger is created for each failure and records the message and the
                // stack trace.
                EAS.Loggers.ILogger rootLogger = new EAS.Loggers.TextLogger();

                rootLogger.Info(eee.Message);
                rootLogger.Info(eee.StackTrace);
            }
        }
    }
}
