using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Media.Media3D;
using System.Collections;
using SolidWorks.Interop.swconst;
using System.Windows.Forms;
using SolidWorks.Interop.sldworks;
using Utils;
using RayTracingUtils;
using System.Runtime.InteropServices;
using System.IO;

namespace SwUtils
{
    public static partial class Utils
    {
        /// <summary>
        /// A quarter inch in meters, the unit the SolidWorks API works in.
        /// </summary>
        public static readonly double MAXIMUM_HOLE_RADIUS = 0.25 * MathUtils.InchToMeters;
        /// <summary>
        /// Lowercase feature type names, so they can be compared with a lowered GetTypeName2
        /// result, as IsSheetMetalDoc does with the first two.
        /// </summary>
        public const string FEATURE_SHEET_METAL = "sheetmetal";
        public const string FEATURE_SHEET_METAL_2 = "flattenbends";
        public const string FEATURE_ONE_BEND = "onebend";
        public const string FEATURE_SKETCH_BEND = "sketchbend";
        public const string FEATURE_FLAT_PATERN = "flatpattern";
        public const string FEATURE_HOLE_WIZARD = "holewzd";
        public const string FEATURE_MIRROR = "mirrorpattern";
        public const string FEATURE_LOFTED_BEND = "loftedbend";
        public const string FEATURE_CIRCULAR_BEND = "toroidalbend";
        public const string FEATURE_FORM_TOOL = "formtoolcreator";
        public const string FEATURE_HEM = "hem";
        public const string FEATURE_JOG = "jog";
        public const string FEATURE_WELDED_CORNER = "smweldbead";
        public const string FEATURE_SWEPT_FLANGE = "sweptflange";
        public const string FEATURE_CROSS_BREAK = "crossbreak";
        public const string FEATURE_REF_PLANE = "refplane";
        public const string FEATURE_GUSSET = "gusset";
        /// <summary>
        /// Index of the capture group in SilkScreenFeatureNameRegEx that holds the colour text.
        /// </summary>
        private const int SilkScreenFeatureNameGroupIndex = 1;
        /// <summary>
        /// Unanchored and case-insensitive, so a feature named "Cut SilkScreen - Red" yields "Red"
        /// in group 1; Singleline lets the group also take text after a newline.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex SilkScreenFeatureNameRegEx = new System.Text.RegularExpressions.Regex("SilkScreen - (.+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

        /// <summary>
        /// One sixteenth of an inch in meters, recomputed on each read.
        /// </summary>
        public static double MachiningMaterialMargin
        {
            get
            {
                return MathUtils.InchToMeters / 16;
            }
        }

        /// <summary>
        /// Threshold in square meters; 1 mm² is 1e-6 m², hence 0.000005.
        /// </summary>
        public static double FaceAreaBarrier
        {
            get
            {
                return 0.000005; //5 mm2
            }
        }

        /// <summary>
        /// Walks the top-level feature list; with IncludeSubFeatures each feature expands to its
        /// whole subfeature tree and, for assemblies, the features of each unsuppressed component's
        /// document are added recursively, so nested sub-assemblies are reached level by level.
        /// Without IncludeSubFeatures, component documents are not visited at all.
        /// </summary>
        public static IEnumerable<IFeature> GetAllFeatures(this IModelDoc2 doc, bool IncludeSubFeatures = true)
        {
            List<IFeature> feats = new List<IFeature>();
            // IGetNextFeature returns null after the last feature, which ends the loop.
            for (var feat = doc.IFirstFeature() as Feature; feat != null; feat = feat.IGetNextFeature())
            {
                if (IncludeSubFeatures)
                {
                    // The feature overload puts subfeatures before their parent in the list.
                    feats.AddRange(feat.GetAllFeatures());
                }
                else
                {
                    feats.Add(feat);
                }
            }

            // GetComponents(true) gives only top-level components; deeper levels come from the
            // recursive call on each component document.
            if (IncludeSubFeatures && doc is IAssemblyDoc)
            {
                var comps = (doc as IAssemblyDoc).GetComponents(true) as object[];
                if (comps != null)
                {
                    foreach (var comp in comps.OfType<IComponent2>())
                    {
                        // Suppressed components are skipped, so their features are never
                        // collected.
                        if (!comp.IsSuppressed())
                        {
                            feats.AddRange(comp.IGetModelDoc().GetAllFeatures(IncludeSubFeatures));
                        }
                    }
                }
            }

            // The same document can be reached through several component instances, so repeated
            // entries are dropped here.
            return feats.Distinct();
        }

        /// <summary>
        /// Depth-first post-order walk: each subfeature's subtree comes first and the feature
        /// itself last. For A with subfeatures B (which has C) and D, the result is C, B, D, A.
        /// </summary>
        public static IEnumerable<IFeature> GetAllFeatures(this IFeature feature)
        {
            List<IFeature> res = new List<IFeature>();
            for (var subFeat = feature.IGetFirstSubFeature() as Feature; subFeat != null; subFeat = subFeat.IGetNextSubFeature())
            {
                res.AddRange(subFeat.GetAllFeatures());
            }
            res.Add(feature);
            return res;
        }

        /// <summary>
        /// topLevelOnly is passed straight to GetComponents. A null or empty COM array becomes an
        /// empty sequence; Cast is lazy, so an element of another type only throws when the result
        /// is enumerated.
        /// </summary>
        public static IEnumerable<IComponent2> GetComponentsAsEnum(this IAssemblyDoc doc, bool topLevelOnly)
        {
            var components = doc.GetComponents(topLevelOnly) as object[];
            if (components == null || components.Length == 0)
            {
                return Enumerable.Empty<IComponent2>();
            }
            return components.Cast<IComponent2>();
        }

        /// <summary>
        /// Same null-to-empty wrapping as GetComponentsAsEnum, for a body's faces.
        /// </summary>
        public static IEnumerable<IFace2> GetFacesAsEnum(this IBody2 body)
        {
            var faces = body.GetFaces() as object[];
            if (faces == null || faces.Length == 0)
            {
                return Enumerable.Empty<IFace2>();
            }
            return faces.Cast<IFace2>();
        }

        /// <summary>
        /// Returns the point of the body that lies farthest along vect, as a WPF point.
        /// </summary>
        public static Point3D GetExtremePoint(this IBody2 body, Vector3D vect)
        {
            double x, y, z;
            body.GetExtremePoint(vect.X, vect.Y, vect.Z, out x, out y, out z);
            return new Point3D(x, y, z);
        }

        /// <summary>
        /// Same null-to-empty wrapping, for the edges bounding a face.
        /// </summary>
        public static IEnumerable<IEdge> GetEdgesAsEnum(this IFace2 face)
        {
            var edges = face.GetEdges() as object[];
            if (edges == null || edges.Length == 0)
            {
                return Enumerable.Empty<IEdge>();
            }
            return edges.Cast<IEdge>();
        }

        /// <summary>
        /// Collects each loop that is not the outer loop, fetching one loop at a time, and passes
        /// them all to RemoveInnerLoops in one call.
        /// </summary>
        public static void RemoveAllInnerLoops(this IFace2 face)
        {
            var enumLoops = face.EnumLoops();
            enumLoops.Reset();
            var fetched = 0;
            var innerLoops = new List<ILoop2>();
            Loop2 loop = null;
            do
            {
                // Only fetches reporting one item are inspected; the loop ends once Next leaves
                // loop null.
                enumLoops.Next(1, ref loop, ref fetched);
                if (fetched == 1 && !loop.IsOuter())
                {
                    innerLoops.Add(loop);
                }
            }
            while (loop != null);
            // Called even when the list is empty, with a count of zero.
            face.RemoveInnerLoops(innerLoops.Count, innerLoops.ToArray());
        }

        /// <summary>
        /// Stops at the first loop that is not outer; false means the enumerator ran out without
        /// finding one.
        /// </summary>
        public static bool HasInnerLoops(this IFace2 face)
        {
            var enumLoops = face.EnumLoops();
            enumLoops.Reset();
            var fetched = 0;
            Loop2 loop = null;
            do
            {
                enumLoops.Next(1, ref loop, ref fetched);
                if (loop != null && !loop.IsOuter())
                {
                    return true;
                }
            }
            while (loop != null);
            return false;
        }

        /// <summary>
        /// GetType here is the IModelDoc2 API method returning the integer document type, not
        /// System.Object.GetType.
        /// </summary>
        public static bool IsAssembly(this IModelDoc2 doc)
        {
            return doc.GetType() == (int)swDocumentTypes_e.swDocASSEMBLY;
        }

        public static bool IsPart(this IModelDoc2 doc)
        {
            return doc.GetType() == (int)swDocumentTypes_e.swDocPART;
        }

        /// <summary>
        /// The &amp;&amp; skips the full feature scan for documents that are not parts.
        /// </summary>
        public static bool IsSheetMetalPart(this IModelDoc2 doc)
        {
            return doc.GetType() == (int)swDocumentTypes_e.swDocPART && doc.IsSheetMetalDoc();
        }

