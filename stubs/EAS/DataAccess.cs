// Stand-in for EAS.Data.Access: raw SQL on the data context's own connection and transaction.
// The services' SQL was written for SQL Server; MariaDB runs it after SqlDialect turns its few
// SQL Server-only forms into MariaDB's.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace EAS.Data.Access
{
    public class Parameter
    {
        public Parameter(string name, object value) { Name = name; Value = value; }
        public Parameter(string name, SqlDbType type) { Name = name; }
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ParameterCollection : List<Parameter>
    {
        public void Add(string name, object value) { Add(new Parameter(name, value)); }
    }

    /// <summary>A transaction on the data context's connection.</summary>
    public class DbTransaction : IDisposable
    {
        readonly LinqToDB.Data.DataConnection connection;
        bool done;

        internal DbTransaction(LinqToDB.Data.DataConnection connection)
        {
            this.connection = connection;
            connection.BeginTransaction();
        }

        public void Commit() { done = true; connection.CommitTransaction(); }

        public void Rollback() { done = true; connection.RollbackTransaction(); }

        public void Dispose() { if (!done) Rollback(); }
    }

    public class DataAccessor
    {
        readonly LinqToDB.Data.DataConnection connection;

        public DataAccessor(LinqToDB.Data.DataConnection connection) { this.connection = connection; }

        public DbTransaction CreateTransaction() { return new DbTransaction(connection); }

        public int Execute(string sql) { return Execute(sql, null); }

        public int Execute(string sql, ParameterCollection parameters)
        {
            using (var cmd = Command(sql, CommandType.Text, parameters)) return cmd.ExecuteNonQuery();
        }

        /// <summary>The first column of the first row, or null.</summary>
        public object Query(string sql, ParameterCollection parameters)
        {
            using (var cmd = Command(sql, CommandType.Text, parameters))
            {
                var v = cmd.ExecuteScalar();
                return v is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : v;
            }
        }

        public object QueryScalar(string sql) { return Query(sql, null); }

        public DataTable QueryDataTable(string sql) { return QueryDataTable(sql, null); }

        public DataTable QueryDataTable(string sql, ParameterCollection parameters)
        {
            return QueryDataSet(sql, CommandType.Text, parameters).Tables[0];
        }

        public DataSet QueryDataSet(string sql) { return QueryDataSet(sql, CommandType.Text, null); }

        public DataSet QueryDataSet(string sql, CommandType type, ParameterCollection parameters)
        {
            var ds = new DataSet();
            using (var cmd = Command(sql, type, parameters))
            using (var reader = cmd.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount == 0) continue;
                    var dt = new DataTable("Table" + (ds.Tables.Count == 0 ? "" : ds.Tables.Count.ToString()));
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        var name = reader.GetName(i);
                        while (dt.Columns.Contains(name)) name += "1";
                        dt.Columns.Add(name, reader.GetFieldType(i));
                    }
                    var values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        dt.Rows.Add(values);
                    }
                    dt.AcceptChanges(); // rows as a DataAdapter fills them: Unchanged
                    ds.Tables.Add(dt);
                } while (reader.NextResult());
            }
            if (ds.Tables.Count == 0) ds.Tables.Add(new DataTable("Table"));
            return ds;
        }

        DbCommand Command(string sql, CommandType type, ParameterCollection parameters)
        {
            var cmd = connection.OpenDbConnection().CreateCommand();
            cmd.Transaction = connection.Transaction;
            var list = parameters ?? new ParameterCollection();
            if (type == CommandType.StoredProcedure)
                sql = "call " + sql + "(" + string.Join(",", list.Select(p => "?")) + ")";
            else
                sql = SqlDialect.ToMariaDb(sql);
            cmd.CommandText = sql;
            bool positional = type == CommandType.StoredProcedure || SqlDialect.HasMarkers(sql);
            foreach (var p in list)
            {
                var dp = cmd.CreateParameter();
                if (!positional) dp.ParameterName = p.Name.StartsWith("@") ? p.Name : "@" + p.Name;
                dp.Value = p.Value ?? DBNull.Value;
                cmd.Parameters.Add(dp);
            }
            return cmd;
        }
    }

    /// <summary>Turns the SQL Server-only forms of the services' SQL into MariaDB's.</summary>
    public static class SqlDialect
    {
        public static bool HasMarkers(string sql)
        {
            return Split(sql).Any(s => !s.quoted && s.text.Contains("?"));
        }

        public static string ToMariaDb(string sql)
        {
            var sb = new StringBuilder();
            foreach (var s in Split(sql))
                sb.Append(s.quoted ? s.text : Plain(s.text));
            sql = Convert(sb.ToString());
            sql = Exec(sql);
            return UpdateFrom(sql);
        }

        struct Segment { public string text; public bool quoted; }

        static IEnumerable<Segment> Split(string sql)
        {
            int start = 0, i = 0;
            while (i < sql.Length)
            {
                if (sql[i] != '\'') { i++; continue; }
                if (i > start) yield return new Segment { text = sql.Substring(start, i - start) };
                int j = i + 1;
                while (j < sql.Length && !(sql[j] == '\'' && (j + 1 >= sql.Length || sql[j + 1] != '\'')))
                    j += sql[j] == '\'' ? 2 : 1;
                j = Math.Min(j + 1, sql.Length);
                yield return new Segment { text = sql.Substring(i, j - i), quoted = true };
                start = i = j;
            }
            if (start < sql.Length) yield return new Segment { text = sql.Substring(start) };
        }

        static string Plain(string s)
        {
            s = Regex.Replace(s, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bgetdate\s*\(\s*\)", "now()", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\[(\w+)\]", "`$1`");
            // a table named by a MariaDB keyword (Explain) is quoted
            s = Regex.Replace(s, @"\b(from|join)(\s+)(explain)\b", "$1$2`$3`", RegexOptions.IgnoreCase);
            return Regex.Replace(s, @"\b(\d+)(group|order|and|or|where|union)\b", "$1 $2", RegexOptions.IgnoreCase);
        }

        // convert(numeric(p,s),e) -> cast(e as decimal(p,s))
        static string Convert(string sql)
        {
            var m = Regex.Match(sql, @"\bconvert\s*\(\s*(numeric|decimal)\s*(\([^)]*\))\s*,", RegexOptions.IgnoreCase);
            while (m.Success)
            {
                int end = Close(sql, m.Index + m.Length);
                string e = sql.Substring(m.Index + m.Length, end - m.Index - m.Length);
                sql = sql.Substring(0, m.Index) + "cast(" + e.Trim() + " as decimal" + m.Groups[2].Value + ")" + sql.Substring(end + 1);
                m = Regex.Match(sql, @"\bconvert\s*\(\s*(numeric|decimal)\s*(\([^)]*\))\s*,", RegexOptions.IgnoreCase);
            }
            return sql;
        }

        // index of the ')' that closes the parenthesis open before from
        static int Close(string sql, int from)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = from; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'') quoted = !quoted;
                else if (quoted) continue;
                else if (c == '(') depth++;
                else if (c == ')' && depth-- == 0) return i;
            }
            return sql.Length - 1;
        }

        // exec P @a=x,@b=y -> call P(x,y)
        static string Exec(string sql)
        {
            var m = Regex.Match(sql, @"^\s*exec(?:ute)?\s+(?:dbo\.)?(\w+)\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success) return sql;
            var args = Regex.Split(m.Groups[2].Value.Trim(), @",(?=\s*@)")
                .Where(a => a.Trim().Length > 0)
                .Select(a => Regex.Replace(a.Trim(), @"^@\w+\s*=\s*", ""));
            return "call " + m.Groups[1].Value + "(" + string.Join(",", args) + ")";
        }

        // update A set c=v,... from A,B where ... -> update A,B set A.c=v,... where ...
        static string UpdateFrom(string sql)
        {
            var m = Regex.Match(sql, @"^\s*update\s+(\w+)\s+set\s+(.*?)\s+from\s+(.*?)\s+where\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success) return sql;
            string table = m.Groups[1].Value;
            var sets = Regex.Split(m.Groups[2].Value, @",(?![^(]*\))")
                .Select(a => Regex.IsMatch(a.Trim(), @"^\w+\s*=") ? table + "." + a.Trim() : a.Trim());
            return "update " + m.Groups[3].Value + " set " + string.Join(",", sets) + " where " + m.Groups[4].Value;
        }
    }
}
