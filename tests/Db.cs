using System.Globalization;
using System.Threading;
using EAS.Data.Linq;

namespace RENRABEX.Tests
{
    /// <summary>Seeds the database that db/up started: each test class empties and fills the
    /// tables it uses.</summary>
    public static class Db
    {
        static Db()
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("zh-CN");
        }

        /// <summary>Runs each statement on a fresh connection.</summary>
        public static void Run(params string[] sql)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
            using (var db = new DataContext())
                foreach (var s in sql) db.DataAccessor.Execute(s);
        }

        public static object Scalar(string sql)
        {
            using (var db = new DataContext()) return db.DataAccessor.QueryScalar(sql);
        }
    }
}
