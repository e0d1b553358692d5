/*
 * Checks that Clone on RfqItem, Rfq and QuoteItemOperation makes a separate object: changing a
 * field on the clone leaves the original's value unchanged. The clone also keeps the values that
 * were not changed, the Id included.
 */
using System;
using Shared.Contracts.Enumerations.Company;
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
            // The clone keeps the original's Id, so it stands for the same record rather than a
            // new one.
            Assert.Equal(item.Id, clone.Id);
        }

        [Fact]
        public void RfqCloneIsIndependentOfTheOriginal()
        {
            var rfq = new Rfq { Id = Guid.NewGuid(), Email = "a@mail.example", RapidCompany = CompanyEnums.RsmdbCompany.RM };

            var clone = rfq.Clone();
            clone.Email = "b@mail.example";
            clone.RapidCompany = CompanyEnums.RsmdbCompany.IXREMEX;

            Assert.Equal("a@mail.example", rfq.Email);
            Assert.Equal(CompanyEnums.RsmdbCompany.RM, rfq.RapidCompany);
            // Id was set explicitly with Guid.NewGuid, so equal Ids show that Clone copied it.
            Assert.Equal(rfq.Id, clone.Id);
        }

        [Fact]
        public void QuoteItemOperationCloneIsIndependentOfTheOriginal()
        {
            var operation = new QuoteItemOperation { OperationName = "Laser", Sequence = 1, TotalCost = 10 };

            var clone = operation.Clone();
            clone.Sequence = 2;
            clone.TotalCost = 12;

            Assert.Equal(1, operation.Sequence);
            Assert.Equal(10, operation.TotalCost);
            Assert.Equal("Laser", clone.OperationName);
        }
    }
}
