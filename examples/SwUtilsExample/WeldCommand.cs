using System;
using System.Globalization;
using System.Linq;
using SolidWorks.Interop.sldworks;
using SolidWorks.StandIn;
using SwUtils;
using SwUtils.UI.PMP;

namespace SwUtilsExample
{
    // weld MODEL.xml EDGE...: the user opens the welding page, selects the edges and presses OK (S7). An EDGE is
    // BODY:N, the N-th edge (from 0) of the body named so (e.g. Body2:4), or N, the N-th edge of all the part's bodies.
    // Prints each edge chosen and the weld length SwUtils reads back from the Welding feature.
    public static class WeldCommand
    {
        public static void Run(SldWorks swApp, ModelDoc2 doc, string[] args)
        {
            var bodies = ((object[])((IPartDoc)doc).GetBodies2(0, true)).Cast<IBody2>().ToList();
            PageManager.ShowWelding_page(swApp);
            double sum = 0;
            foreach (var arg in args)
            {
                var name = arg.Contains(':') ? arg.Substring(0, arg.LastIndexOf(':')) : null;
                var edges = bodies.Where(b => name == null || b.GetSelectionId() == name).SelectMany(b => ((object[])b.GetEdges()).Cast<IEdge>()).ToList();
                var edge = edges[int.Parse(arg.Substring(arg.LastIndexOf(':') + 1), CultureInfo.InvariantCulture)];
                ((IEntity)edge).Select4(true, null);
                sum += edge.GetLength(swApp);
                Console.WriteLine("edge " + arg + ": " + Point(edge.IGetStartVertex()) + " - " + Point(edge.IGetEndVertex()) + ", length " + edge.GetLength(swApp) + " m");
            }
            Host.ClosePage(swApp, true);
            Console.WriteLine("sum of the edges' lengths: " + sum + " m");
            Console.WriteLine("weld length (GetWeldingEdgesLength): " + doc.GetWeldingEdgesLength(swApp) + " m");
        }

        static string Point(IVertex v) => v == null ? "(closed)" : "(" + string.Join(" ", ((double[])v.GetPoint()).Select(c => c.ToString(CultureInfo.InvariantCulture))) + ")";
    }
}
