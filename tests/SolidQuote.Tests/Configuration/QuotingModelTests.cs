using Shared.Contracts.Models.Quoting;
using Xunit;

namespace SolidQuote.Tests.Configuration
{
    public class QuotingModelTests
    {
        [Fact]
        public void RfqItemCloneIsIndependentOfTheOriginal()
        {
            var item = new RfqItem { Comments = "first", Quantities = "1,10" };

            var clone = item.Clone();
            clone.Comments = "second";

            Assert.Equal("first", item.Comments);
            Assert.Equal("1,10", clone.Quantities);
            Assert.Equal(item.Id, clone.Id);
        }
    }
}
