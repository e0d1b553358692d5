using System.Collections.Generic;
using System.Linq;
using SolidWorks.Interop.sldworks;
using SolidWorks.StandIn;
using SwUtils;
using SwUtils.RG;
using Utils;
using Xunit;

namespace SolidQuote.Tests.SwUtils
{
    // S6: the holes of a part - cylinders found by RGCurve and classified by RGHole, hole wizard holes by swHoleSet.
    public class HoleTests
    {
        [Fact]
        public void ThroughAndBlindHolesAndTheWizardsCountersinks()
        {
            var app = Host.Start();
            var doc = Models.Open(app, "s7_block.xml");

            var curves = RGCurve.GetCurves(doc, app).ToList();   // the wizard's holes are not among them
            // Diameter and depth are in metres: a 10 mm through hole 20 mm deep, then an 8 mm
            // blind one 12 mm deep.
            Assert.Equal(new[] { "0.01 0.02 True", "0.008 0.012 False" }, curves.Select(c => c.Diameter + " " + c.Depth + " " + c.IsThrough));
            List<RGHoleInfo> holes;
            // The two curves give one hole, and the count returned matches the list.
            Assert.Equal(1, RGHole.AnalyzeHoles(curves, out holes));
            // Dimension is the kind, then the through state, each followed by a space that the
            // comparison keeps.
            Assert.Equal("Drill NotThrough ", holes.Single().Dimension);

            // The wizard's hole is read from the feature tree, because RGCurve does not return it.
            var wizard = doc.GetAllFeatures(true).Single(f => f.GetTypeName2() == "HoleWzd");
            var set = new swHoleSet((WizardHoleFeatureData2)wizard.GetDefinition(), wizard, ProcessType.Machining);
            // With a single set, the description is that set's text with its closing ';'.
            Assert.Equal("C*Sink Hole Ø0.26\" x 0.394\" deep, 90° x2;", swHoleSet.GetDescription(new[] { set }));
        }

        // two cylinders on one axis make one hole: drilled through at one diameter, countersunk at two
        [Theory]
        [InlineData(0.005, "Drill Through ")]
        [InlineData(0.008, "CounterSink ")]
        public void CoaxialCylindersPairIntoOneHole(double radius, string kind)
        {
            // Arguments run: position, axis direction, radius, depth, through. The first two share
            // the x, y axis and differ in radius by case; the third stands apart.
            var curves = new[]
            {
                new RGCurve(0.01, 0.02, 0.02, 0, 0, 1, radius, 0.005, true),
                new RGCurve(0.01, 0.02, 0.005, 0, 0, 1, 0.005, 0.015, true),
                new RGCurve(0.03, 0.02, 0.02, 0, 0, 1, 0.005, 0.02, true),   // on an axis of its own
            };
            List<RGHoleInfo> holes;

            Assert.Equal(1, RGHole.AnalyzeHoles(curves, out holes));
            Assert.Equal(kind, holes.Single().Dimension);
            // The pair's depth is the second cylinder's 0.015, not the 0.005 + 0.015 of both.
            Assert.Equal(0.015, holes.Single().Depth, 9);
        }

        // an axis within rounding of one still sorts the cylinders to that axis and names it
        [Fact]
        public void AxisWithinRoundingOfOne()
        {
            // 0.9999999999999998 is off 1 by about 2e-16, as a normalised vector may be.
            var curves = new[]
            {
                new RGCurve(0.01, 0.02, 0.02, 0, 0, 0.9999999999999998, 0.005, 0.005, true),
                new RGCurve(0.01, 0.02, 0.005, 0, 0, 0.9999999999999998, 0.005, 0.015, true),
            };
            List<RGHoleInfo> holes;

            Assert.Equal(1, RGHole.AnalyzeHoles(curves, out holes));
            Assert.Equal("Axis in Z", holes.Single().Axis);
        }

        // two blind holes on one axis, from the top and from the bottom, are two holes, not paired again into a third
        [Fact]
        public void BlindHolesOnOneAxisAreNotPairedAgain()
        {
            var curves = new[]
            {
                new RGCurve(0.015, 0.02, 0.012, 0, 0, -1, 0.003, 0.004, false),
                new RGCurve(0.015, 0.02, 0, 0, 0, 1, 0.003, 0.004, false),
            };
            List<RGHoleInfo> holes;

            // The axes point opposite ways, down from z 0.012 and up from z 0, so the two blind
            // holes stay two.
            Assert.Equal(2, RGHole.AnalyzeHoles(curves, out holes));
            Assert.Equal(new[] { "Drill NotThrough ", "Drill NotThrough " }, holes.Select(h => h.Dimension));
        }

        // the vertices of two curves are opposite when one is the other mirrored through the origin
        [Theory]
        [InlineData(-0.01, -0.02, -0.03, true)]
        [InlineData(0.01, 0.02, -0.03, false)]
        public void VerticesAreOpposite(double x, double y, double z, bool opposite)
        {
            var one = new RGCurve(0.01, 0.02, 0.03, 0, 0, 1, 0.005, 0.01, true);
            var two = new RGCurve(x, y, z, 0, 0, 1, 0.005, 0.01, true);

            // The method is called on an instance but compares its two arguments; here the
            // instance is one of them.
            Assert.Equal(opposite, one.VerticesAreOpposite(one, two));
        }
    }
}
