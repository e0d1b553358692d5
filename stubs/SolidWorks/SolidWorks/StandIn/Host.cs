// Stand-in for SolidWorks: the entry point for tests and examples - start the host, then play its user
// (close the open PropertyManager page with OK or Cancel, edit a macro feature, click in a view).
using System.Collections.Generic;
using SolidWorks.Interop.sldworks;

namespace SolidWorks.StandIn
{
    public static class Host
    {
        // a SolidWorks application with no document open; revision: what RevisionNumber answers
        public static SldWorks Start(string revision = "31.1.0") => new AppImpl(revision);

        // the user closes the PropertyManager page shown (OK or Cancel); false when none is shown
        public static bool ClosePage(SldWorks app, bool okay)
        {
            var page = ((AppImpl)app).OpenPage;
            page?.Close(okay);
            return page != null;
        }

        // the title of the PropertyManager page shown, or null
        public static string ShownPage(SldWorks app) => ((AppImpl)app).OpenPage?.Title;

        // the user edits a macro feature: its class (found by ProgId) gets Edit
        public static object EditFeature(SldWorks app, IFeature feature) => (feature as FeatureImpl)?.Edit();

        // the user clicks the left mouse button in the active document's view
        public static void Click(SldWorks app, int x, int y) => ((AppImpl)app).Active?.View.Mouse.Click(x, y);

        // the messages SendMsgToUser2 showed
        public static IEnumerable<string> Messages(SldWorks app) => ((AppImpl)app).Messages;
    }
}
