using System.Linq;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    /// <summary>
    /// The LIS sample settings: the specimen that a tube colour holds.
    /// </summary>
    public class Lis_SampleConfigBLL
    {
        static readonly Lis_SampleConfigBLL instance = new Lis_SampleConfigBLL();

        public static Lis_SampleConfigBLL getInstance()
        {
            return instance;
        }

        /// <summary>The setting of tube colour color, or null when the colour has none.</summary>
        public Lis_SampleConfig GetConfig(string color)
        {
            using (DbEntities db = new DbEntities())
            {
                return db.Lis_SampleConfigs.FirstOrDefault(t => t.color == color);
            }
        }
    }
}
