/*
 * Loads a model file, lets each test change it through an XDocument callback, opens the result on
 * a freshly started host, and runs the part or assembly analysis on the opened document before
 * asserting on its measures, bends, holes and reported errors. Open writes the edited model to a
 * temp file under a new GUID and deletes it as soon as the open call returns or throws. Analyse
 * and AnalyseAssembly pair Open with the analysis constructor, each passing the one Steel material
 * and the label "test". The Changes table and the Issues helper let one theory check each DFM rule
 * on a model both with and without its trigger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Interop.DocumentValidation;
using Shared.WcfTypes.Materials;
using SolidWorks.Interop.sldworks;
using SolidWorks.StandIn;
using SwUtils;
using Xunit;

namespace SolidQuote.Tests.SwUtils
{
    // S1 and S2: the sheet-metal analysis of a part (IxremexPartInfo) and of an assembly (IxremexAssemblyInfo) as the
    // add-in runs them (DFM images off: they are screen captures), and the DFM rules they rest on.
    public class SheetMetalTests
    {
        /// <summary>
        /// Only the material group id is set. Every analysis in this class gets this same object,
        /// so results differ only with the model and its edits.
        /// </summary>
        private static readonly MaterialWCF Steel = new MaterialWCF { MaterialGroupId = 1 };

        // a model file of examples/models, changed by edit, opened on the host as the active document
        internal static ModelDoc2 Open(SldWorks app, string model, Action<XDocument> edit = null)
        {
            // Component file attributes are run through Models.PathOf before saving. The edited
            // copy is saved to the temp folder, away from the models, and must still find its
            // components.
            var xml = XDocument.Load(Models.PathOf(model));
            foreach (var c in xml.Descendants("component")) c.SetAttributeValue("file", Models.PathOf((string)c.Attribute("file")));
            // The edit runs after the paths are resolved, so an edit may itself set a component's
            // file to a full path, as HardwareTooBigToBeHardwareIsExcluded does.
            edit?.Invoke(xml);
            // A new GUID in each name keeps repeated opens within one run from overwriting each
            // other's copy.
            var file = Path.Combine(Path.GetTempPath(), "s6_" + Guid.NewGuid().ToString("N") + ".xml");
            xml.Save(file);
            // The finally removes the temp copy whether OpenFile returns or throws, so the opened
            // document is used without its file on disk.
            try { return Models.OpenFile(app, file); }
            finally { File.Delete(file); }
        }

        /// <summary>
        /// The analysis does its work in the constructor, so the returned object already holds
        /// every value the tests read.
        /// </summary>
        private static IxremexPartInfo Analyse(string model, Action<XDocument> edit = null)
        {
            var app = Host.Start();
            return new IxremexPartInfo(Open(app, model, edit), app, Steel, null, "test", false);
        }

        private static IxremexAssemblyInfo AnalyseAssembly(SldWorks app, Action<XDocument> edit = null)
        {
            // The assembly is always s6_assembly.xml and varies only through edit. The caller
            // passes the app so that it can use the same host for later checks.
            return new IxremexAssemblyInfo((IAssemblyDoc)Open(app, "s6_assembly.xml", edit), app, Steel, "test", false);
        }

        /// <summary>
        /// Single throws when the name is missing or repeated. A renamed feature in a model
        /// therefore fails at the edit instead of leaving the model unchanged.
        /// </summary>
        private static XElement Feature(XDocument x, string name) => x.Descendants("feature").Single(f => (string)f.Attribute("name") == name);

        [Fact]
        public void BracketIsMeasuredFlatWithItsBendHolesAndHoleNearTheBendShownAndHidden()
        {
            var app = Host.Start();
            var doc = Open(app, "s6_bracket.xml");
            var part = new IxremexPartInfo(doc, app, Steel, null, "test", false);

            Assert.Equal(0.002, part.Thickness);
            // Rounding to 9 places keeps floating noise in the computed sizes from failing the
            // exact comparison against the expected metres.
            Assert.Equal(new[] { 0.1007124, 0.1 }, new[] { part.FlatSize.X, part.FlatSize.Y }.Select(v => Math.Round(v, 9)));
            Assert.Equal(new[] { 0.054, 0.1, 0.05 }, new[] { part.FormedSize.X, part.FormedSize.Y, part.FormedSize.Z }.Select(v => Math.Round(v, 9)));
            // The perimeter is the outline, 2 × (0.1007124 + 0.1) = 0.4014248, plus three circles
            // of π × 0.005 ≈ 0.0157080 each, ≈ 0.4485487 in all. The precision of 4 places allows
            // for the chords.
            Assert.Equal(2 * (0.1007124 + 0.1) + 3 * Math.PI * 0.005, part.Perimeter, 4);   // circles measured on chords
            Assert.Equal(3, part.OpenLoops);
            var bend = Assert.Single(part.SwBends);
            Assert.Equal(new[] { 90, 0.002, 0.1 }, new[] { bend.AngleDegrees, bend.Radius, bend.ExtrudeLength }.Select(v => Math.Round(v, 9)));
            Assert.Equal(new[] { "Hole1", "Hole2", "Hole2" }, part.SwHoles.Select(h => h.FeatureName));   // Hole2 and its mirror image
            Assert.Equal(1, part.HolesNearBendsIssues);
            Assert.True(part.HasDfmIssues);
            // The hole near the bend is the single parse error. HasDfmIssues, the issue count and
            // ParseErrors must all agree on it.
            Assert.Equal(ValidationErrorType.HolesNearBends, Assert.Single(part.ParseErrors).ErrorType);

            // the flat pattern is suppressed again after the analysis; showing the hole near the bend flattens the part
            var flatPattern = (IFeature)doc.FeatureByPositionReverse(0);
            Assert.True(flatPattern.IsSuppressedCurrent());
            // Each of Show and Hide is checked on two things: the part's own flag and the
            // suppression of the flat pattern. The two must change together.
            HolesNearBendHelper.ShowGeometry(part, true);
            Assert.True(part.IsHolesNearBendsGeometryShown);
            Assert.False(flatPattern.IsSuppressedCurrent());
            HolesNearBendHelper.HideGeometry(part, true);
            Assert.False(part.IsHolesNearBendsGeometryShown);
            Assert.True(flatPattern.IsSuppressedCurrent());
        }

        [Fact]
        public void AssemblyCountsItsTwoBracketsAsOnePartWithItsHardwareAndErrors()
        {
            var app = Host.Start();
            var asm = AnalyseAssembly(app);

            // Both bracket instances use the same file and configuration, so they collapse into
            // one SwParts key whose value is the instance count, 2.
            var part = Assert.Single(asm.SwParts);
            Assert.Equal(2, part.Value);
            Assert.Equal(0.002, part.Key.Thickness);
            // The nut stays in the typed hardware, counted once and not excluded.
            var nut = Assert.Single(asm.TypedHardware);
            Assert.Equal("s6_nut", nut.Key.Name);
            Assert.Equal(1, nut.Value);
            Assert.False(nut.Key.Excluded);
            // The bracket's hole-near-bend error is reported once for the assembly, not once for
            // each of its two instances.
            Assert.Equal(ValidationErrorType.HolesNearBends, Assert.Single(asm.ParseErrors).ErrorType);

            // On an assembly the shown state is read through HelperIsGeometryShown rather than
            // through a flag on a part.
            HolesNearBendHelper.ShowGeometry(asm, true);
            Assert.True(HolesNearBendHelper.IsGeometryShown(asm));
            HolesNearBendHelper.HideGeometry(asm, true);
            Assert.False(HolesNearBendHelper.IsGeometryShown(asm));
        }

        [Fact]
        public void AssemblyWithNoComponentsHasNoParts()
        {
            // With every component element removed, both collections must be empty. Assert.Empty
            // would also fail on null.
            var asm = AnalyseAssembly(Host.Start(), x => x.Descendants("component").Remove());
            Assert.Empty(asm.SwParts);
            Assert.Empty(asm.TypedHardware);
        }

        [Fact]
        public void ComponentInAnotherConfigurationIsAnotherPart()
        {
            // ElementAt(1) is the second bracket. In the Flat configuration it becomes its own
            // key, giving counts of 1 and 1, so the configuration is part of what makes a part
            // distinct.
            var asm = AnalyseAssembly(Host.Start(), x => x.Descendants("component").ElementAt(1).SetAttributeValue("config", "Flat"));
            Assert.Equal(new[] { 1, 1 }, asm.SwParts.Values);
        }

        [Fact]
        public void HardwareTooBigToBeHardwareIsExcluded()
        {
            // Last() is the hardware component. Swapping its file for a block keeps it among the
            // typed hardware, with Excluded set.
            var asm = AnalyseAssembly(Host.Start(), x => x.Descendants("component").Last().SetAttributeValue("file", Models.PathOf("block_with_hole.xml")));
            var block = Assert.Single(asm.TypedHardware).Key;
            Assert.Equal("block_with_hole", block.Name);
            Assert.True(block.Excluded);
        }

        // each bend-line cylinder marks the bend it was made from
        [Fact]
        public void ShallowBendFirstLeavesTheHoleToTheSteepBend()
        {
            var part = Analyse("s6_kick.xml");
            Assert.Equal(1, part.HolesNearBendsIssues);
            // Only FlangeBend is flagged and the issue count is 1, so the hole is given to one
            // bend and not to both.
            Assert.Equal(new[] { "FlangeBend" }, part.SwBends.Where(b => b.IntersectsHole).Select(b => b.Name));
        }

        [Fact]
        public void BendLineSplitInTwoCountsTheHoleNextToEachPart()
        {
            // A single bend whose line is split yields two hole-intersect indices and an issue
            // count of 2, one for each segment beside the hole.
            var part = Analyse("s6_split.xml");
            Assert.Equal(2, part.HolesNearBendsIssues);
            Assert.Equal(2, Assert.Single(part.SwBends).HoleIntersectIndices.Count);
        }

        // a lofted bend of a sheet body whose flat pattern names no face: no fixed face, yet the lofted bend is reported
        [Fact]
        public void LoftedBendWithoutFixedFaceIsReported()
        {
            // Three edits make this case together: the flange becomes a LoftedBend, the flat
            // pattern's FixedFace names no face, and a sheet body is inserted first in the file.
            var part = Analyse("s6_bracket.xml", x =>
            {
                Feature(x, "Edge-Flange1").SetAttributeValue("type", "LoftedBend");
                Feature(x, "Flat-Pattern1").Element("data").SetAttributeValue("FixedFace", "1 1 1");
                x.Root.AddFirst(new XElement("body", new XAttribute("name", "Body1"), new XAttribute("sheet", "true")));
            });
            // Contains is used instead of Single because the edited bracket still reports its
            // hole-near-bend error too.
            Assert.Contains(ValidationErrorType.LoftedBend, part.ParseErrors.Select(e => e.ErrorType));
        }

        // a bend sharper than 130 degrees is an open-hem issue, reported once, with or without a hem in the part
        [Theory]
        [InlineData("s6_bracket.xml", "EdgeBend1")]
        [InlineData("s6_hem_jog.xml", "JogBend1,JogBend2")]
        public void SharpBendsAreOneOpenHemError(string model, string bends)
        {
            // bends is a comma-separated list of feature names, and each of those features gets
            // BendAngle 150. The jog model thus has two sharp bends, yet exactly one OpenHems
            // error is expected.
            var part = Analyse(model, x => bends.Split(',').ToList().ForEach(b => Feature(x, b).Element("data").SetAttributeValue("BendAngle", "150")));
            Assert.Equal(1, part.ParseErrors.Count(e => e.ErrorType == ValidationErrorType.OpenHems));
        }

        // a face overlaps a hole body when their boxes overlap on all three axes: a body through the bracket's flange
        // overlaps its top and bottom faces, one under the flange none
        [Theory]
        [InlineData("0.01 0.01 -0.001", 2)]
        [InlineData("0.01 0.01 -0.02", 0)]
        public void FaceOverlapsAHoleBodyOnAllThreeAxes(string holeBodyMin, int faces)
        {
            // The cut's box spans z from min to min + 0.004. At -0.001 it runs up to 0.003, and at
            // -0.02 it stops at -0.016.
            var part = Analyse("s6_bracket.xml", x => x.Root.Add(XElement.Parse("<feature name='Cut' type='Extrusion'><box min='" + holeBodyMin + "' size='0.01 0.01 0.004' body='Body2'/></feature>")));
            // Body 0 is read as the bracket and body 1 as the added box. Each face of the bracket
            // is tested against the box's body.
            var bodies = ((IPartDoc)part.SwModelDoc).GetBodies2(0, false) as object[];
            // things_have_overlapping_bounds is public on the analysis, so it is called here
            // directly, once per face.
            Assert.Equal(faces, (((IBody2)bodies[0]).GetFaces() as object[]).Count(f => part.things_have_overlapping_bounds((Face2)f, (IBody2)bodies[1])));
        }

        /// <summary>
        /// Each entry edits a model so that exactly one DFM check flips. Entries are looked up by
        /// the key strings in the theory data, so renaming a key throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, Action<XDocument>> Changes = new Dictionary<string, Action<XDocument>>
        {
            ["smaller holes"] = x => x.Descendants("feature").Where(f => (string)f.Attribute("type") == "HoleWzd").ToList()
                .ForEach(f => f.Element("data").SetAttributeValue("Diameter", "0.0015")),
            ["closed hem"] = x => Feature(x, "Hem1").Element("data").SetAttributeValue("Type", "Closed"),
            ["approved jog"] = x => Feature(x, "Jog1").Element("data").SetAttributeValue("OffsetDistance", "0.003175"),
            ["hole away from the bend"] = x => x.Descendants("hole").Where(h => ((string)h.Attribute("center")).StartsWith("0.044 ")).ToList()
                .ForEach(h => h.SetAttributeValue("center", "0.03 0.05 0.002")),
            ["second body"] = x => x.Root.Add(XElement.Parse("<feature name='Boss2' type='Extrusion'><box min='0 0 -0.02' size='0.01 0.01 0.01' body='Body2'/></feature>")),
            ["pocket in the flat"] = x => Feature(x, "Flat-Pattern1").Add(XElement.Parse("<hole center='0.08 0.05 0.002' axis='0 0 -1' radius='0.003' depth='0.001'/>")),
            ["feature error"] = x => Feature(x, "Hole2").SetAttributeValue("error", "2"),
        };

        /// <summary>
        /// MinimumHoleDiameterIssues is a count, not a parse error. It is folded in under the name
        /// HoleSmallerThanThickness so that one Contains covers both kinds.
        /// </summary>
        private static IEnumerable<string> Issues(IxremexPartInfo part) => part.ParseErrors.Select(e => e.ErrorType.ToString())
            .Concat(part.MinimumHoleDiameterIssues > 0 ? new[] { "HoleSmallerThanThickness" } : new string[0]);

        // each DFM check trips on the model with the issue and not on the same model without it
        [Theory]
        [InlineData("s6_bracket.xml", "smaller holes", "HoleSmallerThanThickness", false)]
        [InlineData("s6_hem_jog.xml", "closed hem", "OpenHems", true)]
        [InlineData("s6_hem_jog.xml", "approved jog", "ModNotOnCut", true)]
        [InlineData("s6_bracket.xml", "hole away from the bend", "HolesNearBends", true)]
        [InlineData("s6_bracket.xml", "second body", "MultiBodyPart", false)]
        [InlineData("s6_bracket.xml", "pocket in the flat", "ThicknessNotUniform", false)]
        [InlineData("s6_bracket.xml", "feature error", "Rebuild", false)]
        public void DfmCheckTripsOnlyOnTheIssue(string model, string change, string issue, bool modelHasIt)
        {
            // modelHasIt tells whether the unedited model has the issue. The edit must flip that
            // state, removing the issue when true and adding it when false.
            Assert.Equal(modelHasIt, Issues(Analyse(model)).Contains(issue));
            Assert.Equal(!modelHasIt, Issues(Analyse(model, Changes[change])).Contains(issue));
        }

        // parts of the flat size that fit on a 40" x 48" sheet, an inch apart
        [Theory]
        [InlineData("0.1007124 0.1 0.002", 72)]   // 3.97" x 3.94": 8 across the 40" side, 9 along the 48"
        [InlineData("1 0.1 0.002", 8)]            // 39.4" long: laid along the 48" side, 8 across
        [InlineData("1.3 1.3 0.002", 1)]          // bigger than the sheet: one
        public void PartsPerSheet(string flatSize, int expected)
        {
            // The size holds X, Y and Z in metres. Only the flat pattern's plate size is changed
            // before PartsPerSheet is read.
            Assert.Equal(expected, Analyse("s6_bracket.xml", x => Feature(x, "Flat-Pattern1").Element("plate").SetAttributeValue("size", flatSize)).PartsPerSheet);
        }
    }
}
