using Xunit;

namespace RENRABEX.Tests
{
    /// <summary>The tests share one database: they run one class at a time.</summary>
    [CollectionDefinition("db", DisableParallelization = true)]
    public class DbCollection { }
}
