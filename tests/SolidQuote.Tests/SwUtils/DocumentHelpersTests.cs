using System;
using System.IO;
using System.Linq;
using SolidWorks.Interop.sldworks;
using SolidWorks.StandIn;
using SwUtils;
using Xunit;

namespace SolidQuote.Tests.SwUtils
{
    // S10: the document helpers of SwUtils.Utils - converting to sheet metal, the first part of an assembly,
    // rebuild errors and the version of SolidWorks.
    public class DocumentHelpersTests
    {
        private static ModelDoc2 OpenText(SldWorks app, string name, string model)
        {
            // Every file name gets the prefix s10_ in the temp folder, and a file of the same name
            // is overwritten on each run.
            var file = Path.Combine(Path.GetTempPath(), "s10_" + name);
            File.WriteAllText(file, model);
            return Models.OpenFile(app, file);
        }

        [Fact]
        public void PartConvertsToSheetMetalAsThickAsItsThinnestSide()
        {
            var app = Host.Start();
            var doc = Models.Open(app, "block_with_hole.xml");
            Assert.False(doc.IsSheetMetalDoc());

            // The block is 0.1 by 0.05 by 0.02, so its thinnest side gives a Thickness of 0.02.
            doc.TryConvertToSheetMetal();

            Assert.True(doc.IsSheetMetalDoc());
            var sheetMetal = doc.GetAllFeatures(true).Single(f => f.GetTypeName2() == "SheetMetal");
            Assert.Equal(0.02, ((SheetMetalFeatureData)sheetMetal.GetDefinition()).Thickness, 9);
            Assert.False(doc.HasRebuildErrors());
        }

        [Fact]
        public void AssemblyConvertsItsPartsAndWithoutPartsIsRefused()
        {
            var app = Host.Start();
            var assembly = Models.Open(app, "s9_assembly.xml");
            // GetComponents(true) answers an object array; the first component's model document is
            // the part whose conversion is checked.
            var part = ((IComponent2)((object[])((IAssemblyDoc)assembly).GetComponents(true))[0]).IGetModelDoc();

            assembly.TryConvertToSheetMetal();
            Assert.True(part.IsSheetMetalDoc());

            // An assembly element with no components, which the conversion refuses with
            // AssemblyHasNoPartsException.
            var empty = OpenText(app, "empty.xml", "<assembly version='31'/>");
            Assert.Throws<Interop.AssemblyHasNoPartsException>(() => empty.TryConvertToSheetMetal());
        }

        [Fact]
        public void SheetMetalPartIsLeftUntouched()
        {
            var app = Host.Start();
            var doc = Models.Open(app, "block_with_hole.xml");
            doc.TryConvertToSheetMetal();
            int features = doc.GetAllFeatures(true).Count();
            // The selection is cleared here, so the zero count at the end shows that the second
            // conversion selected nothing.
            doc.ClearSelection2(true);

            doc.TryConvertToSheetMetal();

            Assert.Equal(features, doc.GetAllFeatures(true).Count());
            Assert.Equal(0, doc.ISelectionManager.GetSelectedObjectCount2(-1));
        }

        [Fact]
        public void FirstPartMadeActiveThenClosedAgain()
        {
            var app = Host.Start();
            var assembly = Models.Open(app, "s9_assembly.xml");
            Assert.False(global::SwUtils.Utils.IsSinglePartAssembly((IAssemblyDoc)assembly));

            var restore = global::SwUtils.Utils.MakeFirstPartActive(app);
            // The active document's title is the file name of the first part in the assembly.
            Assert.Equal("block_with_hole.xml", app.IActiveDoc2.GetTitle());
            var part = app.IActiveDoc2;

            // Calling the returned delegate makes the assembly active again and leaves the part it
            // opened no longer visible.
            restore();
            Assert.Same(assembly, app.IActiveDoc2);
            Assert.False(part.Visible);
        }

        /// <summary>
        /// The cut's hole has no depth, so it goes through the block. An error code makes it a
        /// rebuild error, but the same code marked as a warning does not count.
        /// </summary>
        [Theory]
        [InlineData("", false)]
        [InlineData("error='1'", true)]
        [InlineData("error='1' warning='true'", false)]
        public void RebuildErrorsAreErrorsOfAnyFeatureButWarnings(string cutAttributes, bool hasErrors)
        {
            var app = Host.Start();
            var doc = OpenText(app, "block.xml", "<part version='31'><feature name='Boss-Extrude1' type='Extrusion'><box min='0 0 0' size='0.1 0.05 0.02'/>" +
                "</feature><feature name='Cut-Extrude1' type='ICE' " + cutAttributes + "><hole center='0.05 0.025 0.02' axis='0 0 -1' radius='0.005'/></feature></part>");

            Assert.Equal(hasErrors, doc.HasRebuildErrors());
        }

        // the boss on the block is highest, though not furthest along the diagonal
        [Fact]
        public void BoundingBoxOfAllBodiesTakesEachAxisExtreme()
        {
            // The box top is at z 0.02 and the boss rises 0.03 from there, so z spans 0.05. The
            // boss, radius 0.01 about (0.05, 0.025), stays within the box in x and y, so those
            // extents come from the box.
            var doc = OpenText(Host.Start(), "boss.xml", "<part version='31'><feature name='Boss-Extrude1' type='Extrusion'><box min='0 0 0' size='0.1 0.05 0.02'/>"
                + "<boss center='0.05 0.025 0.02' axis='0 0 1' radius='0.01' height='0.03'/></feature></part>");

            var size = ((IPartDoc)doc).GetBoundingBoxByAllBodies();

            Assert.Equal(new[] { 0.1, 0.05, 0.05 }, new[] { size.X, size.Y, size.Z }.Select(v => Math.Round(v, 9)));
        }

        [Fact]
        public void VersionIsTheRevisionNumberOfSolidWorks()
        {
            // The revision string handed to Host.Start, "24.1.0", is expected to come back as
            // Version 24.1.0.
            Assert.Equal(new Version(24, 1, 0), Host.Start("24.1.0").GetVersion());
        }
    }
}
