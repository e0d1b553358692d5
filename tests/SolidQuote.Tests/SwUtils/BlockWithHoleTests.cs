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
        // examples/models/block_with_hole.xml, found from the test's folder upwards
        private static string ModelFile()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var file = Path.Combine(dir.FullName, "examples", "models", "block_with_hole.xml");
                if (File.Exists(file)) return file;
            }
            throw new FileNotFoundException("block_with_hole.xml");
        }

        [Fact]
        public void OpenedBlockIsActiveWithItsSizeAndThroughHole()
        {
            var app = SolidWorks.StandIn.Host.Start();
            int errors = 0, warnings = 0;
            var doc = app.OpenDoc6(ModelFile(), 1, 0, "", ref errors, ref warnings);

            Assert.Same(doc, app.IActiveDoc2);
            var size = app.IActiveDoc2.GetPartSize();
            Assert.Equal(new[] { 0.1, 0.05, 0.02 }, new[] { size.X, size.Y, size.Z }.Select(v => Math.Round(v, 9)));
            var hole = Assert.Single(RGCurve.GetCurves(doc, app));
            Assert.True(hole.IsThrough);
            Assert.Equal(0.01, hole.Diameter, 9);
            Assert.Equal(0.02, hole.Depth, 9);
        }
    }
}
