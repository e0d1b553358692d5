/*
 * Console command that runs the sheet-metal analysis on the open part or assembly, using material
 * group 1, and prints the results. An assembly is analysed as a whole, and each part entry it
 * holds is printed with its quantity; a part is analysed on its own. Both results are kept as
 * swDocInfo, so the holes-near-bends show, hide and check calls run the same way for either kind
 * of document. Lengths print in millimetres to three decimals.
 */
using System;
using System.Linq;
using Interop.DocumentValidation;
using Shared.WcfTypes.Materials;
using SolidWorks.Interop.sldworks;
using SwUtils;

namespace SwUtilsExample
{
    // sheetmetal MODEL.xml [RFQ item id]: the sheet-metal analysis of the active part (IxremexPartInfo) or assembly
    // (IxremexAssemblyInfo), as the add-in runs it; then the holes near bends are shown in the model and hidden again.
    // DFM images are off: the code writes them under the root of the drive it runs from (on Linux "/"), through a
    // screen capture the stand-in cannot make.
    public static class SheetmetalCommand
    {
        public static void Run(SldWorks swApp, ModelDoc2 doc, string[] args)
        {
            var material = new MaterialWCF { MaterialGroupId = 1 };
            string rfqItemId = args.Length > 0 ? args[0] : "example";
            swDocInfo info;
            if (doc is IAssemblyDoc)
            {
                var asm = new IxremexAssemblyInfo((IAssemblyDoc)doc, swApp, material, rfqItemId, false);
                foreach (var part in asm.SwParts)
                {
                    Console.WriteLine("part x" + part.Value + ":");
                    Print(part.Key);
                }
                foreach (var hw in asm.TypedHardware)
                    Console.WriteLine("hardware " + hw.Key.Name + " x" + hw.Value + (hw.Key.Excluded ? " (excluded: too big for hardware)" : ""));
                // Only the assembly's own error count is printed here; each part's errors are
                // listed one by one inside Print.
                Console.WriteLine("assembly errors: " + asm.ParseErrors.Count());
                info = asm;
            }
            else
            {
                var part = new IxremexPartInfo(doc, swApp, material, null, rfqItemId, false);
                Print(part);
                info = part;
            }

            // The calls run in order (show, check, hide, check), and each check reads the state
            // left by the call before it, so the two printed values show whether each call took
            // effect.
            HolesNearBendHelper.ShowGeometry(info, true);
            Console.WriteLine("holes near bends shown in the model: " + HolesNearBendHelper.IsGeometryShown(info));
            HolesNearBendHelper.HideGeometry(info, true);
            Console.WriteLine("holes near bends shown after hiding: " + HolesNearBendHelper.IsGeometryShown(info));
        }

        static void Print(IxremexPartInfo p)
        {
            Console.WriteLine("  name          " + p.Name);
            Console.WriteLine("  thickness     " + Mm(p.Thickness) + " mm");
            Console.WriteLine("  flat size     " + Mm(p.FlatSize.X) + " x " + Mm(p.FlatSize.Y) + " mm");
            Console.WriteLine("  formed size   " + Mm(p.FormedSize.X) + " x " + Mm(p.FormedSize.Y) + " x " + Mm(p.FormedSize.Z) + " mm");
            Console.WriteLine("  perimeter     " + Mm(p.Perimeter) + " mm");
            Console.WriteLine("  open loops    " + p.OpenLoops);
            Console.WriteLine("  bends         " + p.SwBends.Count());
            foreach (var b in p.SwBends)
                Console.WriteLine("    " + b.Name + ": angle " + Math.Round(b.AngleDegrees, 3) + " deg, radius " + Mm(b.Radius) + " mm, length " + Mm(b.ExtrudeLength) + " mm");
            // The total adds each hole feature's Count, so a feature with Count 4 adds 4 even
            // though it is listed on one line below.
            Console.WriteLine("  holes         " + p.SwHoles.Sum(h => h.Count));
            foreach (var h in p.SwHoles)
                Console.WriteLine("    " + h.FeatureName + ": " + h.Count + " x " + h.HoleType + " diameter " + Mm(h.Diameter) + " mm");
            Console.WriteLine("  parts/sheet   " + p.PartsPerSheet);
            Console.WriteLine("  DFM issues    " + p.HasDfmIssues + ": holes smaller than the thickness " + p.MinimumHoleDiameterIssues
                + ", holes near bends " + p.HolesNearBendsIssues + " (distinct " + p.DistinctHolesNearBends + "), open hems " + p.OpenHemIssues
                + ", jogs " + p.JogIssues);
            // foreach casts each item to ValidationError, so an item of any other type throws
            // InvalidCastException.
            foreach (ValidationError e in p.ParseErrors)
                Console.WriteLine("  error         " + e + (e.IsWarning ? " (warning)" : ""));
        }

        /// <summary>
        /// Rounds to 0.001 mm and formats with the invariant culture, so the decimal separator is
        /// always a point: 0.0015 m gives "1.5". Callers append " mm" themselves.
        /// </summary>
        static string Mm(double metres) => Math.Round(metres * 1000, 3).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
