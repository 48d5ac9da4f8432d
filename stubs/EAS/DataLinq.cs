// Stand-in for EAS.Data.Linq / EAS.Data.ORM / EAS.Data.Mapping: the data context that the
// program's DbEntities derives from, its queryable tables with the EAS write methods, the
// entity base and the mapping attributes. Queries are translated and run by linq2db on
// MariaDB; raw SQL (DataAccessor) shares the context's connection and transaction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Data;
using EAS.Data.Access;

namespace EAS.Data.Linq
{
    public class DataContext : DataConnection
    {

        [Sql.Expression("DATE_FORMAT({0}, {2})")]
        public static string DateText(DateTime d, string format, string mariaDbFormat) { return d.ToString(format); }

        public static string MariaDbFormat(string f)
        {
            return f.Replace("yyyy", "%Y").Replace("MM", "%m").Replace("dd", "%d").Replace("HH", "%H").Replace("mm", "%i").Replace("ss", "%s");
        }

        public DataContext() : base(o => o.UseConnectionString(ProviderName.MariaDB10MySqlConnector, ConfiguredConnectionString())) { }

        // The EAS provider translated DateTime.CompareTo and AddMilliseconds inside queries;
        // linq2db is taught them here (its MariaDB form of AddMilliseconds names no valid unit).
        // DateTime.ToString(format) where a query needs it on the server (a grouping key) becomes
        // DATE_FORMAT; in a final projection it still runs in .NET.
        static DataContext()
        {
            LinqToDB.Linq.Expressions.MapMember<DateTime, string, string>((d, f) => d.ToString(f), (d, f) => DateText(d, f, MariaDbFormat(f)));
            LinqToDB.Linq.Expressions.MapMember<DateTime, DateTime, int>((a, b) => a.CompareTo(b), (a, b) => a > b ? 1 : a < b ? -1 : 0);
            LinqToDB.Linq.Expressions.MapMember<DateTime, object, int>((a, b) => a.CompareTo(b), (a, b) => a > (DateTime)b ? 1 : a < (DateTime)b ? -1 : 0);
            LinqToDB.Linq.Expressions.MapMember<DateTime, double, DateTime>((d, ms) => d.AddMilliseconds(ms), (d, ms) => d.AddSeconds(ms / 1000));
        }

        /// <summary>The connection string named "DbEntities" in the program's config file; the
        /// environment variable RENRABEX_DBNAME, where set, names another database (as db/up does).</summary>
        static string ConfiguredConnectionString()
        {
            var cs = ConfigurationManager.ConnectionStrings["DbEntities"];
            if (cs == null) throw new ConfigurationErrorsException("connection string DbEntities is missing");
            var name = Environment.GetEnvironmentVariable("RENRABEX_DBNAME");
            if (string.IsNullOrEmpty(name)) return cs.ConnectionString;
            return new MySqlConnector.MySqlConnectionStringBuilder(cs.ConnectionString) { Database = name }.ConnectionString;
        }

        DataAccessor accessor;

        public DataAccessor DataAccessor { get { return accessor ?? (accessor = new DataAccessor(this)); } }

        public DbTransaction CreateTransaction() { return DataAccessor.CreateTransaction(); }

        public OrmAccessor OrmAccessor { get { return new OrmAccessor(this); } }

        public object ExecuteScalar(string sql) { return DataAccessor.QueryScalar(sql); }

        protected DataEntityQuery<T> Table<T>() where T : class { return new DataEntityQuery<T>(this); }
    }

    /// <summary>A table of the context: a query over it, with the EAS ORM's writes.</summary>
    public class DataEntityQuery<T> : IOrderedQueryable<T> where T : class
    {
        readonly DataContext context;
        readonly ITable<T> table;

        public DataEntityQuery(DataContext context)
        {
            this.context = context;
            table = context.GetTable<T>();
        }

        public Type ElementType { get { return typeof(T); } }
        public Expression Expression { get { return table.Expression; } }
        public IQueryProvider Provider { get { return table.Provider; } }
        public IEnumerator<T> GetEnumerator() { return table.AsEnumerable().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public OrmAccessor OrmAccessor { get { return new OrmAccessor(context); } }

        public void Insert(T entity) { OrmAccessor.Insert(entity); }
        public void AddObject(T entity) { OrmAccessor.Insert(entity); }
        public void Update(T entity) { OrmAccessor.Update(entity); }
        public void Delete(T entity) { OrmAccessor.Delete(entity); }
        public int Delete(Expression<Func<T, bool>> predicate) { return table.Where(predicate).Delete(); }
        public int Delete<E>(Expression<Func<E, bool>> predicate) where E : class { return context.GetTable<E>().Where(predicate).Delete(); }
    }

