using System;
using System.IO;
using System.Linq;
using SolidWorks.Interop.sldworks;
using SwUtils;
using SwUtils.RG;
using Xunit;

namespace SolidQuote.Tests.SwUtils
{
    public class BlockWithHoleTests
    {
        [Fact]
        public void OpenedBlockIsActiveWithItsSizeAndThroughHole()
        {
            var app = SolidWorks.StandIn.Host.Start();
            var doc = Models.Open(app, "block_with_hole.xml");

            Assert.Same(doc, app.IActiveDoc2);
            var size = app.IActiveDoc2.GetPartSize();
            // The sizes are rounded to 9 places so that floating-point noise does not fail the
            // comparison.
            Assert.Equal(new[] { 0.1, 0.05, 0.02 }, new[] { size.X, size.Y, size.Z }.Select(v => Math.Round(v, 9)));
            var hole = Assert.Single(RGCurve.GetCurves(doc, app));
            Assert.True(hole.IsThrough);
            Assert.Equal(0.01, hole.Diameter, 9);
            Assert.Equal(0.02, hole.Depth, 9);
        }
    }
}
