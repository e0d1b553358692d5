/*
 * Checks what the welding features keep and count on a T-joint model. Edge and Weldings read edges
 * and Welding macro features from the document by position and base name. Weld follows the user's
 * path: show the page, select the edges, press OK. An edited welding must stay one feature that
 * gains edges. Suppressed features must add nothing to the totals. Stored edges must be found
 * again, through persistent ids turned into strings and back, after the file is saved and
 * reopened.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SolidWorks.Interop.sldworks;
using SolidWorks.StandIn;
using SwUtils;
using SwUtils.UI.PMP;
using Xunit;

namespace SolidQuote.Tests.SwUtils
{
    // S7/S8: the rules the welding features rest on, on the T-joint of examples/models/s8_weldment.xml
    // (body 0 the base plate, body 1 the web standing on it; the web's edges 8 and 10 lie on the base plate).
    public class WeldingRulesTests
    {
        /// <summary>
        /// The indices follow the order that GetBodies2 and GetEdges return, so the fixed indices
        /// 0, 8 and 10 rely on that order.
        /// </summary>
        private static IEdge Edge(ModelDoc2 doc, int body, int index) =>
            (IEdge)((object[])((IBody2)((object[])((IPartDoc)doc).GetBodies2(0, true))[body]).GetEdges())[index];

        /// <summary>
        /// The filter uses the macro base name, so the spot-welding feature is left out.
        /// GetDefinition may return something that is not macro feature data, hence the as and ?.
        /// before GetBaseName.
        /// </summary>
        private static IFeature[] Weldings(ModelDoc2 doc) =>
            doc.GetAllFeatures(true).Where(f => (f.GetDefinition() as IMacroFeatureData)?.GetBaseName() == "Welding").ToArray();

        // the user opens the welding page, selects the edges and presses OK
        private static void Weld(SldWorks app, params IEdge[] edges)
        {
            PageManager.ShowWelding_page(app);
            // Edges are selected after the page is shown and appended with Select4(true), so all
            // of them are in the selection when OK is pressed.
            foreach (var edge in edges) ((IEntity)edge).Select4(true, null);
            Host.ClosePage(app, true);
        }

        [Fact]
        public void EditedWeldingIsModifiedWithItsEdgesReselected()
        {
            var app = Host.Start();
            var doc = Models.Open(app, "s8_weldment.xml");
            IEdge first = Edge(doc, 1, 8), second = Edge(doc, 1, 10);
            Weld(app, first);

            // Editing reselects the first edge, and appending the second makes two. The single
            // feature that remains holds the sum of both lengths.
            Host.EditFeature(app, Weldings(doc).Single());
            ((IEntity)second).Select4(true, null);
            Host.ClosePage(app, true);

            Assert.Single(Weldings(doc));
            Assert.Equal(first.GetLength(app) + second.GetLength(app), doc.GetWeldingEdgesLength(app), 9);
        }

        [Fact]
        public void SuppressedWeldingFeaturesAreNotCounted()
        {
            var app = Host.Start();
            var doc = Models.Open(app, "s8_weldment.xml");
            Weld(app, Edge(doc, 1, 8));
            doc.Extension.SelectByID2("SpotWelds", "SKETCH", 0, 0, 0, false, 0, null, 0);
            PageManager.ShowSpotWelding_page(app);
            doc.SketchManager.CreatePoint(0.02, 0.02, 0);
            Host.ClosePage(app, true);
            var macros = doc.GetAllFeatures(true).Where(f => f.GetTypeName2() == "MacroFeature").ToList();
            Assert.Equal(2, macros.Count);

            macros.ForEach(f => f.Select2(true, 0));
            // Both macro features are selected together and suppressed in one call. Both totals
            // must then drop to 0.
            Assert.True(doc.EditSuppress2());

            Assert.Equal(0, doc.GetWeldingEdgesLength(app));
            Assert.Equal(0, doc.GetWeldingPointsCount());
        }

        [Fact]
        public void EdgesWhosePersistentIdNoLongerResolvesAreSkipped()
        {
            var app = Host.Start();
            var doc = Models.Open(app, "s8_weldment.xml");
            var kept = Edge(doc, 0, 0);
            double length = kept.GetLength(app);
            Weld(app, kept, Edge(doc, 1, 8));
            // saved, then the web (and with it its edges) deleted from the file, and opened again
            string file = Path.Combine(Path.GetTempPath(), "s8_weldment_without_web.xml");
            int errors = 0, warnings = 0;
            Assert.True(doc.SaveAs4(file, 0, 2, ref errors, ref warnings));   // swSaveAsOptions_Copy
            var xml = XDocument.Load(file);
            // Removing the Web feature removes body 1 and its edge 8, so that edge's stored
            // persistent id no longer resolves.
            xml.Root.Elements("feature").Single(f => (string)f.Attribute("name") == "Web").Remove();
            xml.Save(file);
            app = Host.Start();
            doc = Models.OpenFile(app, file);

            // Only the kept base-plate edge still counts. On edit, only that one edge is selected
            // again.
            Assert.Equal(length, doc.GetWeldingEdgesLength(app), 9);
            Host.EditFeature(app, Weldings(doc).Single());
            Assert.Equal(1, doc.ISelectionManager.GetSelectedObjectCount2(-1));
        }

        [Fact]
        public void PersistentIdsComeBackFromTheirStringForm()
        {
            // The bytes include 0 and 255, the ends of the byte range, and b has a single byte, so
            // short ids round-trip too.
            byte[] a = { 0, 58, 255 }, b = { 69 };
            // joined as the welding page stores them in the feature's "input"
            string input = global::SwUtils.Utils.PersistantIdToString(a) + "&" + global::SwUtils.Utils.PersistantIdToString(b) + "&";

            // The & after each id leaves a trailing separator. StringArrayFromString must not turn
            // it into an extra empty id, because exactly two ids are expected.
            var ids = input.StringArrayFromString().Select(s => s.PersistantIdFromString()).ToArray();

            Assert.Equal(new[] { a, b }, ids);
        }
    }
}
