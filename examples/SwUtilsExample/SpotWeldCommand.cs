using System;
using System.Globalization;
using SolidWorks.Interop.sldworks;
using SolidWorks.StandIn;
using SwUtils;
using SwUtils.UI.PMP;

namespace SwUtilsExample
{
    // spotweld MODEL.xml SKETCH X,Y...: the user selects the sketch, opens the spot welding page (the sketch opens
    // for editing), places a point at each X,Y (metres, in the sketch's coordinates), clicking in the view, and
    // presses OK (S8). Prints the number of weld points SwUtils counts in the SpotWelding feature.
    public static class SpotWeldCommand
    {
        public static void Run(SldWorks swApp, ModelDoc2 doc, string[] args)
        {
            doc.Extension.SelectByID2(args[0], "SKETCH", 0, 0, 0, false, 0, null, 0);
            PageManager.ShowSpotWelding_page(swApp);
            for (int i = 1; i < args.Length; i++)
            {
                var xy = args[i].Split(',');
                doc.SketchManager.CreatePoint(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture), 0);
                Host.Click(swApp, 0, 0);
            }
            Host.ClosePage(swApp, true);
            Console.WriteLine("points placed: " + (args.Length - 1));
            Console.WriteLine("weld points (GetWeldingPointsCount): " + doc.GetWeldingPointsCount());
        }
    }
}