    /// <summary>Writes and reads any entity in its own table, by its primary key.</summary>
    public class OrmAccessor
    {
        readonly DataContext context;

        public OrmAccessor(DataContext context) { this.context = context; }

        public void Insert<E>(E entity) where E : class
        {
            var identity = context.MappingSchema.GetEntityDescriptor(typeof(E)).Columns.FirstOrDefault(c => c.IsIdentity);
            if (identity == null)
            {
                context.Insert(entity);
                return;
            }
            // a number the caller set is kept, as AUTO_INCREMENT keeps it; 0 draws the next one
            if (!Equals(identity.MemberAccessor.GetValue(entity), System.Activator.CreateInstance(identity.MemberType)))
            {
                context.BulkCopy(new BulkCopyOptions { KeepIdentity = true, BulkCopyType = BulkCopyType.MultipleRows }, new[] { entity });
                return;
            }
            var id = context.InsertWithIdentity(entity);
            identity.MemberAccessor.SetValue(entity, System.Convert.ChangeType(id, identity.MemberType));
        }

        public void Update<E>(E entity) where E : class
        {
            // an entity of keys alone has nothing to set: it needs only to exist
            if (context.MappingSchema.GetEntityDescriptor(typeof(E)).Columns.All(c => c.IsPrimaryKey)
                    ? Read(entity) == null : context.Update(entity) == 0)
                throw new DataConcurrencyException("更新失败：记录不存在或已被修改");
        }

        public void Delete<E>(E entity) where E : class
        {
            // the row with the entity's key; a table without a key loses one row equal to it in every column
            if (context.GetTable<E>().Where(Match(entity)).Take(1).Delete() == 0)
                throw new DataConcurrencyException("删除失败：记录不存在或已被修改");
        }

        /// <summary>The stored row with the key that entity holds, or null.</summary>
        public E Read<E>(E entity) where E : class
        {
            return context.GetTable<E>().FirstOrDefault(Match(entity));
        }

        /// <summary>Rows with the key that entity holds; with no key, rows equal to it in every column.</summary>
        Expression<Func<E, bool>> Match<E>(E entity) where E : class
        {
            var x = Expression.Parameter(typeof(E), "x");
            Expression body = null;
            var columns = context.MappingSchema.GetEntityDescriptor(typeof(E)).Columns;
            foreach (var c in columns.Any(c => c.IsPrimaryKey) ? columns.Where(c => c.IsPrimaryKey) : columns)
            {
                var eq = Expression.Equal(Expression.MakeMemberAccess(x, c.MemberInfo),
                    Expression.Constant(c.MemberAccessor.GetValue(entity), c.MemberType));
                body = body == null ? eq : Expression.AndAlso(body, eq);
            }
            return Expression.Lambda<Func<E, bool>>(body, x);
        }
    }
}

namespace EAS.Data.ORM
{
    /// <summary>Base of the entity classes.</summary>
    public abstract class DataEntity
    {
        /// <summary>The entity's table as the database names it ("dbo." and the table).</summary>
        [LinqToDB.Mapping.NotColumn, Newtonsoft.Json.JsonIgnore]
        public string DbTableName
        {
            get
            {
                var t = (LinqToDB.Mapping.TableAttribute)Attribute.GetCustomAttribute(GetType(), typeof(LinqToDB.Mapping.TableAttribute));
                return "dbo." + (t != null && t.Name != null ? t.Name : GetType().Name);
            }
        }

        /// <summary>Reads the related row of a navigation property on a loaded entity.</summary>
        protected static E Load<E>(Expression<Func<E, bool>> predicate) where E : class
        {
            using (var db = new Linq.DataContext()) return db.GetTable<E>().FirstOrDefault(predicate);
        }

        protected static List<E> LoadAll<E>(Expression<Func<E, bool>> predicate) where E : class
        {
            using (var db = new Linq.DataContext()) return db.GetTable<E>().Where(predicate).ToList();
        }
    }
}

namespace EAS.Data.Mapping
{
    public class TableAttribute : LinqToDB.Mapping.TableAttribute
    {
        public TableAttribute(string name) : base(name) { IsColumnAttributeRequired = false; }
    }

    public class PrimaryKeyAttribute : LinqToDB.Mapping.PrimaryKeyAttribute { }

    public class IdentityAttribute : LinqToDB.Mapping.IdentityAttribute { }

    public class NotColumnAttribute : LinqToDB.Mapping.NotColumnAttribute { }

    public class AssociationAttribute : LinqToDB.Mapping.AssociationAttribute { }
}
