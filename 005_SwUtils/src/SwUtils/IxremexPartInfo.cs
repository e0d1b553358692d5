/*
 * Reads one SolidWorks sheet-metal part, or a part component inside an assembly, and runs
 * manufacturability (DFM) checks on it. The constructor finds the sheet-metal and flat-pattern
 * features and switches the part between its formed and flattened states through
 * FlatPatternHelper. In each state it measures geometry: formed box, flat size, perimeter, inner
 * loops, bends and holes. validatePartInfo then applies the DFM rules, adds ValidationErrors to
 * ParseErrors and sets HasDfmIssues. When EnableDfmImages is true, most flagged rules color the
 * offending faces, save rotated views taken from the clipboard, and set faces back to the neutral
 * color. FixedFace and mBends come from parsing, and mCutBodies comes from the thickness check and
 * feeds the later holes-near-bends check, so that order matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Utils;
using Shared.WcfTypes.Materials;
using Interop;
using Interop.Interfaces;
using Interop.DocumentValidation;
using DocumentValidation = Interop.DocumentValidation;

namespace SwUtils
{
    public partial class IxremexPartInfo : GeneralSwPartInfo, IIxremexPartInfo
    {
        /// <summary>
        /// SolidWorks command id passed to RunCommand in take_issue_image; the image is then read
        /// back from the Windows clipboard, so that command must leave a bitmap there.
        /// </summary>
        private const int CopyImageToClipboardCommand = 604;

        /// <summary>
        /// Name of the assembly component this part came from; RefreshSwReference uses it to find
        /// the component again. It stays null when the part was opened on its own.
        /// </summary>
        private string mComponentName;
        /// <summary>
        /// Cached once per process by GetRootDirectory and shared by every instance.
        /// </summary>
        private static string root;

        /// <summary>
        /// Uses the root of the drive holding the application's base directory, so the image folder
        /// sits at the top of that drive rather than next to the binaries. The ?? assignment
        /// computes it on the first call only.
        /// </summary>
        private static string GetRootDirectory()
        {
            return root ?? (root = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));
        }

        /// <summary>
        /// Every logged message and every exception built by this class carries the RfqItemId, so
        /// log lines can be matched to the quote item.
        /// </summary>
        protected override string BuildErrorInfo(string text)
        {
            return string.Format("Error detected while processing a sheet-metal part model for RfqItemId: {0}: {1}", RfqItemId, text);
        }

        protected override Exception BuildException(string text)
        {
            return new ProcessingException(BuildErrorInfo(text));
        }

        /// <summary>
        /// Wraps the original exception as the inner exception so its stack is kept. The empty
        /// catch stops a failing log handler from turning a logged, non-fatal problem into a crash.
        /// </summary>
        protected override void LogWithInfo(Exception ex)
        {
            try
            {
                swDocInfo.LogExceptionHandler(new Exception(BuildErrorInfo(ex.Message ?? ""), ex));
            }
            catch
            {
                //ignored to prevent UI crashes when logging
            }
        }

        protected override void LogWithInfo(string text)
        {
            try
            {
                swDocInfo.LogErrorHandler(BuildErrorInfo(text));
            }
            catch
            {
                //ignored to prevent UI crashes when logging
            }
        }

        /// <summary>
        /// Face of the flat-pattern feature (or the best face picked by pickFixedFace) that stays
        /// put when the part is flattened. Its body is the source for the formed box, flat size,
        /// perimeter, open loops and thickness check; it may be null if getFixedFace failed.
        /// </summary>
        private IFace2 FixedFace { get; set; }
        public bool HasDfmIssues { get; private set; }
        public bool IsHolesNearBendsGeometryShown { get; internal set; }

        private List<SwBend> mBends = new List<SwBend>();
        private List<IFeature> mHoles = new List<IFeature>();
        /// <summary>
        /// Empty pockets left when the part body is cut from a box around it: holes and cutouts,
        /// after dropping the outline region. It is set by checkThicknessUniform as a deferred
        /// Where query, so each enumeration, including ElementAt in TakeHoleBendPictures, re-runs
        /// isOutlineBody.
        /// </summary>
        private IEnumerable<IBody2> mCutBodies = new IBody2[0];
        /// <summary>
        /// These three lists stay null until validatePartInfo copies them from HolesNearBendHelper.
        /// </summary>
        private List<IBody2> mIntersectBendBodies;
        private List<IBody2> mIntersectHoleBodies;
        private List<IBody2> mIntersectCutBodies;
        /// <summary>
        /// Returns a fresh empty list while the field is null, so adding to the returned list
        /// before validation changes nothing stored.
        /// </summary>
        public List<IBody2> IntersectBendBodies { get { return mIntersectBendBodies ?? new List<IBody2>(); } }
        /// <summary>
        /// Builds a new list of selection ids on every read; it is empty before validation or when
        /// no bends intersect holes.
        /// </summary>
        public List<string> IntersectingBendIDs
        {
            get
            {
                var IDs = new List<string>();
                if (mIntersectBendBodies == null) return IDs;
                foreach (var body in mIntersectBendBodies) IDs.Add(body.GetSelectionId());
                return IDs;
            }
        }
        public List<IBody2> IntersectHoleBodies { get { return mIntersectHoleBodies ?? new List<IBody2>(); } }
        public List<string> IntersectingHoleIDs
        {
            get
            {
                var IDs = new List<string>();

                if (mIntersectHoleBodies == null) return IDs;

                foreach (var body in mIntersectHoleBodies) IDs.Add(body.GetSelectionId());

                return IDs;
            }
        }
        public List<IBody2> IntersectCutBodies { get { return mIntersectCutBodies ?? new List<IBody2>(); } }

        public override DocumentType DocumentType
        {
            get { return DocumentType.SheetMetal; }
        }
        /// <summary>
        /// mBends is filled by parseOneBendFeature in CollectFlattened, in feature-tree order with
        /// one-bends before sketch-bends.
        /// </summary>
        public IEnumerable<SwBend> SwBends { get { return this.mBends ?? new List<SwBend>(); } }

        public IEnumerable<IBend> Bends { get { return this.SwBends?.OfType<IBend>() ?? new IBend[0].AsEnumerable(); } }

        /// <summary>
        /// Set from the sheet-metal definition during parsing but publicly writable.
        /// OriginalThickness keeps the parsed value, and the thickness check compares against it.
        /// </summary>
        public double Thickness { get; set; }

        public double OriginalThickness { get; private set; }

        public double Perimeter { get; private set; }

        /// <summary>
        /// Set by calculateFlatLength to the X and Y sides of the smallest box found around the
        /// flattened body; it stays at its default if that step fails or FixedFace is null.
        /// </summary>
        public SizeD FlatSize { get; private set; } //Size of the part in the XY plane

        public override Size3D FormedSize
        {
            get { return mFormedSize; }
        }

        /// <summary>
        /// Count of loops on the fixed face that are not outer loops, meaning holes and cutouts in
        /// the flat sheet.
        /// </summary>
        public int OpenLoops { get; private set; }

        /// <summary>
        /// Area of the flat bounding rectangle, not of the material. It is in model units squared
        /// (meters squared), which is why the inch version multiplies by the factor twice.
        /// </summary>
        public double FlatArea { get { return FlatSize.X * FlatSize.Y; } }

        public double FlatAreaInInches
        {
            get
            {
                return FlatArea * MathUtils.MetersToInch * MathUtils.MetersToInch;
            }
        }

        /// <summary>
        /// Rough nesting estimate on a 40 by 48 inch sheet with 1 inch added per part. For example,
        /// a 10 by 5 inch flat part gives x=10 and y=5, so floor(40/11)=3 times floor(48/6)=8,
        /// which is 24 parts.
        /// </summary>
        public int PartsPerSheet
        {
            get
            {
                const double MAX_Y_DIMENSION_INCHES = 40;
                const double MAX_X_DIMENSION_INCHES = 48;

                double x = Math.Max(FlatSize.X, FlatSize.Y) * MathUtils.MetersToInch;
                double y = Math.Min(FlatSize.X, FlatSize.Y) * MathUtils.MetersToInch;

                // If the long side is over 38 inches it cannot run along the 40 inch side, so the
                // part is turned and the long side is tried along the 48 inch side.
                if (x > (MAX_Y_DIMENSION_INCHES - 2))
                {
                    x = Math.Min(FlatSize.X, FlatSize.Y) * MathUtils.MetersToInch;
                    y = Math.Max(FlatSize.X, FlatSize.Y) * MathUtils.MetersToInch;
                }

                // Each axis is floored separately, so a part that fits neither way gives 0. For
                // example, 50 by 10 inches: 50 is over 38 so x=10 and y=50, floor(40/11)=3 times
                // floor(48/51)=0.
                int perSheet = (int)Math.Floor(Math.Floor(MAX_Y_DIMENSION_INCHES / (x + 1)) * Math.Floor(MAX_X_DIMENSION_INCHES / (y + 1)));
                // A part too big for the sheet is still reported as 1 per sheet, never 0.
                return (perSheet > 0) ? perSheet : 1;
            }
        }

        /// <summary>
        /// Collects rebuild errors during parsing. validatePartInfo puts its own errors in front of
        /// the existing ones and keeps both.
        /// </summary>
        public override IEnumerable<DocumentValidation.ValidationError> ParseErrors
        {
            get;
            set;
        }

        /// <summary>
        /// DFM counters. They are only incremented during validatePartInfo and start at zero.
        /// </summary>
        public int HolesNearBendsIssues { get; private set; }
        public int HolesNearBendsCircular { get; private set; }

        public int MinimumHoleDiameterIssues { get; private set; }

        public int DistinctHolesNearBends { get; private set; }

        public int DistinctMinimumHoleDiameters { get; private set; }

        public int OpenHemIssues { get; private set; }
        public int JogIssues { get; private set; }

        public bool EnableDfmImages { get; set; }

        /// <summary>
        /// Images are written here, and take_issue_image adds a subfolder per RfqItemId when one is
        /// set.
        /// </summary>
        public static string DfmImageRootPath { get { return GetRootDirectory() + @"\dfmImages"; } }
        /// <summary>
        /// Hole features whose diameter fell under the thickness rule;
        /// TakeMinimumDiameterHolePictures colors their faces.
        /// </summary>
        private List<IFeature> m_too_small_holes = new List<IFeature>();

        /// <summary>
        /// Everything is parsed and validated inside the constructor. Any parse failure is logged
        /// and rethrown, so no half-built instance is returned; validation failures are only
        /// logged.
        /// </summary>
        public IxremexPartInfo(IModelDoc2 doc, SldWorks swApp, MaterialWCF selectedMaterial,
            IComponent2 comp = null, string rfqItemId = null, bool enableDfmImages = true) :
            base(swApp, doc, comp)
        {

            // Stored so the component can be found again later by name after a reference to it is
            // lost.
            if (comp != null) mComponentName = comp.Name2;

            ProgressWindowHelper.Report("Parsing Geometry", 20);
            HasDfmIssues = false;
            Excluded = false;
            try
            {
                RfqItemId = rfqItemId;
                EnableDfmImages = enableDfmImages;
                // Graphics updates are turned off so the flatten and form toggles below don't
                // redraw on screen; the finally block turns them back on even on failure.
                if (doc.IActiveView != null) doc.IActiveView.EnableGraphicsUpdate = false;

                // Only cut-list features are taken. Sheet-metal, flat-pattern, bend and weld-bead
                // lookups all search this one array.
                var features = Utils.GetAllFeatures(doc, cutListItemsOnly: true).ToArray();
                ParseSilkScreen(features);

                // Type names are compared in lower case so the match ignores the case SolidWorks
                // reports.
                var sheetMetalFeature = features.FirstOrDefault(feat => feat.GetTypeName2().ToLower() == "sheetmetal");

                // When an assembly is active the feature found in the part document is mapped to
                // its assembly-context counterpart, so later selections work in the active
                // document.
                if (swApp.IActiveDoc2 is IAssemblyDoc)
                {
                    sheetMetalFeature =
                        (swApp.IActiveDoc2.Extension.GetCorresponding(sheetMetalFeature) as IFeature);
                }

                // Both missing-feature cases throw SheetMetalPartProcessingException with the
                // RfqItemId, and the catch below logs it before rethrowing.
                if (sheetMetalFeature == null)
                    throw new SheetMetalPartProcessingException($"Could not find sheet metal features (RfqItemId: {rfqItemId})");

                parseSheetMetalFeature(sheetMetalFeature);

                var flatPatternFeature = features.FirstOrDefault(feat => feat.GetTypeName2().ToLower() == "flatpattern");

                if (swApp.IActiveDoc2 is IAssemblyDoc)
                {
                    flatPatternFeature =
                        (swApp.IActiveDoc2.Extension.GetCorresponding(flatPatternFeature) as IFeature);
                }

                if (flatPatternFeature == null)
                    throw new SheetMetalPartProcessingException($"This part does not have a flat pattern in it (RfqItemId: {rfqItemId})");

                ProgressWindowHelper.Report("Parsing Geometry", 20);

                string flatPatternFeatureConfName = "";
                // The suppression state tells which state the model is in: a suppressed flat
                // pattern means it is currently formed, otherwise it is flattened.
                var flatPatternIsSuppressed = flatPatternFeature.IIsSuppressed2((int)swInConfigurationOpts_e.swThisConfiguration, 0, ref flatPatternFeatureConfName);

                ProgressWindowHelper.Report("Parsing Features", 20);

                // Checked before and after the toggles; checkRebuildErrors adds at most one
                // Rebuild error however often it runs.
                checkRebuildErrors(doc);
                // Part is formed: formed measurements are taken first, then the helper flattens
                // and flat measurements are taken while the flat state is held.
                if (flatPatternIsSuppressed)
                {
                    // The fixed face is picked in the formed state here, and the same face object
                    // is then used by both CollectFormed and CollectFlattened.
                    FixedFace = getFixedFace(flatPatternFeature, swApp.IActiveDoc2);

                    CollectFormed(flatPatternFeature, swApp, features);
                    using (var helper = new FlatPatternHelper(flatPatternFeature, this.SwModelDoc, swApp.IActiveDoc2))
                    {
                        helper.Flatten();
                        CollectFlattened(flatPatternFeature, swApp, features);
                    }
                }
                else
                {
                    // Part is flat: the helper forms it so the formed box and weld beads are read
                    // in the formed state. CollectFlattened runs after the helper is disposed.
                    using (var helper = new FlatPatternHelper(flatPatternFeature, this.SwModelDoc, swApp.IActiveDoc2))
                    {
                        helper.Form();
                        FixedFace = getFixedFace(flatPatternFeature, swApp.IActiveDoc2);
                        CollectFormed(flatPatternFeature, swApp, features);
                    }
                    CollectFlattened(flatPatternFeature, swApp, features);
                }

                ProgressWindowHelper.Report("Parsing SheetMetal", 20);
                checkRebuildErrors(doc);

            }
            catch (Exception e)
            {
                // Logged here with the RfqItemId and rethrown unchanged, so callers still see the
                // original exception type.
                LogWithInfo(e);
                throw;
            }
            finally
            {
                // doc is null-checked here as well because this runs even when the try block
                // failed early.
                if (doc != null && doc.IActiveView != null) doc.IActiveView.EnableGraphicsUpdate = true;
            }


            ProgressWindowHelper.Report("Validating", 20);

            // Validation runs only after a successful parse and after graphics are back on,
            // because the picture steps need the view to redraw.
            validatePartInfo(swApp, selectedMaterial);

            ValidateMaterial(selectedMaterial);

            this.PrintInfo();
        }

        private Size3D mFormedSize;
        /// <summary>
        /// Creates the folder only when it is missing; CreateDirectory also builds any missing
        /// parent folders.
        /// </summary>
        private void EnsureTheFolderExists(string folderPath)
        {
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);
        }

        /// <summary>
        /// Transform produced when the fixed face's body is rotated into the XY plane. Both
        /// calculateFlatLength and checkThicknessUniform overwrite it, and the last value goes to
        /// HolesNearBendHelper with mCutBodies.
        /// </summary>
        private MathTransform mCutBodiesTransform;
        /// <summary>
        /// Copy of the fixed face's body taken while the part is flat; it is null when FixedFace is
        /// null.
        /// </summary>
        private IBody2 mFlattenedBodyCopy;
        /// <summary>
        /// Must run while the model is flattened: perimeter, flat size and loop count all come from
        /// the fixed face's flat body, and bends are read from their flat-pattern sketch segments.
        /// </summary>
        private void CollectFlattened(IFeature flatPattern, SldWorks swApp, IEnumerable<IFeature> features)
        {
            this.mFlattenedBodyCopy = (this.FixedFace?.IGetBody() as IBody2)?.ICopy();
            calculateFlatPerimeter(FixedFace, swApp.IActiveDoc2);
            calculateFlatLength(FixedFace, swApp);
            calculateOpenLoops(FixedFace, swApp.IActiveDoc2);

            // Suppressed bends and bends under a suppressed parent are skipped, so only bends in
            // the active configuration reach mBends.
            foreach (var featOneBend in features
                .Where(feat => feat.GetTypeName2().ToLower() == "onebend" && !Utils.IsSuppressedCurrent(feat) && !Utils.HasSupressedParent(feat, 0)))
            {
                parseOneBendFeature(featOneBend, swApp.IActiveDoc2);
            }

            foreach (var featSketchBend in features
                .Where(feat => feat.GetTypeName2().ToLower() == "sketchbend" && !Utils.IsSuppressedCurrent(feat) && !Utils.HasSupressedParent(feat, 0)))
            {
                parseOneBendFeature(featSketchBend, swApp.IActiveDoc2);
            }
            // Holes are parsed last, after the bends, in the same flat state.
            ParseHoles(features);
        }

        /// <summary>
        /// Must run while the model is formed; it reads weld beads and the formed bounding box.
        /// </summary>
        private void CollectFormed(IFeature flatPattern, SldWorks swApp, IEnumerable<IFeature> features)
        {
            foreach (var feature in features
                .Where(feat => feat.GetTypeName2().ToLower() == "smweldbead" && !Utils.IsSuppressedCurrent(feat) && !Utils.HasSupressedParent(feat, 0)))
            {
                parseWeldedCorner(feature);
            }

            calculateFormedBox(flatPattern, swApp.IActiveDoc2);
        }

        /// <summary>
        /// The definition is cast without a null check, so a feature passed here must really be a
        /// sheet-metal feature.
        /// </summary>
        private void parseSheetMetalFeature(IFeature sheetMetalFeature)
        {
            var featData = sheetMetalFeature.IGetDefinition() as SheetMetalFeatureData;
            this.Thickness = featData.Thickness;
            this.OriginalThickness = featData.Thickness;
        }

        /// <summary>
        /// A failure is logged and Perimeter is left at 0, so parsing goes on.
        /// </summary>
        private void calculateFlatPerimeter(IFace2 fixedFace, IModelDoc2 ActiveDoc)
        {
            try
            {
                this.Perimeter = getPerimeter(fixedFace);
            }
            catch (Exception e)
            {
                LogWithInfo(e);
            }
        }

        /// <summary>
        /// Sums the lengths of every edge on the face, covering the outer boundary and every hole
        /// edge. For example, a 100 by 50 mm plate with one 10 mm round hole gives 300 mm plus
        /// about 31.4 mm.
        /// </summary>
        private double getPerimeter(IFace2 face)
        {
            var edges = face.GetEdges() as Object[];
            double perim = 0;
            foreach (var edge in edges)
            {
                if (edge is IEdge)
                {
                    perim += (edge as IEdge).GetLength(SwApp);
                }
            }
            return perim;
        }

        /// <summary>
        /// Finds the tightest flat rectangle, even when the part sits at an angle: rotate the body
        /// flat, try boxes aligned with its main edge directions, and keep the one with the
        /// smallest volume.
        /// </summary>
        private void calculateFlatLength(IFace2 fixedFace, SldWorks swApp)
        {
            try
            {
                if (fixedFace != null)
                {
                    var normal = fixedFace.Normal as double[];
                    var body = fixedFace.IGetBody();
                    // Rotates a copy so the face normal points along Z; after that, X and Y span
                    // the sheet. If rotation fails, the original body is measured as it lies.
                    IBody2 copyOfModel = body.RotateIntoXY(normal, swApp, out mCutBodiesTransform);
                    if (copyOfModel == null)
                    {
                        LogWithInfo("Unable to rotate the body");
                        copyOfModel = body;
                    }

                    var BoundingBox = copyOfModel.GetBodyBox() as double[];
                    // Maps each distinct edge direction to the length of the first edge seen along
                    // it.
                    var Dirs = new Dictionary<Vector3D, double>();
                    foreach (var currentFace in copyOfModel.GetFacesAsEnum())
                    {
                        foreach (var edge in currentFace.GetEdgesAsEnum())
                        {
                            var v1 = edge.IGetStartVertex();
                            var v2 = edge.IGetEndVertex();

                            if (v1 != null && v2 != null)
                            {
                                var pointGreater = (edge.IGetEndVertex().GetPoint() as double[]).ToSharpPoint();
                                var pointLess = (edge.IGetStartVertex().GetPoint() as double[]).ToSharpPoint();

                                if (!pointLess.ApproximatelyEquals(pointGreater))
                                {
                                    var dir = pointGreater - pointLess;
                                    var length = dir.Length;
                                    dir.Normalize();
                                    var negativeDirection = dir;
                                    negativeDirection.Negate();


                                    // A direction and its reverse count as one axis, so an edge
                                    // run from either end is not added twice.
                                    if (!Dirs.Any(item => item.Key.ApproximatelyEquals(dir)) &&
                                        !Dirs.Any(item => item.Key.ApproximatelyEquals(negativeDirection)))
                                    {
                                        Dirs.Add(dir, length);
                                    }
                                }
                            }
                        }
                    }

                    // Starts from the plain axis-aligned box, so the result is never worse than
                    // it. Candidate boxes keep Z as the sheet normal.
                    var sheetNormal = new Vector3D(0, 0, 1);
                    var origin = new Vector3D(0, 0, 0);
                    var minPartRectangularBox = new Size3D(Math.Abs(BoundingBox[0] - BoundingBox[3]),
                        Math.Abs(BoundingBox[1] - BoundingBox[4]),
                        Math.Abs(BoundingBox[2] - BoundingBox[5]));
                    // Only the three directions with the longest stored edges are tried, which
                    // bounds the number of box computations.
                    foreach (var item in Dirs.OrderByDescending(item => item.Value).Take(3))
                    {
                        var direction = item.Key;
                        // The Z part is zeroed so the trial axis lies in the sheet plane. A purely
                        // vertical edge direction becomes zero and is skipped below.
                        direction.Z = 0;

                        if (!origin.ApproximatelyEquals(direction))
                        {
                            var partBox = copyOfModel.GetBoundingBoxByTriad(sheetNormal, direction);
                            // Box volumes are compared. The thickness is the same for every
                            // candidate, so the smallest volume is also the smallest flat area.
                            if (minPartRectangularBox.GetVolume() > partBox.GetVolume())
                            {
                                minPartRectangularBox = partBox;
                            }
                        }
                    }

                    this.FlatSize = new SizeD(minPartRectangularBox.X, minPartRectangularBox.Y);
                }
                else
                {
                    // A null fixed face is logged under this message and FlatSize keeps its
                    // default value.
                    LogWithInfo("Lofted bend detected");
                }
            }
            catch (Exception e)
            {
                LogWithInfo(e);
            }
        }

        /// <summary>
        /// Axis-aligned bounding box of the formed body; GetBodyBox returns min X,Y,Z then max
        /// X,Y,Z, so the pairs 0/3, 1/4 and 2/5 give the extents.
        /// </summary>
        private void calculateFormedBox(IFeature flatPatternFeature, IModelDoc2 activeDoc)
        {
            try
            {
                var BoundingBox = (this.FixedFace.IGetBody() as IBody2).GetBodyBox() as double[];
                mFormedSize = new Size3D(Math.Abs(BoundingBox[0] - BoundingBox[3]),
                    Math.Abs(BoundingBox[1] - BoundingBox[4]),
                    Math.Abs(BoundingBox[2] - BoundingBox[5]));
            }
            catch (Exception e)
            {
                LogWithInfo(e);
            }
        }

        /// <summary>
        /// A failure is logged and OpenLoops is left at 0.
        /// </summary>
        private void calculateOpenLoops(IFace2 fixedFace, IModelDoc2 activeDoc)
        {
            try
            {
                this.OpenLoops = getOpenLoops(fixedFace);
            }
            catch (Exception e)
            {
                LogWithInfo(e);
            }
        }

        /// <summary>
        /// Counts loops whose IsOuter is false. For example, a face with one outer boundary and
        /// three holes gives 3.
        /// </summary>
        private int getOpenLoops(IFace2 face)
        {
            var loops = face.GetLoops() as object[];
            int n = 0;

            foreach (var loop in loops)
            {
                if (!(loop as ILoop2).IsOuter())
                {
                    n++;
                }
            }

            return n;
        }

        /// <summary>
        /// Reads a bend's angle, radius, bend lines and length into an SwBend. A definition that
        /// can't be read still adds a zeroed SwBend, so the bend count matches the feature count.
        /// </summary>
        private void parseOneBendFeature(IFeature oneBendFeature, IModelDoc2 activeDoc)
        {
            var oneBendData = oneBendFeature.GetDefinition() as OneBendFeatureData;
            if (oneBendData != null)
            {
                // Selections must be opened before the bend lines can be read and released after;
                // the release comes after the SwBend is built.
                oneBendData.AccessSelections(activeDoc, this.Component);

                // BendAngle is in radians and is turned into degrees here; validatePartInfo
                // compares the degree value against 130.
                double angleDegrees = oneBendData.BendAngle * MathUtils.RadianToDegrees;
                double radius = oneBendData.BendRadius;

                var alongSideLines = new List<ISketchLine>();

                // Newer SolidWorks versions expose a list of flat-pattern bend lines; older ones
                // expose a single segment. Only straight sketch lines are kept in either case.
                if (Utils.GetVersion(SwApp) > new Version(19, 2))
                {
                    var bendSegments = oneBendData.FlatPatternSketchSegments as object[];
                    if (bendSegments != null && bendSegments.Length > 0)
                    {
                        foreach (var seg in bendSegments)
                        {
                            if (seg is ISketchLine)
                            {
                                alongSideLines.Add(seg as ISketchLine);
                            }
                        }
                    }
                }
                else
                {
                    var seg = oneBendData.FlatPatternSketchSegment;
                    if (seg is ISketchLine)
                    {
                        alongSideLines.Add(seg as ISketchLine);
                    }
                }

                // Computed while the selection access is still open, because the fallback path
                // reads the bend lines' points.
                double length = getBendLength(oneBendFeature, oneBendData, alongSideLines);

                // SwBend takes the feature name, angle in degrees, radius, length, bend lines and
                // the feature itself; the feature is used later to color its faces.
                mBends.Add(new SwBend(oneBendFeature.Name, angleDegrees, radius, length, alongSideLines.ToArray(), oneBendFeature));
                oneBendData.ReleaseSelectionAccess();
                return;
            }

            LogWithInfo("Unable to parse feature " + oneBendFeature.GetTypeName2() + "  " + oneBendFeature.Name);
            // A null line array marks a bend whose data couldn't be read.
            mBends.Add(new SwBend(oneBendFeature.Name, 0, 0, 0, null, oneBendFeature));
        }

        /// <summary>
        /// On new enough versions the bend length is the sum of the flat-pattern segment lengths.
        /// If that gives nothing, the length is taken from the bend's parent sketch instead. Any
        /// exception is logged and 0 is returned.
        /// </summary>
        private double getBendLength(IFeature oneBendFeature, OneBendFeatureData oneBendData, IEnumerable<ISketchLine> alongSideLines)
        {
            try
            {
                double length = 0;
                // On older versions length stays 0, so the sketch fallback below always runs.
                if (Utils.GetVersion(SwApp) >= new Version(20, 2))
                {
                    var lengths = oneBendData.FlatPatternSketchSegments2 as object[];
                    foreach (SketchSegment segment in lengths)
                    {
                        length = length + segment.GetLength();
                    }
                }


                // The fallback is also reached when the summed segment lengths come out as zero.
                if (length <= 0)
                {
                    swDocInfo.LogInformationHandler(@"ATTN: used point to point for bendline length GetBendLength Function");
                    

                    // The sketch is the first sub-feature of the bend's first parent; null if
                    // either is missing, and then the length stays 0.
                    var sketch = getSketchFromOneBendFeature(oneBendFeature);

                    if (sketch != null)
                    {
                        // GetLines2 returns 12 doubles per line; this loop reads the start point
                        // at offsets 6 to 8 and the end point at offsets 9 to 11.
                        var skLines = sketch.GetLines2(0) as double[];

                        // Steps one line record at a time. For example, 36 values are read as
                        // three lines starting at 0, 12 and 24.
                        for (int i = 0; i < skLines.Count(); i += 12)
                        {
                            foreach (var line in alongSideLines)
                            {
                                // Both the bend line and the sketch line are put into model
                                // coordinates, the sketch line through the inverse of the
                                // model-to-sketch transform, so the vectors can be compared
                                // directly.
                                var Lvect = Utils.GetGlobalCoordinates(line.IGetStartPoint2(), SwApp) - Utils.GetGlobalCoordinates(line.IGetEndPoint2(), SwApp);
                                var Lvectbend = (Utils.MultiplyBySw(new Point3D(skLines[i + 6],
                                    skLines[i + 7],
                                    skLines[i + 8]), SwApp,
                                    (IMathTransform)sketch.ModelToSketchTransform.IInverse()) -
                               Utils.MultiplyBySw(new Point3D(skLines[i + 9],
                                   skLines[i + 10],
                                   skLines[i + 11]), SwApp, (IMathTransform)sketch.ModelToSketchTransform.IInverse()));

                                // A sketch line replaces the current length only if its cross
                                // product with the bend line is not near zero and it is longer
                                // than the current best. The result is the longest such line.
                                if (!MathUtils.ApproximatelyEquals(Vector3D.CrossProduct(Lvect, Lvectbend).Length, 0) && Lvectbend.Length > length)
                                {
                                    length = Lvectbend.Length;
                                }
                            }

                        }
                    }
                }
                return length;
            }
            catch (Exception e)
            {
                LogWithInfo(e);
            }

            return 0;
        }

        /// <summary>
        /// The parents list is not cast directly, because GetParents may return something other
        /// than an object array.
        /// </summary>
        private ISketch getSketchFromOneBendFeature(IFeature oneBendFeature)
        {
            var parents = oneBendFeature.GetParents();

            if (parents != null && parents is Object[] && (parents as Object[]).Count() > 0)
            {
                var item = (parents as Object[]).FirstOrDefault();
                if (item is IFeature)
                {
                    var subfeat = (item as IFeature).IGetFirstSubFeature() as Feature;
                    if (subfeat != null)
                    {
                        return subfeat.GetSpecificFeature2() as ISketch;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Checks that the flattened part has the same thickness everywhere. It compares overall Z
        /// depth with the parsed thickness and checks that each cut-out pocket spans that full
        /// depth. Returns true unless a mismatch is found, including when the body operation or any
        /// step throws.
        /// </summary>
        private bool checkThicknessUniform(IFeature flatPatternFeature, SldWorks swApp, out double[,] locations)
        {
            locations = new double[2, 3];
            try
            {
                using (var helper = new FlatPatternHelper(flatPatternFeature, this.SwModelDoc, swApp.IActiveDoc2))
                {
                    helper.Flatten();
                    // The flat body is rotated so the sheet lies in XY; its Z span should then
                    // equal the sheet thickness.
                    var modelCopy = FixedFace.IGetBody().RotateIntoXY(FixedFace.Normal as double[], swApp, out mCutBodiesTransform);

                    var boxLimits = new double[9];
                    double maxX, maxY, maxZ;
                    modelCopy.GetExtremePoint(0, 0, 1, out maxX, out maxY, out maxZ);

                    double minX, minY, minZ;
                    modelCopy.GetExtremePoint(0, 0, -1, out minX, out minY, out minZ);

                    // The first test: total depth must match the parsed thickness within
                    // MathUtils' default tolerance.
                    if (!MathUtils.ApproximatelyEquals(maxZ - minZ, this.OriginalThickness)) return false;

                    double yMax, yMaxX, yMaxZ;
                    modelCopy.GetExtremePoint(0, 1, 0, out yMaxX, out yMax, out yMaxZ);

                    double yMin, yMinX, yMinZ;
                    modelCopy.GetExtremePoint(0, -1, 0, out yMinX, out yMin, out yMinZ);

                    double xMax, xMaxY, xMaxZ;
                    modelCopy.GetExtremePoint(1, 0, 0, out xMax, out xMaxY, out xMaxZ);

                    double xMin, xMinY, xMinZ;
                    modelCopy.GetExtremePoint(-1, 0, 0, out xMin, out xMinY, out xMinZ);

                    // The box starts at the center of the XY extent on the bottom face, points
                    // along +Z, and is as wide, long and deep as the part's extremes.
                    boxLimits[0] = (xMax + xMin) / 2;
                    boxLimits[1] = (yMax + yMin) / 2;
                    boxLimits[2] = minZ;

                    boxLimits[3] = 0;
                    boxLimits[4] = 0;
                    boxLimits[5] = 1;

                    boxLimits[6] = Math.Abs(xMax - xMin);
                    boxLimits[7] = Math.Abs(yMax - yMin);
                    boxLimits[8] = Math.Abs(maxZ - minZ);

                    // A solid box filling the part's envelope; cutting the part out of it leaves
                    // the empty regions.
                    IBody2 box = swApp.IGetModeler().CreateBodyFromBox3(boxLimits);
                    int Errors;
                    // A copy of the box is cut, because the original box is kept to test the
                    // pieces against in isOutlineBody.
                    EnumBodies2 cutBodies = box.ICopy().IOperations2((int)swBodyOperationType_e.SWBODYCUT, modelCopy as Body2, out Errors);
                    if (Errors == 0)
                    {
                        if (cutBodies != null)
                        {
                            // Pieces that touch more than two box faces are the region around the
                            // part's outline and are dropped, so only internal pockets such as
                            // holes remain.
                            mCutBodies = cutBodies.ToEnumerable().Where(cutBody => !isOutlineBody(cutBody, box));
                            foreach (var cutBody in mCutBodies)
                            {
                                double maxCutX, maxCutY, maxCutZ;
                                cutBody.GetExtremePoint(0, 0, 1, out maxCutX, out maxCutY, out maxCutZ);

                                double minCutX, minCutY, minCutZ;
                                cutBody.GetExtremePoint(0, 0, -1, out minCutX, out minCutY, out minCutZ);

                                // Holds the Z extremes of the pocket being checked; if that pocket
                                // fails, these are the points TakeNonUniformThicknessPictures uses
                                // to find the faces to color.
                                locations[0, 0] = maxCutX;
                                locations[0, 1] = maxCutY;
                                locations[0, 2] = maxCutZ;

                                locations[1, 0] = minCutX;
                                locations[1, 1] = minCutY;
                                locations[1, 2] = minCutZ;

                                // A pocket that does not reach both the top and bottom of the
                                // sheet marks a step or pocket in the material.
                                if (!MathUtils.ApproximatelyEquals(maxZ, maxCutZ) ||
                                    !MathUtils.ApproximatelyEquals(minZ, minCutZ))
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            // No pieces left over means nothing was cut out of the box around the
                            // part.
                            swDocInfo.LogInformationHandler("SM is a simple brick");
                        }
                    }
                    else
                    {
                        LogWithInfo("Unable to check thickness uniform");
                        LogWithInfo(((swBodyOperationError_e)Errors).ToString());
                    }
                }
            }
            catch (Exception e)
            {
                LogWithInfo(e);
            }

            // Also reached on operation errors and on exceptions, so those cases count as uniform.
            return true;
        }

        /// <summary>
        /// Counts pairs of faces, one from the piece and one from the box, that intersect and are
        /// parallel. More than two means the piece lies against the box's sides, so it is outside
        /// the part outline, not an internal hole.
        /// </summary>
        private bool isOutlineBody(IBody2 cutBody, IBody2 solidFill)
        {
            var cutBodyFaces = cutBody.GetFaces() as object[];
            var solidFillFaces = solidFill.GetFaces() as object[];

            int matchingFaces = 0;
            for (int i = 0; i < cutBodyFaces.Length; ++i)
            {
                IFace2 cutBodyFace = cutBodyFaces[i] as IFace2;
                for (int j = 0; j < solidFillFaces.Length; ++j)
                {
                    IFace2 solidFillFace = solidFillFaces[j] as IFace2;
                    if (cutBodyFace.IntersectsWith(solidFillFace, this.SwModelDoc) && cutBodyFace.ParallelTo(solidFillFace))
                        ++matchingFaces;
                }
            }
            // For example, the region around a rectangular plate touches the four side walls of
            // the box, so it scores 4 or more, while a round hole touches at most the top and
            // bottom faces, which gives 2.
            return matchingFaces > 2;
        }
        private bool isOutlineFaces(object cutFaces, IBody2 solidFill)
        {
            var cutBodyFaces = (object[]) cutFaces;
            if (cutBodyFaces == null) return false;
            var solidFillFaces = solidFill.GetFaces() as object[];

            int matchingFaces = 0;
            for (int i = 0; i < cutBodyFaces.Length; ++i)
            {
                IFace2 cutBodyFace = cutBodyFaces[i] as IFace2;
                for (int j = 0; j < solidFillFaces.Length; ++j)
                {
                    IFace2 solidFillFace = solidFillFaces[j] as IFace2;
                    if (cutBodyFace.IntersectsWith(solidFillFace, this.SwModelDoc) && cutBodyFace.ParallelTo(solidFillFace))
                        ++matchingFaces;
                }
            }
            return true;
        }

        /// <summary>
        /// Moves in by offset from each end of the segment a to b and returns {x1, y1, x2, y2}. For
        /// example, a=(0,0), b=(4,2), offset 1: deltaX 4 exceeds deltaY 2, ratio 0.5, giving {1,
        /// 0.5, 3, 1.5}.
        /// </summary>
        private double[] GetPointsForBendsOnAngle(SketchPoint a, SketchPoint b, double offset)
        {
            // The points are ordered by Y so that a is always the lower point in the steps below.
            if (a.Y > b.Y)
            {
                Swap(ref a, ref b);
            }
            double minX = Math.Min(a.X, b.X);
            double maxX = Math.Max(a.X, b.X);
            double deltaX = maxX - minX;

            double minY = a.Y;
            double maxY = b.Y;
            double deltaY = maxY - minY;
            double xOne = 0;
            double yOne = 0;
            double xTwo = 0;
            double yTwo = 0;

            double ratio = 0;

            bool lineIsVerticalOrHorizontal = false;
            // The longer axis is the one stepped by offset, and the other axis follows through the
            // slope ratio.
            if (deltaX > deltaY)
            {
                ratio = deltaY / deltaX;
                if (ratio == 0)
                {
                    lineIsVerticalOrHorizontal = true; // line is horizontal
                }
                else if (a.X <= b.X)
                {
                    // Here offset is reused as the distance from the start to the second point,
                    // deltaX minus offset.
                    xOne = minX + offset;
                    yOne = a.Y + ratio * offset;
                    offset = deltaX - offset;
                    xTwo = minX + offset;
                    yTwo = a.Y + ratio * offset;
                }
                else
                {
                    xOne = maxX - offset;
                    yOne = a.Y + ratio * offset;
                    offset = deltaX - offset;
                    xTwo = maxX - offset;
                    yTwo = a.Y + ratio * offset;
                }
            }
            else
            {
                // Steep case: Y is stepped and X follows by deltaX/deltaY. The falling-X branch
                // measures down from b.
                ratio = deltaX / deltaY;
                if (ratio == 0)
                {
                    lineIsVerticalOrHorizontal = true; // line is vertical
                }
                else if (a.X <= b.X)
                {
                    xOne = a.X + ratio * offset;
                    yOne = minY + offset;
                    offset = deltaY - offset;
                    xTwo = a.X + ratio * offset;
                    yTwo = minY + offset;
                }
                else
                {
                    xOne = b.X + ratio * offset;
                    yOne = b.Y - offset;
                    offset = deltaY - offset;
                    xTwo = b.X + ratio * offset;
                    yTwo = b.Y - offset;
                }
            }

            // For an exactly horizontal or vertical segment the endpoints are returned unchanged,
            // without the offset.
            if (lineIsVerticalOrHorizontal)
            {
                return new double[] { a.X, a.Y, b.X, b.Y }; // line is veritcal or horizontal

            }
            return new double[] { xOne, yOne, xTwo, yTwo };
        }

        private void Swap(ref SketchPoint a, ref SketchPoint b)
        {
            var tmp = a;
            a = b;
            b = tmp;

        }

        /// <summary>
        /// ParseErrors is set to an empty array the first time, so later Concat calls never see
        /// null.
        /// </summary>
        private void checkRebuildErrors(IModelDoc2 doc)
        {
            if (ParseErrors == null)
                ParseErrors = new DocumentValidation.ValidationError[0];

            if (doc.HasRebuildErrors() || doc.HasFEatureErrors())
            {
                // At most one Rebuild error is kept, however many checks find rebuild or feature
                // errors.
                if (!ParseErrors.Any(error => error.ErrorType == DocumentValidation.ValidationErrorType.Rebuild))
                {
                    ParseErrors = ParseErrors.Concat(new[] { new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.Rebuild, false) });
                }
            }
        }

        /// <summary>
        /// Takes the fixed face from the flat-pattern definition. If that is not a face, it picks
        /// one from all solid-body faces of the part, using the face with the most inner loops,
        /// then the largest area. Returns null on failure after logging.
        /// </summary>
        private IFace2 getFixedFace(IFeature flatPatternFeature, IModelDoc2 ActiveDoc)
        {
            IFace2 fixedFace = null;
            var featureData = flatPatternFeature.GetDefinition() as FlatPatternFeatureData;
            try
            {
                featureData.AccessSelections(ActiveDoc, this.Component);
                // GetSafeEntity gives a reference that stays usable after ReleaseSelectionAccess,
                // which is called next.
                if (featureData.FixedFace is IFace2)
                {
                    fixedFace = (featureData.FixedFace as IEntity).GetSafeEntity() as IFace2;
                    featureData.ReleaseSelectionAccess();
                }
                else // assume it's going to be a part model
                {
                    // Access is released on this branch too, before walking the part's bodies.
                    featureData.ReleaseSelectionAccess();
                    var faces = new List<IFace2>();

                    foreach (IBody2 body in (SwModelDoc as IPartDoc).GetBodies2((int)swBodyType_e.swSolidBody, false) as Object[])
                    {
                        if (body != null)
                        {
                            foreach (IFace2 face in body.GetFaces() as Object[])
                            {
                                if (face != null)
                                {
                                    if (!faces.Contains(face))
                                        faces.Add(face);
                                }
                            }
                        }
                    }


                    // This fallback casts SwModelDoc to IPartDoc, so it only finds faces when the
                    // model document is a part.
                    fixedFace = (pickFixedFace(faces.ToArray()) as IEntity).GetSafeEntity() as IFace2;
                }
            }
            catch (Exception e)
            {
                LogWithInfo(e);
            }

            return fixedFace;

        }

        /// <summary>
        /// Returns null for no faces. Otherwise it ranks faces by inner-loop count times 1,000,000
        /// plus area; in square meters the loop count almost always dominates.
        /// </summary>
        private IFace2 pickFixedFace(IFace2[] faces)
        {
            if (faces == null || faces.Length == 0) return null;

            var faceRecords = new Dictionary<IFace2, Tuple<int, double>>();
            foreach (var face in faces)
            {
                faceRecords.Add(face, new Tuple<int, double>(getOpenLoops(face), face.GetArea()));
            }

            // For example, a face with 2 holes and area 0.05 scores 2,000,000.05 and beats a face
            // with 1 hole and area 0.5, which scores 1,000,000.5.
            var orderedRecords = faceRecords.OrderByDescending(pair => pair.Value.Item1 * 1000000 + pair.Value.Item2);
            if (!orderedRecords.Any())
            {
                LogWithInfo("No faceRecords found in pickFixedFace");
            }
            return orderedRecords.First().Key;
        }

        /// <summary>
        /// Runs the DFM rules in a fixed order, collecting errors and counters and taking pictures
        /// per rule. Any exception stops the remaining rules, but the errors gathered so far are
        /// still merged into ParseErrors in the finally block.
        /// </summary>
        private void validatePartInfo(SldWorks swApp, MaterialWCF selectedMaterial)
        {
            // Starts from the base class's own validation results, so base errors are reported
            // together with the DFM ones.
            var errors = this.ValidatePartInfo(selectedMaterial).ToList();
            var features = Utils.GetAllFeatures(this.SwModelDoc, true);
            HasDfmIssues = false;

            try
            {

                var minHoleDims = new List<double>();
                // Holes whose type could not be recognised are skipped because their diameter is
                // not meaningful.
                foreach (var hole in SwHoles)
                {
                    if (!hole.IsUnknownHole)
                    {
                        // Both values are rounded to 4 decimal places in inches first, so tiny
                        // float differences don't trigger the rule.
                        double holeDiameterInch = Math.Round(hole.Diameter * MathUtils.MetersToInch, 4);
                        double thicknessInch = Math.Round(this.Thickness * MathUtils.MetersToInch, 4);

                        // The rule: a hole smaller than the sheet thickness is flagged. For
                        // example, thickness 0.0625 in and hole 0.05 in is flagged; a 0.0625 in
                        // hole is not.
                        if (holeDiameterInch < thicknessInch)
                        {
                            this.HasDfmIssues = true;
                            MinimumHoleDiameterIssues = MinimumHoleDiameterIssues + hole.Count;
                            m_too_small_holes.Add(hole.hole_feature);
                            // Diameters are counted as distinct using a relative tolerance, so
                            // near-equal sizes count once.
                            if (!minHoleDims.Any(dim => MathUtils.ApproximatelyEqualsRelative(dim, hole.Diameter)))
                            {
                                minHoleDims.Add(hole.Diameter);
                            }
                        }
                    }
                }
                // Pictures are taken right after counting, while m_too_small_holes is complete.
                DistinctMinimumHoleDiameters = minHoleDims.Count();
                TakeMinimumDiameterHolePictures(ref swApp);

                #region Error checking

                // Exactly one sheet-metal feature is expected; zero or more than one is reported.
                if (features.Count(feat => feat.GetTypeName2().ToLower() == "sheetmetal") != 1)
                    errors.Add(new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.NumberOfSheetMetalFeatures, false));

                if (features.Any(feat => feat.GetTypeName2().ToLower() == "loftedbend" && !Utils.IsSuppressedCurrent(feat)))
                {
                    errors.Add(new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.LoftedBend, false));
                    HasDfmIssues = true;
                    TakeLoftedBendsPictures(ref swApp);
                }

                if (features.Any(feat => feat.GetTypeName2().ToLower().Contains("formtoolcreator") && !Utils.IsSuppressedCurrent(feat)))
                {
                    errors.Add(new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.FormToolFound, false));
                    HasDfmIssues = true;
                    TakeFormToolingPictures(ref swApp);
                }

                if (features.Any(feat => feat.GetTypeName2().ToLower() == "sweptflange" && !Utils.IsSuppressedCurrent(feat)))
                {
                    errors.Add(new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.SweptFlange, false));
                    HasDfmIssues = true;
                    TakeSweptFlangePictures(ref swApp);
                }

                // A set is used, so a face found both by a hem and by a sharp bend is colored and
                // counted only once.
                var open_hem_faces = new HashSet<Face2>();

                foreach (var feat in features.Where(feat => feat.GetTypeName2().ToLower() == "hem" && !Utils.IsSuppressedCurrent(feat)))
                {
                    var hemData = feat.GetDefinition() as IHemFeatureData;
                    if (hemData != null)
                    {
                        // Every hem type other than closed counts as open. The OpenHems error is
                        // added only once, but OpenHemIssues counts every open hem.
                        if ((swHemType_e)hemData.Type != swHemType_e.swHemTypeClosed)
                        {
                            if (!errors.Contains(DocumentValidation.ValidationErrorType.OpenHems))
                            {
                                errors.Add(new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.OpenHems, false));
                                HasDfmIssues = true;
                            }
                            foreach (var item in feat.GetFaces() as object[])
                            {
                                open_hem_faces.Add((Face2)item);
                            }

                            OpenHemIssues++;
                        }
                    }
                    else
                    {
                        LogWithInfo("Unable to retrieve IHemFeatureData");
                    }
                }
                // Bends sharper than 130 degrees fall under the same OpenHems error as open hems,
                // but do not add to OpenHemIssues.
                foreach (SwBend bend in this.mBends)
                {
                    // For example, a 135 degree bend is flagged, and a 130 degree bend is not.
                    if (bend.AngleDegrees > 130)
                    {
                        if (!errors.Contains(DocumentValidation.ValidationErrorType.OpenHems))
                        {
                            errors.Add(new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.OpenHems, false));
                            HasDfmIssues = true;
                        }
                        foreach (var item in bend.Feat.GetFaces() as object[])
                        {
                            open_hem_faces.Add((Face2)item);
                        }
                    }
                }

                // Coloring is done even when pictures are off;
                // set_all_part_faces_to_translucent_gray below sets the faces back to the neutral
                // color.
                this.color_issue_faces(ref swApp, open_hem_faces.ToArray(), PartIssueHelper.part_issues.open_hems_and_bend);

                var i = 0;
                // i is the file-name counter for this group of images; the picture method advances
                // it.
                TakeOpenHemsPictures(ref swApp, open_hem_faces.ToArray(), ref i);

                // The faces are reset before jogs are colored, so the jog images show only jog
                // faces.
                this.set_all_part_faces_to_translucent_gray(ref swApp);

                bool jog_feat_found = false;

                // Tolerance in inches, used when matching a jog offset to the approved list below.
                double jogOffsetTolerance = 0.007;
                // Approved jog offsets in inches. Any offset not within 0.007 of one of them is
                // flagged.
                var approvedJogs = new[] { 0.06, 0.093, 0.125, 0.187, 0.213, 0.25, 0.281, 0.312, 0.375, 0.5 };
                foreach (var feature in features.Where(feat => feat.GetTypeName2().ToLower() == "jog" && !Utils.IsSuppressedCurrent(feat)))
                {
                    var jogData = feature.GetDefinition() as IJogFeatureData;
                    if (jogData != null)
                    {
                        // The offset is turned into inches and rounded to 3 decimals. For example,
                        // 0.11 in is 0.015 from 0.125, so it is flagged.
                        double offsetInInches = Math.Round(jogData.OffsetDistance * MathUtils.MetersToInch, 3);
                        if (!approvedJogs.Any(offset => MathUtils.ApproximatelyEquals(offset, offsetInInches, jogOffsetTolerance)))
                        {
                            HasDfmIssues = true;
                            // Only the first bad jog gets an error, and that error carries its
                            // offset and feature name; later bad jogs only raise JogIssues.
                            if (!errors.Contains(DocumentValidation.ValidationErrorType.ModNotOnCut))
                            {
                                errors.Add(new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.ModNotOnCut, offsetInInches + "\"", true, feature.Name, true));
                            }

                            // Offsets over 0.5 in add 1 to JogIssues; smaller bad offsets add 2.
                            if (offsetInInches > 0.5)
                            {
                                JogIssues++;
                            }
                            else
                            {
                                JogIssues += 2;
                            }
                            // Bad jog faces are colored one by one, and the pictures are taken
                            // once after the loop.
                            this.color_issue_faces(ref swApp, feature.GetFaces(), PartIssueHelper.part_issues.jog_feature);
                            jog_feat_found = true;
                        }
                    }
                    else
                    {
                        LogWithInfo("Unable to retrieve IJogFeatureData");
                    }
                }
                // HasDfmIssues was already set in the loop; pictures use a fresh counter.
                if (jog_feat_found)
                {
                    HasDfmIssues = true;
                    i = 0;
                    TakeJogOffsetPictures(ref swApp, ref i);
                }

                // Looked up again by type name; a missing flat pattern is only logged, and null is
                // still passed on to checkThicknessUniform.
                var flatPatternFeature = features.FirstOrDefault(feat => feat.GetTypeName2().ToLower() == "flatpattern");
                if (flatPatternFeature == null) LogWithInfo("No flatPatternFeature found in validatePartInfo");

                double[,] uneven_locations;
                // This call also fills mCutBodies and mCutBodiesTransform, which the
                // holes-near-bends check below needs, so it must come first.
                if (!checkThicknessUniform(flatPatternFeature, swApp, out uneven_locations))
                {
                    errors.Add(new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.ThicknessNotUniform, false));
                    HasDfmIssues = true;
                    this.TakeNonUniformThicknessPictures(ref swApp, uneven_locations);
                }

                // Reset again because the thickness pictures leave faces colored.
                this.set_all_part_faces_to_translucent_gray(ref swApp);

                if (features.Any(feat => feat.GetTypeName2().ToLower() == "crossbreak" && !Utils.IsSuppressedCurrent(feat)))
                {
                    errors.Add(new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.CrossBreak, false));
                    HasDfmIssues = true;
                    TakeCrossBreakPictures(ref swApp);
                }

                // mBends is passed by ref; the helper can mark bends with IntersectsHole and
                // HoleIntersectIndices, which TakeHoleBendPictures reads.
                var holesNearBends = new HolesNearBendHelper(swApp, this.SwModelDoc, this.Thickness, mCutBodies, mCutBodiesTransform, ref mBends);

                this.HolesNearBendsIssues = holesNearBends.HoleNearBendIssues;
                this.HolesNearBendsCircular = holesNearBends.HoleNearBendCircular;
                this.DistinctHolesNearBends = holesNearBends.DistinctHolesNearBend;

                // The intersection lists are only set here; until then the public properties
                // return empty lists.
                this.mIntersectBendBodies = holesNearBends.IntersectBendBodies;
                this.mIntersectHoleBodies = holesNearBends.IntersectHoleBodies;
                this.mIntersectCutBodies = holesNearBends.IntersectCutBodies;
                this.mHoles = holesNearBends.IntersectingHoleFeats;

                // Pictures are taken only when at least one hole-near-bend issue was counted.
                if (HolesNearBendsIssues > 0)
                {
                    errors.Add(new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.HolesNearBends, false, null, true));
                    HasDfmIssues = true;
                    TakeHoleBendPictures(ref swApp);
                }

                // A part made of several solid bodies is reported, and its bodies are photographed
                // in different colors.
                if (!Utils.checkOnSingelBody(this.SwModelDoc as IPartDoc))
                {
                    errors.Add(new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.MultiBodyPart, false, null, false));
                    HasDfmIssues = true;
                    TakeMultiBodyPictures(ref swApp);
                }

                if (features.Any(feat => feat.GetTypeName2().ToLower() == "toroidalbend" && !Utils.IsSuppressedCurrent(feat)))
                {
                    errors.Add(new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.CircularBends, false, null, false));
                    HasDfmIssues = true;
                    TakeCircularBendsPictures(ref swApp);
                }

                if (features.Any(feat => feat.GetTypeName2().ToLower().Contains("gusset") && !Utils.IsSuppressedCurrent(feat)))
                {
                    errors.Add(new DocumentValidation.ValidationError(DocumentValidation.ValidationErrorType.FormToolFound, false, null, false));
                    HasDfmIssues = true;
                    TakeGussetPictures(ref swApp);
                }

                #endregion

            }
            catch (Exception e)
            {
                LogWithInfo(e);
            }
            finally
            {
                // Graphics updates are turned back on even after a failure in the middle, since
                // the picture steps switch them on and off.
                if (this.SwModelDoc != null && this.SwModelDoc.IActiveView != null) this.SwModelDoc.IActiveView.EnableGraphicsUpdate = true;

                if (ParseErrors == null)
                    ParseErrors = new DocumentValidation.ValidationError[0];
                // The new validation errors come first, followed by the rebuild errors collected
                // during parsing.
                ParseErrors = errors.Concat(ParseErrors);
            }
        }

        /// <summary>
        /// Returns whether the face's body is an outline piece of cut_body, by the same
        /// parallel-face count as isOutlineBody.
        /// </summary>
        public bool is_face_hole_face(IFace2 face, IBody2 cut_body)
        {
            return isOutlineBody(face.IGetBody(), cut_body);
        }
        /// <summary>
        /// True when some coedge of the face has a partner in a loop that is not outer, meaning the
        /// face borders an adjacent face's inner loop, like the wall of a hole. Null gives false.
        /// </summary>
        public bool is_face_inner_face(IFace2 face)
        {
            if (face == null) return false;
            for (var edgeLoop = face.IGetFirstLoop(); edgeLoop != null; edgeLoop = edgeLoop.IGetNext())
            {
                var nCoEdges = edgeLoop.GetCoEdgeCount();

                int j = 0;
                // Coedges in a loop form a ring, so the walk stops after nCoEdges steps; otherwise
                // it could go round forever.
                for (var coedge = edgeLoop.IGetFirstCoEdge(); coedge != null; coedge = (j < nCoEdges) ? coedge.IGetNext() : null)
                {
                    // The partner coedge belongs to the neighbouring face, so this tests the
                    // neighbour's loop, not this face's.
                    bool bIsOuterLoop = coedge.IGetPartner().IGetLoop2().IsOuter();
                    if (!bIsOuterLoop)
                    {
                        return true;
                    }
                    j++;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null when loopIndex is out of range or names the outer loop. Otherwise it
        /// returns the faces reached through the partner of each coedge on the loop's edges.
        /// Duplicates are not removed.
        /// </summary>
        private List<IFace2> getHoleWalls(ref IFace2 face, Int32 loopIndex)
        {
            List<IFace2> HoleWalls = null;

            var loops = face.GetLoops() as Array;

            // For example, a face with 3 loops accepts indexes 0 to 2 only.
            if (loops.Length - 1 < loopIndex)
            {
                return HoleWalls;
            }

            var loop = (loops.GetValue(loopIndex) as Loop2);
            if (loop.IsOuter())
            {
                return HoleWalls;
            }

            HoleWalls = new List<IFace2>();
            var edges = loop.GetEdges() as Edge[];
            foreach (var item in edges)
            {
                foreach (var coEdge in item.GetCoEdgesAsEnum())
                {
                    var neighborLoop = (coEdge.GetPartner() as CoEdge).IGetLoop2();
                    HoleWalls.Add(neighborLoop.IGetFace() as IFace2);
                }
            }

            return HoleWalls;
        }

        /// <summary>
        /// Colors one face with the issue's color and selects it, adding to the current selection
        /// by default. A null face returns before anything is changed.
        /// </summary>
        public void color_and_select_issue_face(ref SldWorks swApp, Object face, PartIssueHelper.part_issues issue_type, bool append_selections = true)
        {
            SelectData Data = null;
            double[] colorerino = null;
            Entity swEntity = null;


            ModelDoc2 swModel = (ModelDoc2)swApp.ActiveDoc;

            Data = ((SelectionMgr)swModel.SelectionManager).CreateSelectData();
            colorerino = (double[])swModel.MaterialPropertyValues;
            colorerino = PartIssueHelper.GetIssueColor(issue_type);
            if (face == null) return;
            Face2 face_to_color = (Face2)face;

            swEntity = (Entity)face_to_color;
            Feature swFeat = (Feature)face_to_color.GetFeature();

            face_to_color.MaterialPropertyValues = colorerino;
            // Unlike color_issue_faces, the face stays selected afterwards.
            swEntity.Select4(append_selections, Data);
        }

        /// <summary>
        /// Same as color_and_select_issue_face for an array of faces. With append_selections false
        /// the old selection is cleared first, but each face is still added to the selection.
        /// </summary>
        public void color_and_select_issue_faces(ref SldWorks swApp, Object faces, PartIssueHelper.part_issues issue_type, bool append_selections = true)
        {

            ModelDoc2 swModel = null;
            SelectData Data = null;
            Object[] face_array = null;
            double[] colorerino = null;
            Entity swEntity = null;


            swModel = (ModelDoc2)swApp.ActiveDoc;
            Data = ((SelectionMgr)swModel.SelectionManager).CreateSelectData();
            colorerino = (double[])swModel.MaterialPropertyValues;
            colorerino = PartIssueHelper.GetIssueColor(issue_type);
            face_array = (Object[])faces;
            if (face_array == null) return;
            // Clearing once before the loop lets all faces in this call stay selected together.
            if (!append_selections) swModel.ClearSelection2(true);
            foreach (Face2 item in face_array)
            {
                swEntity = (Entity)item;
                Feature swFeat = (Feature)item.GetFeature();
                item.MaterialPropertyValues = colorerino;
                swEntity.Select4(true, Data);
            }
        }
        public void color_issue_face(ref SldWorks swApp, Object face, PartIssueHelper.part_issues issue_type)
        {
            ModelDoc2 swModel = null;
            double[] colorerino = null;


            swModel = (ModelDoc2)swApp.ActiveDoc;
            colorerino = (double[])swModel.MaterialPropertyValues;
            colorerino = PartIssueHelper.GetIssueColor(issue_type);
            if (face == null) return;
            Face2 face_to_color = (Face2)face;

            face_to_color.MaterialPropertyValues = colorerino;
        }

        /// <summary>
        /// Colors each face by selecting it, setting its material color and deselecting it again,
        /// so the selection is the same afterwards. A null or non-array argument returns early.
        /// </summary>
        public void color_issue_faces(ref SldWorks swApp, Object faces, PartIssueHelper.part_issues issue_type)
        {

            ModelDoc2 swModel = null;
            SelectData Data = null;
            Object[] face_array = null;
            double[] colorerino = null;
            Entity swEntity = null;


            swModel = (ModelDoc2)swApp.ActiveDoc;
            Data = ((SelectionMgr)swModel.SelectionManager).CreateSelectData();
            colorerino = (double[])swModel.MaterialPropertyValues;
            colorerino = PartIssueHelper.GetIssueColor(issue_type);
            face_array = (object[])faces;
            if (face_array == null) return;
            foreach (Face2 item in face_array)
            {
                swEntity = (Entity)item;
                Feature swFeat = (Feature)item.GetFeature();
                swEntity.Select4(true, Data);
                item.MaterialPropertyValues = colorerino;
                swEntity.DeSelect();
            }
        }

        /// <summary>
        /// Reads the document's material values and sets the first three entries (red, green, blue)
        /// to pure blue; the same array is assigned to every face.
        /// </summary>
        public void color_faces_blue(ref SldWorks swApp, Object faces)
        {

            object[] face_array = null;
            double[] colorerino = null;

            colorerino = (double[])((ModelDoc2)swApp.ActiveDoc).MaterialPropertyValues;
            colorerino[0] = 0;
            colorerino[1] = 0;
            colorerino[2] = 1;

            face_array = (object[])faces;
            if (face_array == null) return;
            foreach (Face2 item in face_array)
            {
                item.MaterialPropertyValues = colorerino;
            }
        }

        /// <summary>
        /// True only when the face's box and the body's box overlap on all three axes. Null inputs
        /// or a missing box give false.
        /// </summary>
        public bool things_have_overlapping_bounds(Face2 face, IBody2 hole_body)
        {
            if (hole_body == null) return false;
            if (face == null) return false;
            double[] hole_body_bounds = (double[])hole_body.GetBodyBox();
            double[] face_bounds = (double[])face.GetBox();
            if (hole_body_bounds == null || face_bounds == null) return false;
            int overlapping_dims = 0;

            for (int i = 0; i < 3; i++)
            {
                double hole_body_min = hole_body_bounds[i];
                double hole_body_max = hole_body_bounds[i + 3];
                double face_min = face_bounds[i];
                double face_max = face_bounds[i + 3];

                // Strict inequalities, so boxes that only touch don't count: hole X from 0 to 2
                // and face X from 2 to 3 give 0 and fail.
                double lower_bound = hole_body_max - face_min;
                double higher_bound = face_max - hole_body_min;

                if (lower_bound > 0 && higher_bound > 0) overlapping_dims++;
            }
            return overlapping_dims == 3;
        }

        /// <summary>
        /// Zooms the first open document to its current selection; the feature must already be
        /// selected.
        /// </summary>
        private void zoom_to_selection(SldWorks swApp, IFeature Feat)
        {
            (swApp.IGetFirstDocument2() as IModelDoc2).ViewZoomToSelection();
        }

        private void zoom_to_part(SldWorks swApp)
        {
            (swApp.IGetFirstDocument2() as IModelDoc2).ViewZoomtofit2();
        }

        /// <summary>
        /// Turning updates off hides the intermediate rotate and zoom; turning them on also
        /// redraws, so the next screenshot shows the final view.
        /// </summary>
        public void set_graphics_updating(bool update = false)
        {
            if (SwModelDoc.IActiveView != null) SwModelDoc.IActiveView.EnableGraphicsUpdate = update;
            if (update) SwModelDoc.GraphicsRedraw2();
        }

        /// <summary>
        /// Sets each face of every cut-list feature to the num_issues color, the neutral color used
        /// after every picture set.
        /// </summary>
        public void set_all_part_faces_to_translucent_gray(ref SldWorks swApp)
        {
            foreach (var Feat in Utils.GetAllFeatures(this.SwModelDoc, cutListItemsOnly: true))
            {
                this.color_issue_faces(ref swApp, Feat.GetFaces(), PartIssueHelper.part_issues.num_issues);
            }
        }

        /// <summary>
        /// Saves 11 images named image_name_i.jpg: one of the fitted view, then two rounds of three
        /// X turns and two Y turns of 90 degrees. i is advanced per image, so a shared counter
        /// keeps names unique.
        /// </summary>
        public void rotate_to_view_part_and_snap_pics(ref SldWorks swApp, string image_name, ref int i)
        {
            if (!EnableDfmImages) return;
            var activeModel = swApp.IGetFirstDocument2();
            // This throws only when pictures are enabled and no document is open.
            if (activeModel == null) throw new ArgumentNullException("We're not finding a part in this document, so we can't rotate the part for images.");

            set_graphics_updating(false);
            zoom_to_part(swApp);
            set_graphics_updating(true);
            take_issue_image(swApp, image_name + "_" + i.ToString() + ".jpg");
            i++;
            // Each round ends with two Y turns, so the second round's X turns look from different
            // sides than the first round's.
            for (int x = 0; x < 2; ++x)
            {
                set_graphics_updating(false);
                activeModel.ViewRotXPlusNinety();
                zoom_to_part(swApp);
                set_graphics_updating(true);
                take_issue_image(swApp, image_name + "_" + i.ToString() + ".jpg");
                i++;

                set_graphics_updating(false);
                activeModel.ViewRotXPlusNinety();
                zoom_to_part(swApp);
                set_graphics_updating(true);
                take_issue_image(swApp, image_name + "_" + i.ToString() + ".jpg");
                i++;

                set_graphics_updating(false);
                activeModel.ViewRotXPlusNinety();
                zoom_to_part(swApp);
                set_graphics_updating(true);
                take_issue_image(swApp, image_name + "_" + i.ToString() + ".jpg");
                i++;

                set_graphics_updating(false);
                activeModel.ViewRotYPlusNinety();
                zoom_to_part(swApp);
                set_graphics_updating(true);
                take_issue_image(swApp, image_name + "_" + i.ToString() + ".jpg");
                i++;

                set_graphics_updating(false);
                activeModel.ViewRotYPlusNinety();
                zoom_to_part(swApp);
                set_graphics_updating(true);
                take_issue_image(swApp, image_name + "_" + i.ToString() + ".jpg");
                i++;
            }
        }

        /// <summary>
        /// Same pattern as the whole-part version with one round, so 6 images. Each view zooms to
        /// the current selection instead of fitting the whole part.
        /// </summary>
        public void rotate_to_view_feat_and_snap_pics(ref SldWorks swApp, IFeature feat, string image_name, ref int i)
        {
            if (!EnableDfmImages) return;
            var activeModel = swApp.IGetFirstDocument2();

            set_graphics_updating(false);
            zoom_to_selection(swApp, feat);
            set_graphics_updating(true);
            take_issue_image(swApp, image_name + "_" + i.ToString() + ".jpg");
            i++;
            for (int x = 0; x < 1; ++x)
            {
                set_graphics_updating(false);
                activeModel.ViewRotXPlusNinety();
                zoom_to_selection(swApp, feat);
                set_graphics_updating(true);
                take_issue_image(swApp, image_name + "_" + i.ToString() + ".jpg");
                i++;

                set_graphics_updating(false);
                activeModel.ViewRotXPlusNinety();
                zoom_to_selection(swApp, feat);
                set_graphics_updating(true);
                take_issue_image(swApp, image_name + "_" + i.ToString() + ".jpg");
                i++;

                set_graphics_updating(false);
                activeModel.ViewRotXPlusNinety();
                zoom_to_selection(swApp, feat);
                set_graphics_updating(true);
                take_issue_image(swApp, image_name + "_" + i.ToString() + ".jpg");
                i++;

                set_graphics_updating(false);
                activeModel.ViewRotYPlusNinety();
                zoom_to_selection(swApp, feat);
                set_graphics_updating(true);
                take_issue_image(swApp, image_name + "_" + i.ToString() + ".jpg");
                i++;

                set_graphics_updating(false);
                activeModel.ViewRotYPlusNinety();
                zoom_to_selection(swApp, feat);
                set_graphics_updating(true);
                take_issue_image(swApp, image_name + "_" + i.ToString() + ".jpg");
                i++;
            }
        }


        /// <summary>
        /// Colors every too-small hole's faces, then takes one image set if any were found. It
        /// always ends by resetting faces to neutral.
        /// </summary>
        public void TakeMinimumDiameterHolePictures(ref SldWorks swApp)
        {
            if (!EnableDfmImages) return;
            bool itemFound = false;

            ((IModelDoc2)this.SwApp.IActiveDoc2).ClearSelection2(true);

            var allFeats = Utils.GetAllFeatures(this.SwModelDoc, cutListItemsOnly: true);
            int i = 0;

            foreach (var item in m_too_small_holes)
            {
                this.color_issue_faces(ref swApp, item.GetFaces(), PartIssueHelper.part_issues.min_hole_diameter);
                itemFound = true;
            }
            if (itemFound)
            {
                (swApp.IActiveDoc2 as IModelDoc2).GraphicsRedraw2();
                // The counter is local, so these images always start at _0.
                rotate_to_view_part_and_snap_pics(ref swApp, "minholediameter", ref i);
                i++;
            }
            this.set_all_part_faces_to_translucent_gray(ref swApp);
        }


        /// <summary>
        /// The picture methods below for lofted bends, form tools, swept flanges, toroidal bends
        /// and gussets all follow one pattern: find features by type name, color their faces, and
        /// take one image set if any matched.
        /// </summary>
        public void TakeLoftedBendsPictures(ref SldWorks swApp)
        {
            if (!EnableDfmImages) return;
            bool itemFound = false;
            ((IModelDoc2)this.SwApp.IActiveDoc2).ClearSelection2(true);
            var allFeats = Utils.GetAllFeatures(this.SwModelDoc, cutListItemsOnly: true);
            int i = 0;
            foreach (var item in allFeats)
            {
                if (item.GetTypeName2().ToLower() == "loftedbend")
                {

                    this.color_issue_faces(ref swApp, item.GetFaces(), PartIssueHelper.part_issues.lofted_bends);
                    itemFound = true;
                }
            }
            if (itemFound)
            {
                (swApp.IActiveDoc2 as IModelDoc2).GraphicsRedraw2();
                rotate_to_view_part_and_snap_pics(ref swApp, "loftedbends", ref i);
                i++;
            }
            this.set_all_part_faces_to_translucent_gray(ref swApp);
        }

        public void TakeFormToolingPictures(ref SldWorks swApp)
        {
            if (!EnableDfmImages) return;
            bool itemFound = false;
            ((IModelDoc2)this.SwApp.IActiveDoc2).ClearSelection2(true);
            var allFeats = Utils.GetAllFeatures(this.SwModelDoc, cutListItemsOnly: true);
            int i = 0;
            foreach (var item in allFeats)
            {
                if (item.GetTypeName2().ToLower().Contains("formtoolcreator"))
                {

                    this.color_issue_faces(ref swApp, item.GetFaces(), PartIssueHelper.part_issues.form_tooling);
                    itemFound = true;
                }
            }
            if (itemFound)
            {
                (swApp.IActiveDoc2 as IModelDoc2).GraphicsRedraw2();
                rotate_to_view_part_and_snap_pics(ref swApp, "formtooling", ref i);
                i++;
            }
            this.set_all_part_faces_to_translucent_gray(ref swApp);
        }

        public void TakeSweptFlangePictures(ref SldWorks swApp)
        {
            if (!EnableDfmImages) return;
            bool itemFound = false;
            ((IModelDoc2)this.SwApp.IActiveDoc2).ClearSelection2(true);
            var allFeats = Utils.GetAllFeatures(this.SwModelDoc, cutListItemsOnly: true);
            int i = 0;
            foreach (var item in allFeats)
            {
                if (item.GetTypeName2().ToLower() == "sweptflange")
                {

                    this.color_issue_faces(ref swApp, item.GetFaces(), PartIssueHelper.part_issues.swept_flange);
                    itemFound = true;
                }
            }
            if (itemFound)
            {
                (swApp.IActiveDoc2 as IModelDoc2).GraphicsRedraw2();
                rotate_to_view_part_and_snap_pics(ref swApp, "sweptflange", ref i);
                i++;
            }
            this.set_all_part_faces_to_translucent_gray(ref swApp);
        }

        /// <summary>
        /// The faces were already colored by the caller; they are colored again here after
        /// selection is cleared, and no images are taken for an empty array.
        /// </summary>
        public void TakeOpenHemsPictures(ref SldWorks swApp, Face2[] open_hem_faces, ref int i)
        {
            if (!EnableDfmImages) return;
            Utils.GetAllFacesOnPart(this.SwApp.IActiveDoc2);
            ((IModelDoc2)this.SwApp.IActiveDoc2).ClearSelection2(true);
            this.color_issue_faces(ref swApp, open_hem_faces, PartIssueHelper.part_issues.open_hems_and_bend);
            if (open_hem_faces.Length > 0)
            {
                (swApp.IActiveDoc2 as IModelDoc2).GraphicsRedraw2();
                rotate_to_view_part_and_snap_pics(ref swApp, "openhems", ref i);
                i++;
            }
            this.set_all_part_faces_to_translucent_gray(ref swApp);
        }

        /// <summary>
        /// No faces are colored here: the bad jogs were colored by validatePartInfo before this
        /// call, and i is the counter from there.
        /// </summary>
        public void TakeJogOffsetPictures(ref SldWorks swApp, ref int i)
        {
            if (!EnableDfmImages) return;
            ((IModelDoc2)this.SwApp.IActiveDoc2).ClearSelection2(true);
            (swApp.IActiveDoc2 as IModelDoc2).GraphicsRedraw2();
            rotate_to_view_part_and_snap_pics(ref swApp, "jogoffset", ref i);
            i++;
            this.set_all_part_faces_to_translucent_gray(ref swApp);
        }

        /// <summary>
        /// Walks the feature tree from the first feature and colors each body's faces with its own
        /// color, then takes one image set with no found-check.
        /// </summary>
        public void TakeMultiBodyPictures(ref SldWorks swApp)
        {
            if (!EnableDfmImages) return;
            var list_of_bodies = new List<Int32>();

            Feature this_feat = this.SwModelDoc.IFirstFeature();
            while (this_feat != null)
            {
                if (this_feat.IGetBody() != null)
                {
                    // Bodies are told apart by the hash code of their body object, and each new
                    // hash is added in the order first seen.
                    if (!list_of_bodies.Contains(this_feat.IGetBody2().GetHashCode()))
                        list_of_bodies.Add(this_feat.IGetBody2().GetHashCode());


                    // The body's index wraps round the issue colors. For example, the third body
                    // found has index 2 and gets the color at value 2, unless num_issues is 2 or
                    // less.
                    var image_color = (PartIssueHelper.part_issues)(list_of_bodies.FindIndex(x => x == this_feat.IGetBody2().GetHashCode()) % (int)PartIssueHelper.part_issues.num_issues); //<----- to cycle through all colors deterministically.
                    this.color_issue_faces(ref swApp, this_feat.GetFaces(), image_color);
                }
                this_feat = this_feat.IGetNextFeature();

            }
            // Unlike the other picture methods, the image set is taken here even if no feature has
            // a body.
            int i = 0;
            rotate_to_view_part_and_snap_pics(ref swApp, "multiplebodies", ref i);
            this.set_all_part_faces_to_translucent_gray(ref swApp);
        }
        public void TakeCircularBendsPictures(ref SldWorks swApp)
        {
            if (!EnableDfmImages) return;
            bool itemFound = false;
            Utils.GetAllFacesOnPart(this.SwApp.IActiveDoc2);
            ((IModelDoc2)this.SwApp.IActiveDoc2).ClearSelection2(true);
            var allFeats = Utils.GetAllFeatures(this.SwModelDoc, cutListItemsOnly: true);
            int i = 0;
            foreach (var item in allFeats)
            {
                if (item.GetTypeName2().ToLower() == "toroidalbend")
                {

                    this.color_issue_faces(ref swApp, item.GetFaces(), PartIssueHelper.part_issues.circular_bends);
                    itemFound = true;
                }
            }
            if (itemFound)
            {
                (swApp.IActiveDoc2 as IModelDoc2).GraphicsRedraw2();
                rotate_to_view_part_and_snap_pics(ref swApp, "circularbends", ref i);
                i++;
            }

            this.set_all_part_faces_to_translucent_gray(ref swApp);
        }

        public void TakeGussetPictures(ref SldWorks swApp)
        {
            if (!EnableDfmImages) return;
            bool itemFound = false;
            Utils.GetAllFacesOnPart(this.SwApp.IActiveDoc2);
            ((IModelDoc2)this.SwApp.IActiveDoc2).ClearSelection2(true);
            var allFeats = Utils.GetAllFeatures(this.SwModelDoc, cutListItemsOnly: true);
            int i = 0;
            foreach (var item in allFeats)
            {
                if (item.GetTypeName2().ToLower().Contains("gusset"))
                {

                    this.color_issue_faces(ref swApp, item.GetFaces(), PartIssueHelper.part_issues.gussets);
                    itemFound = true;
                }
            }
            if (itemFound)
            {
                (swApp.IActiveDoc2 as IModelDoc2).GraphicsRedraw2();
                rotate_to_view_part_and_snap_pics(ref swApp, "gussets", ref i);
                i++;
            }

            this.set_all_part_faces_to_translucent_gray(ref swApp);
        }

        /// <summary>
        /// Uses the two Z-extreme points recorded for the failing pocket and colors every face
        /// whose surface evaluation at either point returns a value. One image set is taken if any
        /// face matched.
        /// </summary>
        public void TakeNonUniformThicknessPictures(ref SldWorks swApp, double[,] uneven_locations)
        {
            if (!EnableDfmImages) return;
            bool itemFound = false;
            var all_faces = Utils.GetAllFacesOnPart(this.SwApp.IActiveDoc2);
            ((IModelDoc2)this.SwApp.IActiveDoc2).ClearSelection2(true);
            var allFeats = Utils.GetAllFeatures(this.SwModelDoc, cutListItemsOnly: true);

            // These coordinates come from the flattened, rotated copy of the body, as recorded by
            // checkThicknessUniform.
            var top_Sketch_points = new Point3D(uneven_locations[0, 0], uneven_locations[0, 1], uneven_locations[0, 2]);
            var bot_sketch_points = new Point3D(uneven_locations[1, 0], uneven_locations[1, 1], uneven_locations[1, 2]);
            List<Feature> thicknessIssueFeatures = new List<Feature>();
            foreach (var faceOnPart in all_faces)
            {
                var surfUnderTop = faceOnPart.IGetSurface().EvaluateAtPoint(top_Sketch_points.X, top_Sketch_points.Y, top_Sketch_points.Z) as double[];
                var surfUnderBot = faceOnPart.IGetSurface().EvaluateAtPoint(bot_sketch_points.X, bot_sketch_points.Y, bot_sketch_points.Z) as double[];
                if (surfUnderTop != null || surfUnderBot != null)
                {
                    if (!thicknessIssueFeatures.Contains(faceOnPart.IGetFeature()))
                        thicknessIssueFeatures.Add(faceOnPart.IGetFeature());

                    itemFound = true;
                    this.color_issue_face(ref swApp, faceOnPart, PartIssueHelper.part_issues.thickness_uniform);
                }
            }
            if (itemFound)
            {
                (swApp.IActiveDoc2 as IModelDoc2).GraphicsRedraw2();
                int i = 0;
                rotate_to_view_part_and_snap_pics(ref swApp, "nonuniform_thickness", ref i);
                i++;
            }
            this.set_all_part_faces_to_translucent_gray(ref swApp);
        }

        /// <summary>
        /// For each bend marked by HolesNearBendHelper, colors the bend's faces and every hole-wall
        /// face whose box overlaps one of the bend's hole bodies.
        /// </summary>
        public void TakeHoleBendPictures(ref SldWorks swApp)
        {
            if (!EnableDfmImages) return;
            bool itemFound = false;
            var all_faces = Utils.GetAllFacesOnPart(this.SwApp.IActiveDoc2);
            ((IModelDoc2)this.SwApp.IActiveDoc2).ClearSelection2(true);

            foreach (var bend in this.mBends)
            {
                if (!bend.IntersectsHole) continue;
                this.color_issue_faces(ref swApp, bend.Feat.GetFaces(), PartIssueHelper.part_issues.holes_near_bends);
                foreach (var hole_index in bend.HoleIntersectIndices)
                {
                    // HoleIntersectIndices are positions in mCutBodies, so they are valid only
                    // while mCutBodies gives the same pieces in the same order as when the helper
                    // ran.
                    var hole_body = this.mCutBodies.ElementAt(hole_index);

                    foreach (var face in all_faces)
                    {
                        if (face != null)
                        {
                            // The face must be an inner (hole wall) face and overlap the hole
                            // body's box on all axes, which limits coloring to the walls of that
                            // hole.
                            if (is_face_inner_face(face) && things_have_overlapping_bounds(face, hole_body))
                            {
                                this.color_issue_face(ref swApp, face, PartIssueHelper.part_issues.holes_near_bends);
                                itemFound = true;
                            }
                        }
                    }
                }
            }

            if (itemFound)
            {
                (swApp.IActiveDoc2 as IModelDoc2).GraphicsRedraw2();
                int i = 0;
                rotate_to_view_part_and_snap_pics(ref swApp, "holesnearbends", ref i);
                i++;
            }

            this.set_all_part_faces_to_translucent_gray(ref swApp);
        }

        /// <summary>
        /// Each image is captured through the clipboard, so this replaces whatever the clipboard
        /// held. The WinForms Clipboard needs an STA thread.
        /// </summary>
        public void take_issue_image(SldWorks swApp, string image_name)
        {
            if (!EnableDfmImages) return;
            string folderPath = IxremexPartInfo.DfmImageRootPath;
            EnsureTheFolderExists(folderPath);

            // Images for one quote item are grouped in a subfolder; with no RfqItemId they go
            // straight into the root folder.
            if (!string.IsNullOrWhiteSpace(RfqItemId))
            {
                folderPath = Path.Combine(folderPath, RfqItemId);
                EnsureTheFolderExists(folderPath);
            }
            // An empty argument string is passed with the command id; the clipboard is read right
            // after.
            swApp.RunCommand(CopyImageToClipboardCommand, "");
            var image = System.Windows.Forms.Clipboard.GetImage() as System.Drawing.Bitmap;
            if (image != null)
            {
                // The bitmap is disposed after saving. When the clipboard holds no image, only a
                // message with the intended path is logged.
                image.MakeTransparent();
                image.Save(Path.Combine(folderPath, image_name), System.Drawing.Imaging.ImageFormat.Jpeg);
                image.Dispose();
            }
            else
            {
                LogWithInfo($"Could not obtain bitmap for {image_name}, intended path: {folderPath}");
            }
        }

        public override void ValidateMaterial(MaterialWCF selectedMaterial)
        {
            this.ValidateIPartInfoMaterial(selectedMaterial);
        }

        /// <summary>
        /// Restores the Component reference inside an assembly by its stored name. If that fails,
        /// it retries with the part after the last backslash, for example "Sub-1\Bracket-2" becomes
        /// "Bracket-2". Nothing happens for non-assembly documents.
        /// </summary>
        public override void RefreshSwReference(IModelDoc2 doc)
        {
            if (doc is IAssemblyDoc)
            {
                var assemblyDoc = doc as IAssemblyDoc;

                if (mComponentName != null)
                {
                    Component = assemblyDoc.GetComponentByName(mComponentName);
                    if (Component == null)
                    {
                        Component = assemblyDoc.GetComponentByName(mComponentName.Substring(mComponentName.LastIndexOf('\\') + 1));
                    }

                    // The base refresh runs even when both lookups failed and Component is null.
                    base.RefreshSwReference(doc);
                }
                else
                    swDocInfo.LogInformationHandler("Trying to restore reference to swPartDoc that was not part of the assembly");
            }

        }
    }
}
