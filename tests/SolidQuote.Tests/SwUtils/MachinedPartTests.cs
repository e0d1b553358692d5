/*
 * Analyses machined parts with RmPartInfo, on sample models or on parts written from XML
 * fragments. The tests check sizes, material length, holes, corners, volumes, face counts, setups
 * and the dot number. They then call the direction, tool path and ray intersection helpers
 * directly. OpenXml wraps a fragment in a part root, writes it to a uniquely named temporary file,
 * opens it through Models.OpenFile and deletes the file. Analyse starts a new host for each
 * analysis. Other test classes also use OpenXml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using Interop.DocumentValidation;
using RayTracingUtils;
using Shared.WcfTypes.Materials;
using SolidWorks.Interop.sldworks;
using SolidWorks.StandIn;
using SwUtils;
using Xunit;

namespace SolidQuote.Tests.SwUtils
{
    // S3: a machined part analysed as the add-in does, on the active part.
    public class MachinedPartTests
    {
        // a part of the model file's features, opened (the file is read once and goes)
        internal static ModelDoc2 OpenXml(SldWorks app, string name, string xml)
        {
            // The N format gives 32 hex digits without hyphens, so calls that reuse a name still
            // get distinct files.
            var file = Path.Combine(Path.GetTempPath(), name + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<part version='31'>" + xml + "</part>");
            try { return Models.OpenFile(app, file); }
            finally { File.Delete(file); }
        }

        private static RmPartInfo Analyse(string model, int materialGroup = 2, string xml = null)
        {
            var app = Host.Start();
            // With no XML, model names a file in examples/models; with XML, it only prefixes the
            // temporary file's name.
            var doc = xml == null ? Models.Open(app, model) : OpenXml(app, model, xml);
            return new RmPartInfo(doc, app, new MaterialWCF { MaterialGroupId = materialGroup }, null);
        }

        [Fact]
        public void BlockIsMeasuredWithItsHolesCornersAndVolumes()
        {
            var info = Analyse("s7_block.xml");

            Assert.Equal(new[] { 0.1, 0.05, 0.02 }, new[] { info.FormedSize.X, info.FormedSize.Y, info.FormedSize.Z }.Select(v => Math.Round(v, 9)));
            // The stock is one eighth of an inch longer than the part: 0.1 + 0.003175 = 0.103175
            // m.
            Assert.Equal(0.1 + 0.0254 / 8, info.MaterialLength, 9);
            // Holes are compared in millimetres, rounded to three places; the last entry stands
            // for two holes of one set, hence its count of 2.
            Assert.Equal(new[] { "10 20 True 1", "8 12 False 1", "6.6 10 False 2" },
                info.Holes.Select(h => Math.Round(h.Diameter * 1000, 3) + " " + Math.Round(h.Depth * 1000, 3) + " " + h.IsThrough + " " + h.Count));
            Assert.Equal(3, info.mInsideCorners.Count());   // the bottoms of the blind holes
            Assert.Equal(1, info.FilletCount);
            Assert.Equal(2, info.ConeMedium);
            // Removed material: the through hole (r 0.005, 0.02 deep) and the blind hole (r 0.004,
            // 0.012 deep) as cylinders. Each of two countersunk holes is a frustum π h (R² + Rr +
            // r²)/3 with h 0.0027, R 0.006 and r 0.0033, above a 0.0073 deep cylinder of r 0.0033,
            // 0.01 deep in all. The rounded edge removes r²(1 - π/4) over its 0.02 length.
            double cut = Math.PI * (0.005 * 0.005 * 0.02 + 0.004 * 0.004 * 0.012) + 2 * Math.PI * (0.0027 * (0.006 * 0.006 + 0.006 * 0.0033 + 0.0033 * 0.0033) / 3 + 0.0033 * 0.0033 * 0.0073)
                + 0.005 * 0.005 * (1 - Math.PI / 4) * 0.02;
            Assert.Equal(0.1 * 0.05 * 0.02 - cut, info.PartVolume, 12);
            Assert.Equal(1, info.MachiningDirections);
            Assert.True(info.CutOutVolume > 0 && info.CloseByVolumeSimple > 0);
            Assert.Contains(info.ParseErrors, e => e.ErrorType == ValidationErrorType.OneStepToolingFileImport);
        }

        // hole wizard features of one type make one hole set that counts all their holes
        [Fact]
        public void HoleSetsOfOneTypeAddTheirCounts()
        {
            Assert.Equal(3, Analyse("s7_plate.xml").Holes.Single(h => h.FeatureName.StartsWith("CBORE")).Count);
        }

        // faces under (0.032")^2 are small, under 1 in^2 medium; a part mostly of cylinder faces is turned on a lathe
        [Theory]
        [InlineData("<feature name='Boss-Extrude1' type='Extrusion'><rod center='0 0 0' axis='0 0 1' radius='0.01' height='0.1'/></feature>", true, 0, 2, 1)]
        [InlineData("<feature name='Boss-Extrude1' type='Extrusion'><box min='0 0 0' size='0.03 0.03 0.01'/></feature>"
            + "<feature name='Cut-Extrude1' type='ICE'><hole center='0.015 0.015 0.01' axis='0 0 -1' radius='0.0001' depth='0.0005'/></feature>", false, 2, 4, 2)]
        public void FacesAreCountedBySizeAndCylindersMakeALathePart(string xml, bool lathe, int small, int medium, int large)
        {
            var info = Analyse("s7_faces", xml: xml);

            Assert.Equal(lathe, info.HasLathe);
            // Rod: each end cap is π·0.01² ≈ 3.1e-4 m², under 1 in² ≈ 6.45e-4, so medium, and the
            // side 2π·0.01·0.1 ≈ 6.3e-3 is large. Box: the tiny hole's wall and bottom are under
            // (0.032")² ≈ 6.6e-7 m², the four sides of 3e-4 are medium, and the top and bottom
            // near 9e-4 are large.
            Assert.Equal(new[] { small, medium, large }, new[] { info.NumberOfFacesSmall, info.NumberOfFacesMedium, info.NumberOfFacesLarge });
        }

        // group 1: always 3; group 3 within the ramp size: 4; else one setup: 1, two or three setups: 2
        [Theory]
        [InlineData("s7_block.xml", 1, 1, 3)]
        [InlineData("s7_block.xml", 2, 1, 1)]
        [InlineData("s7_block.xml", 3, 1, 4)]
        [InlineData("s7_two_sides", 2, 2, 2)]
        [InlineData("s7_twoside.xml", 2, 2, 2)]   // blind holes from the top and from the bottom
        public void DotNumberFollowsMaterialGroupAndSetups(string model, int group, int setups, int dots)
        {
            // Names without .xml get a 0.1 x 0.05 x 0.04 block with one hole cut down from the top
            // and one cut in along x from the side.
            var info = Analyse(model, group, model.EndsWith(".xml") ? null : "<feature name='Boss-Extrude1' type='Extrusion'><box min='0 0 0' size='0.1 0.05 0.04'/></feature>"
                + "<feature name='Cut-Extrude1' type='ICE'><hole center='0.07 0.025 0.04' axis='0 0 -1' radius='0.01' depth='0.015'/></feature>"
                + "<feature name='Cut-Extrude2' type='ICE'><hole center='0 0.025 0.015' axis='1 0 0' radius='0.01' depth='0.03'/></feature>");

            Assert.Equal(setups, info.MachiningDirections);
            Assert.True(info.PartVolume / info.MaterialVolume > 0.5);
            Assert.Equal(dots, info.DotNumber);
        }

        // each body's sampled points are traced and drawn once, not again with the next body's
        [Fact]
        public void DirectionOfTwoBodiesDrawsEachBodysPointsOnce()
        {
            // Builds a part of the given bodies, runs the Z direction analysis with points output,
            // and returns how many points the resulting 3D sketch holds.
            Func<string, int> drawnPoints = bodies =>
            {
                var app = Host.Start();
                var doc = OpenXml(app, "s3_bodies", "<feature name='Boss-Extrude1' type='Extrusion'>" + bodies + "</feature>");
                var all = ((IPartDoc)doc).GetSolidBodiesFromPart().ToArray();
                // The box is built from the first body only, the intersector cache starts empty,
                // and the triangles of every body are passed together.
                new MachineDirectionsHelper(app, new LargestBoxHelper(all[0], app), new Dictionary<Vector3D, ParallelRayTriIntersector>(), all.SelectMany(b => b.Tessellate()).ToArray())
                    .AnalyzeDirection(MachineDirections_DirectionSources.Z, MachineDirections_OutputTypes.Points, MachineDirections_OutputFilters.Free, new Vector3D(), false);
                return ((Sketch)doc.GetAllFeatures(true).Single(f => f.GetTypeName2() == "3DProfileFeature").GetSpecificFeature2()).GetSketchPointsCount2();
            };
            var block = "<box min='{0} 0 0' size='0.02 0.02 0.01' body='{2}'/><hole center='{1} 0.01 0.01' axis='0 0 -1' radius='0.003' depth='0.005' body='{2}'/>";

            int one = drawnPoints(string.Format(block, 0, 0.01, "Body1"));

            Assert.True(one > 0);
            // The second block is the first moved 0.05 along x, so it has as many sampled points;
            // drawing each body's points once gives exactly twice the count.
            Assert.Equal(2 * one, drawnPoints(string.Format(block, 0, 0.01, "Body1") + string.Format(block, 0.05, 0.06, "Body2")));
        }

        // in a deep pocket, a tool path cell with no corner inside the part shares each corner's volume out between close by and far away
        [Fact]
        public void ToolPathCellsAwayFromThePartKeepTheirWholeVolume()
        {
            var app = Host.Start();
            var body = ((IPartDoc)OpenXml(app, "s3_pocket", "<feature name='Boss-Extrude1' type='Extrusion'><box min='0 0 0' size='0.018 0.018 0.018'/></feature>"
                + "<feature name='Cut-Extrude1' type='ICE'><hole center='0.009 0.009 0.018' axis='0 0 -1' radius='0.007' depth='0.0173'/></feature>")).GetSolidBodiesFromPart().Single();
            var box = new LargestBoxHelper(body, app);

            // Cells with no corner inside the part are taken from both the current and the old
            // tool path helper; each yields CloseVolume2 + FarAwayVolume2 beside CloseVolume3 +
            // FarAwayVolume3.
            var cells = new ToolpathHelper(body, box, app).GetDirtyPoints().Where(c => c.BitsInside == 0).Select(c => new[] { c.CloseVolume2 + c.FarAwayVolume2, c.CloseVolume3 + c.FarAwayVolume3 })
                .Concat(new ToolpathHelperOld(body, box, app).GetDirtyPoints().Where(c => c.BitsInside == 0).Select(c => new[] { c.CloseVolume2 + c.FarAwayVolume2, c.CloseVolume3 + c.FarAwayVolume3 })).ToArray();

            // Without any such cell, Assert.All below would pass on nothing.
            Assert.NotEmpty(cells);
            Assert.All(cells, c => Assert.Equal(c[0], c[1], 15));
        }

        [Fact]
        public void RaysAlongTheBlockMeetItsTessellatedFaces()
        {
            var app = Host.Start();
            var doc = Models.Open(app, "s7_block.xml");
            var triangles = ((IPartDoc)doc).GetSolidBodiesFromPart().Single().Tessellate().ToArray();
            // from below: the through hole's axis, the blind hole's, solid, the rounded corner, beside the block
            var points = new[] { new Point3D(0.025, 0.025, -0.01), new Point3D(0.05, 0.025, -0.01), new Point3D(0.01, 0.01, -0.01),
                new Point3D(0.0995, 0.0495, -0.01), new Point3D(0.2, 0.2, -0.01) };

            var hits = global::SwUtils.Utils.GetNumberOfIntersectionsFast(triangles, points, new Vector3D(0, 0, 1), app, 1e-6, new Dictionary<Vector3D, ParallelRayTriIntersector>());

            // A ray that meets material enters and leaves it once each, giving 2; the rays up the
            // through hole, past the rounded corner and beside the block meet nothing.
            Assert.Equal(new[] { 0, 2, 2, 0, 0 }, hits);
        }
    }
}