        /// <summary>
        /// True when any feature, including subfeatures and, for assemblies, the features of
        /// unsuppressed components, has the type "sheetmetal" or "flattenbends" after lowercasing.
        /// An assembly therefore counts as sheet metal when one of its parts does.
        /// </summary>
        public static bool IsSheetMetalDoc(this IModelDoc2 doc)
        {
            var features = doc.GetAllFeatures(true);
            if (features.Any((feat) =>
            {
                var lowered = feat.GetTypeName2().ToLower();
                return lowered == FEATURE_SHEET_METAL || lowered == FEATURE_SHEET_METAL_2;
            }))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Non-part documents return false without measuring; for parts, the LWH size from
        /// GetPartSize is handed to HardwareExtension.IsHardwareTooBig together with hardwareType.
        /// </summary>
        public static bool IsHardwarePartTooBig(this IModelDoc2 doc, Interop.Interfaces.HardwareType hardwareType)
        {
            return doc.GetType() == (int)swDocumentTypes_e.swDocPART && Interop.Interfaces.HardwareExtension.IsHardwareTooBig(doc.GetPartSize(), hardwareType);
        }

        /// <summary>
        /// Measures each solid body, hidden ones included (the second GetBodies2 argument is
        /// false), as world-axis extents sorted longest first, then keeps the largest value per
        /// rank. This is not a combined box: bodies of 10×2×1 and 5×4×3 give 10×4×3. Documents that
        /// are not parts, or parts without solid bodies, give 0×0×0.
        /// </summary>
        public static Size3D GetPartSize(this IModelDoc2 doc)
        {
            double L = 0;
            double W = 0;
            double H = 0;

            if (doc.GetType() == (int)swDocumentTypes_e.swDocPART)
            {
                // Solid bodies only; visibleOnly false includes hidden bodies.
                var bodies = (doc as IPartDoc).GetBodies2((int)swBodyType_e.swSolidBody, false) as object[];
                if (bodies != null)
                {
                    foreach (var body in bodies.Where(b => b is IBody2))
                    {
                        var solidBody = body as IBody2;

                        // Receives the two coordinates of each extreme point that are not needed.
                        double dummy;
                        double xmin;
                        double ymin;
                        double zmin;
                        double xmax;
                        double ymax;
                        double zmax;

                        // Six extreme-point queries give the max and min coordinate on each world
                        // axis.
                        solidBody.GetExtremePoint(1, 0, 0, out xmax, out dummy, out dummy);
                        solidBody.GetExtremePoint(0, 1, 0, out dummy, out ymax, out dummy);
                        solidBody.GetExtremePoint(0, 0, 1, out dummy, out dummy, out zmax);
                        solidBody.GetExtremePoint(-1, 0, 0, out xmin, out dummy, out dummy);
                        solidBody.GetExtremePoint(0, -1, 0, out dummy, out ymin, out dummy);
                        solidBody.GetExtremePoint(0, 0, -1, out dummy, out dummy, out zmin);

                        var tmpL = xmax - xmin;
                        var tmpW = ymax - ymin;
                        var tmpH = zmax - zmin;

                        // Sorting before the comparison means the longest side of one body is
                        // compared with the longest side of another, and so on.
                        AdjustLWH(ref tmpL, ref tmpW, ref tmpH);

                        if (tmpL > L)
                        {
                            L = tmpL;
                        }
                        if (tmpW > W)
                        {
                            W = tmpW;
                        }
                        if (tmpH > H)
                        {
                            H = tmpH;
                        }
                    }
                }
            }
            return new Size3D(L, W, H);
        }

        //X>=Y>=Z
        private static void AdjustLWH(ref double x, ref double y, ref double z)
        {
            //Y>=Z
            if (z > y)
            {
                // Three conditional swaps sort three values. For x=1, y=2, z=3: the first swap
                // gives y=3, z=2; the second gives x=2, z=1; the third gives x=3, y=2, ending at
                // 3, 2, 1.
                var swap = z;
                z = y;
                y = swap;
            }
            //X>=Z
            if (z > x)
            {
                var swap = z;
                z = x;
                x = swap;
            }
            //X>=Y
            if (y > x)
            {
                var swap = x;
                x = y;
                y = swap;
            }
        }

        /// <summary>
        /// Checks suppression in the active configuration only; with a count of zero, the
        /// configuration-name string is not used for a lookup.
        /// </summary>
        public static bool IsSuppressedCurrent(this IFeature feat)
        {
            var dummy = "";
            // dummy is passed only because the call needs a ref string.
            return feat.IIsSuppressed2((int)swInConfigurationOpts_e.swThisConfiguration, 0, ref dummy);
        }

        /// <summary>
        /// Recursively asks whether any ancestor, following GetParents, is suppressed in the active
        /// configuration. Levels 0 through 10 are checked, so ancestors deeper than that are
        /// treated as unsuppressed. Any exception is logged and treated as "no suppressed parent".
        /// </summary>
        public static bool HasSupressedParent(this IFeature feat, int level = 0)
        {
            // Depth cap that stops the upward search.
            if (level > 10) return false;

            try
            {
                // LiveSection features are answered without looking at their parents.
                if (feat.GetTypeName() == "LiveSection") return false;

                var parents = feat.GetParents() as object[];
                if (parents != null)
                {
                    // The typed foreach casts each parent, so a parent of another type throws
                    // InvalidCastException, which the catch below turns into false.
                    foreach (IFeature parent in parents)
                    {
                        if (parent.IsSuppressedCurrent() || parent.HasSupressedParent(level + 1))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Trace("Error in Function HasSupressedParent " + ex);
                //Error comes here when Live Section is generated from a Hole, but it still works
                return false;
            }
            return false;
        }

        /// <summary>
        /// Wraps each value in a DispatchWrapper so COM receives an array of IDispatch;
        /// GetNumberOfIntersections uses it to pass bodies to RayIntersections.
        /// </summary>
        public static DispatchWrapper[] ToDispatchArray(params object[] values)
        {
            return values.Select((val) =>
            {
                return new DispatchWrapper(val);
            }).ToArray();
        }

        /// <summary>
        /// Builds a SolidWorks MathPoint through the application's MathUtility, so a live swApp is
        /// required.
        /// </summary>
        public static MathPoint ToSwPoint(this Point3D point, ISldWorks swApp)
        {
            double[] mp_array = { point.X, point.Y, point.Z };
            return swApp.IGetMathUtility().CreatePoint(mp_array) as MathPoint;
        }

        /// <summary>
        /// x, y, z order, matching the flat triplet arrays used for ray origins and directions.
        /// </summary>
        public static double[] ToArray(this Point3D point)
        {
            return new double[] { point.X, point.Y, point.Z };
        }

        public static double[] ToArray(this Vector3D vector)
        {
            return new double[] { vector.X, vector.Y, vector.Z };
        }

        public static MathVector ToSwVector(this Vector3D vector, ISldWorks swApp)
        {
            double[] mv_array = { vector.X, vector.Y, vector.Z };
            return swApp.IGetMathUtility().CreateVector(mv_array) as MathVector;
        }

        /// <summary>
        /// Reads the first three entries of ArrayData.
        /// </summary>
        public static Point3D ToSharpPoint(this IMathPoint point)
        {
            var data = point.ArrayData as double[];
            return new Point3D(data[0], data[1], data[2]);
        }

        /// <summary>
        /// Needs at least three entries; extra entries are ignored.
        /// </summary>
        public static Point3D ToSharpPoint(this double[] point)
        {
            return new Point3D(point[0], point[1], point[2]);
        }

        public static Vector3D ToSharpVector(this double[] point)
        {
            return new Vector3D(point[0], point[1], point[2]);
        }

        public static Vector3D ToSharpVector(this IMathVector vector)
        {
            var data = vector.ArrayData as double[];
            return new Vector3D(data[0], data[1], data[2]);
        }

        /// <summary>
        /// Round-trips through a SolidWorks MathPoint so the transform is applied by the API, then
        /// converts back to a WPF point.
        /// </summary>
        public static Point3D MultiplyBySw(this Point3D point, ISldWorks swApp, IMathTransform transform)
        {
            return (point.ToSwPoint(swApp).MultiplyTransform(transform) as MathPoint).ToSharpPoint();
        }

        /// <summary>
        /// Inverting ModelToSketchTransform gives the sketch-to-model mapping applied to the raw
        /// sketch coordinates.
        /// </summary>
        public static Point3D ToModelSpace(this ISketchPoint point, ISldWorks swApp)
        {
            //convert from sketch point to model space
            return new Point3D(point.X, point.Y, point.Z).MultiplyBySw(swApp, point.GetSketch().ModelToSketchTransform.IInverse());
        }

        /// <summary>
        /// Vector counterpart of the point overload, applying the transform through a SolidWorks
        /// MathVector.
        /// </summary>
        public static Vector3D MultiplyBySw(this Vector3D vect, ISldWorks swApp, IMathTransform transform)
        {
            return (vect.ToSwVector(swApp).MultiplyTransform(transform) as MathVector).ToSharpVector();
        }

        /// <summary>
        /// Null input gives an empty sequence. Otherwise the enumerator is reset and read one body
        /// at a time into a list until Next returns a null body.
        /// </summary>
        public static IEnumerable<IBody2> ToEnumerable(this IEnumBodies2 bodies)
        {
            if (bodies == null)
            {
                return Enumerable.Empty<IBody2>();
            }

            bodies.Reset();

            List<IBody2> res = new List<IBody2>();
            // Only fetches that report exactly one body are added.
            int fetched = 1;
            Body2 body = null;

            do
            {
                bodies.Next(1, out body, ref fetched);
                if (fetched == 1)
                {
                    res.Add(body);
                }
            }
            while (body != null);
            return res;
        }

        /// <summary>
        /// Tries three sources in order: the OLE preview, then a rendered screenshot of the model,
        /// then a blank 100×100 bitmap. The result is therefore null only when doc is null. An
        /// empty configuration means the active one.
        /// </summary>
        public static System.Drawing.Image GetPreviewImage(this IModelDoc2 doc, SldWorks SwApp, string configuration = null)
        {

            // Every return, including the null-doc one, leaves this OpenDocumentsHelper scope and
            // disposes it.
            using (new OpenDocumentsHelper(SwApp))
            {

                if (doc == null)
                {
                    return null;
                }

                if (string.IsNullOrEmpty(configuration))
                {
                    configuration = doc.IGetActiveConfiguration().Name;
                }

                // getPreviewOle is tried first; the model render below runs only when it returns
                // null.
                System.Drawing.Image res = getPreviewOle(doc, configuration, SwApp);

                if (res == null)
                {
                    res = getPreviewImageFromModel(doc, configuration, SwApp);
                }

                // Last resort, so callers always get an image for a non-null doc.
                if (res == null)
                {
                    res = new System.Drawing.Bitmap(100, 100);
                }
                return res;
            }
        }

        /// <summary>
        /// Renders the model by temporarily making it the active document in the requested
        /// configuration. It switches to display mode 5 and an isometric view, zooms to fit and
        /// saves a 600×400 BMP to a temp file, then restores the display mode, configuration and
        /// active document in reverse order. Any exception is logged and returns null.
        /// </summary>
        private static System.Drawing.Image getPreviewImageFromModel(IModelDoc2 doc, string configuration, SldWorks SwApp)
        {
            try
            {
                bool visible = doc.Visible;

                // The active document and configuration are captured before switching, so they can
                // be restored afterwards.
                ModelDoc2 previouslyActiveDoc = SwApp.IActiveDoc2;
                Configuration previousConfig = doc.IGetActiveConfiguration();

                int errors = 0;
                if (previouslyActiveDoc != doc)
                {
                    SwApp.IActivateDoc3(doc.GetPathName(), true, ref errors);
                }
                if (previousConfig.Name != configuration)
                {
                    doc.ShowConfiguration2(configuration);
                }


                // ActiveView can be null, in which case the display mode is left untouched and
                // stays -1 for the restore check.
                ModelView view = doc.ActiveView as ModelView;
                int displayMode = -1;

                if (view != null)
                {
                    displayMode = view.DisplayMode;
                    view.DisplayMode = 5;
                }

                // An empty view name together with the standard-view enum selects the isometric
                // orientation.
                doc.ShowNamedView2("", (int)swStandardViews_e.swIsometricView);
                // GetTempFileName creates an empty .tmp file; it is deleted and only its name is
                // reused with a .bmp extension for SaveBMP.
                string tmpFile = Path.GetTempFileName();
                File.Delete(tmpFile);
                tmpFile = Path.ChangeExtension(tmpFile, ".bmp");
                doc.ViewZoomtofit2();
                doc.ViewZoomtofit2();
                doc.ViewZoomtofit2();
                doc.ViewZoomtofit2();
                // Width and height of the saved image in pixels.
                doc.SaveBMP(tmpFile, 600, 400);

                // Restoring happens only on the success path; the catch below does not undo these
                // changes.
                if (view != null)
                {
                    view.DisplayMode = displayMode;
                }
                // The configuration is switched back before the previous document is reactivated,
                // mirroring the order of the setup steps.
                if (previousConfig.Name != configuration)
                {
                    doc.ShowConfiguration2(previousConfig.Name);
                }

                // IActivateDoc3 is only called when another document was active; otherwise the
                // model stays active.
                if (previouslyActiveDoc != doc)
                {
                    SwApp.IActivateDoc3(previouslyActiveDoc.GetPathName(), true, ref errors);
                }

                var bytes = File.ReadAllBytes(tmpFile);
                var stream = new System.IO.MemoryStream(bytes);
                File.Delete(tmpFile);
                var image = System.Drawing.Image.FromStream(stream);
                // Image.FromStream needs its stream kept open for the image's lifetime; copying
                // into a new Bitmap lets both the source image and the stream be disposed here.
                System.Drawing.Bitmap res = new System.Drawing.Bitmap(image);
                image.Dispose();
                stream.Dispose();
                return res;


            }
            catch (Exception ex)
            {
                // doc.GetTitle in the log message identifies the model; null tells GetPreviewImage
                // to fall back to a blank bitmap.
                Log.Trace("Failed to get preview for " + doc.GetTitle());
                Log.Trace(ex);
                return null;
            }

        }


        /// <summary>
        /// Writes each byte in decimal followed by '|', so {1, 23, 255} becomes "1|23|255|" and an
        /// empty array becomes "".
        /// </summary>
        public static string PersistantIdToString(byte[] id)
        {
            string result = "";

            foreach (byte pt in id)
            {
                result += pt.ToString() + "|";
            }

            return result;
        }

        /// <summary>
        /// Inverse of PersistantIdToString: splits on '|', skips empty pieces such as the one after
        /// the trailing separator, and parses each as a byte, so "1|23|255|" gives {1, 23, 255}.
        /// </summary>
        public static byte[] PersistantIdFromString(this string str)
        {
            try
            {
                List<byte> bytes = new List<byte>();
                foreach (var byteStr in str.Split('|'))
                {
                    if (!string.IsNullOrEmpty(byteStr))
                    {
                        // Non-numeric text or a value above 255 throws; the whole call then
                        // returns null rather than a partial array.
                        bytes.Add(Convert.ToByte(byteStr));
                    }
                }
                return bytes.ToArray();

            }
            catch (Exception ex)
            {
                // A null str also lands here, through the Split call.
                Log.Trace(ex);
            }

            return null;
        }

        /// <summary>
        /// Splits on '&amp;' and drops empty pieces, so "a&amp;&amp;b&amp;" gives ["a", "b"]; a
        /// null input is caught and yields an empty array.
        /// </summary>
        public static string[] StringArrayFromString(this string input)
        {
            try
            {
                List<string> res = new List<string>();
                var strArr = input.Split('&');
                foreach (var str in strArr)
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        res.Add(str);
                    }
                }
                return res.ToArray();
            }
            catch (Exception ex)
            {
                Log.Trace(ex);
            }

            return new string[0];
        }

        /// <summary>
        /// Sums curve lengths for the edges stored in unsuppressed "Welding" macro features. Each
        /// such feature keeps an "input" string of '&amp;'-separated, '|'-encoded persistent ids,
        /// which are decoded and resolved back to model objects. Only references that resolve
        /// without error to an edge are measured; every other reference is logged and contributes
        /// nothing.
        /// </summary>
        public static double GetWeldingEdgesLength(this IModelDoc2 doc, SldWorks swApp)
        {
            double res = 0;

            foreach (var feat in doc.GetAllFeatures(true))
            {

                // Only macro features not suppressed in the active configuration are considered.
                if (feat != null && feat.GetTypeName2() == "MacroFeature" && !feat.IsSuppressedCurrent())
                {
                    var data = feat.GetDefinition() as IMacroFeatureData;
                    if (data != null && data.GetBaseName() == "Welding")
                    {
                        string input;
                        // The "input" parameter carries the '&'-joined list decoded by
                        // StringArrayFromString.
                        data.GetStringByName("input", out input);

                        foreach (var strPersStr in StringArrayFromString(input))
                        {
                            var persistentId = PersistantIdFromString(strPersStr);
                            int err = 0;
                            // Resolution goes through the document extension, so the ids are
                            // resolved against this document.
                            var edgeObj = doc.Extension.GetObjectByPersistReference3(persistentId, out err);

                            if (err == (int)swPersistReferencedObjectStates_e.swPersistReferencedObject_Ok && edgeObj is IEdge)
                            {
                                // Each edge's length is measured over the full parameter range
                                // reported by GetEndParams.
                                var curve = (edgeObj as IEdge).GetCurve() as Curve;
                                if (curve != null)
                                {
                                    double start = 0;
                                    double end = 0;
                                    bool closed;
                                    bool periodic;
                                    curve.GetEndParams(out start, out end, out closed, out periodic);
                                    res += curve.GetLength3(start, end);
                                }
                            }

                            else
                            {
                                Log.Trace("Can't get object by persist reference");
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Counts the sketch points of the first subfeature of each unsuppressed "SpotWelding"
        /// macro feature, treating each point as one weld.
        /// </summary>
        public static int GetWeldingPointsCount(this IModelDoc2 doc)
        {
            int res = 0;
            foreach (var feat in doc.GetAllFeatures(true))
            {
                if (feat != null && feat.GetTypeName2() == "MacroFeature" && !feat.IsSuppressedCurrent())
                {
                    var data = feat.GetDefinition() as IMacroFeatureData;
                    if (data != null && data.GetBaseName() == "SpotWelding")
                    {
                        var subFeat = feat.IGetFirstSubFeature();
                        if (subFeat != null)
                        {
                            // The first subfeature is used as the sketch that holds the weld
                            // points.
                            var sketch = subFeat.GetSpecificFeature2() as Sketch;
                            var points = sketch.GetSketchPoints2() as object[];
                            if (points != null)
                            {
                                res += points.Length;
                            }
                        }
                        else
                        {
                            Log.Trace("Subfeature in SpotWelding feature is null");
                        }

                    }
                }
            }
            return res;
        }


        /// <summary>
        /// True at the first feature whose error code is not "no error" and which the same call
        /// reports as not suppressed; suppressed features with errors are ignored, unlike in
        /// HasFEatureErrors.
        /// </summary>
        public static bool HasRebuildErrors(this IModelDoc2 doc)
        {
            foreach (var feat in doc.GetAllFeatures(true))
            {
                bool Suppressed = false;
                var error = feat.GetErrorCode2(out Suppressed);
                if (error != (int)swFeatureError_e.swFeatureErrorNoError && !Suppressed)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For versions above 19.0 the edge's own start and end points are used to tessellate its
        /// curve, and the polyline length is summed. If the version check fails, the points are
        /// missing or tessellation returns null, the curve's analytic GetLength3 over its end
        /// parameters is used instead.
        /// </summary>
        public static double GetLength(this IEdge edge, ISldWorks swApp)
        {
            var curve = edge.IGetCurve();

            double[] start = null;
            double[] end = null;
            double[] curvePoints = null;

            if (swApp.GetVersion() > new Version(19, 0)) //SW2015 reverses the endpoints and start points near to each other. Thus calculation will be wrong
            {
                var curveParams = edge.GetCurveParams3();
                start = curveParams.StartPoint as double[];
                end = curveParams.EndPoint as double[];
            }

            // The chord and length tolerances of 1e-6 are in meters.
            if (start != null && end != null)
            {
                curvePoints = curve.GetTessPts(0.000001, 0.000001, start, end) as double[];
            }

            //curvePoints are start, end and divisions in between
            if (curvePoints != null)
            {
                double length = 0;
                // Each xyz triple is compared with the one before it. For points (0,0,0), (3,4,0)
                // and (3,4,12), the segments are 5 and 12, giving 17.
                for (int i = 3; i + 2 <= curvePoints.Length; i += 3)
                {
                    length +=
                        Math.Sqrt(
                            Math.Pow(curvePoints[i] - curvePoints[i - 3], 2)
                            + Math.Pow(curvePoints[i + 1] - curvePoints[i - 2], 2)
                            + Math.Pow(curvePoints[i + 2] - curvePoints[i - 1], 2));
                }
                return length;
            }
            else
            {
                // Fallback used when the tessellated polyline is not available.
                double startParam;
                double endParam;
                bool closed;
                bool periodic;
                curve.GetEndParams(out startParam, out endParam, out closed, out periodic);
                return curve.GetLength3(startParam, endParam);

            }

        }

        /// <summary>
        /// Unit vector from the start vertex to the end vertex.
        /// </summary>
        public static Vector3D GetDirection(this IEdge edge)
        {
            var start = edge.IGetStartVertex();
            var end = edge.IGetEndVertex();
            if (start != null && end != null)
            {
                var end_point = (edge.IGetEndVertex()).GetPoint() as double[];
                var start_point = (edge.IGetStartVertex()).GetPoint() as double[];

                var sp_endPoint = end_point.ToSharpPoint();
                var sp_startPoint = start_point.ToSharpPoint();

                // Coinciding start and end points, as on a closed edge, fall through to the zero
                // vector.
                if (!sp_startPoint.ApproximatelyEquals(sp_endPoint))
                {
                    var vector = sp_endPoint - sp_startPoint;

                    vector.Normalize();
                    return vector;
                }
            }
            // Also returned when either vertex is missing.
            return new Vector3D();
        }

        /// <summary>
        /// Reads coedges one at a time; each coedge is added on the next pass, before the next
        /// fetch, and the loop ends when a fetch gives null or reports other than one item.
        /// </summary>
        public static IEnumerable<ICoEdge> GetCoEdgesAsEnum(this IEdge edge)
        {
            List<CoEdge> res = new List<CoEdge>();
            var enumCoedges = edge.EnumCoEdges() as IEnumCoEdges;
            CoEdge coedge = null;
            int fetched = 0;
            do
            {
                // Skips the null from before the first fetch.
                if (coedge != null)
                {
                    res.Add(coedge);
                }

                enumCoedges.Next(1, ref coedge, ref fetched);
            }
            while (coedge != null && fetched == 1);

            return res;
        }

        /// <summary>
        /// Averages entries 6 and 7 of the curve-parameter array, the pair this code treats as the
        /// start and end parameters; 0.2 and 1.0 give 0.6.
        /// </summary>
        public static double GetCoEdgeMidPointParam(this ICoEdge edge)
        {
            var curveParams = edge.GetCurveParams() as double[];
            return (curveParams[7] + curveParams[6]) / 2;
        }

        /// <summary>
        /// Evaluates the coedge at its middle parameter and asks the owning face, through the loop,
        /// for the normal at that position.
        /// </summary>
        public static Vector3D GetNormalAtMidCoEdge(this ICoEdge edge)
        {
            var evaluation = edge.Evaluate2(edge.GetCoEdgeMidPointParam(), 0) as double[]; //0 - position, 1 - tangent
            return edge.IGetLoop2().IGetFace().GetNormalAtPointSafe(new Point3D(evaluation[0], evaluation[1], evaluation[2]));
        }

        /// <summary>
        /// With a derivative order of 1, entries 3 to 5 hold the first derivative, which is
        /// returned as the tangent.
        /// </summary>
        public static Vector3D GetTangentAtMidCoEdge(this ICoEdge edge)
        {
            var evaluation = edge.Evaluate2(edge.GetCoEdgeMidPointParam(), 1) as double[];
            return new Vector3D(evaluation[3], evaluation[4], evaluation[5]);
        }

        public static bool IsConnectedToFace(this ISketchPoint point)
        {
            return point.GetFace() != null;
        }

        /// <summary>
        /// In a 3D sketch, scans relations with type code 9 for a face among their definition
        /// entities, or follows a sketch line to its start point's face; the last match wins. In a
        /// 2D sketch, the face the sketch was created on is used. Null means no face was found.
        /// </summary>
        public static IFace2 GetFace(this ISketchPoint point)
        {
            IFace2 res = null;
            if (point.GetSketch().Is3D())  //3d sketch
            {
                var relations = point.GetRelations() as object[];
                if (relations != null)
                {
                    foreach (SketchRelation rel in relations)
                    {
                        // Only relations with type code 9 are examined.
                        if (rel.GetRelationType() == 9)
                        {
                            foreach (var obj in rel.GetDefinitionEntities() as object[])
                            {
                                if (obj is IFace2)
                                {
                                    res = obj as IFace2;
                                }
                                else if (obj is ISketchLine)
                                {
                                    // Recurses through the line's start point, so chains of lines
                                    // are followed until a face is found.
                                    res = (obj as ISketchLine).IGetStartPoint2().GetFace();
                                }
                            }
                        }
                    }
                }
            }
            else // 2d sketch
            {
                // entType is passed by ref; it is checked after the call, together with the
                // returned object, before the entity is taken as a face.
                int entType = (int)swSelectType_e.swSelFACES;
                var sketchesEnties = point.GetSketch().GetReferenceEntity(ref entType);

                if (entType == (int)swSelectType_e.swSelFACES && sketchesEnties is IFace2)
                {
                    res = sketchesEnties as IFace2;
                }
            }

            return res;
        }

        /// <summary>
        /// Finds the face the sketch point is attached to and evaluates that face's surface at the
        /// point. If the face belongs to a component, the point is first moved into the component's
        /// space with the inverse transform, and the normal is moved back with the forward
        /// transform. A missing face or any exception gives the zero vector.
        /// </summary>
        public static Vector3D GetNormalAtPoint(this ISketchPoint point, ISldWorks swApp)
        {
            try
            {
                var point3d = point.GetGlobalCoordinates(swApp);
                double[] surface = null;
                //workaround. Since 2017 sp3 Point() is producing errorneous results when sketch is in other file
                var face = point.GetFace();
                if (face != null)
                {
                    //apply the component transformation if face belongs to it
                    var comp = (face as IEntity).IGetComponent2();
                    // Faces reached in an assembly carry their component; parts have none, and the
                    // point is used as is.
                    if (comp != null)
                    {
                        point3d = point3d.MultiplyBySw(swApp, comp.Transform2.IInverse());
                    }

                    // The first three entries of the evaluation are used as the normal.
                    surface = (face.IGetSurface().EvaluateAtPoint(point3d.X, point3d.Y, point3d.Z)) as double[];
                    var pt = new Vector3D(surface[0], surface[1], surface[2]);
                    if (comp != null)
                    {
                        // Only the normal is mapped back; the point itself is not returned.
                        return pt.MultiplyBySw(swApp, comp.Transform2);
                    }
                    return pt;
                }

            }
            catch (Exception ex)
            {
                Log.Trace(ex);
            }
            return new Vector3D();
        }

        /// <summary>
        /// Maps the sketch-local coordinates into model space through the inverse of
        /// ModelToSketchTransform.
        /// </summary>
        public static Point3D GetGlobalCoordinates(this ISketchPoint point, ISldWorks swApp)
        {
            return (swApp.IGetMathUtility().CreatePoint(new double[] { point.X, point.Y, point.Z }) as IMathPoint)
                .IMultiplyTransform(point.GetSketch().ModelToSketchTransform.IInverse())
                .ToSharpPoint();
        }

        /// <summary>
        /// Combines the two-part id as id[0] * 65536 + id[1]; [2, 5] gives 131077.
        /// </summary>
        public static long GetLongID(this ISketchPoint point)
        {
            var internalID = point.GetID() as int[];
            return (long)(internalID[1] + (internalID[0] * Math.Pow(2, 16)));

        }

        /// <summary>
        /// Throws rather than returning null when the face cannot be treated as an entity, or when
        /// the safe entity is not a face.
        /// </summary>
        public static IFace2 GetSafeEntity(this IFace2 face)
        {
            if (!(face is IEntity))
            {
                throw new Exception("SwUtils.Utils::GetSafeEntity Unable to cast face to entity");
            }
            var safeEntity = (face as IEntity).GetSafeEntity();
            var safeFace = safeEntity as IFace2;
            if (safeFace == null)
            {
                throw new Exception("SwUtils.Utils::GetSafeEntity Unable to cast safe entity to face");
            }
            return safeFace;
        }



        /// <summary>
        /// The frame's 64-bit window handle wrapped as an IntPtr.
        /// </summary>
        public static IntPtr GetMainWindowHandle(this ISldWorks swApp)
        {
            return new IntPtr(swApp.IFrameObject().GetHWndx64());
        }

        public static Version GetVersion(this ISldWorks swApp)
        {

            string revisionStr = "";
            try
            {
                revisionStr = swApp.RevisionNumber();
                return StringUtils.GetSWVersionFromString(revisionStr);
            }
            catch (Exception ex)
            {
                Log.Trace("Unable to get version of the api : " + revisionStr);
                Log.Trace(ex);
                // Callers such as GetLength rely on this lowest version to take their
                // older-version path.
                return new Version(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Center of the SolidWorks main window in screen coordinates; with no window handle, falls
        /// back to the center of the primary screen.
        /// </summary>
        public static System.Drawing.Point GetSWWindowCenter(ISldWorks swApp)
        {
            IntPtr winHandle = GetSWWindowPtr(swApp);

            // HandleRef needs a wrapper object; a fresh object serves because no managed object
            // owns this window handle.
            var handleWrapper = new Object();

            if (winHandle != IntPtr.Zero)
            {
                WinAPI.RECT swRect = new WinAPI.RECT();

                WinAPI.GetWindowRect(new HandleRef(handleWrapper, winHandle), ref swRect);

                return swRect.Center;
            }

            else
            {
                // The primary screen's bounds start at (0,0), so half its width and height is its
                // center.
                var rect = Screen.PrimaryScreen.Bounds;
                return new System.Drawing.Point((rect.Right - rect.Left)/2, (rect.Bottom-rect.Top)/2);
            }
        }

        internal static IntPtr GetSWWindowPtr(ISldWorks swApp)
        {
            return new IntPtr(swApp.IFrameObject().GetHWndx64());
        }

        /// <summary>
        /// True when this component or any ancestor up to the root is hidden.
        /// </summary>
        internal static bool IsHiddenRecursive(this IComponent2 comp)
        {
            while (comp != null)
            {


                if (comp.IsHidden(true))
                {
                    return true;
                }
                comp = comp.GetParent();
            }
            return false;
        }

        /// <summary>
        /// Extracts colors from SeveralFeatureDefinitions and their names
        /// </summary>
        internal static List<string> ParseSilkScreen(this IEnumerable<IFeature> features)
        {
            // Colours collected from feature names, in the order they are first seen.
            List<string> colors = new List<string>();


            // Only emboss and extrusion features count, and only when neither they nor any
            // ancestor is suppressed in the active configuration.
            foreach (var feat in features.Where(
                feat => (feat.GetTypeName2().ToLower() == "emboss" ||
                         feat.GetTypeName2().ToLower() == "extrusion") &&
                         !feat.IsSuppressedCurrent() &&
                         !feat.HasSupressedParent(0)))
            {

                var match = SilkScreenFeatureNameRegEx.Match(feat.Name);
                // Case-insensitive de-duplication that keeps the first spelling; "SilkScreen -
                // Red" followed by "silkscreen - RED" gives ["Red"].
                if (match.Success && match.Groups.Count > 1 && !colors.Any(color => color.ToLower() == match.Groups[SilkScreenFeatureNameGroupIndex].Value.ToLower()))
                {
                    colors.Add(match.Groups[SilkScreenFeatureNameGroupIndex].Value);
                }

            }

            return colors;

        }


        /// <summary>
        /// Checks wether the part has only one solid body. Helps with "Cut-list item is not a solid body" issues
        /// </summary>
        public static bool checkOnSingelBody(this IPartDoc part)
        {
            // True only for exactly one solid body; hidden bodies are counted too (visibleOnly is
            // false), and a null part gives false.
            bool singleBody = false;
            if (part != null)
            {
                var blist = (object[])part.GetBodies2((int)swBodyType_e.swSolidBody, false);
                if (blist != null)
                {
                    if (blist.Length == 1) singleBody = true;
                }
            }

            return singleBody;
        }

        /// <summary>
        /// Rewrites the STEP file's schema line in place before loading it with LoadFile4. The
        /// Errors value is not returned, so callers see only the document that LoadFile4 gives
        /// back.
        /// </summary>
        public static ModelDoc2 OpenStepFile(this ISldWorks swApp, string FileName)
        {
            //CONFIG_CONTROL_DESIGN in the header of the .step file makes SolidWorks to fail to recognize features:
            //swApp is invisible at this point, no need to suppress alerts

            removeStepFileHeaders(FileName);

            // Template and ImportData are passed to LoadFile4 exactly as set here.
            string Template = "B";

            int Errors = 0;

            object ImportData = false;

            return swApp.LoadFile4(FileName, Template, ImportData, ref Errors);
        }


        /// <summary>
        /// Rewrites the file on disk. Any line within the first 100 that contains "FILE_SCHEMA " is
        /// replaced in full with the fixed CONFIG_CONTROL_DESIGN schema statement. A non-empty file
        /// is written back even when no line matched; an empty file is left alone.
        /// </summary>
        private static void removeStepFileHeaders(string fileName)
        {
            //The default schema in the step file generates an error from solidworks asking for it, causes the page freezing
            //Change it here programtically intead of asking the user
            var original = "FILE_SCHEMA ";
            var toReplace = "FILE_SCHEMA (('CONFIG_CONTROL_DESIGN'));";
            string[] lines = System.IO.File.ReadAllLines(fileName);
            if (lines.Any())
            {
                // Limits the scan to the header area, or to the whole file if it has fewer than
                // 100 lines.
                var upperBound = new int[] { 100, lines.Count() }.Min();
                for (int i = 0; i < upperBound; i++)
                {
                    // The whole line is replaced, not just the matched text.
                    if (lines[i].Contains(original))
                    {
                        lines[i] = toReplace;
                    }
                }

                System.IO.File.WriteAllLines(fileName, lines);
            }
        }

        /// <summary>
        /// Saves an assembly as .SLDASM or a part as .SLDPRT, with referenced documents, into
        /// NewPath under PartName. Both default from FileName, so "models/box.step" saves as
        /// "models/box.SLDPRT". Returns the document type, swDocNONE if the save failed, and any
        /// other type unchanged without saving.
        /// </summary>
        public static swDocumentTypes_e SaveNativeToDir(this ModelDoc2 mdlDoc, string FileName, string NewPath = "", string PartName = "")
        {
            ModelDocExtension swModExt;

            swModExt = mdlDoc.Extension;
            swDocumentTypes_e DocType = (swDocumentTypes_e)mdlDoc.GetType();

            int Error = 0;
            int Warning = 0;
            int Opt = (int)swSaveAsOptions_e.swSaveAsOptions_SaveReferenced;

            object Missing = null;

            // Only an empty string triggers the default; a null PartName is kept as it is.
            if (PartName == "")
            {
                PartName = Path.GetFileNameWithoutExtension(FileName);
            }

            if (NewPath == "")
            {
                NewPath = Path.GetDirectoryName(FileName);
            }

            // DocType selects the extension, and a failed save resets it so the caller can tell.
            if (DocType == swDocumentTypes_e.swDocASSEMBLY)
            {
                if (!swModExt.SaveAs(NewPath.BuildPath(PartName + ".SLDASM"), Error, Opt, Missing, ref Error, ref Warning))
                {
                    Log.Trace("Error Saving Step file in SwUtils.Utils.SaveNativeToDir");
                    DocType = swDocumentTypes_e.swDocNONE;
                }
            }

            if (DocType == swDocumentTypes_e.swDocPART)
            {
                if (!swModExt.SaveAs((NewPath.BuildPath(PartName + ".SLDPRT")), Error, Opt, Missing, ref Error, ref Warning))
                {
                    Log.Trace("Error Saving Step file in SwUtils.Utils.SaveNativeToDir");
                    DocType = swDocumentTypes_e.swDocNONE;
                }
            }

            // The returned type tells the caller which native file, if any, was written.
            return DocType;
        }



        /// <summary>
        /// Path.Combine, so a rooted ToApend replaces Base entirely.
        /// </summary>
        internal static string BuildPath(this string Base, string ToApend)
        {
            return Path.Combine(Base, ToApend);
        }

        /// <summary>
        /// The third part is added only when it is non-empty; a null third part throws on .Length.
        /// </summary>
        internal static string BuildPath(this string Base, string ToApend, string ToAppendTwo)
        {
            string path = Path.Combine(Base, ToApend);

            //if path is not empty then proceed with concatination
            //this is a workaround, since the NewPath variable in the SaveNativeToDir() function is not always empty (i.e. the file is already extracted to use it)
            if (ToAppendTwo.Length > 0)
            {
                path = Path.Combine(path, ToAppendTwo);
            }

            return path;
        }

        /// <summary>
        /// One world-axis box around all visible bodies of every type taken together, unlike
        /// GetPartSize. Bodies spanning x 0..2 and x 5..6 give an X size of 6. No bodies gives a
        /// zero size.
        /// </summary>
        public static Size3D GetBoundingBoxByAllBodies(this IPartDoc doc)
        {
            var bodies = doc.GetAllBodiesFromPart();
            if (!bodies.Any())
            {
                return new Size3D();
            }

            // Extremes start at the opposite limits, so the first body's values always replace
            // them.
            double xmin = double.MaxValue;
            double ymin = double.MaxValue;
            double zmin = double.MaxValue;
            double xmax = double.MinValue;
            double ymax = double.MinValue;
            double zmax = double.MinValue;

            foreach (var body in bodies)
            {
                double x;
                double y;
                double z;
                body.GetExtremePoint(1, 0, 0, out x, out y, out z);
                xmax = Math.Max(xmax, x);
                body.GetExtremePoint(0, 1, 0, out x, out y, out z);
                ymax = Math.Max(ymax, y);
                body.GetExtremePoint(0, 0, 1, out x, out y, out z);
                zmax = Math.Max(zmax, z);

                body.GetExtremePoint(-1, 0, 0, out x, out y, out z);
                xmin = Math.Min(xmin, x);
                body.GetExtremePoint(0, -1, 0, out x, out y, out z);
                ymin = Math.Min(ymin, y);
                body.GetExtremePoint(0, 0, -1, out x, out y, out z);
                zmin = Math.Min(zmin, z);
            }

            return new Size3D(xmax - xmin, ymax - ymin, zmax - zmin);
        }

        /// <summary>
        /// GetBodyBox gives the min corner in entries 0 to 2 and the max corner in 3 to 5; the
        /// absolute differences are the axis-aligned sizes.
        /// </summary>
        public static Size3D GetBoundingBox(this IBody2 body)
        {
            var bodyBox = body.GetBodyBox();
            var data = bodyBox as double[];
            return new Size3D(Math.Abs(data[0] - data[3]), Math.Abs(data[1] - data[4]), Math.Abs(data[2] - data[5]));
        }

        /// <summary>
        /// Measures the body's extent along a caller-given frame, with the y axis derived from the
        /// other two; x and z are not checked for being perpendicular.
        /// </summary>
        public static Size3D GetBoundingBoxByTriad(this IBody2 body, Vector3D zAxis, Vector3D xAxis)
        {
            // y = z × x, which completes a right-handed frame when z and x are perpendicular unit
            // vectors.
            var yAxis = Vector3D.CrossProduct(zAxis, xAxis);

            var x = getBoxDimension(body, xAxis);
            var y = getBoxDimension(body, yAxis);
            var z = getBoxDimension(body, zAxis);

            return new Size3D(x, y, z);
        }

        /// <summary>
        /// Takes the extreme points along the axis and along its opposite and projects their
        /// difference onto the axis. For axis (0,0,2) with extremes at z=5 and z=-1, the difference
        /// (.,.,-6) dotted with (0,0,-1) gives 6. Vector3D is a struct, so Negate and Normalize
        /// change only this local copy.
        /// </summary>
        private static double getBoxDimension(IBody2 body, Vector3D axis)
        {
            double x1;
            double y1;
            double z1;
            body.GetExtremePoint(axis.X, axis.Y, axis.Z, out x1, out y1, out z1);
            var edge1 = new Point3D(x1, y1, z1);
            // The second extreme point is taken along the negated axis.
            axis.Negate();

            double x2;
            double y2;
            double z2;
            body.GetExtremePoint(axis.X, axis.Y, axis.Z, out x2, out y2, out z2);
            var edge2 = new Point3D(x2, y2, z2);
            var projection = edge2 - edge1;

            // Normalizing makes the dot product a true length even when the caller's axis is not a
            // unit vector; Abs removes the sign left by the negation.
            axis.Normalize();
            return Math.Abs(Vector3D.DotProduct(projection, axis));
        }


        /// <summary>
        /// Reorders the box as largest, middle, smallest; (3, 9, 1) becomes (9, 3, 1).
        /// </summary>
        public static Size3D SortDesc(this Size3D box)
        {

            List<double> dimentions = new List<double> { box.X, box.Y, box.Z };
            dimentions.Sort();
            return new Size3D(dimentions[2], dimentions[1], dimentions[0]);
        }

        /// <summary>
        /// The six Is* checks use inclusive comparisons, so with equal sides more than one of them
        /// can be true.
        /// </summary>
        public static bool XIsLargest(this Size3D box)
        {
            return (box.X >= box.Y && box.X >= box.Z);
        }
        public static bool YIsLargest(this Size3D box)
        {
            return (box.Y >= box.X && box.Y >= box.Z);
        }
        public static bool ZIsLargest(this Size3D box)
        {
            return (box.Z >= box.Y && box.Z >= box.X);
        }
        public static bool XIsSmallest(this Size3D box)
        {
            return (box.X <= box.Y && box.X <= box.Z);
        }
        public static bool YIsSmallest(this Size3D box)
        {
            return (box.Y <= box.X && box.Y <= box.Z);
        }
        public static bool ZIsSmallest(this Size3D box)
        {
            return (box.Z <= box.Y && box.Z <= box.X);
        }


        /// <summary>
        /// Ties resolve in X, Y, Z order; (2, 2, 5) returns X's 2.
        /// </summary>
        public static double GetSmallestDimension(this Size3D box)
        {
            if (box.XIsSmallest())
            {
                return box.X;
            }
            else if (box.YIsSmallest())
            {
                return box.Y;
            }
            else
            {
                return box.Z;
            }
        }

        /// <summary>
        /// Ties resolve in X, Y, Z order, as in GetSmallestDimension.
        /// </summary>
        public static double GetLargestDimension(this Size3D box)
        {
            if (box.XIsLargest())
            {
                return box.X;
            }
            else if (box.YIsLargest())
            {
                return box.Y;
            }
            else
            {
                return box.Z;
            }
        }

        /// <summary>
        /// Shared by all callers; set and cleared by the worker thread, not by the caller.
        /// </summary>
        private static bool ThreadIsRunning = false;

        /// <summary>
        /// Animates the progress window up to madeProgress on a new thread. If an earlier animation
        /// is still running, it reports the target value at once and returns without starting a
        /// thread.
        /// </summary>
        public static void RapidProgressBarThreadStart(string stageName, int madeProgress) 
        {
            // The thread is created here but only started if no animation is running.
            Thread myNewThread = new Thread(() => {
                ThreadIsRunning = true;
                Interop.ProgressWindowHelper.Show(false);
                for (int x = 0; x < madeProgress; x++)
                {
                    // Random.Next's upper bound is exclusive, so each step pauses 25 to 119 ms.
                    Thread.Sleep(new Random().Next(25, 120));

                    Interop.ProgressWindowHelper.Report(stageName, x);
                }
                ThreadIsRunning = false;

            });
            // Checked on the calling thread before the new thread starts.
            if (ThreadIsRunning)
                {
                    Interop.ProgressWindowHelper.Report(stageName, madeProgress);
                    return;
                }
            myNewThread.Start();
        }

        /// <summary>
        /// Activates doc and returns the document that was active before, so the caller can switch
        /// back; if doc is already active it is returned as is and nothing is activated.
        /// </summary>
        public static IModelDoc2 ActivateDoc(ISldWorks swApp, IModelDoc2 doc, bool silent = false)
        {

            var prevDoc = swApp.IActiveDoc2 as IModelDoc2;
            if (prevDoc == doc)
            {
                return doc;
            }
            int errors = 0;
            swApp.IActivateDoc3(doc.GetPathName(), silent, ref errors);
            // Logs when the returned code is a defined swActivateDocError_e value.
            if (Enum.IsDefined(typeof(swActivateDocError_e), errors))
            {
                Log.Trace("Failed to activate doc " + doc.GetPathName());
            }
            // The previous document is returned whether or not activation succeeded.
            return prevDoc;
        }

        

        /// <summary>
        /// Wraps each element as a BSTR for COM marshalling. GetUpperBound(0) is the last index,
        /// hence the size of NumObjs + 1; an empty input gives -1 and an empty result.
        /// </summary>
        public static BStrWrapper[] ObjectArrayToBStrWrapperArray(object[] SwObjects)
        {
            int NumObjs = SwObjects.GetUpperBound(0);
            BStrWrapper[] bstrArr = new BStrWrapper[NumObjs + 1];

            for (int i = 0; i <= NumObjs; i++)
            {
                // A non-string element throws InvalidCastException.
                BStrWrapper bstrWrapper = new BStrWrapper((string)SwObjects[i]);
                bstrArr[i] = bstrWrapper;
            }

            return bstrArr;
        }

        /// <summary>
        /// Largest planar face by area. The strict comparison keeps the first of equal faces; the
        /// result is null when there is no planar face or all have zero area.
        /// </summary>
        public static IFace2 GetMaxAreaFace(this IBody2 body)
        {
            IFace2 res = null;

            var faces = body.GetFaces() as object[];
            if (faces != null)
            {
                // Only planar faces are candidates.
                var facesEnum = faces.OfType<IFace2>().Where((x) => x.IsPlanar());
                double maxArea = 0;
                IFace2 maxAreaFace = null;

                foreach (IFace2 face in facesEnum)
                {
                    var faceArea = face.GetArea();
                    if (maxArea < faceArea)
                    {

                        maxArea = faceArea;
                        maxAreaFace = face;
                    }
                }
                res = maxAreaFace;
            }
            return res;
        }

        public static bool IsPlanar(this IFace2 face)
        {
            var surface = face.IGetSurface();
            return surface.IsPlane();
        }

        /// <summary>
        /// Asks the document for the closest points between the two faces and treats them as
        /// intersecting when those points coincide under ApproximatelyEquals, so faces that only
        /// touch count too. Without two coordinate arrays the answer is false.
        /// </summary>
        public static bool IntersectsWith(this IFace2 first, IFace2 second, IModelDoc2 document)
        {
            object firstPosition;
            object secondPosition;
            document.ClosestDistance(first, second, out firstPosition, out secondPosition);

            if (firstPosition is double[] && secondPosition is double[])
            {
                var first_position = firstPosition as double[];
                var second_position = secondPosition as double[];

                var first_point = new Point3D(first_position[0], first_position[1], first_position[2]);
                var second_point = new Point3D(second_position[0], second_position[1], second_position[2]);
                return first_point.ApproximatelyEquals(second_point);
            }

            return false;
        }

        /// <summary>
        /// Compares the faces' Normal vectors, also against the opposite of the second, so faces
        /// pointing away from each other count as parallel; a zero-length first normal gives false.
        /// </summary>
        public static bool ParallelTo(this IFace2 first, IFace2 second)
        {
            var first_normal = first.Normal as double[];
            var second_normal = second.Normal as double[];

            var first_vector = new Vector3D(first_normal[0], first_normal[1], first_normal[2]);
            var second_vector = new Vector3D(second_normal[0], second_normal[1], second_normal[2]);

            return (first_vector.Length > 0) && (first_vector.ApproximatelyEquals(second_vector) || first_vector.ApproximatelyEquals(second_vector.GetNegative()));
        }

        public static Vector3D GetNormal(this IFace2 face)
        {
            var norm = face.Normal as double[];
            return new Vector3D(norm[0], norm[1], norm[2]);
        }

        /// <summary>
        /// Evaluates the surface at the point. If that gives nothing, the point is projected onto
        /// the surface with GetClosestPointOn and evaluated again. Throws if both attempts fail;
        /// the first three entries are taken as the normal.
        /// </summary>
        public static Vector3D GetNormalAtPointSafe(this IFace2 face, Point3D point)
        {
            double[] normals = (face.IGetSurface().EvaluateAtPoint(point.X, point.Y, point.Z)) as double[];
            if (normals == null)
            {
                double[] pts = (face.IGetSurface().GetClosestPointOn(point.X, point.Y, point.Z)) as double[];
                normals = (face.IGetSurface().EvaluateAtPoint(pts[0], pts[1], pts[2])) as double[];
            }
            // Fails loudly here instead of returning a zero vector the way GetNormalAtPoint does.
            if (normals == null) throw new Exception("Failed to evaluate face");
            return new Vector3D(normals[0], normals[1], normals[2]);
        }

        /// <summary>
        /// Visible solid bodies only (visibleOnly true); anything other than exactly one gives
        /// null.
        /// </summary>
        public static IBody2 GetSingleSolidBody(this IPartDoc partDoc)
        {
            var bodies = partDoc.GetBodies2((int)swBodyType_e.swSolidBody, true) as object[];

            if (bodies != null && bodies.Length == 1)
            {
                return bodies.First() as IBody2;
            }
            return null;
        }

        /// <summary>
        /// Visible solid bodies as a sequence, empty rather than null.
        /// </summary>
        public static IEnumerable<IBody2> GetSolidBodiesFromPart(this IPartDoc partDoc)
        {
            var bodies = partDoc.GetBodies2((int)swBodyType_e.swSolidBody, true) as object[];
            if (bodies == null || bodies.Length == 0)
            {
                return Enumerable.Empty<IBody2>();
            }
            return bodies.Cast<IBody2>();
        }

        /// <summary>
        /// swAllBodies includes sheet and other body types, visible ones only.
        /// </summary>
        public static IEnumerable<IBody2> GetAllBodiesFromPart(this IPartDoc partDoc)
        {
            var bodies = partDoc.GetBodies2((int)swBodyType_e.swAllBodies, true) as object[];
            if (bodies == null || bodies.Length == 0)
            {
                return Enumerable.Empty<IBody2>();
            }
            return bodies.Cast<IBody2>();
        }

        /// <summary>
        /// Parts and assemblies only; any other document type throws.
        /// </summary>
        public static IEnumerable<IBody2> GetSolidBodiesFromDoc(this IModelDoc2 doc)
        {
            if (doc is IPartDoc)
            {
                return (doc as IPartDoc).GetSolidBodiesFromPart();
            }
            else if (doc is IAssemblyDoc)
            {
                return (doc as IAssemblyDoc).GetSolidBodiesFromAssembly();
            }
            else
            {
                // doc.GetType() here is the integer document type from IModelDoc2, so the message
                // shows that number.
                throw new Exception("GetBodiesFromDoc does not support this doc type " + doc.GetType().ToString());
            }
        }

        /// <summary>
        /// Collects the visible solid bodies of every part document at any depth. Bodies come from
        /// each part document itself, and no component transform is applied here.
        /// </summary>
        public static IEnumerable<IBody2> GetSolidBodiesFromAssembly(this IAssemblyDoc doc)
        {
            var bodies = new List<IBody2>();
            // GetComponents(false) includes components at every level, not just the top one.
            var child_docs = doc.GetComponentsAsEnum(false).Select(comp => comp.IGetModelDoc());
            foreach (ModelDoc2 child_doc in child_docs)
            {
                // A null model document, or a sub-assembly, fails this test and is skipped.
                if (child_doc is IPartDoc)
                {
                    bodies.AddRange((child_doc as IPartDoc).GetSolidBodiesFromPart());
                }
            }
            return bodies;
        }

        /// <summary>
        /// Does nothing when the document already counts as sheet metal. Parts go straight to the
        /// IPartDoc overload. In an assembly, each part component at any depth is selected, edited
        /// in context, converted and left again. Throws AssemblyHasNoPartsException when no
        /// component has a part document.
        /// </summary>
        public static void TryConvertToSheetMetal(this IModelDoc2 doc, bool skipHardwareSizeCheck = false)
        {
            if (!doc.IsSheetMetalDoc())
            {
                if (doc is IPartDoc)
                {
                    (doc as IPartDoc).TryConvertToSheetMetal(skipHardwareSizeCheck);
                }
                else if (doc is IAssemblyDoc)
                {
                    var assembly = doc as IAssemblyDoc;
                    
                    // The direct cast assumes GetComponents returned an array.
                    var comps = ((object[])assembly.GetComponents(false)).OfType<IComponent2>();
                    var partComps = comps.Where((x) => x.IGetModelDoc() is IPartDoc);

                    // The exception carries a message about a sheet-metal assembly with no
                    // components.
                    if (!partComps.Any())
                    {
                        throw new Interop.AssemblyHasNoPartsException("The model is a sheet-metal assembly, but it has no components");
                    }

                    foreach (var comp in comps)
                    {
                        if (comp.IGetModelDoc() is IPartDoc)
                        {
                            var part = comp.GetModelDoc2() as IPartDoc;
                            // The component must be selected first, because EditPart2 enters
                            // in-context editing of the selected component.
                            comp.Select4(false, null, false);
                            var config = int.MinValue;
                            // EditAssembly after the conversion returns to assembly editing before
                            // the next component is selected.
                            assembly.EditPart2(false, true, ref config);
                            part.TryConvertToSheetMetal(skipHardwareSizeCheck);
                            assembly.EditAssembly();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when the part is not already sheet metal and either skipHardwareSizeCheck is
        /// set or IsHardwarePartTooBig reports true. The largest planar face of the body with the
        /// largest area is selected, then bends are inserted with a 0.01-inch radius, converted to
        /// meters. No planar face means nothing is changed.
        /// </summary>
        public static void TryConvertToSheetMetal(this IPartDoc doc, bool skipHardwareSizeCheck = false)
        {
            if (!(doc as ModelDoc2).IsSheetMetalDoc())
            {
                // The size check is skipped when skipHardwareSizeCheck is true.
                if(skipHardwareSizeCheck || (doc as IModelDoc2).IsHardwarePartTooBig(Interop.Interfaces.HardwareType.SheetMetal))
                {
                    var bodies = doc.GetAllBodiesFromPart();
                    if (bodies != null && bodies.Any())
                    {
                        // Area comes from mass properties, so sheet bodies are ranked by their
                        // sheet area.
                        var maxAreabody = bodies.OrderByDescending((x) => x.GetArea()).First();
                        var maxAreaFace = maxAreabody.GetMaxAreaFace();

                        if (maxAreaFace != null)
                        {
                            (maxAreaFace as IEntity).Select4(false, null); //this line solves face normal calculation error
                            //select on the first body doesn't work. seems as a bug in the software

                            doc.InsertBends2(0.01 * MathUtils.InchToMeters, string.Empty, 0.5, -1, false, 1, true); //example from solidworks API website
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when GetComponents(false) returns exactly one component. Because that list
        /// covers every level, an assembly holding one sub-assembly with one part reports two
        /// components and gives false.
        /// </summary>
        public static bool IsSinglePartAssembly(IAssemblyDoc assembly)
        {
            if (assembly != null)
            {
                // A null array, meaning no components, gives false.
                var comps = assembly.GetComponents(false) as object[];
                if (comps != null && comps.Length == 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Activates the first component's part and returns an action that undoes the switch. When
        /// the part document was not visible, the action closes it and reactivates the assembly;
        /// otherwise it only reactivates the assembly. The active document must be an assembly with
        /// at least one component.
        /// </summary>
        public static Action MakeFirstPartActive(SldWorks sldworks)
        {
            IAssemblyDoc assembly = (sldworks.IActiveDoc2 as IAssemblyDoc);
            var assyPath = (assembly as IModelDoc).GetPathName();
            // Index 0 of the every-level component list.
            var comp = (assembly.GetComponents(false) as object[])[0] as IComponent2;
            int err = 0;
            string partPath = comp.GetPathName();
            var visibility = (comp.GetModelDoc2() as IModelDoc2).Visible;
            // The part's visibility is recorded before activation and decides which undo action is
            // returned.
            if (!visibility)
            {
                sldworks.ActivateDoc2(partPath, false, ref err);
                // The action captures the paths and err, so it can be run any time later to
                // restore the assembly.
                return () =>
                {
                    sldworks.CloseDoc(partPath);
                    sldworks.ActivateDoc2(assyPath, false, ref err);
                };

            }
            else
            {
                sldworks.ActivateDoc2(partPath, false, ref err);
                return () => { sldworks.ActivateDoc2(assyPath, false, ref err); };
            }

        }

        /// <summary>
        /// The first Insert3DSketch opens a 3D sketch on the active document, and the call after
        /// the loop closes it; AddToDB is set before the points are created.
        /// </summary>
        public static void DrawPoints(IEnumerable<Point3D> points, ISldWorks swApp)
        {
            //test function
            (swApp.IActiveDoc2 as IModelDoc2).SketchManager.Insert3DSketch(false);
            (swApp.IActiveDoc2 as IModelDoc2).SketchManager.AddToDB = true;
            // One sketch point per input point, at its model coordinates.
            foreach (var point in points)
            {
                (swApp.IActiveDoc2 as IModelDoc2).SketchManager.CreatePoint(point.X, point.Y, point.Z);
            }
            (swApp.IActiveDoc2 as IModelDoc2).SketchManager.Insert3DSketch(false);
        }

        /// <summary>
        /// The selection is cleared first, then each face is appended to it.
        /// </summary>
        public static void HighlightFaces(IEnumerable<IFace2> faces, ISldWorks swApp)
        {
            //test function
            (swApp.IActiveDoc2 as IModelDoc2).ClearSelection2(true);
            // Select4 with append true keeps the earlier faces selected.
            foreach (var face in faces)
            {
                (face as IEntity).Select4(true, null);
            }
        }

        /// <summary>
        /// Ranks candidate directions by total weight. Caller-given directions get double.MaxValue,
        /// so they come first. Each body adds the normals of its three largest planar faces,
        /// weighted by area, and the axis of every cylindrical or conical face, weighted by that
        /// face's area. Each direction also adds its opposite, and nearly equal directions merge by
        /// summing weights: two same-facing planes of area 4 and 6 give weight 10 to that normal
        /// and to its opposite.
        /// </summary>
        public static IEnumerable<Vector3D> GetDirectionsFromPart(IModelDoc2 doc, IEnumerable<IBody2> bodies, params Vector3D[] directions)
        {
            var vectors = new Dictionary<Vector3D, double>();
            // Matching is approximate, so the key stored is the first normalized vector seen, and
            // lookups scan the keys linearly.
            Action<Vector3D, double> addSingleDirection = (direction, weight) =>
            {
                direction.Normalize();

                if (!vectors.Any((v) => v.Key.ApproximatelyEquals(direction))) //planes are double seded
                {
                    vectors.Add(direction, weight);
                }
                else
                {
                    var sameDirection = vectors.First((v) => v.Key.ApproximatelyEquals(direction));
                    var dir = sameDirection.Key;
                    vectors[dir] += weight;
                }
            };
            // Each direction is added together with its opposite, at the same weight.
            Action<Vector3D, double> addDirection = (direction, weight) =>
            {
                addSingleDirection(direction, weight);
                addSingleDirection(direction.GetNegative(), weight);
            };
            if (directions != null)
            {
                foreach (var direction in directions)
                {
                    // double.MaxValue plus a face area still rounds to double.MaxValue, so these
                    // stay at the top without overflowing to infinity.
                    addDirection(direction, double.MaxValue);
                }
            }

            foreach (var body in bodies)
            {
                var faces = body.GetFacesAsEnum();
                // Planar faces keyed by face, ordered by area and cut to the three largest.
                foreach (var face in faces.Where((face) => face.IsPlanar()).ToDictionary((face) => face, (face) => face.GetArea()).OrderByDescending((item) => item.Value).Select(item => item.Key).Take(3)) //get 3 biggest planes
                {
                    addDirection(face.GetNormal(), face.GetArea());
                }

                //also take the body's cylindrical and conical axes
                var cylinders = new List<IFace2>();
                foreach (var face in faces)
                {
                    var surface = face.IGetSurface();
                    // Cylinders and cones contribute their axis direction, entries 3 to 5 of their
                    // parameter arrays.
                    if (surface.IsCylinder())
                    {
                        cylinders.Add(face);
                        var cylParams = surface.CylinderParams as double[];
                        addDirection(new Vector3D(cylParams[3], cylParams[4], cylParams[5]), face.GetArea());
                    }
                    else if (surface.IsCone())
                    {
                        cylinders.Add(face);
                        var coneParams = surface.ConeParams as double[];
                        addDirection(new Vector3D(coneParams[3], coneParams[4], coneParams[5]), face.GetArea());
                    }
                }
            }
            // Highest total weight first.
            return vectors.OrderByDescending(entry => entry.Value).Select(entry => entry.Key);
        }

        /// <summary>
        /// Casts one ray per point along vector through the given bodies on the active document and
        /// counts hits per ray. The flat result has six doubles per hit: entry 1 is the ray index,
        /// entry 2 the hit type, and entries 3 to 5 the point. Hits with type code 4 are kept
        /// apart, and any other hit that coincides with one of them is not counted. So a ray with
        /// hit A, a type-4 hit at A's position and a separate hit C counts 1.
        /// </summary>
        public static int[] GetNumberOfIntersections(IEnumerable<IBody2> body, IEnumerable<Point3D> points, Vector3D vector, ISldWorks swApp, double tolerance, double offset, bool drawDetails = false)
        {

            // Origins and directions are flat xyz triplets, one per ray, with the same vector
            // repeated for every point.
            var input = points.SelectMany(p => p.ToArray()).ToArray();
            var direction = Enumerable.Repeat(vector, points.Count()).SelectMany(v => v.ToArray()).ToArray();
            var bodies = body.ToArray();
            // An IBody2[] converts to object[] through array covariance, so each body is wrapped
            // on its own rather than the array as a single item.
            var dispWrapper = ToDispatchArray(bodies);
            var count = (swApp.IActiveDoc2 as IModelDoc2).RayIntersections(dispWrapper, input, direction, 0, tolerance, offset);

            var intersections = Enumerable.Range(1, points.Count()).Select((r) => new List<Point3D>()).ToArray();
            var edges = Enumerable.Range(1, points.Count()).Select((r) => new List<Point3D>()).ToArray();
            var res = new int[points.Count()];


            // The hit details are read back from the same active document that ran
            // RayIntersections.
            var details = (swApp.IActiveDoc2 as IModelDoc2).GetRayIntersectionsPoints() as double[];

            for (int i = 0; i < count; i++)
            {

                // Each record is six doubles wide, so hit i starts at i * 6.
                var intersection = new Point3D(details[i * 6 + 3], details[i * 6 + 4], details[i * 6 + 5]);
                // Type code 4 hits go to edges; all others go to intersections.
                if (details[i * 6 + 2] != 4)
                {
                    intersections[(int)details[i * 6 + 1]].Add(intersection);
                }
                else
                {
                    edges[(int)details[i * 6 + 1]].Add(intersection);
                }
            }

            for (int i = 0; i < points.Count(); i++)
            {
                // A hit is counted only if no type-4 hit of the same ray lies at approximately the
                // same point.
                res[i] = intersections[i].Where((point) => edges[i].All((edge) => !(edge.ApproximatelyEquals(point)))).ToList().Count();
            }


            if (drawDetails)
            {
                DrawTheDetails(details, swApp);
            }

            return res;
        }

        /// <summary>
        /// Counts hits per point using a ParallelRayTriIntersector cached by direction. A cached
        /// tracer built for the opposite direction is reused with the negate flag set. The
        /// triangles are only read when a new tracer is built, so a cache must only ever be used
        /// with one triangle set.
        /// </summary>
        public static int[] GetNumberOfIntersectionsFast(IEnumerable<Triangle> triangles, IEnumerable<Point3D> points, Vector3D vector, ISldWorks swApp, double tolerance, Dictionary<Vector3D, ParallelRayTriIntersector> RayTraceCache)
        {
            // Matches the direction or its negation approximately, so one tracer serves both ways
            // along an axis.
            ParallelRayTriIntersector tracer = RayTraceCache.FirstOrDefault((rec) => rec.Key.ApproximatelyEquals(vector) || rec.Key.ApproximatelyEquals(vector.GetNegative())).Value;
            if (tracer == null)
            {
                tracer = new ParallelRayTriIntersector(vector, triangles, true);
                RayTraceCache[vector] = tracer;
            }
            var res = new int[points.Count()];
            for (int i = 0; i < points.Count(); i++)
            {
                // The negate flag is set when the cached tracer faces opposite to the requested
                // vector.
                res[i] = GetNumberOfIntersectionsFast(points.ElementAt(i), tracer, tolerance, tracer.Direction.ApproximatelyEquals(vector.GetNegative()));
            }
            return res;
        }

        /// <summary>
        /// Counts the tracer's hits whose Item2 lies on the requested side of the point, widened by
        /// tolerance. With tolerance 0.001 and Item2 values {-0.5, -0.0005, 0.3}, forward counts 2
        /// (-0.0005 and 0.3) and negated counts 2 (-0.5 and -0.0005). A null result counts 0.
        /// </summary>
        public static int GetNumberOfIntersectionsFast(Point3D point, ParallelRayTriIntersector tracer, double tolerance, bool negate)
        {
            var intersections = tracer.intersect(point);

            if (intersections != null)
            {
                if (negate)
                {
                    // Reversed direction keeps hits with Item2 < tolerance.
                    return intersections.Where((r) => r.Item2 - tolerance < 0).Count();
                }
                else
                {
                    return intersections.Where((r) => r.Item2 + tolerance > 0).Count();
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Tessellates the body and turns each facet into a Triangle whose id is the facet index.
        /// Each vertex is the first vertex of one of the facet's fins, and vertices with exactly
        /// equal coordinates share one Vertex object with a sequential id. Facets are assumed to be
        /// triangles, filling a three-slot array.
        /// </summary>
        public static IEnumerable<Triangle> Tessellate(this IBody2 body)
        {
            List<Triangle> stl = new List<Triangle>();

            //tessellate
            var tess = body.GetTessellation(null) as Tessellation;
            // The flags are set before Tessellate so the face-facet map, vertex parameters and
            // normals are produced.
            tess.NeedFaceFacetMap = true;
            tess.NeedVertexParams = true;
            tess.NeedVertexNormal = true;
            tess.ImprovedQuality = true;
            tess.MatchType = (int)swTessellationMatchType_e.swTessellationNoMatch;
            tess.Tessellate();

            var face = body.GetFirstFace() as Face2;
            var vertexCache = new Dictionary<Point3D, RayTracingUtils.Vertex>();
            int vertexId = 0;

            // The walk ends at the last face, or after 1000 consecutive faces without facets.
            for (int emptyFaces = 0; face != null && emptyFaces < 1000; face = face.GetNextFace() as Face2)
            {
                int[] faceFacets = tess.GetFaceFacets(face) as int[];

                if (faceFacets == null)
                {
                    emptyFaces++;
                    continue;
                }
                emptyFaces = 0;

                foreach (var facet in faceFacets)
                {
                    var facetFins = tess.GetFacetFins(facet) as int[];
                    var vertices = new RayTracingUtils.Vertex[3];
                    int vertexIndex = 0;

                    foreach (var fin in facetFins)
                    {
                        // Only the first vertex of each fin is used; the fins of a facet together
                        // give its corners.
                        int finVertexId = (tess.GetFinVertices(fin) as int[])[0];
                        var vertexPoint = (tess.GetVertexPoint(finVertexId) as double[]).ToSharpPoint();

                        RayTracingUtils.Vertex vertex;
                        // The dictionary key is the exact Point3D, so coordinates that differ by
                        // rounding make separate vertices.
                        if (!vertexCache.TryGetValue(vertexPoint, out vertex))
                        {
                            vertex = new RayTracingUtils.Vertex(vertexId++, vertexPoint);
                            vertexCache.Add(vertexPoint, vertex);
                        }
                        vertices[vertexIndex++] = vertex;
                    }

                    // Triangle takes the facet index and its three shared vertices.
                    stl.Add(new Triangle(facet, vertices));
                }
            }

            return stl;
        }

        /// <summary>
        /// Draws the hit point of every six-value record from GetRayIntersectionsPoints as a 3D
        /// sketch point.
        /// </summary>
        private static void DrawTheDetails(double[] details, ISldWorks swApp)
        {
            List<Point3D> intersections = new List<Point3D>();
            // Integer division ignores any trailing partial record.
            for (int i = 0; i < details.Count() / 6; i++)
            {
                intersections.Add(new Point3D(details[i * 6 + 3], details[i * 6 + 4], details[i * 6 + 5]));
            }
            DrawPoints(intersections, swApp);
        }

        /// <summary>
        /// Solid bodies only; other types, or a null mass-property result, give 0.
        /// </summary>
        public static double GetVolume(this IBody2 body)
        {
            if (body.GetType() == (int)swBodyType_e.swSolidBody)
            {
                var data = body.GetMassProperties(1) as double[];
                if (data == null)
                {
                    Log.Trace("body returned Null on GetMassProperties!");
                    return 0;
                }
                // Entry 3 of the mass-property array, computed with density 1, is taken as the
                // volume.
                return data[3];
            }
            return 0;
        }

        /// <summary>
        /// Reads the area from mass properties: entry 4 for solid bodies, entry 3 for sheet bodies,
        /// and 0 for other types or when the call returns null.
        /// </summary>
        public static double GetArea(this IBody2 body)
        {
            var data = body.GetMassProperties(1) as double[];
            if (data == null)
            {
                Log.Trace("body returned Null on GetMassProperties!");
                return 0;
            }
            if (body.GetType() == (int)swBodyType_e.swSolidBody)
            {

                // Solid bodies report the area one slot after the volume.
                return data[4];
            }
            else if (body.GetType() == (int)swBodyType_e.swSheetBody)
            {
                return data[3]; //something wrong with the documentation. GetMassProperties For sheet body returns less data than stated in the API
            }
            return 0;
        }

        /// <summary>
        /// True at the first feature whose error code is not "no error", suppressed or not; the
        /// suppressed flag is read but not used.
        /// </summary>
        public static bool HasFEatureErrors(this IModelDoc2 document)
        {
            var features = document.GetAllFeatures(true);
            foreach (var feat in features)
            {
                bool Suppressed = false;
                if (feat.GetErrorCode2(out Suppressed) != (int)swFeatureError_e.swFeatureErrorNoError)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rotates a copy of the body about an axis through the origin so that originalNormal maps
        /// onto +Z, and returns the rotation in transform. When the normal is already along +Z, or
        /// the cross product is zero, the copy is returned unrotated with transform null. If the
        /// rotation throws, both the body and the transform are null.
        /// </summary>
        public static IBody2 RotateIntoXY(this IBody2 originalBody, double[] originalNormal, ISldWorks swApp, out MathTransform transform)
        {
            //rotates a body in such way that it's Z coords now give the depth
            //common for facial recognition on custom geometry
            //returns a copy of a body

            var body = originalBody.ICopy() as Body2;

            var norm = new Vector3D(originalNormal[0], originalNormal[1], originalNormal[2]);
            var z_axis = new Vector3D(0, 0, 1);

            // Rotation axis = normal × Z. For normal (1,0,0) this is (0,-1,0) with an angle of
            // 90°, and rotating (1,0,0) by 90° about -Y gives (0,0,1).
            var axis = Vector3D.CrossProduct(norm, z_axis);
            // Vector3D.AngleBetween returns degrees, hence the conversion to radians below.
            var angle = Vector3D.AngleBetween(norm, z_axis);

            transform = null;

            // No rotation is needed when the normal already points along +Z.
            if (!angle.ApproximatelyEquals(0))
            {
                if (!axis.ApproximatelyEquals(new Vector3D()))
                {
                    try
                    {
                        // Transform built by the API around an axis through the origin and applied
                        // to the copy only.
                        transform = swApp.IGetMathUtility().CreateTransformRotateAxis(new Point3D().ToSwPoint(swApp), axis.ToSwVector(swApp), angle * MathUtils.DegreesToRadian) as MathTransform;
                        body.ApplyTransform(transform);
                    }
                    catch (Exception)
                    {
                        Log.Trace("Unable to rotate body");
                        transform = null;
                        return null;
                    }
                }
                else
                {
                    // A zero cross product with a non-zero angle means the normal points along -Z;
                    // the copy is then returned unrotated and transform stays null.
                    Log.Trace("Error occured when trying to rotate custom geometry body. Axes are parallel: x:" + axis.X + " y:" + axis.Y + " z:" + axis.Z + ". Cross product between the normal of the body and the default Z axis. The angle between them is " + angle);
                }
            }

            // Callers must check transform for null to know whether the copy was rotated.
            return body;
        }

        /// <summary>
        /// Delegates to the document extension's IsFutureVersion.
        /// </summary>
        public static bool IsFutureVersion(this IModelDoc2 doc)
        {
            return doc.Extension.IsFutureVersion();
        }



    }
}
