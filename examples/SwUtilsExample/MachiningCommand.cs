/*
 * Console command that runs the SwUtils machining analysis on the open document and prints what it
 * finds. Run branches on the document type. An assembly goes to RunAssembly, with the NAME=ACTION
 * arguments gathered into a dictionary. A part goes through RmPartInfo, then the RGCurve/RGHole
 * hole analysis, then a MachineDirectionsHelper pass for each signed axis. RunAssembly creates the
 * internal assembly info by reflection and prints it. It then answers the hardware dialog from an
 * Application.Idle handler, which it always unhooks afterwards. The Mm helpers scale metre values
 * to millimetres for printing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using Interop.Interfaces;
using Interop.UI;
using RayTracingUtils;
using Shared.WcfTypes.Materials;
using SolidWorks.Interop.sldworks;
using SwUtils;
using SwUtils.RG;

namespace SwUtilsExample
{
    // machining MODEL.xml [MATERIAL_GROUP] [NAME=ACTION ...]
    // A part: what RmPartInfo finds (sizes, faces, holes, inside corners, directions, volumes, dot number, errors),
    // the hole analysis of RGCurve/RGHole, the hole wizard holes' description and the faces trapped along each axis.
    // An assembly: RmAssemblyInfo's parts and hardware, then the hardware dialog, answered by the NAME=ACTION
    // arguments (NOTHING, TOPART, TOHARDWARE) and closed with OK by the example itself, and what it changed.
    public static class MachiningCommand
    {
        public static void Run(SldWorks swApp, ModelDoc2 doc, string[] args)
        {
            int group;
            // The first argument is the material group only when it parses as an integer; with no
            // arguments, or with a NAME=ACTION first argument, the group is 2.
            var material = new MaterialWCF { MaterialGroupId = args.Length > 0 && int.TryParse(args[0], out group) ? group : 2 };
            Console.WriteLine("material group " + material.MaterialGroupId);
            if (doc is IAssemblyDoc)
            {
                // Only arguments that contain '=' become answers, keyed by the text before the
                // first '=' and valued by the text up to the next '='. For example, Bracket=TOPART
                // maps Bracket to TOPART. ToDictionary throws if two arguments share a name.
                RunAssembly(swApp, (IAssemblyDoc)doc, material, args.Where(a => a.Contains("=")).ToDictionary(a => a.Split('=')[0], a => a.Split('=')[1]));
                return;
            }
            var info = new RmPartInfo(doc, swApp, material, null);
            Print(info);

            // ToList lets the cylinders be counted after AnalyzeHoles without enumerating
            // GetCurves a second time.
            var curves = RGCurve.GetCurves(doc, swApp).ToList();
            List<RGHoleInfo> holes;
            Console.WriteLine("RGHole: " + RGHole.AnalyzeHoles(curves, out holes) + " holes from " + curves.Count + " cylinders");
            foreach (var hole in holes)
                Console.WriteLine("  " + hole.Dimension + hole.Orientation + " " + hole.Axis + ", depth " + Mm(hole.Depth));
            Console.WriteLine("hole wizard: " + swHoleSet.GetDescription(info.SwHoles));

            // as the add-in's machine directions command: the faces trapped along each axis are selected
            var body = ((IPartDoc)doc).GetSolidBodiesFromPart().First();
            // The largest-box helper and the tessellated triangles come from the same body, and
            // the map from direction to ray intersector is handed in empty.
            var directions = new MachineDirectionsHelper(swApp, new LargestBoxHelper(body, swApp), new Dictionary<Vector3D, ParallelRayTriIntersector>(), body.Tessellate().ToArray());
            foreach (var axis in new[] { MachineDirections_DirectionSources.X, MachineDirections_DirectionSources.Y, MachineDirections_DirectionSources.Z })
                foreach (var negate in new[] { false, true })
                {
                    // The selection count is read straight after each call, before the next
                    // direction changes the selection; a mark of -1 counts selected objects of
                    // every mark.
                    directions.AnalyzeDirection(axis, MachineDirections_OutputTypes.Faces, MachineDirections_OutputFilters.Trapped, new Vector3D(), negate);
                    Console.Write((negate ? "  -" : "  +") + axis + ": " + doc.ISelectionManager.GetSelectedObjectCount2(-1));
                }
            Console.WriteLine("  (faces trapped along each axis)");
        }

        /// <summary>
        /// Rounded to 0.01 mm, so 0.0254 m prints as 25.4 mm.
        /// </summary>
        static string Mm(double metres) => Math.Round(metres * 1000, 2) + " mm";
        /// <summary>
        /// 1 m³ is 1e9 mm³, rounded to a whole number, so 2.5e-6 m³ prints as 2500 mm3.
        /// </summary>
        static string Mm3(double cubicMetres) => Math.Round(cubicMetres * 1e9) + " mm3";
        static string Size(double x, double y, double z) => Math.Round(x * 1000, 2) + " x " + Math.Round(y * 1000, 2) + " x " + Math.Round(z * 1000, 2) + " mm";

        static void Print(RmPartInfo info)
        {
            Console.WriteLine("part " + info.Name);
            Console.WriteLine("  formed size " + Size(info.FormedSize.X, info.FormedSize.Y, info.FormedSize.Z)
                + ", material " + Size(info.MaterialLength, info.MaterialWidth, info.MaterialHeight));
            Console.WriteLine("  faces small/medium/large " + info.NumberOfFacesSmall + "/" + info.NumberOfFacesMedium + "/" + info.NumberOfFacesLarge
                + ": plane " + info.PlaneSmall + "/" + info.PlaneMedium + "/" + info.PlaneLarge + ", cylinder " + info.CylinderSmall + "/" + info.CylinderMedium + "/" + info.CylinderLarge
                + ", cone " + info.ConeSmall + "/" + info.ConeMedium + "/" + info.ConeLarge + ", angled " + info.AngledSmall + "/" + info.AngledMedium + "/" + info.AngledLarge);
            Console.WriteLine("  faces by feature: fillet " + info.FilletCount + ", chamfer " + info.ChamferCount + ", extrude " + info.ExtrudeCount
                + ", cbore " + info.CboreCount + ", tapped " + info.TappedCount + ", imported " + info.ImportedCount + "; lathe " + info.HasLathe);
            Console.WriteLine("  holes: " + info.HoleCount + " as RGHole counts them; the hole sets:");
            foreach (var hole in info.Holes)
                Console.WriteLine("    " + hole.Count + " x " + hole.FeatureName + " " + hole.HoleType + " diameter " + Mm(hole.Diameter) + ", depth " + Mm(hole.Depth) + (hole.IsThrough ? ", through" : ", blind"));
            Console.WriteLine("  inside corners " + info.mInsideCorners.Count() + ", machining directions " + info.MachiningDirections + " (top cut " + info.TopCutDirection + ")");
            Console.WriteLine("  volumes: part " + Mm3(info.PartVolume) + ", material " + Mm3(info.MaterialVolume) + ", cut out " + Mm3(info.CutOutVolume));
            Console.WriteLine("  tool path volumes: dirty bit " + Mm3(info.DirtyBitVolume) + ", close by " + Mm3(info.CloseByVolumeSimple) + " / " + Mm3(info.CloseByVolumePercentage)
                + " / " + Mm3(info.CloseByVolumeDistance) + ", far away " + Mm3(info.FarAwayVolumeSimple) + " / " + Mm3(info.FarAwayVolumePercentage) + " / " + Mm3(info.FarAwayVolumeDistance));
            Console.WriteLine("  dot number " + info.DotNumber);
            // string.Join gives an empty string for no errors, so a part without errors prints
            // "errors: " alone.
            Console.WriteLine("  errors: " + string.Join("; ", info.ParseErrors));
        }

        /// <summary>
        /// Called both before and after the hardware dialog in RunAssembly, so any change made by
        /// the answers shows up as a difference between the two listings.
        /// </summary>
        static void PrintAssembly(IRmAssemblyInfo info)
        {
            foreach (var part in info.Parts)
                Console.WriteLine("part " + part.Key.Name + " x " + part.Value);
            foreach (var hardware in info.Hardware)
                Console.WriteLine("hardware " + hardware.Key.Name + " x " + hardware.Value + (hardware.Key.Excluded ? " (excluded)" : ""));
        }

        static void RunAssembly(SldWorks swApp, IAssemblyDoc doc, MaterialWCF material, Dictionary<string, string> answers)
        {
            // RmAssemblyInfo is internal to SwUtils and nothing public creates it: the example reaches it as the add-in's
            // own code would have to, by reflection
            var type = typeof(RmPartInfo).Assembly.GetType("SwUtils.RmAssemblyInfo");
            // NonPublic is in the binding flags so that a constructor taking (doc, swApp,
            // material) is found even if it is internal; the result is used only through the
            // public IRmAssemblyInfo interface.
            var info = (IRmAssemblyInfo)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null,
                new object[] { doc, swApp, material }, null);
            PrintAssembly(info);
            // Only keys that are RmPartInfo get the full part print; OfType skips any other key
            // type.
            foreach (var part in info.Parts.Keys.OfType<RmPartInfo>())
                Print(part);

            // the user of the dialogs: answers the hardware dialog as the arguments say, reads the errors shown
            EventHandler user = (s, e) =>
            {
                // The open forms are copied with ToList, because closing a form changes
                // Application.OpenForms, and changing a collection while it is being enumerated
                // throws.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    var dialog = form as HardwareDialog;
                    if (dialog == null)
                    {
                        // Any other form, such as an error box, has the text of its direct
                        // controls printed on one line and is then closed.
                        Console.WriteLine(form.Text + ": " + string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)).Replace(Environment.NewLine, " "));
                        form.Close();
                        continue;
                    }
                    // Single throws unless exactly one DataGridView is a direct child of the
                    // dialog, since Controls does not include nested controls.
                    foreach (DataGridViewRow row in dialog.Controls.OfType<DataGridView>().Single().Rows)
                    {
                        string action;
                        // Column 0 holds the row's name and column 3 its action. Rows with no
                        // matching argument keep their action. A name cell that holds a non-string
                        // value makes the cast throw.
                        if (answers.TryGetValue((string)row.Cells[0].Value, out action)) row.Cells[3].Value = action;
                        Console.WriteLine("dialog: " + string.Join(" ", row.Cells.Cast<DataGridViewCell>().Select(c => c.Value)));
                    }
                    // Clicks the dialog's OK. A form with no AcceptButton makes this throw
                    // NullReferenceException.
                    dialog.AcceptButton.PerformClick();
                }
            };
            // If the dialog runs its own modal message loop, that loop raises Idle while it waits,
            // so the handler runs during ShowHardwareDialog, possibly more than once.
            Application.Idle += user;
            try { info.ShowHardwareDialog(material, IntPtr.Zero); }
            finally { Application.Idle -= user; }
            Console.WriteLine("after the dialog:");
            PrintAssembly(info);
        }
    }
}
