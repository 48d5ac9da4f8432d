/*
 * Exercises the branch service on the shared test database: each test starts with only branch 1,
 * adds, reads, modifies and deletes branch 3, and checks the State codes that come back.
 */
using EAS.Services;
using RENRABEX.BLL;
using RENRABEX.Entities;
using Xunit;

namespace RENRABEX.Tests
{
    [Collection("db")]
    public class FenDianTests
    {
        readonly IFenDian fendian = ServiceContainer.GetService<IFenDian>();

        public FenDianTests()
        {
            // xUnit builds a new instance for each test, so this reset runs before every test; the
            // db collection keeps these tests from running beside others that use the same tables.
            Db.Run("delete from FenDian", "insert into FenDian(fddm) values (1)");
        }

        [Fact]
        public void Branches_are_added_read_and_deleted()
        {
            Assert.Equal(1, fendian.AddFenDian(new FenDian { fddm = 3 }).State);
            // Two branches: the seeded branch 1 plus the new branch 3.
            Assert.Equal(2, fendian.getAllFenDian().Count);
            Assert.Equal(3, fendian.getFenDianById(3).fddm);
            Assert.Equal(1, fendian.Modify(new FenDian { fddm = 3 }).State);
            Assert.Equal(1, fendian.Delete(new FenDian { fddm = 3 }).State);
            Assert.Null(fendian.getFenDianById(3));
        }

        [Fact]
        public void Missing_branch_is_a_concurrency_failure()
        {
            // Branch 9 was never added, so both calls report State 0 instead of 1.
            Assert.Equal(0, fendian.Modify(new FenDian { fddm = 9 }).State);
            Assert.Equal(0, fendian.Delete(new FenDian { fddm = 9 }).State);
        }
    }
}
