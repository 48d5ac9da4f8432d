/*
 * Tests the basic service on the shared database, which the constructor resets: it empties the
 * identity table and seeds lab categories 3, 1, 2, so counters restart and the read has to sort.
 */
using EAS.Services;
using RENRABEX.BLL;
using Xunit;

namespace RENRABEX.Tests
{
    [Collection("db")]
    public class BasicTests
    {
        readonly IBasic basic = ServiceContainer.GetService<IBasic>();

        public BasicTests()
        {
            Db.Run("delete from sys_identity", "delete from lis_jydl",
                   "insert into lis_jydl(lisdl) values (3),(1),(2)");
        }

        [Fact]
        public void GetMax_starts_at_one_and_reserves_blocks()
        {
            // GetMax hands out blocks: asking for 5 after 1 returns 2 and moves the next start to
            // 7, while t_y counts on its own from 1.
            Assert.Equal(1, basic.GetMax("t_x", 1));
            Assert.Equal(2, basic.GetMax("t_x", 5));
            Assert.Equal(7, basic.GetMax("t_x", 1));
            Assert.Equal(1, basic.GetMax("t_y", 2));
        }

        [Fact]
        public void Barcodes_and_member_numbers_carry_the_branch()
        {
            Assert.Equal(1030000001, basic.gettmh(3, 1, 1));
            Assert.Equal(30000002, basic.gettmh(3, 0, 1));
            Assert.Equal(30000001, basic.gethyh(3, 1));
        }

        [Fact]
        public void Lab_categories_come_ordered()
        {
            Assert.Equal(new[] { 1, 2, 3 }, basic.GetAlljydl().ConvertAll(l => l.lisdl));
        }
    }
}
