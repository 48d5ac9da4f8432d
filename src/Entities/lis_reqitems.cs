using System;
using EAS.Data.ORM;

namespace RENRABEX.Entities
{
    /// <summary>A LIS request item. The code only creates one (group check-in) and stores none,
    /// so it has no members and no table yet.</summary>
    public class lis_reqitems : DataEntity
    {
    }
}
