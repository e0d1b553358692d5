/*
 * Writes a block with a three-point sketch on its top face to a temp file, opens it on a started
 * host, and drives the welding and spot-welding property pages the way a user would. Each test
 * then reads the welded edge length or the spot-weld point count from the document. Closing with
 * OK is expected to insert or update a macro feature. Closing any other way, including Escape or
 * closing the document, is expected to leave no weld. The spot-welding tests also require that no
 * sketch is left active once the page is done.
 */
using System.IO;
using System.Linq;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorks.StandIn;
using SwUtils;
using SwUtils.MacroFeature;
using SwUtils.UI.PMP;
using Xunit;

namespace SolidQuote.Tests.SwUtils
{
    // S7/S8: the welding pages insert and edit their macro features when the user closes them with OK.
    public class WeldingPageTests
    {
        // a 100 x 50 x 20 mm block and, on its top face, a sketch of three points to spot weld
        private const string Model = @"<part version='31'>
  <feature name='Boss-Extrude1' type='Extrusion'><box min='0 0 0' size='0.1 0.05 0.02'/></feature>
  <feature name='Sketch2' type='ProfileFeature'>
    <sketch origin='0 0 0.02' normal='0 0 1' on='0.05 0.025 0.02'>
      <point x='0.01' y='0.01' z='0' on='0.01 0.01 0.02'/>
      <point x='0.05' y='0.01' z='0' on='0.05 0.01 0.02'/>
      <point x='0.09' y='0.01' z='0' on='0.09 0.01 0.02'/>
    </sketch>
  </feature>
</part>";

        private static SldWorks Open()
        {
            // The file name is fixed and the model is rewritten on every call, so each test starts
            // from the same unedited block.
            var file = Path.Combine(Path.GetTempPath(), "welding_block.xml");
            File.WriteAllText(file, Model);
            var app = Host.Start();
            Models.OpenFile(app, file);
            return app;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WeldingPageInsertsTheSelectedEdgesOnlyOnOk(bool okay)
        {
            var app = Open();
            var doc = app.IActiveDoc2;
            PageManager.ShowWelding_page(app);
            // Two edges of the block's one body are selected while the page is shown, appended to
            // the selection, so the page takes them as its input.
            var body = (IBody2)((object[])((IPartDoc)doc).GetBodies2(0, true))[0];
            var edges = ((object[])body.GetEdges()).Cast<IEdge>().Take(2).ToList();
            edges.ForEach(e => ((IEntity)e).Select4(true, null));

            Assert.True(Host.ClosePage(app, okay));

            // With OK, the welded length is the sum of the two edges' lengths, compared to 9
            // places. Otherwise no welding exists and the length is 0.
            Assert.Equal(okay ? edges.Sum(e => e.GetLength(app)) : 0, doc.GetWeldingEdgesLength(app), 9);
        }

        [Theory]
        [InlineData(true, 3)]
        [InlineData(false, 0)]
        public void SpotWeldingPageWeldsTheSketchPointsOnlyOnOk(bool okay, int points)
        {
            var app = Open();
            var doc = app.IActiveDoc2;
            // Sketch2 is selected before the page opens, so its three points are what the page
            // welds.
            doc.Extension.SelectByID2("Sketch2", "SKETCH", 0, 0, 0, false, 0, null, 0);
            PageManager.ShowSpotWelding_page(app);
            Host.Click(app, 10, 10);

            Assert.True(Host.ClosePage(app, okay));

            // In both cases the page must close the sketch it worked in. The point count is then 3
            // with OK and 0 without it.
            Assert.Null(doc.SketchManager.ActiveSketch);
            Assert.Equal(points, doc.GetWeldingPointsCount());
        }

        [Fact]
        public void SpotWeldingEditedWithoutFeatureInAnOpenSketchWeldsTheSelectedSketch()
        {
            var app = Open();
            var doc = app.IActiveDoc2;
            doc.Extension.SelectByID2("Sketch2", "SKETCH", 0, 0, 0, false, 0, null, 0);
            doc.EditSketch();

            // Edit gets null for the feature, so it has to work from the sketch that is both
            // selected and open for editing. It returns true, and its page stays open until
            // ClosePage.
            Assert.Equal(true, new SpotWeldingMacroFeature().Edit(app, doc, null));
            Host.ClosePage(app, true);

            Assert.Equal(3, doc.GetWeldingPointsCount());
        }

        // the user presses Escape, or closes the document: the page is done, as on Cancel
        [Theory]
        [InlineData(swPropertyManagerPageCloseReasons_e.swPropertyManagerPageClose_UserEscape)]
        [InlineData(swPropertyManagerPageCloseReasons_e.swPropertyManagerPageClose_ParentClosed)]
        public void SpotWeldingPageClosedByEscapeOrItsDocumentClosesTheSketch(swPropertyManagerPageCloseReasons_e reason)
        {
            var app = Open();
            var doc = app.IActiveDoc2;
            doc.Extension.SelectByID2("Sketch2", "SKETCH", 0, 0, 0, false, 0, null, 0);
            // The page is built and shown directly, and AfterClose is then called with each
            // reason. Each close reason is thus tested without going through the host's OK or
            // Cancel.
            var page = new SpotWeldingMacroFeaturePMP(app);
            page.Show(null);

            page.AfterClose((int)reason);

            Assert.Null(doc.SketchManager.ActiveSketch);
            Assert.Equal(0, doc.GetWeldingPointsCount());
        }

        [Fact]
        public void EditedSpotWeldingCountsTheAddedPoint()
        {
            var app = Open();
            var doc = app.IActiveDoc2;
            doc.Extension.SelectByID2("Sketch2", "SKETCH", 0, 0, 0, false, 0, null, 0);
            PageManager.ShowSpotWelding_page(app);
            Host.ClosePage(app, true);
            // Single holds because the first OK inserts exactly one macro feature.
            var spotWelding = doc.GetAllFeatures(true).Single(f => f.GetTypeName2() == "MacroFeature");

            // Editing the feature is expected to reopen its sketch, so CreatePoint adds a fourth
            // point and OK then stores 3 + 1 = 4.
            Host.EditFeature(app, spotWelding);
            doc.SketchManager.CreatePoint(0.05, 0.04, 0);
            Host.ClosePage(app, true);

            Assert.Equal(4, doc.GetWeldingPointsCount());
        }
    }
}
