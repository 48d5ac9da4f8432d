/*
 * Checks, stamps as reviewed and uploads the lab results registered under one specimen barcode.
 * shenhe finds the barcode's jy_yhxxs record and refuses it if it is missing or already has state
 * 1. For most instruments it also refuses it while any ordered t_jcxm item still lacks a result in
 * jy_yssjs. Otherwise it stamps the record and turns each raw jy_yssjs row into a jy_sqd_jg result
 * row, a jy_ltnr text entry or both, then commits. Pending t_tempdjxms rows with the same tm are
 * then folded into t_tjjd records in a second transaction. The two large branches differ in which
 * reference-range columns they read and in how they fill jy_ltnr.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using EAS.Data.ORM;
using EAS.Services;
using EAS.Data;
using RENRABEX.Entities;
using System.Data;
using EAS.Data.Linq;

namespace RENRABEX.BLL
{
    public partial class JianYanBll : IJianYan
    {
        /// <summary>
        /// Returns an OperationResult. State is 1 with "上传成功！" on success and 0 with a message on
        /// every other exit. listm is the barcode matched against jy_yhxxs.jytm and username is
        /// written as the reviewer. yqh and yydm only decide whether the completeness check runs.
        /// Exceptions raised inside the try come back as the exception text plus stack trace in
        /// Message and are not rethrown.
        /// </summary>
        public RENRABEX.Data.OperationResult shenhe(string listm, string yqh, string xm, string username, short yydm)
        {
            // The context is disposed on every return path, including the early refusals that
            // neither commit nor roll back the transaction opened below.
            using (var db = new RENRABEX.Entities.DbEntities())
            {
                // Nothing is written before the review stamp further down, so the early returns
                // before that point leave the data unchanged. Every later failure rolls back the
                // transaction then open; the stamp and the report rows are committed before the
                // pending items are merged.
                var tran = db.CreateTransaction();
                    // or is the one result object that every exit fills. Each failure exit sets
                    // State to 0 explicitly, and State becomes 1 only at the final success return.
                    var or = new RENRABEX.Data.OperationResult();
                    try
                    {
                        //上传审核功能

                        // 查找 存储用户登记 对应条码 信息的表；根据条码查找记录
                        var yhxx = db.jy_yhxxs.FirstOrDefault(t => t.jytm == listm);
                        // 如果没找到
                        if (yhxx == null)
                        {
                            or.State = 0;
                            or.Message = "没有找到当前条码的用户信息！";
                            return or;
                        }
                        // 当前条码已经上传
                        if (yhxx.state == 1)
                        {
                            // State 1 is the mark this method sets further down. Once that stamp
                            // has been committed, any later call for the same barcode stops here,
                            // even when the pending-item merge after the first commit failed.
                            or.State = 0;
                            or.Message = "当前用户数据已经上传不能重复上传！";
                            return or;
                        }

                        // isnv is 1 only when xb equals "女"; an empty, null or any other xb leaves
                        // it 0. It picks between the two large conversion branches below, which
                        // read different reference-range columns from the instrument item tables.
                        int isnv = 0;

                        //根据性别判断是否为女性
                        // 判断性别非空
                        if (!string.IsNullOrEmpty(yhxx.xb))
                            // 判断为女性
                            if ("女".Equals(yhxx.xb))
                                // 标记为1
                                isnv = 1;

                        // 根据检验日期、仪器编号和本本号查询出结果表
                        var listyssj = db.jy_yssjs.Where(t => t.jyrq == yhxx.jyrq && t.yqbh == yhxx.yqbh && t.bbh == yhxx.bbh).ToList();

                        // The completeness check runs only when yqh is none of "BW500", "UT500"
                        // and "AU680" and yydm is not 1. Any one of those values skips it, and the
                        // upload goes ahead even if some ordered items have no result.
                        if (yqh != "BW500" && yqh != "UT500" && yydm != 1 && yqh != "AU680")
                        {
                            // The query lists every t_jcxm item ordered for this barcode. It goes
                            // from the barcode's jy_sqd_mx rows (zhxmbm) through t_zhxmmx (zhbm to
                            // xmbm) to t_jcxm.jcxmbm. Single quotes in the barcode are doubled so
                            // the value stays inside the string literal, and a null barcode is
                            // turned into an empty string.
                            string sql = "select * from t_jcxm where jcxmbm in (select xmbm from t_zhxmmx where zhbm in (\r\n                         select zhxmbm from jy_sqd_mx where jytm = '" + (listm ?? "").Replace("'", "''") + "'))";

                            // dt starts with one row per ordered item. The loop below deletes each
                            // row that has a finished result, so after AcceptChanges only the
                            // missing items are left.
                            var dt = db.DataAccessor.QueryDataTable(sql);
                            // Walking i from the last row down to 0 means a deletion never shifts
                            // the index of a row that has not been visited yet, whichever way
                            // Delete treats the row.
                            for (int i = dt.Rows.Count - 1; i >= 0; i--)
                            {
                                // Every raw result of the specimen is tested against row i. One
                                // matching result is enough to drop the row, and the remaining
                                // results are still visited after the delete.
                                listyssj.ForEach(y =>
                                    {
                                        // Reading a column of a row already marked Deleted throws
                                        // in ADO.NET. This guard lets the rest of the ForEach pass
                                        // over row i once an earlier result has deleted it.
                                        if (dt.Rows[i].RowState != DataRowState.Deleted)
                                        {
                                            // An item counts as done when some raw row has an xmbm
                                            // equal to the item's "lis" column and a non-empty jg;
                                            // a matching row with an empty jg does not count. For
                                            // example, three ordered items with results for two of
                                            // them leave one row, and the upload is refused.
                                            if (y.xmbm == dt.Rows[i]["lis"].ToString() && !string.IsNullOrEmpty(y.jg))
                                            {
                                                dt.Rows[i].Delete();
                                            }
                                        }
                                    });
                            }
                            // 将对rows的更改永久化
                            dt.AcceptChanges();
                            // 如果dt数据表中还存在检验项目
                            if (dt.Rows.Count > 0)
                            {
                                // 创建一个字符串
                                string message = "";
                                // 循环遍历dt数据表里的当前行 r
                                foreach (DataRow r in dt.Rows)
                                {
                                    // 向字符串后添加 r 当前行里的检验项目名称
                                    message += r["jcxmmc"].ToString() + ",";
                                }
                                // 将格式不同的数据拼接到字符串
                                message = "标本号：" + yhxx.bbh + " 姓名：" + yhxx.xm + " 【" + message + "】项目结果未完成，无法上传数据。";
                                // The message names the missing items with a trailing comma inside
                                // the brackets, for example 【A,B,】, together with the specimen
                                // number and the name from the user record.
                                or.State = 0;
                                or.Message = message;
                                return or;
                            }
                        }

                        // 修改检验状态
                        yhxx.state = 1;
                        // 审核人为当前用户 username
                        yhxx.shyy = username;
                        // The stamp is written before any result row is built. From here on, an
                        // exception in the conversion loop is handled by the inner catch of the
                        // branch, which rolls back and returns directly, so the outer catch never
                        // sees it.
                        yhxx.shsj = DateTime.Now;
                        db.jy_yhxxs.Update(yhxx);

                        string zhxm;
                        // 男性
                        if (isnv == 0)
                        {
                            // 查询 仪器标准化项目信息 表，获取仪器下面的所有标准化项目信息
                            var yqxms = db.jy_yiqi_xms.Where(t => t.yq == yhxx.yqbh).Select(t => new { jyxm = t.xmdm, t.cksx, t.ckxx, t.dw, t.xmmc }).ToList();
                            // 查询 仪器计算项目信息 表，获取仪器下面的所有计算项目信息
                            var calcyqxms = db.jy_yiqi_xm_calcs.Where(t => t.yq == yhxx.yqbh).Select(t => new { jyxm = t.jsxm, t.cksx, t.ckxx, t.dw, t.xmmc }).ToList();
                            // 拼接 yqxms 和 calcyqxms
                            yqxms = yqxms.Concat(calcyqxms).ToList();
                            // i counts every jy_sqd_jg row built in this call, and jgsx grows only
                            // on the path that has no tjjd record. Each row's id and jgsx are jgsx
                            // + i. Trace: a first row on that path gives i 1, id 1 and jgsx 1. A
                            // second one gives i 2, id 3 and jgsx 3. A row on another path next
                            // gives i 3 and id 6, with jgsx left at 3. Both counters restart at 0
                            // on each call, and ids rise strictly within a call.
                            int i = 0;

                            // sqdjg collects the result rows in memory. They are inserted only
                            // after every raw row has been converted, so an exception inside the
                            // loop leaves none of them inserted.
                            var sqdjg = new List<RENRABEX.Entities.jy_sqd_jg>();
                            int jgsx = 0;
                            List<jy_sqd_mx> sqdxms;

                            // 将检验数据转移到检验结果表
                            try
                            {
                                // 遍历 结果表 jy_yssjs ，根据条形码表存储的信息将检查结果转移到检验结果表
                                listyssj.ForEach(y =>
                                {
                                    // These values stay empty when no instrument item matches
                                    // y.xmbm. jyxm is then "", and that empty code is used for the
                                    // jy_bmzd_b lookup and the result row.
                                    string cksx = "";
                                    string ckxx = "";
                                    string jyxm = "";
                                    string dw = "";
                                    int jszhxmbm = 0;
                                    // 从标准化项目信息 获取数据
                                    foreach (var yqxm in yqxms)
                                    {
                                        // 如果里面存在 结果项目 对应项目编码结果
                                        if (yqxm.jyxm == y.xmbm)
                                        {
                                            // 对要存储的数据赋值
                                            cksx = yqxm.cksx;
                                            ckxx = yqxm.ckxx;
                                            // jyxm takes the code from the raw row; it equals the
                                            // item's code because of the match above. The break
                                            // keeps only the first match. A code found in both
                                            // jy_yiqi_xms and jy_yiqi_xm_calcs therefore takes its
                                            // ranges and unit from jy_yiqi_xms, which is first in
                                            // the concatenated list.
                                            jyxm = y.xmbm;
                                            dw = yqxm.dw;
                                            int.TryParse(yqxm.ckxx, out jszhxmbm);
                                            // 中止循环
                                            break;
                                        }
                                    }
                                    var bzsqd = new jy_sqd_mx();
                                    // 从 检验结果信息 查询得到检验编码符合的数据
                                    var jybm = db.jy_bmzd_b.FirstOrDefault(t => t.bz == y.bz && t.bb == y.bb && t.yqbh == yhxx.yqbh && t.jybm == jyxm);
                                    // 根据 条码 对比 检验申请单明细 目前已知的编码和那些项数据的编码进行查询，得到的表里面的所有数据，构成了 检验申请单 里包含的所有项目
                                    sqdxms = db.jy_sqd_mxs.Where(t => t.jytm == yhxx.jytm).ToList();
                                    // Find applies the same jytm filter the query already used, so
                                    // bzsqd is the first jy_sqd_mx row of the barcode, or null
                                    // when there is none. Its fxxx and bz go into every result row
                                    // built below. When it is null, reading them throws as soon as
                                    // a row is built, and the catch turns that into a rollback.
                                    // The list is read again from the database for every raw row.
                                    bzsqd = sqdxms.Find(t => t.jytm == yhxx.jytm);
                                    // find() 本身就是返回sqdxms中第一个满足yhxx.jytm条件的

                                    // 如果 jybm 为空，说明没有符合要求的数据
                                    if (jybm == null)
                                    {
                                        // When jy_bmzd_b has no entry for this code, bz and bb,
                                        // the raw row's destination depends on t_tjjds. With no
                                        // record for the same tm and jyrq, or one whose jybmbb
                                        // differs from the user's brlb, it becomes a plain
                                        // jy_sqd_jg row. Otherwise it becomes a jy_ltnr text entry
                                        // for that record and, for codes that map to a group, a
                                        // grouped jy_sqd_jg row as well.
                                        var tjjd = db.t_tjjds.FirstOrDefault(t => t.tm == yhxx.tm && t.jyrq == yhxx.jyrq);

                                        // 如果 没找到符合的 tjjd 结果 或者 tjjd.jybmbb 不符合相应条码中医院的类别；tjjd 非空
                                        if (tjjd == null || tjjd.jybmbb != yhxx.brlb)
                                        {
                                            // 创建一个新的 检验结果 jy_sqd_jg 表 d
                                            var d = new jy_sqd_jg();
                                            // i++ 每次+1 ，相当于 数据id 编号/保存结果数
                                            i++;

                                            // d 向 检验结果表 中写入了相应内容
                                            d.id = jgsx + i;
                                            // On this path sqdh and jybmmx both carry the barcode,
                                            // and xmmc and jyxm both carry the raw instrument code
                                            // without any renaming.
                                            d.sqdh = yhxx.jytm;
                                            d.xmmc = jyxm;
                                            d.time = DateTime.Now;
                                            d.jyid = y.id ?? 0; //检验结果，将dt对应的id存入，便于管理监督。
                                            d.jybmmx = yhxx.jytm;
                                            // restul is set to true on every row this method
                                            // builds, whatever the result value is.
                                            d.restul = true;
                                            d.fxxx = bzsqd.fxxx;
                                            d.bz = bzsqd.bz;
                                            d.cksx = cksx;
                                            d.ckxx = ckxx;
                                            d.jyxm = jyxm;
                                            d.yxsj = DateTime.Now;
                                            d.jgsx = jgsx + i;
                                            // d 的 result 就是存储结果 y 中的 result
                                            d.result = y.jg;
                                            d.dw = dw;

                                            // d 加入检验结果表
                                            sqdjg.Add(d);
                                            // Only this path moves jgsx forward, and it moves by
                                            // the current i rather than by one; see the trace at
                                            // the counters.
                                            jgsx += i;
                                            zhxm = db.t_zhxmmx.FirstOrDefault(t => t.xmbm.ToString() == jyxm)?.zhbm.ToString();
                                        }
                                        else
                                        {
                                            // The jy_ltnr entry is looked up by the tjjd record's
                                            // unit and tm, with ksys matched against the record's
                                            // ksbm, and at most one entry is taken.
                                            var ltnr = db.jy_ltnr.Where(t => t.unit == tjjd.unit && t.tm == tjjd.tm && t.ksys == tjjd.ksbm).FirstOrDefault();

                                            if (ltnr != null)
                                            {
                                                // An existing entry has its ltz overwritten with the
                                                // result, a comma and the code; jg "3.4" with code
                                                // "B" gives "3.4,B". A null jg returns from the
                                                // lambda, so this raw row then gets neither an
                                                // updated entry nor a jy_sqd_jg row.
                                                if (y.jg != null)
                                                {
                                                    ltnr.ltz = y.jg + "," + jyxm;
                                                    ltnr.isnew = 1;
                                                }
                                                else
                                                {
                                                    return;
                                                }
                                                db.jy_ltnr.Update(ltnr);
                                            }
                                            else
                                            {
                                                // A new entry is inserted even when jg is null; in
                                                // that case ltz holds only a comma followed by the
                                                // code, because concatenating null adds nothing.
                                                var l = new jy_ltnr();
                                                l.ltz = y.jg + "," + jyxm;
                                                l.isnew = 1;
                                                l.unit = tjjd.unit;
                                                l.tm = tjjd.tm;
                                                l.jyrq = tjjd.jyrq;
                                                l.ksys = tjjd.ksbm;
                                                db.jy_ltnr.Insert(l);
                                            }
                                            // 在多个类别位置检查和jyxm字符串匹配的字符串
                                            if (jyxm.Equals("BO+RH(D)TYPE"))
                                            {
                                                // After the text entry is written, the raw code is
                                                // mapped to a report group name. This chain is
                                                // else-if, so only the first matching test renames
                                                // jyxm. "CT(直接库姆斯)" therefore ends as "直接抗人球蛋白"
                                                // here, while the independent ifs of the jybm branch
                                                // carry it on to "直接、间接抗人球蛋白".
                                                jyxm = "ABO血型";
                                            }
                                            else if (jyxm == "抗O定性" || jyxm == "反定性" || jyxm == "反定型")
                                            {
                                                jyxm = "反定型/抗体筛查";
                                            }
                                            else if (jyxm == "RH(D),RH(C),RH(E),RH(c),RH(e)")
                                            {
                                                jyxm = "RhD血型";
                                            }
                                            else if (jyxm == "CT(直接库姆斯)" || y.xmbm == "I-S")
                                            {
                                                // "I-S" is tested on y.xmbm, the raw code, so this
                                                // test still matches when no instrument item matched
                                                // and jyxm is "".
                                                jyxm = "直接抗人球蛋白";
                                            }
                                            else if (jyxm == "RPRTP")
                                            {
                                                jyxm = "RPR";
                                            }
                                            else if (jyxm == "CD3,CD4,CD8" || jyxm == "CD3,CD4,CD8(T淋巴细胞亚群)")
                                            {
                                                jyxm = "CD3、CD4、CD8(T细胞亚群)";
                                            }
                                            else if (jyxm == "CD4,CD25,CD127")
                                            {
                                                // This group name contains a carriage return and a
                                                // line feed, and it is stored in the row's jyxm
                                                // exactly as written.
                                                jyxm = "CD4+CD25+Treg\r\n(CD4+CD25+CD127- Tr细胞)";
                                            }
                                            else if (jyxm == "CD3,CD19,CD16+CD56")
                                            {
                                                jyxm = "CD3、CD19、CD16+CD56(淋巴细胞)";
                                            }
                                            else if (jyxm == "免疫球蛋白A" || jyxm == "免疫球蛋白G" || jyxm == "免疫球蛋白M")
                                            {
                                                jyxm = "免疫球蛋白(IgA、IgG、IgM)";
                                            }
                                            else if (jyxm == "Dr")
                                            {
                                                jyxm = "RBC直方图";
                                            }
                                            else if (jyxm == "CRT" || jyxm == "SIG" || jyxm == "尿HGB")
                                            {
                                                jyxm = "尿常规";
                                            }
                                            else if (jyxm == "AvgCOD" || jyxm == "AvgCV" || jyxm == "AvgDIST" || jyxm == "COD" || jyxm == "Conc" || jyxm == "CV" || jyxm == "IB1000" || jyxm == "IB1200" || jyxm == "MPV" || jyxm == "NEg" || jyxm == "Num" || jyxm == "Ratio" || jyxm == "SCS" || jyxm == "SD" || jyxm == "SpiMC" || jyxm == "SpiSD" || jyxm == "Z" || jyxm == "ZR")
                                            {
                                                jyxm = "化学发光(中心库)";
                                            }
                                            else if (jyxm == "GLU" || jyxm == "ERY" || jyxm == "WBN" || jyxm == "Vol" || jyxm == "Tes" || jyxm == "SGN" || jyxm == "PH" || jyxm == "NIT" || jyxm == "KET" || jyxm == "URo" || jyxm == "LEU")
                                            {
                                                // All these tests are exact, case-sensitive string
                                                // comparisons, so a code differing only in letter
                                                // case matches no group and reaches the final
                                                // return.
                                                jyxm = "尿常规(配套仪器)";
                                            }
                                            else if (jyxm == "CO2")
                                            {
                                                jyxm = "电解质";
                                            }
                                            else if (jyxm == "G")
                                            {
                                                jyxm = "HbA1c";
                                            }
                                            else if (jyxm == "延时离心凝聚法")
                                            {
                                                jyxm = "交叉配血(延时离心凝聚法)";
                                            }
                                            else if (jyxm == "快速离心凝集法")
                                            {
                                                jyxm = "交叉配血(快速离心凝聚法)";
                                            }
                                            else if (jyxm == "微柱凝胶法")
                                            {
                                                jyxm = "交叉配血(微柱凝胶法)";
                                            }
                                            else if (jyxm == "直接抗人球蛋白" || jyxm == "间接抗人球蛋白")
                                            {
                                                jyxm = "直接、间接抗人球蛋白";
                                            }
                                            else if (y.xmbm == "WBCWBCRBCPLT" || jyxm.Equals("平均红细胞血红蛋白浓度") || jyxm == "红细胞分布宽度" || jyxm == "平均红细胞容积" || jyxm == "平均血小板容积" || jyxm == "白细胞数目" || jyxm.Equals("大血小板比率") || jyxm.Equals("红细胞压积") || jyxm == "红细胞数目" || jyxm == "红细胞直方图" || jyxm == "白细胞直方图" || jyxm == "血小板直方图" || jyxm == "淋巴细胞计数" || jyxm == "单核细胞计数" || jyxm == "嗜碱性粒细胞计数" || jyxm == "嗜酸性粒细胞计数" || jyxm == "中性粒细胞计数" || jyxm == "中间细胞计数" || jyxm == "网织红细胞数目" || jyxm == "网织红细胞计算值" || jyxm == "平均网状细胞体积" //血常规
                                                || y.xmbm == "WBCRBCPLT" || y.xmbm == "HGBHCTMCVMCHMCHC" || y.xmbm == "ESRIRNECRETIC" || y.xmbm == "FR" || y.xmbm == "TYx" //血细胞
                )
                                            {
                                                // The blood-routine group is chosen either by one of
                                                // six raw xmbm values or by one of the listed item
                                                // names in jyxm. The single condition spans two
                                                // source lines.
                                                jyxm = "三大常规";
                                            }
                                            else if (jyxm == "AAT" || jyxm == "APOA1" || jyxm == "TP-II" || jyxm == "转铁蛋白" || jyxm == "超敏C-反应蛋白") //特定蛋白质
                                            {
                                                jyxm = "特定蛋白";
                                            }
                                            else if (jyxm == "(RF)类风湿因子" || jyxm == "ASO") //免疫
                                            {
                                                jyxm = "免疫比浊";
                                            }
                                            else if (jyxm == "促甲状腺素" || jyxm == "甲状腺素" || jyxm == "游离甲状腺素" || jyxm == "游离三碘甲状腺素" || jyxm == "三碘甲状腺物" || jyxm == "促红细胞生成素" || jyxm == "睾酮") //rcyx
                                            {
                                                // The final else returns from the lambda for any
                                                // code outside these groups. By then its jy_ltnr
                                                // entry has already been written, so such a code
                                                // ends with a text entry and no jy_sqd_jg row.
                                                jyxm = "激素";
                                            }
                                            else
                                                return;
                                            // 存储病人抗核体的检验结果
                                            if (y.xmbm.Equals("AC-ANTI-DSDNA"))
                                            {
                                                // Only codes that reached a group get here. The
                                                // antibody codes are renamed on the y object from
                                                // listyssj itself, and the renamed value is what
                                                // d.xmmc receives while the group name goes into
                                                // d.jyxm.
                                                y.xmbm = "dsDNA";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-SSA60"))
                                            {
                                                y.xmbm = "SSA52kD";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-SSA52"))
                                            {
                                                y.xmbm = "SSA30 kD";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-SSB"))
                                            {
                                                y.xmbm = "SSB";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-RNP|SM"))
                                            {
                                                // Equals is exact, so "AC-ANTI-RNP|SM" and
                                                // "AC-ANTI-RNP" are separate codes, and the order of
                                                // these two tests does not change the outcome.
                                                y.xmbm = "SM";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-RNP"))
                                            {
                                                y.xmbm = "RNP";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-RIBOSOMAL"))
                                            {
                                                y.xmbm = "核糖体P蛋白";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-PM-1"))
                                            {
                                                y.xmbm = "PM-ScI100";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-NUPHP"))
                                            {
                                                y.xmbm = "Nuc蛋白";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-NUDEAR57"))
                                            {
                                                y.xmbm = "Ku";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-JO-1"))
                                            {
                                                y.xmbm = "Jo-1";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-CENB"))
                                            {
                                                y.xmbm = "CENP-B";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-CENA"))
                                            {
                                                y.xmbm = "CENP-A";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-CENP17"))
                                            {
                                                y.xmbm = "CENP-17";
                                            }
                                            else if (y.xmbm.Equals("AC-ANTI-CENB1"))
                                            {
                                                y.xmbm = "CENP-B1";
                                            }
                                            else if (y.xmbm.Equals("C-ANTI-PM-SCL1"))
                                            {
                                                y.xmbm = "PM-ScI75";
                                            }
                                            else if (y.xmbm.Equals("C-ANTI-SUPTO"))
                                            {
                                                y.xmbm = "Su";
                                            }
                                            // This row does not move jgsx, so its id is jgsx + i
                                            // with jgsx unchanged; ids still rise because i has
                                            // just grown by one.
                                            var d = new jy_sqd_jg();
                                            i++;

                                            d.id = jgsx + i;
                                            d.sqdh = yhxx.jytm;
                                            d.time = DateTime.Now;
                                            d.jybmmx = yhxx.jytm;
                                            d.restul = true;
                                            d.fxxx = bzsqd.fxxx;
                                            d.bz = bzsqd.bz;
                                            d.cksx = cksx;
                                            d.ckxx = ckxx;
                                            d.jyxm = jyxm;
                                            d.yxsj = DateTime.Now;
                                            d.jgsx = jgsx + i;
                                            d.jyid = y.id ?? 0; //检验结果，将dt对应的id存入，便于管理监督。
                                            // xmmc holds the possibly renamed raw code and jyxm
                                            // the group name. The row built when no tjjd record
                                            // matched holds the unrenamed raw code in both.
                                            d.xmmc = y.xmbm;

                                            d.result = y.jg;
                                            d.dw = dw;

                                            sqdjg.Add(d);
                                            zhxm = db.t_zhxmmx.FirstOrDefault(t => t.xmbm.ToString() == jyxm)?.zhbm.ToString();
                                        }
                                    }
                                    else
                                    {
                                        // When jy_bmzd_b knows the code, every raw row yields
                                        // exactly one jy_sqd_jg row and jy_ltnr is not touched.
                                        // These renames are independent ifs, so a later test sees
                                        // the result of an earlier one. A code that matches none
                                        // keeps its raw value instead of being dropped.
                                        if (jyxm.Equals("BO+RH(D)TYPE"))
                                        {
                                            jyxm = "ABO血型";
                                        }
                                        if (jyxm == "抗O定性" || jyxm == "反定性" || jyxm == "反定型")
                                        {
                                            jyxm = "反定型/抗体筛查";
                                        }
                                        if (jyxm == "RH(D),RH(C),RH(E),RH(c),RH(e)")
                                        {
                                            jyxm = "RhD血型";
                                        }
                                        if (jyxm == "CT(直接库姆斯)" || y.xmbm == "I-S")
                                        {
                                            jyxm = "直接抗人球蛋白";
                                        }
                                        if (jyxm == "RPRTP")
                                        {
                                            jyxm = "RPR";
                                        }
                                        if (jyxm == "CD3,CD4,CD8" || jyxm == "CD3,CD4,CD8(T淋巴细胞亚群)")
                                        {
                                            jyxm = "CD3、CD4、CD8(T细胞亚群)";
                                        }
                                        if (jyxm == "CD4,CD25,CD127")
                                        {
                                            jyxm = "CD4+CD25+Treg\r\n(CD4+CD25+CD127- Tr细胞)";
                                        }
                                        if (jyxm == "CD3,CD19,CD16+CD56")
                                        {
                                            jyxm = "CD3、CD19、CD16+CD56(淋巴细胞)";
                                        }
                                        if (jyxm == "免疫球蛋白A" || jyxm == "免疫球蛋白G" || jyxm == "免疫球蛋白M")
                                        {
                                            jyxm = "免疫球蛋白(IgA、IgG、IgM)";
                                        }
                                        if (jyxm == "Dr")
                                        {
                                            jyxm = "RBC直方图";
                                        }
                                        if (jyxm == "CRT" || jyxm == "SIG" || jyxm == "尿HGB")
                                        {
                                            jyxm = "尿常规";
                                        }
                                        if (jyxm == "AvgCOD" || jyxm == "AvgCV" || jyxm == "AvgDIST" || jyxm == "COD" || jyxm == "Conc" || jyxm == "CV" || jyxm == "IB1000" || jyxm == "IB1200" || jyxm == "MPV" || jyxm == "NEg" || jyxm == "Num" || jyxm == "Ratio" || jyxm == "SCS" || jyxm == "SD" || jyxm == "SpiMC" || jyxm == "SpiSD" || jyxm == "Z" || jyxm == "ZR")
                                        {
                                            jyxm = "化学发光(中心库)";
                                        }
                                        if (jyxm == "GLU" || jyxm == "ERY" || jyxm == "WBN" || jyxm == "Vol" || jyxm == "Tes" || jyxm == "SGN" || jyxm == "PH" || jyxm == "NIT" || jyxm == "KET" || jyxm == "URo" || jyxm == "LEU")
                                        {
                                            jyxm = "尿常规(配套仪器)";
                                        }
                                        if (jyxm == "CO2")
                                        {
                                            jyxm = "电解质";
                                        }
                                        if (jyxm == "G")
                                        {
                                            jyxm = "HbA1c";
                                        }
                                        if (jyxm == "延时离心凝聚法")
                                        {
                                            jyxm = "交叉配血(延时离心凝聚法)";
                                        }
                                        if (jyxm == "快速离心凝集法")
                                        {
                                            jyxm = "交叉配血(快速离心凝聚法)";
                                        }
                                        if (jyxm == "微柱凝胶法")
                                        {
                                            jyxm = "交叉配血(微柱凝胶法)";
                                        }
                                        if (jyxm == "直接抗人球蛋白" || jyxm == "间接抗人球蛋白")
                                        {
                                            // This test also catches the output of the "CT(直接库姆斯)"
                                            // and "I-S" test above, so those codes end as
                                            // "直接、间接抗人球蛋白" on this path.
                                            jyxm = "直接、间接抗人球蛋白";
                                        }
                                        if (y.xmbm == "WBCWBCRBCPLT" || (jyxm.Equals("平均红细胞血红蛋白浓度") || jyxm == "红细胞分布宽度" || jyxm == "平均红细胞容积" || jyxm == "平均血小板容积" || jyxm == "白细胞数目" || jyxm.Equals("大血小板比率") || jyxm.Equals("红细胞压积") || jyxm == "红细胞数目" || jyxm == "红细胞直方图" || jyxm == "白细胞直方图" || jyxm == "血小板直方图" || jyxm == "淋巴细胞计数" || jyxm == "单核细胞计数" || jyxm == "嗜碱性粒细胞计数" || jyxm == "嗜酸性粒细胞计数" || jyxm == "中性粒细胞计数" || jyxm == "中间细胞计数" || jyxm == "网织红细胞数目" || jyxm == "网织红细胞计算值" || jyxm == "平均网状细胞体积" || y.xmbm == "WBCRBCPLT" || y.xmbm == "HGBHCTMCVMCHMCHC" || y.xmbm == "ESRIRNECRETIC" || y.xmbm == "FR" || y.xmbm == "TYx"))//血常规
                                        {
                                            // The raw-code tests inside this condition read y.xmbm
                                            // before the antibody renaming below can change it.
                                            jyxm = "三大常规";
                                        }
                                        if (jyxm == "AAT" || jyxm == "APOA1" || jyxm == "TP-II" || jyxm == "转铁蛋白" || jyxm == "超敏C-反应蛋白")//特定蛋白质
                                        {
                                            jyxm = "特定蛋白";
                                        }
                                        if (jyxm == "(RF)类风湿因子" || jyxm == "ASO")//免疫
                                        {
                                            jyxm = "免疫比浊";
                                        }
                                        if (jyxm == "促甲状腺素" || jyxm == "甲状腺素" || jyxm == "游离甲状腺素" || jyxm == "游离三碘甲状腺素" || jyxm == "三碘甲状腺物" || jyxm == "促红细胞生成素" || jyxm == "睾酮")//rcyx
                                        {
                                            jyxm = "激素";
                                        }

                                        // This is the same antibody renaming as in the tjjd path.
                                        // It runs after the group mapping, so no group test ever
                                        // sees a renamed code.
                                        if (y.xmbm.Equals("AC-ANTI-DSDNA"))
                                        {
                                            y.xmbm = "dsDNA";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-SSA60"))
                                        {
                                            y.xmbm = "SSA52kD";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-SSA52"))
                                        {
                                            y.xmbm = "SSA30 kD";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-SSB"))
                                        {
                                            y.xmbm = "SSB";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-RNP|SM"))
                                        {
                                            y.xmbm = "SM";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-RNP"))
                                        {
                                            y.xmbm = "RNP";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-RIBOSOMAL"))
                                        {
                                            y.xmbm = "核糖体P蛋白";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-PM-1"))
                                        {
                                            y.xmbm = "PM-ScI100";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-NUPHP"))
                                        {
                                            y.xmbm = "Nuc蛋白";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-NUDEAR57"))
                                        {
                                            y.xmbm = "Ku";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-JO-1"))
                                        {
                                            y.xmbm = "Jo-1";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-CENB"))
                                        {
                                            y.xmbm = "CENP-B";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-CENA"))
                                        {
                                            y.xmbm = "CENP-A";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-CENP17"))
                                        {
                                            y.xmbm = "CENP-17";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-CENB1"))
                                        {
                                            y.xmbm = "CENP-B1";
                                        }
                                        else if (y.xmbm.Equals("C-ANTI-PM-SCL1"))
                                        {
                                            y.xmbm = "PM-ScI75";
                                        }
                                        else if (y.xmbm.Equals("C-ANTI-SUPTO"))
                                        {
                                            y.xmbm = "Su";
                                        }
                                        // jgsx is not moved here either; the id follows the trace
                                        // at the counters.
                                        var d = new jy_sqd_jg();
                                        i++;

                                        d.id = jgsx + i;
                                        d.sqdh = yhxx.jytm;
                                        d.time = DateTime.Now;
                                        d.jybmmx = yhxx.jytm;
                                        d.restul = true;
                                        d.fxxx = bzsqd.fxxx;
                                        d.bz = bzsqd.bz;
                                        d.cksx = cksx;
                                        d.ckxx = ckxx;
                                        d.jyxm = jyxm;
                                        d.yxsj = DateTime.Now;
                                        d.jyid = y.id ?? 0; //检验结果，将dt对应的id存入，便于管理监督。
                                        d.jgsx = jgsx + i;
                                        d.xmmc = y.xmbm;

                                        d.result = y.jg;
                                        d.dw = dw;

                                        sqdjg.Add(d);
                                        zhxm = db.t_zhxmmx.FirstOrDefault(t => t.xmbm.ToString() == jyxm)?.zhbm.ToString();
                                    }

                                });
                                // Rows are inserted one at a time through the ORM, in the order
                                // the raw rows were visited, and only once the whole loop has
                                // finished.
                                sqdjg.ForEach(d => db.OrmAccessor.Insert(d));
                            }
                            catch (Exception e)
                            {
                                // This rolls back the only transaction open at this point, undoing
                                // the stamp, the jy_ltnr writes and any inserted rows. It then
                                // returns, so the outer catch does not handle this exception a
                                // second time.
                                tran.Rollback();
                                or.State = 0;
                                // The message carries the exception text immediately followed by
                                // its stack trace, with no separator.
                                or.Message = e.Message + e.StackTrace;
                                return or;
                            }

                            sqdxms = db.jy_sqd_mxs.Where(t => t.jytm == yhxx.jytm).ToList();
                            // Pending t_tempdjxms rows are fetched by the user's tm, not by the
                            // barcode. With none, the first transaction is simply committed and
                            // the method goes on to report success.
                            var tempdjxms = db.t_tempdjxms.Where(t => t.tm == yhxx.tm).ToList();
                            if (tempdjxms.Count == 0)
                            {
                                tran.Commit();
                            }
                            else
                            {
                                // The filter to st other than "1" runs only after the count check.
                                // If every pending row has st "1", the list is empty and the loop
                                // does nothing. The code after it still inserts or updates a
                                // t_tjjd that carries only zdjg "未见异常".
                                tempdjxms = tempdjxms.Where(t => t.st != "1").ToList();
                                // 用临时登记项目表更新临检危言项目
                                tran.Commit();
                                // The first commit has already made the stamp permanent. A failure
                                // after this point rolls back only the merge, so the barcode stays
                                // at state 1 and a repeated call is refused at the state check.
                                tran = db.CreateTransaction();
                                // tjjd starts blank. The first pending row that leaves jcxm
                                // non-empty fills it, and every later row is written as its own
                                // record and folded into tjjd by name and upload time.
                                var tjjd = new t_tjjd();
                                tempdjxms.ForEach(t =>
                                {
                                    // A row with an empty sqxm leaves jcxm empty unless a last
                                    // group supplies a name. The next row then takes this branch
                                    // again and overwrites every field.
                                    if (string.IsNullOrEmpty(tjjd.jcxm))
                                    {
                                        tjjd.jcxm = t.sqxm;
                                        tjjd.zdjg = t.jg;
                                        tjjd.scsj = t.scsj;
                                        tjjd.brlb = t.brlb;
                                        tjjd.checkpoint = t.checkpoint;
                                        tjjd.isling = t.isling;
                                        tjjd.jiapian = t.jiapian;
                                        tjjd.jzks = t.jzks;
                                        tjjd.unit = t.unit;
                                        tjjd.jybmbb = t.bbbh;
                                        tjjd.tm = t.tm;
                                        tjjd.xb = t.xb;
                                        tjjd.xm = t.xm;
                                        tjjd.yzlx = t.yzztlx;
                                        tjjd.ks = t.ksmc;
                                        tjjd.ksbm = t.ksbm;
                                        tjjd.yjtj = t.yjtj;
                                        tjjd.jyrq = t.jyrq;
                                        // getxmgroup is asked for a group of the requested item.
                                        // Only a returned group with islast set replaces jcxm with
                                        // its groupname and zxks with its wzks. No group, or a
                                        // group without islast, keeps the row's own zxks.
                                        var ag = xmgroupbll.getxmgroup(t.sqxm);
                                        if (ag != null)
                                        {
                                            if (ag.islast)
                                            {
                                                tjjd.jcxm = ag.groupname;
                                                tjjd.zxks = ag.wzks;
                                            }
                                            else
                                            {
                                                tjjd.zxks = t.zxks;
                                            }
                                        }
                                        else
                                        {
                                            tjjd.zxks = t.zxks;
                                        }
                                        tjjd.jzks = t.jzks;

                                    }
                                    else
                                    {
                                        // Each further pending row becomes its own t_tjjd
                                        // candidate, filled like tjjd except that jyrq is not
                                        // copied.
                                        var tjjd1 = new t_tjjd();
                                        tjjd1.jcxm = t.sqxm;
                                        tjjd1.zdjg = t.jg;
                                        tjjd1.scsj = t.scsj;
                                        tjjd1.zxks = t.zxks;
                                        tjjd1.brlb = t.brlb;
                                        tjjd1.checkpoint = t.checkpoint;
                                        tjjd1.isling = t.isling;
                                        tjjd1.jiapian = t.jiapian;
                                        tjjd1.jzks = t.jzks;
                                        tjjd1.unit = t.unit;
                                        tjjd1.jybmbb = t.bbbh;
                                        tjjd1.tm = t.tm;
                                        tjjd1.xb = t.xb;
                                        tjjd1.xm = t.xm;
                                        tjjd1.yzlx = t.yzztlx;
                                        tjjd1.ks = t.ksmc;
                                        tjjd1.ksbm = t.ksbm;
                                        tjjd1.yjtj = t.yjtj;
                                        var ag = xmgroupbll.getxmgroup(t.sqxm);
                                        if (ag != null)
                                        {
                                            if (ag.islast)
                                            {
                                                tjjd1.jcxm = ag.groupname;
                                                tjjd1.zxks = ag.wzks;
                                            }
                                            else
                                            {
                                                tjjd1.zxks = t.zxks;
                                            }
                                        }
                                        else
                                        {
                                            tjjd1.zxks = t.zxks;
                                        }
                                        tjjd1.jzks = t.jzks;
                                        // A stored t_tjjd with the same tm and ksbm decides
                                        // between inserting the candidate and updating with it.
                                        // Only in the update case are its name and time also
                                        // folded into tjjd.
                                        var tjjd1_old = db.t_tjjds.FirstOrDefault(y => y.tm == tjjd1.tm && y.ksbm == tjjd1.ksbm);
                                        if (tjjd1_old == null)
                                        {
                                            db.t_tjjds.Insert(tjjd1);
                                        }
                                        else
                                        {
                                            // Contains is a substring test, so a name already
                                            // present as part of a longer one is not appended. For
                                            // example, jcxm "AB" with "A" stays "AB", while "AB"
                                            // with "C" becomes "AB,C".
                                            if (!tjjd.jcxm.Contains(tjjd1.jcxm))
                                            {
                                                tjjd.jcxm = tjjd.jcxm + "," + tjjd1.jcxm;
                                            }

                                            // The time is folded in when the stored record has no
                                            // time, is older than this row, or this row has none.
                                            // A lifted comparison with a null side is false, so
                                            // the ternary takes tjjd1.scsj whenever either value
                                            // is null. With two non-null times it keeps the later
                                            // one.
                                            if (tjjd1_old.scsj == null || tjjd1_old.scsj < tjjd1.scsj || tjjd1.scsj == null)
                                            {
                                                tjjd.scsj = tjjd.scsj > tjjd1.scsj ? tjjd.scsj : tjjd1.scsj;
                                            }

                                            db.t_tjjds.Update(tjjd1);
                                        }
                                    }
                                });

                                // A merged record without a finding gets "未见异常", which the
                                // combining step below treats as carrying no finding.
                                if (string.IsNullOrEmpty(tjjd.zdjg))
                                {
                                    tjjd.zdjg = "未见异常";
                                }
                                // A stored record with tjjd's tm and ksbm either is absent, in
                                // which case tjjd is inserted, or gets updated from tjjd after the
                                // findings are combined.
                                var oldtjjd = db.t_tjjds.FirstOrDefault(y => y.tm == tjjd.tm && y.ksbm == tjjd.ksbm);
                                if (oldtjjd == null)
                                {
                                    db.t_tjjds.Insert(tjjd);
                                }
                                else
                                {
                                    // Findings combine like this. A stored "未见异常" is replaced by
                                    // the new text. A stored finding is kept when the new one is
                                    // "未见异常". Otherwise both are joined by a line break, old
                                    // first: "A" and "B" give "A\r\nB".
                                    if (oldtjjd.zdjg != "未见异常")
                                    {
                                        if (tjjd.zdjg == "未见异常")
                                        {
                                            tjjd.zdjg = oldtjjd.zdjg;
                                        }
                                        else
                                        {
                                            tjjd.zdjg = oldtjjd.zdjg + "\r\n" + tjjd.zdjg;
                                        }

                                    }

                                    // Update receives tjjd, the object built here, and not the
                                    // loaded oldtjjd; only zdjg takes anything from the stored
                                    // record.
                                    db.t_tjjds.Update(tjjd);
                                }


                                // Commits the merge; the success result at the end of the method
                                // follows.
                                tran.Commit();
                            }
                        }
                        else
                        {
                            // With isnv 1 the same conversion reads the cksx1 and ckxx1 reference
                            // columns instead. Codes missing from jy_bmzd_b are handled
                            // differently here: a matching tjjd record gets only a jy_ltnr text
                            // entry, with isfail deciding its text. Codes present in jy_bmzd_b are
                            // renamed and stored exactly as in the other branch.
                            var yqxms1 = db.jy_yiqi_xms.Where(t => t.yq == yhxx.yqbh).Select(t => new { jyxm = t.xmdm, cksx = t.cksx1, ckxx = t.ckxx1, t.dw, t.xmmc }).ToList();
                            var calcyqxms1 = db.jy_yiqi_xm_calcs.Where(t => t.yq == yhxx.yqbh).Select(t => new { jyxm = t.jsxm, cksx = t.cksx1, ckxx = t.ckxx1, t.dw, t.xmmc }).ToList();
                            yqxms1 = yqxms1.Concat(calcyqxms1).ToList();

                            // The counters behave as in the other branch: i grows with every row
                            // built, and jgsx grows only on the path without a tjjd record.
                            int i = 0;

                            var sqdjg = new List<RENRABEX.Entities.jy_sqd_jg>();
                            int jgsx = 0;
                            List<jy_sqd_mx> sqdxms;

                            try
                            {
                                listyssj.ForEach(y =>
                                {
                                    string cksx = "";
                                    string ckxx = "";
                                    string jyxm = "";
                                    string dw = "";
                                    int jszhxmbm = 0;

                                    // First match wins as before, and jyxm stays "" when no item
                                    // matches the raw code.
                                    foreach (var yqxm in yqxms1)
                                    {
                                        if (yqxm.jyxm == y.xmbm)
                                        {
                                            cksx = yqxm.cksx;
                                            ckxx = yqxm.ckxx;
                                            jyxm = y.xmbm;
                                            dw = yqxm.dw;
                                            int.TryParse(yqxm.ckxx, out jszhxmbm);
                                            break;
                                        }
                                    }
                                    var bzsqd = new jy_sqd_mx();
                                    var jybm = db.jy_bmzd_b.FirstOrDefault(t => t.bz == y.bz && t.bb == y.bb && t.yqbh == yhxx.yqbh && t.jybm == jyxm);
                                    sqdxms = db.jy_sqd_mxs.Where(t => t.jytm == yhxx.jytm).ToList();
                                    // This is the same first-row lookup as before. A barcode with
                                    // no jy_sqd_mx row makes bzsqd null, and the field reads below
                                    // throw into the rollback as soon as a row is built.
                                    bzsqd = sqdxms.Find(t => t.jytm == yhxx.jytm);
                                    if (jybm == null)
                                    {
                                        //自定义仪器数据

                                        var tjjd = db.t_tjjds.FirstOrDefault(t => t.tm == yhxx.tm && (t.jyrq == yhxx.jyrq));
                                        // Without a usable tjjd record the raw row becomes a
                                        // jy_sqd_jg row carrying the raw code in both xmmc and
                                        // jyxm.
                                        if (tjjd == null || tjjd.jybmbb != yhxx.brlb)
                                        {
                                            var d = new jy_sqd_jg();
                                            i++;

                                            d.id = jgsx + i;
                                            d.sqdh = yhxx.jytm;

                                            d.time = DateTime.Now;
                                            d.jybmmx = yhxx.jytm;
                                            d.restul = true;
                                            d.fxxx = bzsqd.fxxx;
                                            d.bz = bzsqd.bz;
                                            d.cksx = cksx;
                                            d.ckxx = ckxx;
                                            d.jyxm = jyxm;
                                            d.yxsj = DateTime.Now;
                                            d.jgsx = jgsx + i;
                                            d.xmmc = jyxm;
                                            d.result = y.jg;
                                            d.dw = dw;

                                            d.jyid = y.id ?? 0; //检验结果，将dt对应的id存入，便于管理监督。

                                            sqdjg.Add(d);
                                            // jgsx grows by i here, so two such rows in a row at
                                            // the start of a call get ids 1 and 3.
                                            jgsx += i;
                                            zhxm = db.t_zhxmmx.FirstOrDefault(t => t.xmbm.ToString() == jyxm)?.zhbm.ToString();
                                        }
                                        else
                                        {
                                            // From here the raw row only updates or creates a
                                            // jy_ltnr entry. No code after this block builds a
                                            // jy_sqd_jg row for it, and no group mapping is
                                            // applied.
                                            var ltnr = db.jy_ltnr.Where(t => t.unit == tjjd.unit && t.tm == tjjd.tm && t.ksys == tjjd.ksbm).FirstOrDefault();
                                            if (ltnr != null)
                                            {
                                                // An existing entry is appended to rather than
                                                // overwritten: ltz "1.2 A" with jg "3.4" and code
                                                // "B" becomes "1.2 A,3.4 B". For isfail 0 or 1, a
                                                // null jg returns without saving the entry.
                                                if (y.isfail == 0)
                                                {
                                                    if (y.jg != null)
                                                    {
                                                        ltnr.ltz = ltnr.ltz + "," + y.jg + " " + jyxm;//如果z里面有数据则接着填空写
                                                        ltnr.isnew = 1;
                                                    }
                                                    else
                                                    {
                                                        return;
                                                    }
                                                }
                                                else//如果为1则标记有不合格
                                                {
                                                    if (y.isfail == 1)
                                                    {
                                                        if (y.jg != null)
                                                        {
                                                            ltnr.ltz = ltnr.ltz + "," + y.jg + " " + jyxm;//如果z里面有数据则接着填空写
                                                            ltnr.isnew = 1;
                                                        }
                                                        else
                                                        {
                                                            return;
                                                        }
                                                    }
                                                    // Any isfail other than 0 or 1 skips the append and
                                                    // still reaches the update. The text is cleared only
                                                    // while isnew is 0, so an entry that an earlier call
                                                    // marked new keeps its text.
                                                    if (ltnr.isnew == 0) //如果不合格则z仍然为空
                                                    {
                                                        ltnr.ltz = "";
                                                    }
                                                }


                                                db.jy_ltnr.Update(ltnr);
                                            }
                                            else
                                            {
                                                var l = new jy_ltnr();
                                                // The id is the table's current maximum plus one.
                                                // ISNULL turns an empty table's null maximum into 0,
                                                // giving id 1; a largest id of 41 gives 42.
                                                l.id = long.Parse(db.ExecuteScalar("select isnull(max(id),0) from jy_ltnr").ToString()) + 1;
                                                // isfail 0 and 1 store the same text: jg, a space
                                                // and the code. Any other value stores no text and
                                                // sets isnew to 0.
                                                if (y.isfail == 0)
                                                {
                                                    l.ltz = y.jg + " " + jyxm;
                                                    l.isnew = 1;
                                                }
                                                else if (y.isfail == 1)//如果为1则标记有不合格
                                                {
                                                    l.ltz = y.jg + " " + jyxm;
                                                    l.isnew = 1;
                                                }
                                                else
                                                {
                                                    l.ltz = null;
                                                    l.isnew = 0;
                                                }


                                                l.unit = tjjd.unit;
                                                l.tm = tjjd.tm;
                                                l.jyrq = tjjd.jyrq;
                                                l.ksys = tjjd.ksbm;
                                                db.jy_ltnr.Insert(l);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // This part is the same as the jybm path of the other
                                        // branch: independent renames, antibody codes, and exactly
                                        // one jy_sqd_jg row for each raw row.
                                        if (jyxm.Equals("BO+RH(D)TYPE"))
                                        {
                                            jyxm = "ABO血型";
                                        }
                                        if (jyxm == "抗O定性" || jyxm == "反定性" || jyxm == "反定型")
                                        {
                                            jyxm = "反定型/抗体筛查";
                                        }
                                        if (jyxm == "RH(D),RH(C),RH(E),RH(c),RH(e)")
                                        {
                                            jyxm = "RhD血型";
                                        }
                                        if (jyxm == "CT(直接库姆斯)" || y.xmbm == "I-S")
                                        {
                                            // As in the other branch, an "I-S" raw code or
                                            // "CT(直接库姆斯)" is renamed here and then renamed again
                                            // at the "直接、间接抗人球蛋白" test below.
                                            jyxm = "直接抗人球蛋白";
                                        }
                                        if (jyxm == "RPRTP")
                                        {
                                            jyxm = "RPR";
                                        }
                                        if (jyxm == "CD3,CD4,CD8" || jyxm == "CD3,CD4,CD8(T淋巴细胞亚群)")
                                        {
                                            jyxm = "CD3、CD4、CD8(T细胞亚群)";
                                        }
                                        if (jyxm == "CD4,CD25,CD127")
                                        {
                                            jyxm = "CD4+CD25+Treg\r\n(CD4+CD25+CD127- Tr细胞)";
                                        }
                                        if (jyxm == "CD3,CD19,CD16+CD56")
                                        {
                                            jyxm = "CD3、CD19、CD16+CD56(淋巴细胞)";
                                        }
                                        if (jyxm == "免疫球蛋白A" || jyxm == "免疫球蛋白G" || jyxm == "免疫球蛋白M")
                                        {
                                            jyxm = "免疫球蛋白(IgA、IgG、IgM)";
                                        }
                                        if (jyxm == "Dr")
                                        {
                                            jyxm = "RBC直方图";
                                        }
                                        if (jyxm == "CRT" || jyxm == "SIG" || jyxm == "尿HGB")
                                        {
                                            jyxm = "尿常规";
                                        }
                                        if (jyxm == "AvgCOD" || jyxm == "AvgCV" || jyxm == "AvgDIST" || jyxm == "COD" || jyxm == "Conc" || jyxm == "CV" || jyxm == "IB1000" || jyxm == "IB1200" || jyxm == "MPV" || jyxm == "NEg" || jyxm == "Num" || jyxm == "Ratio" || jyxm == "SCS" || jyxm == "SD" || jyxm == "SpiMC" || jyxm == "SpiSD" || jyxm == "Z" || jyxm == "ZR")
                                        {
                                            jyxm = "化学发光(中心库)";
                                        }
                                        if (jyxm == "GLU" || jyxm == "ERY" || jyxm == "WBN" || jyxm == "Vol" || jyxm == "Tes" || jyxm == "SGN" || jyxm == "PH" || jyxm == "NIT" || jyxm == "KET" || jyxm == "URo" || jyxm == "LEU")
                                        {
                                            jyxm = "尿常规(配套仪器)";
                                        }
                                        if (jyxm == "CO2")
                                        {
                                            jyxm = "电解质";
                                        }
                                        if (jyxm == "G")
                                        {
                                            jyxm = "HbA1c";
                                        }
                                        if (jyxm == "延时离心凝聚法")
                                        {
                                            jyxm = "交叉配血(延时离心凝聚法)";
                                        }
                                        if (jyxm == "快速离心凝集法")
                                        {
                                            jyxm = "交叉配血(快速离心凝聚法)";
                                        }
                                        if (jyxm == "微柱凝胶法")
                                        {
                                            jyxm = "交叉配血(微柱凝胶法)";
                                        }
                                        if (jyxm == "直接抗人球蛋白" || jyxm == "间接抗人球蛋白")
                                        {
                                            jyxm = "直接、间接抗人球蛋白";
                                        }
                                        if (y.xmbm == "WBCWBCRBCPLT" || (jyxm.Equals("平均红细胞血红蛋白浓度") || jyxm == "红细胞分布宽度" || jyxm == "平均红细胞容积" || jyxm == "平均血小板容积" || jyxm == "白细胞数目" || jyxm.Equals("大血小板比率") || jyxm == "红细胞数目" || jyxm.Equals("红细胞压积") || jyxm == "红细胞直方图" || jyxm == "白细胞直方图" || jyxm == "血小板直方图" || jyxm == "淋巴细胞计数" || jyxm == "单核细胞计数" || jyxm == "嗜碱性粒细胞计数" || jyxm == "嗜酸性粒细胞计数" || jyxm == "中性粒细胞计数" || jyxm == "中间细胞计数" || jyxm == "网织红细胞数目" || jyxm == "网织红细胞计算值" || jyxm == "平均网状细胞体积" || y.xmbm == "WBCRBCPLT" || y.xmbm == "HGBHCTMCVMCHMCHC" || y.xmbm == "ESRIRNECRETIC" || y.xmbm == "FR" || y.xmbm == "TYx"))//血常规
                                        {
                                            jyxm = "三大常规";
                                        }
                                        if (jyxm == "AAT" || jyxm == "APOA1" || jyxm == "TP-II" || jyxm == "转铁蛋白" || jyxm == "超敏C-反应蛋白")//特定蛋白质
                                        {
                                            jyxm = "特定蛋白";
                                        }
                                        if (jyxm == "(RF)类风湿因子" || jyxm == "ASO")//免疫
                                        {
                                            jyxm = "免疫比浊";
                                        }
                                        if (jyxm == "促甲状腺素" || jyxm == "甲状腺素" || jyxm == "游离甲状腺素" || jyxm == "游离三碘甲状腺素" || jyxm == "三碘甲状腺物" || jyxm == "促红细胞生成素" || jyxm == "睾酮")//rcyx
                                        {
                                            jyxm = "激素";
                                        }

                                        // This renaming runs after the group mapping, so the group
                                        // tests above compare against the unrenamed raw codes.
                                        if (y.xmbm.Equals("AC-ANTI-DSDNA"))
                                        {
                                            y.xmbm = "dsDNA";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-SSA60"))
                                        {
                                            y.xmbm = "SSA52kD";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-SSA52"))
                                        {
                                            y.xmbm = "SSA30 kD";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-SSB"))
                                        {
                                            y.xmbm = "SSB";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-RNP|SM"))
                                        {
                                            y.xmbm = "SM";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-RNP"))
                                        {
                                            y.xmbm = "RNP";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-RIBOSOMAL"))
                                        {
                                            y.xmbm = "核糖体P蛋白";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-PM-1"))
                                        {
                                            y.xmbm = "PM-ScI100";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-NUPHP"))
                                        {
                                            y.xmbm = "Nuc蛋白";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-NUDEAR57"))
                                        {
                                            y.xmbm = "Ku";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-JO-1"))
                                        {
                                            y.xmbm = "Jo-1";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-CENB"))
                                        {
                                            y.xmbm = "CENP-B";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-CENA"))
                                        {
                                            y.xmbm = "CENP-A";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-CENP17"))
                                        {
                                            y.xmbm = "CENP-17";
                                        }
                                        else if (y.xmbm.Equals("AC-ANTI-CENB1"))
                                        {
                                            y.xmbm = "CENP-B1";
                                        }
                                        else if (y.xmbm.Equals("C-ANTI-PM-SCL1"))
                                        {
                                            y.xmbm = "PM-ScI75";
                                        }
                                        else if (y.xmbm.Equals("C-ANTI-SUPTO"))
                                        {
                                            y.xmbm = "Su";
                                        }
                                        // jgsx is not moved here; the id is jgsx + i with the
                                        // current values.
                                        var d = new jy_sqd_jg();
                                        i++;

                                        d.id = jgsx + i;
                                        d.sqdh = yhxx.jytm;
                                        d.time = DateTime.Now;
                                        d.jybmmx = yhxx.jytm;
                                        d.restul = true;
                                        d.fxxx = bzsqd.fxxx;
                                        d.bz = bzsqd.bz;
                                        d.cksx = cksx;
                                        d.ckxx = ckxx;
                                        d.jyxm = jyxm;
                                        d.yxsj = DateTime.Now;
                                        d.jgsx = jgsx + i;
                                        d.jyid = y.id ?? 0; //检验结果，将dt对应的id存入，便于管理监督。
                                        d.xmmc = y.xmbm;

                                        d.result = y.jg;
                                        d.dw = dw;

                                        sqdjg.Add(d);
                                        zhxm = db.t_zhxmmx.FirstOrDefault(t => t.xmbm.ToString() == jyxm)?.zhbm.ToString();
                                    }
                                });
                                // Inserts all built rows through the ORM after the loop, so a
                                // failure in any raw row leaves none of them inserted.
                                sqdjg.ForEach(d => db.OrmAccessor.Insert(d));
                            }
                            catch (Exception e)
                            {
                                // This rolls back the transaction that still holds the stamp and
                                // the jy_ltnr writes, then returns before the outer catch.
                                tran.Rollback();
                                or.State = 0;
                                or.Message = e.Message + e.StackTrace;
                                return or;
                            }

                            sqdxms = db.jy_sqd_mxs.Where(t => t.jytm == yhxx.jytm).ToList();
                            // As in the other branch, pending rows are found by tm. With none, the
                            // first commit completes the upload.
                            var tempdjxms = db.t_tempdjxms.Where(t => t.tm == yhxx.tm).ToList();
                            if (tempdjxms.Count == 0)
                            {
                                tran.Commit();
                            }
                            else
                            {
                                // Filtering after the count check means a list made only of st "1"
                                // rows still leads to a t_tjjd write carrying just zdjg "未见异常".
                                tempdjxms = tempdjxms.Where(t => t.st != "1").ToList();
                                // 用临时登记项目表更新临检危言项目
                                tran.Commit();
                                // After this commit, a failure rolls back only the merge, and the
                                // barcode keeps state 1.
                                tran = db.CreateTransaction();
                                var tjjd = new t_tjjd();
                                tempdjxms.ForEach(t =>
                                {
                                    // The first row that yields a non-empty jcxm fills tjjd; an
                                    // empty name lets the next row overwrite it.
                                    if (string.IsNullOrEmpty(tjjd.jcxm))
                                    {
                                        tjjd.jcxm = t.sqxm;
                                        tjjd.zdjg = t.jg;
                                        tjjd.scsj = t.scsj;
                                        tjjd.brlb = t.brlb;
                                        tjjd.checkpoint = t.checkpoint;
                                        tjjd.isling = t.isling;
                                        tjjd.jiapian = t.jiapian;
                                        tjjd.jzks = t.jzks;
                                        tjjd.unit = t.unit;
                                        tjjd.jybmbb = t.bbbh;
                                        tjjd.tm = t.tm;
                                        tjjd.xb = t.xb;
                                        tjjd.xm = t.xm;
                                        tjjd.yzlx = t.yzztlx;
                                        tjjd.ks = t.ksmc;
                                        tjjd.ksbm = t.ksbm;
                                        tjjd.yjtj = t.yjtj;
                                        tjjd.jyrq = t.jyrq;
                                        // Only a group with islast set supplies both the name and
                                        // zxks; otherwise the row's own zxks is kept.
                                        var ag = xmgroupbll.getxmgroup(t.sqxm);
                                        if (ag != null)
                                        {
                                            if (ag.islast)
                                            {
                                                tjjd.jcxm = ag.groupname;
                                                tjjd.zxks = ag.wzks;
                                            }
                                            else
                                            {
                                                tjjd.zxks = t.zxks;
                                            }
                                        }
                                        else
                                        {
                                            tjjd.zxks = t.zxks;
                                        }
                                        tjjd.jzks = t.jzks;

                                    }
                                    else
                                    {
                                        var tjjd1 = new t_tjjd();
                                        tjjd1.jcxm = t.sqxm;
                                        tjjd1.zdjg = t.jg;
                                        tjjd1.scsj = t.scsj;
                                        tjjd1.zxks = t.zxks;
                                        tjjd1.brlb = t.brlb;
                                        tjjd1.checkpoint = t.checkpoint;
                                        tjjd1.isling = t.isling;
                                        tjjd1.jiapian = t.jiapian;
                                        tjjd1.jzks = t.jzks;
                                        tjjd1.unit = t.unit;
                                        tjjd1.jybmbb = t.bbbh;
                                        tjjd1.tm = t.tm;
                                        tjjd1.xb = t.xb;
                                        tjjd1.xm = t.xm;
                                        tjjd1.yzlx = t.yzztlx;
                                        tjjd1.ks = t.ksmc;
                                        tjjd1.ksbm = t.ksbm;
                                        tjjd1.yjtj = t.yjtj;
                                        var ag = xmgroupbll.getxmgroup(t.sqxm);
                                        if (ag != null)
                                        {
                                            if (ag.islast)
                                            {
                                                tjjd1.jcxm = ag.groupname;
                                                tjjd1.zxks = ag.wzks;
                                            }
                                            else
                                            {
                                                tjjd1.zxks = t.zxks;
                                            }
                                        }
                                        else
                                        {
                                            tjjd1.zxks = t.zxks;
                                        }
                                        tjjd1.jzks = t.jzks;
                                        // The candidate is inserted when no record shares its tm
                                        // and ksbm; otherwise it is used for an update, and its
                                        // name and time are folded into tjjd.
                                        var tjjd1_old = db.t_tjjds.FirstOrDefault(y => y.tm == tjjd1.tm && y.ksbm == tjjd1.ksbm);
                                        if (tjjd1_old == null)
                                        {
                                            db.t_tjjds.Insert(tjjd1);
                                        }
                                        else
                                        {
                                            // This is a substring test, as in the other branch, so
                                            // a contained name is not appended a second time.
                                            if (!tjjd.jcxm.Contains(tjjd1.jcxm))
                                            {
                                                tjjd.jcxm = tjjd.jcxm + "," + tjjd1.jcxm;
                                            }

                                            // When either time is null the ternary yields
                                            // tjjd1.scsj, because a lifted comparison with null is
                                            // false.
                                            if (tjjd1_old.scsj == null || tjjd1_old.scsj < tjjd1.scsj || tjjd1.scsj == null)
                                            {
                                                tjjd.scsj = tjjd.scsj > tjjd1.scsj ? tjjd.scsj : tjjd1.scsj;
                                            }

                                            db.t_tjjds.Update(tjjd1);
                                        }
                                    }
                                });

                                if (string.IsNullOrEmpty(tjjd.zdjg))
                                {
                                    tjjd.zdjg = "未见异常";
                                }
                                var oldtjjd = db.t_tjjds.FirstOrDefault(y => y.tm == tjjd.tm && y.ksbm == tjjd.ksbm);
                                if (oldtjjd == null)
                                {
                                    db.t_tjjds.Insert(tjjd);
                                }
                                else
                                {
                                    // The stored finding is kept, appended to, or replaced,
                                    // following the same rule as in the other branch.
                                    if (oldtjjd.zdjg != "未见异常")
                                    {
                                        if (tjjd.zdjg == "未见异常")
                                        {
                                            tjjd.zdjg = oldtjjd.zdjg;
                                        }
                                        else
                                        {
                                            tjjd.zdjg = oldtjjd.zdjg + "\r\n" + tjjd.zdjg;
                                        }

                                    }

                                    db.t_tjjds.Update(tjjd);
                                }


                                // Commits the merge transaction opened after the first commit.
                                tran.Commit();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // This catch handles failures outside the two inner try blocks, such as
                        // the completeness query and the pending-item merge. It rolls back
                        // whichever transaction tran holds at that moment, which after the first
                        // commit is the second one.
                        tran.Rollback();
                        or.State = 0;
                        // As in the inner catches, the exception text and stack trace are joined
                        // with no separator.
                        or.Message = e.Message +e.StackTrace;
                        return or;
                    }

                    // Reached only after a commit: either the single commit when there are no
                    // pending rows, or the commit of the merge.
                    or.State = 1;
                    or.Message = "上传成功！";
                    return or;
            }
        }
    }
}
