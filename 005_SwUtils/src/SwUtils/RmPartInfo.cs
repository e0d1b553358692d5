/*
 * Builds a machining-quote profile of a SolidWorks part from its geometry. The constructor
 * activates the component's model when one is given, finds inside corners, hands the feature list
 * to ParseSilkScreen and then calls CreateQuoteParameters. CreateQuoteParameters takes formed and
 * stock sizes from a bounding-box helper and has CountFaces bin every face by area and surface
 * type. Ray-tracing helpers then share one tessellation and RayTraceCache to derive machining
 * directions, volumes and toolpath proximity figures, after which angled faces and holes are
 * counted. The dot number is computed from those results, so it must follow CreateQuoteParameters.
 * Errors collect in mValidationErrors and surface through ParseErrors, and any failure is logged
 * and rethrown as a processing exception.
 */
using RayTracingUtils;
using Shared.WcfTypes.Materials;
using Shared.WcfTypes.Pricing;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SwUtils.RG;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using Interop;
using Interop.Interfaces;
using Utils;
using Interop.DocumentValidation;
using Feature = SolidWorks.Interop.sldworks.Feature;
using Point = SolidWorks.Interop.sldworks.Point;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace SwUtils
{
    /// <summary>
    /// Part file information (part options, features, etc.)
    /// </summary>
    public class RmPartInfo : GeneralSwPartInfo, IRmPartInfo
    {
        #region Members

        /// <summary>
        /// Area of a square 0.032 inch on a side, in square meters; this is the same quantity as
        /// SMALL_FACE_MARGIN computed in a different order. In CountFaces, faces below it still go
        /// into the size bins but are left out of TotalFeatureArea and of the name-pattern counts.
        /// </summary>
        private static readonly double MINIMAL_FACE_AREA = Math.Pow(MathUtils.InchToMeters * 0.032, 2);
        /// <summary>
        /// Square-meter thresholds (0.00005 m² is 0.5 cm²; 0.0001 m² is 1 cm², about 0.155 in²). A
        /// face must exceed the matching value before it counts as imported/solid, extrude or
        /// chamfer in CountFaces; the other pattern counts have no area threshold.
        /// </summary>
        private const double MINIMAL_SOLID_AREA = 0.00005;
        private const double MINIMAL_EXTRUDE_AREA = 0.0001;
        private const double MINIMAL_CHAMFER_AREA = 0.0001;

        /// <summary>
        /// Message lists that PrintInfo writes to the information log, one line per entry.
        /// </summary>
        private List<string> mAmpMessages = new List<string>();


        private List<string> mFeaturesMessageList = new List<string>();
        private List<string> mNoQuoteMsg = new List<string>();


        /// <summary>
        /// Lower-case substrings matched against the lower-cased name of a face's owning feature in
        /// CountFaces. They are tested in the order of that if/else chain and only the first match
        /// counts. For example, a feature named "CBORE Hole1" matches "hole" before "cbore" and
        /// raises the hole count, and "Fillet-Chamfer1" counts only as a fillet.
        /// </summary>
        private const string FILLET_PATTERN = "fillet";
        private const string CHAMFER_PATTERN = "chamfer";
        private const string SURFACE_PATTERN = "surface";
        private const string TAPPED_PATTERN = "tapped";
        private const string HOLE_PATTERN = "hole";
        private const string EXTRUDE_PATTERN = "extrude";
        private const string IMPORTED_PATTERN = "imported";
        private const string SOLID_PATTERN = "solid";
        private const string CBORE_PATTERN = "cbore";
        private const double MIN_PART_SIZE_X = 0.5;
        private const double MIN_PART_SIZE_Y = 0.5;
        private const double MIN_PART_SIZE_Z = 0.5;
        private const double MAX_PART_SIZE_X = 38;
        private const double MAX_PART_SIZE_Y = 24;
        private const double MAX_PART_SIZE_Z = 20;
        /// <summary>
        /// Limits on the ratio mPartVolume / mMaterialVolume in
        /// CalculateAdjustedDotNumberOnCreation: below 0.25 gives one dot, and strictly between
        /// 0.25 and 0.5 gives two.
        /// </summary>
        private const double ONE_DOT_MAX_PERCENT_CUTOUT = 0.25;
        private const double TWO_DOT_MAX_PERCENT_CUTOUT = 0.5;
        private const string PROCESS_COMPLEX_PARTS = "IQ_ProcessCOmplexParts";
        /// <summary>
        /// Filled in the constructor by InsideCornerHelper.CheckInsideCorners on the document
        /// passed in, before any measurement runs.
        /// </summary>
        public IEnumerable<IEntity> mInsideCorners = Enumerable.Empty<IEntity>();

        /// <summary>
        /// Keyed by direction vector. The same dictionary instance is handed to both
        /// MachineDirectionsHelper and MachineVolumeHelper, so whatever entries they store stay on
        /// this object after construction.
        /// </summary>
        public Dictionary<Vector3D, ParallelRayTriIntersector> RayTraceCache =
            new Dictionary<Vector3D, ParallelRayTriIntersector>();

        //Size information
        private Size3D mFormedSize = new Size3D();

        /// <summary>
        /// Filled through the out parameter of RGHole.AnalyzeHoles in ParseCustomHoles; PrintInfo
        /// logs diameter, depth and ratio for each entry.
        /// </summary>
        private List<SwUtils.RG.RGHoleInfo> mHoleInfo = new List<SwUtils.RG.RGHoleInfo>(); //private variables
        /// <summary>
        /// Counts of faces at or above MINIMAL_FACE_AREA whose feature name contains the matching
        /// pattern. mHoleCount is an exception: ParseCustomHoles runs after CountFaces and
        /// overwrites it with the RGHole.AnalyzeHoles result.
        /// </summary>
        private int mImportedCount = 0;
        private int mFilletCount = 0;
        private int mChamferCount = 0;
        private int mSurfaceCount = 0;
        private int mTappedCount = 0;
        private int mHoleCount = 0;
        private int mExtrudeCount = 0;
        private int mCboreCount = 0;

        //Machining directions
        private int mMachiningDirections = 1;
        /// <summary>
        /// Null until CreateQuoteParameters finds at least one body; CountAngledFaces depends on it
        /// and is called only inside that branch.
        /// </summary>
        private Vector3D[] mMachiningDirectionVectors;

        //File geometry information
        private double mTotalFeatureArea;
        /// <summary>
        /// Volume-based figures filled only when the active document yields bodies; otherwise they
        /// stay 0.
        /// </summary>
        private double mCutOutVolume;
        private double mMaterialVolume;
        private double mPartVolume;

        /// <summary>
        /// Face-size bins set by CountFaces: small is below SMALL_FACE_MARGIN, medium is below
        /// MEDIUM_FACE_MARGIN (one square inch), and large is everything else.
        /// </summary>
        private int mNumberOfFacesSmall = 0;
        private int mNumberOfFacesMedium = 0;
        private int mNumberOfFacesLarge = 0;
      
        
        /// <summary>
        /// Set on creation from CalculateAdjustedDotNumberOnCreation and writable afterwards
        /// through DotNumber; the hole-depth value starts at 1.
        /// </summary>
        private int mDotNumber = 0;
        private int mHoleDepthDotValue = 1;
        private int mAdminDotNumber = 0;

        //Admin numbers used for special features
        private double mQtyOneRunTime;
        private double mQtyOneMaterialPrice;
        private double mAdminRunTimes;
        private double mAdminMaterialPrice;
        private double mLatheRunTime;
      
        /// <summary>
        /// Stock dimensions taken from the sorted thickened box in model units (meters), the same
        /// units as the MAX_PART_SIZE_RAMP_* limits they are compared with.
        /// </summary>
        private double mMaterialLength;
        private double mMaterialWidth;
        private double mMaterialHeight;
        private bool mHasTolerance;
        private bool mSimultaneousMachining = false;
        private bool mDraftedWalls = false;
        private bool mDovetail = false;
        private bool mSurfacing = false;
        private bool mThreadMilling = false;
        /// <summary>
        /// Copied from MachineDirectionsHelper.HasInaccessibleFaces in CreateQuoteParameters.
        /// </summary>
        private bool mHasInaccessibleFaces = false;
        private int mSideCutTypes;
        private int mSideCutCount;

        /// <summary>
        /// Set by CountFaces when the total area of cylindrical faces is strictly greater than the
        /// total area of all other faces.
        /// </summary>
        private bool mHasLathe = false;
        /// <summary>
        /// Copied from ToolPathHelper after GetCloseDistancePoints; they stay 0 when no bodies are
        /// found.
        /// </summary>
        private double mDirtyBitVolume;
        private double mCloseByVolumeSimple;
        private double mFarAwayVolumeSimple;
        private double mCloseByVolumePercentage;
        private double mFarAwayVolumePercentage;
        private double mCloseByVolumeDistance;
        private double mFarAwayVolumeDistance;

        /// <summary>
        /// Triangles of every solid body of the active document. They are materialized once with
        /// ToArray, so both helpers get the same set without the bodies being tessellated again.
        /// </summary>
        private IEnumerable<Triangle> Tessellation;
        /// <summary>
        /// Null until ParseCustomHoles assigns the merged list; Holes falls back to base.Holes
        /// while it is null.
        /// </summary>
        private IEnumerable<IHole> mHoles;

        /// <summary>
        /// Built on the first body of the active document; it stays null if that document has no
        /// solid bodies.
        /// </summary>
        public ToolpathHelper ToolPathHelper;

        /// <summary>
        /// Collects errors across validation and the constructor's catch blocks; validatePartInfo
        /// and the catch blocks expose it through ParseErrors.
        /// </summary>
        private List<ValidationError> mValidationErrors = new List<ValidationError>();

        #endregion Members

        #region Properties

        /// <summary>
        /// Tests the material dimensions but prints FormedSize converted to inches and rounded to
        /// three places. For example, a formed size of (0.0254, 0.0127, 0.00635) m gives x 1" y
        /// 0.5" z 0.25".
        /// </summary>
        private string PartSizeAsString
        {
            get
            {
                string text = "";
                if (MaterialWidth > 0 && MaterialHeight > 0 && MaterialLength > 0)
                {
                    text =
                        string.Format("x {0}\" y {1}\" z {2}\"",
                                      Math.Round(
                                          FormedSize.X * MathUtils.MetersToInch, 3),
                                      Math.Round(
                                          FormedSize.Y * MathUtils.MetersToInch, 3),
                                      Math.Round(
                                          FormedSize.Z *
                                          MathUtils.MetersToInch, 3));
                }
                else
                {
                    text = "Not Set yet";
                }
                return text;
            }
        }

        public override DocumentType DocumentType
        {
            get { return DocumentType.RapidMachining; }
        }

        /// <summary>
        /// Assigned in validatePartInfo, or in the constructor's catch blocks just before the
        /// wrapped exception is thrown.
        /// </summary>
        public override IEnumerable<ValidationError> ParseErrors { get; set; }
        /// <summary>
        /// Reset to zero and incremented once per face of every solid body in CountFaces.
        /// </summary>
        private int TotalNumberOfFaces { get; set; }

        public override Size3D FormedSize
        {
            get { return mFormedSize; }
        }

        /// <summary>
        /// Returns the merged list built by ParseCustomHoles once that has run, otherwise the base
        /// class's holes.
        /// </summary>
        public override IEnumerable<IHole> Holes
        {
            get
            {
                return mHoles ?? base.Holes;
            }
        }

        /// <summary>
        /// Incremented by CountAngledFaces for faces not aligned with any machining direction;
        /// nothing here resets them.
        /// </summary>
        public int AngledSmall { get; private set; }

        public int AngledMedium { get; private set; }

        public int AngledLarge { get; private set; }

        /// <summary>
        /// Per-surface-type size bins filled by CountFaces, using the same thresholds as the
        /// NumberOfFaces* counters. Unlike those counters they are only ever incremented and are
        /// not cleared at the start of CountFaces. Surface types outside the switch are not binned.
        /// </summary>
        public int BlendSmall { get; private set; }

        public int BlendMedium { get; private set; }

        public int BlendLarge { get; private set; }

        public int BSurfSmall { get; private set; }

        public int BSurfMedium { get; private set; }

        public int BSurfLarge { get; private set; }

        public int ConeSmall { get; private set; }

        public int ConeMedium { get; private set; }

        public int ConeLarge { get; private set; }

        public int CylinderSmall { get; private set; }

        public int CylinderMedium { get; private set; }

        public int CylinderLarge { get; private set; }

        public int ExtrusionSmall { get; private set; }

        public int ExtrusionMedium { get; private set; }

        public int ExtrusionLarge { get; private set; }

        public int OffsetSmall { get; private set; }

        public int OffsetMedium { get; private set; }

        public int OffsetLarge { get; private set; }

        public int PlaneSmall { get; private set; }

        public int PlaneMedium { get; private set; }

        public int PlaneLarge { get; private set; }

        public int SphereSmall { get; private set; }

        public int SphereMedium { get; private set; }

        public int SphereLarge { get; private set; }

        public int RevolveSmall { get; private set; }

        public int RevolveMedium { get; private set; }

        public int RevolveLarge { get; private set; }

        public int TorusSmall { get; private set; }

        public int TorusMedium { get; private set; }

        public int TorusLarge { get; private set; }

        public int ImportedCount
        {
            get { return mImportedCount; }
        }

        public int FilletCount
        {
            get { return mFilletCount; }
        }

        public int ChamferCount
        {
            get { return mChamferCount; }
        }

        public int SurfaceCount
        {
            get { return mSurfaceCount; }
        }

        public int TappedCount
        {
            get { return mTappedCount; }
        }

        public int HoleCount
        {
            get { return mHoleCount; }
        }

        public int ExtrudeCount
        {
            get { return mExtrudeCount; }
        }

        public int CboreCount
        {
            get { return mCboreCount; }
        }

        public int NumberOfFacesSmall
        {
            get { return mNumberOfFacesSmall; }
        }

        public int NumberOfFacesMedium
        {
            get { return mNumberOfFacesMedium; }
        }

        public int NumberOfFacesLarge
        {
            get { return mNumberOfFacesLarge; }
        }
      

        /// <summary>
        /// Starts as the value computed on creation; callers may overwrite it.
        /// </summary>
        public int DotNumber
        {
            get { return mDotNumber; }
            set { mDotNumber = value; }
        }


        

        public int AdminDotNumber
        {
            get { return mAdminDotNumber; }
            set { mAdminDotNumber = value; }
        }

        public double AdminQtyOneMaterialPrice
        {
            get { return mAdminMaterialPrice; }
            set { mAdminMaterialPrice = value; }
        }

        public double AdminQtyOneRunTime
        {
            get { return mAdminRunTimes; }
            set { mAdminRunTimes = value; }
        }

        public double QtyOneMaterialPrice
        {
            get { return mQtyOneMaterialPrice; }
            set { mQtyOneMaterialPrice = value; }
        }

        public double QtyOneRunTime
        {
            get { return mQtyOneRunTime; }
            set { mQtyOneRunTime = value; }
        }

        public double LatheRunTime
        {
            get { return mLatheRunTime; }
            set { mLatheRunTime = value; }
        }

        public int HoleDepthDotValue
        {
            get { return mHoleDepthDotValue; }
            set { mHoleDepthDotValue = value; }
        }

        /// <summary>
        /// Sum of the areas of faces whose area is at least MINIMAL_FACE_AREA.
        /// </summary>
        public double TotalFeatureArea
        {
            get { return mTotalFeatureArea; }
        }

        /// <summary>
        /// Defaults to 1 and becomes the number of vectors from MachineDirectionsHelper.AnalyzePart
        /// when the part has bodies.
        /// </summary>
        public int MachiningDirections
        {
            get { return mMachiningDirections; }
        }

        /// <summary>
        /// Sum of the precise and rough cut volumes reported by MachineVolumeHelper.
        /// </summary>
        public double CutOutVolume
        {
            get { return mCutOutVolume; }
        }

        public double MaterialVolume
        {
            get { return mMaterialVolume; }
        }

        public double PartVolume
        {
            get { return mPartVolume; }
        }

        public double MaterialLength
        {
            get { return mMaterialLength; }
        }

        public double MaterialWidth
        {
            get { return mMaterialWidth; }
        }

        public double MaterialHeight
        {
            get { return mMaterialHeight; }
        }

        public bool HasTolerance
        {
            get { return mHasTolerance; }
        }

        public bool SimultaneousMachining
        {
            get { return mSimultaneousMachining; }
        }

        public bool DraftedWalls
        {
            get { return mDraftedWalls; }
        }

        public bool Dovetail
        {
            get { return mDovetail; }
        }

        public bool Surfacing
        {
            get { return mSurfacing; }
        }

        public bool ThreadMilling
        {
            get { return mThreadMilling; }
        }

        /// <summary>
        /// Normal of the largest planar face that has inner loops; when no such face exists,
        /// CreateQuoteParameters uses the bounding box's ZAxis instead.
        /// </summary>
        public Vector3D TopCutDirection { get; private set; }

        public int SideCutTypes { get { return mSideCutTypes; } }

        public int SideCutCount { get { return mSideCutCount; } }

        public bool HasLathe
        {
            get { return mHasLathe; }
        }

        public double DirtyBitVolume
        {
            get
            {
                return mDirtyBitVolume;
            }
        }

        public double CloseByVolumeSimple
        {
            get { return mCloseByVolumeSimple; }
        }

        public double FarAwayVolumeSimple
        {
            get { return mFarAwayVolumeSimple; }
        }

        public double CloseByVolumePercentage
        {
            get { return mCloseByVolumePercentage; }
        }

        public double FarAwayVolumePercentage
        {
            get { return mFarAwayVolumePercentage; }
        }

        public double CloseByVolumeDistance
        {
            get { return mCloseByVolumeDistance; }
        }

        public double FarAwayVolumeDistance
        {
            get { return mFarAwayVolumeDistance; }
        }
        #endregion Properties

        /// <summary>
        /// Machined part file information
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="swApp"></param>
        public RmPartInfo(IModelDoc2 doc, SldWorks swApp, MaterialWCF selectedMaterial, IComponent2 comp)
            : base(swApp, doc, comp)
        {
        

            // doc2 is non-null only when a component's document was activated; the finally block
            // uses this and dontcloseVisibleDoc to restore the session.
            IModelDoc2 doc2 = null;
            bool dontcloseVisibleDoc = false;
            try
            {
                // The visibility is recorded before activation so that a document the user already
                // had open is not closed afterwards. Activation matters because
                // CreateQuoteParameters reads its bodies from SwApp.IActiveDoc2.
                if (comp != null)
                {
                    dontcloseVisibleDoc = ((IModelDoc2)comp.GetModelDoc2()).Visible;
                    doc2 = Utils.ActivateDoc(swApp, comp.IGetModelDoc(), true);
                }

                var helper = new InsideCornerHelper(doc);
                mInsideCorners = helper.CheckInsideCorners();
                var aFeatures = doc.GetAllFeatures(true);
                ParseSilkScreen(aFeatures);
                // Must precede the dot-number calculation, which reads the dimensions, volumes and
                // direction count this call fills.
                CreateQuoteParameters();

                mDotNumber = CalculateAdjustedDotNumberOnCreation(selectedMaterial);
                // A null selectedMaterial would already fail inside the dot calculation; that
                // failure is handled by the general catch below.
                validatePartInfo(swApp, selectedMaterial);
            }
            catch (PartTooComplexException ex)
            {
                // The error list is published through ParseErrors before throwing, so the
                // PartTooComplex reason is on the object even though callers receive a
                // ProcessingException instead of the original exception type.
                LogWithInfo(ex);
                mValidationErrors.Add(new ValidationError(ValidationErrorType.PartTooComplex));
                ParseErrors = mValidationErrors.AsEnumerable();
                throw BuildException(ex.Message);
            }
            catch (Exception ex)
            {
                LogWithInfo(ex);
                mValidationErrors.Add(new ValidationError(ValidationErrorType.Unknown));
                ParseErrors = mValidationErrors.AsEnumerable();
                throw BuildException(ex.Message);
            }
            finally
            {
                // Runs only when a component document was activated. The active document is closed
                // unless it was visible beforehand, and doc2 is then activated again.
                if (doc2 != null)
                {
                    if (!dontcloseVisibleDoc)
                    {
                        swApp.CloseDoc(swApp.IActiveDoc2.GetPathName());
                    }
                    doc2 = Utils.ActivateDoc(swApp, doc2, true);
                }
            }

            // Reached only on success, because both catch blocks rethrow.
            PrintInfo();
        }

        /// <summary>
        /// Every logged or thrown message from this class is prefixed with the RfqItemId through
        /// this method.
        /// </summary>
        protected override string BuildErrorInfo(string text)
        {
            return "Error detected while processing a machined part model for RfqItemId: " + RfqItemId + ": " + text;
        }

        protected override Exception BuildException(string text)
        {
            return new ProcessingException(BuildErrorInfo(text));
        }

        /// <summary>
        /// Failures inside logging are swallowed so that they cannot replace the exception being
        /// reported.
        /// </summary>
        protected override void LogWithInfo(Exception ex)
        {
            try
            {
                swDocInfo.LogExceptionHandler(new Exception(BuildErrorInfo(ex.Message ?? ""), ex));
            }
            catch { }
        }

        protected override void LogWithInfo(string text)
        {
            try
            {
                swDocInfo.LogErrorHandler(BuildErrorInfo(text));
            }
            catch { }
        }

        /// <summary>
        /// Chooses a dot count from stock size, material group, setup count and the part-to-stock
        /// volume ratio, in priority order. Group 3 stock under all three ramp limits gives 4.
        /// Otherwise one setup or a ratio below 0.25 gives 1. Otherwise fewer than 4 setups or a
        /// ratio between 0.25 and 0.5 gives 2, and anything left gives 3. Group 1 always ends at 3.
        /// For example, group 2 with 3 setups and a ratio of 0.6 gives 2; with 5 setups it gives 3.
        /// A zero stock volume makes the ratio Infinity or NaN, so every ratio test is false.
        /// </summary>
        [Obsolete]
        private int CalculateAdjustedDotNumberOnCreation(MaterialWCF selectedMaterial)
        {
            int dotCount = 0;
            var setupCount = mMachiningDirections;

            double longSide = 0;
            double shortSide = 0;
            // The long and short sides come from length and width only; height is checked
            // separately. On a tie, width is taken as the long side.
            if (mMaterialLength > mMaterialWidth)
            {
                longSide = mMaterialLength;
                shortSide = mMaterialWidth;
            }
            else
            {
                longSide = mMaterialWidth;
                shortSide = mMaterialLength;
            }

            if (selectedMaterial.MaterialGroupId == 3 && longSide < MAX_PART_SIZE_RAMP_X &&
                shortSide < MAX_PART_SIZE_RAMP_Y
                && mMaterialHeight < MAX_PART_SIZE_RAMP_Z)
            {
                dotCount = 4;
            }
            if (dotCount == 0)
            {
                if (setupCount == 1 || (dotCount == 0 && mPartVolume / mMaterialVolume < ONE_DOT_MAX_PERCENT_CUTOUT))
                {
                    dotCount = 1;
                }
            }
            if ((dotCount == 0 && setupCount < 4) ||
                (dotCount == 0 && mPartVolume / mMaterialVolume > ONE_DOT_MAX_PERCENT_CUTOUT &&
                 mPartVolume / mMaterialVolume < TWO_DOT_MAX_PERCENT_CUTOUT))
            {
                dotCount = 2;
            }
            if (dotCount == 0 || selectedMaterial.MaterialGroupId == 1)
            {
                dotCount = 3;
            }
            return dotCount;
        }


        /// <summary>
        /// Measures the part and fills every geometry field. Bodies for tessellation come from
        /// SwApp.IActiveDoc2, while the bounding box and the part check use SwModelDoc.
        /// </summary>
        private void CreateQuoteParameters()
        {
            var bodies = SwApp.IActiveDoc2.GetSolidBodiesFromDoc();
            var part = SwModelDoc as IPartDoc;
            if (part == null)
            {
                throw new MachinedPartProcessingException(BuildErrorInfo("Could not CreateQuoteParameters, SwModelDoc is not a IPartDoc"));
            }
            // Only the first solid body defines the box and sizes; a part with no bodies is logged
            // and rejected here.
            var body = part.GetSolidBodiesFromPart().FirstOrDefault();
            if (body == null)
            {
                LogWithInfo("Error in CreateQuoteParameters, GetSolidBodiesFromPart returned null");
                throw new MachinedPartProcessingException(BuildErrorInfo("Could not CreateQuoteParameters, GetSolidBodiesFromPart returned null"));
            }
            var box = new LargestBoxHelper(body, SwApp);
            mFormedSize = box.SortedBox;
            mMaterialLength = box.SortedThickenedBox.X;
            mMaterialWidth = box.SortedThickenedBox.Y;
            mMaterialHeight = box.SortedThickenedBox.Z;
            // CountFaces resets TopCutDirection to zero and sets it only when it finds a planar
            // face with inner loops, so the zero check that follows detects the case where no such
            // face exists.
            CountFaces();
            if (TopCutDirection.ApproximatelyEquals(new Vector3D(0, 0, 0)))
                TopCutDirection = box.ZAxis;
            ProgressWindowHelper.Report(@"Computing Milling Tooling Requirements...", 15);
            // With no bodies the directions, volumes, toolpath figures and angled counts are
            // skipped. They keep their defaults: one direction and zero volumes.
            if (bodies.Any())
            {
                Tessellation = bodies.SelectMany(bod => bod.Tessellate()).ToArray();
                var directionHelper = new MachineDirectionsHelper(SwApp, box, RayTraceCache,
                                                                  Tessellation);
                mMachiningDirectionVectors = directionHelper.AnalyzePart().ToArray();
                var volumeHelper = new MachineVolumeHelper(SwApp, mMachiningDirectionVectors, box, RayTraceCache,
                                                           Tessellation);
                ToolPathHelper = new ToolpathHelper(bodies.First(), box, SwApp);
                // Called before any of the helper's volume properties are copied out below.
                ToolPathHelper.GetCloseDistancePoints();
                mDirtyBitVolume = ToolPathHelper.DirtySquaresVolume;
                mCloseByVolumeSimple = ToolPathHelper.CloseVolume;
                mCloseByVolumePercentage = ToolPathHelper.CloseVolume2;
                mCloseByVolumeDistance = ToolPathHelper.CloseVolume3;
                mFarAwayVolumeSimple = ToolPathHelper.FarAwayVolume;
                mFarAwayVolumePercentage = ToolPathHelper.FarAwayVolume2;
                mFarAwayVolumeDistance = ToolPathHelper.FarAwayVolume3;
                mHasInaccessibleFaces = directionHelper.HasInaccessibleFaces;
                mMachiningDirections = mMachiningDirectionVectors.Count();

                mPartVolume = volumeHelper.OriginalBodyVolume;
                mMaterialVolume = MathUtils.GetVolume(box.SortedThickenedBox);
                mCutOutVolume = volumeHelper.PreciseCutVolume + volumeHelper.RoughCutVolume;
                // Must come after AnalyzePart, since it filters faces against
                // mMachiningDirectionVectors.
                CountAngledFaces();
            }
            ProgressWindowHelper.Report(@"Analyzing part...", 25);
            ParseCustomHoles();
            ProgressWindowHelper.Report(@"Analyzing Features...", 25);
          
            ProgressWindowHelper.Report(@"Saving Machine Quote Data", 15);
        }


        /// <summary>
        /// Merges holes from the curve analysis and from the base class into one list with one
        /// entry per hole type.
        /// </summary>
        private void ParseCustomHoles()
        {

            //Parse holes with the AMP way
            ParseHoles(SwModelDoc.GetAllFeatures(true), ProcessType.Machining);

            // Overwrites the name-based hole count from CountFaces with the number returned by
            // RGHole.AnalyzeHoles.
            var curves = RGCurve.GetCurves(SwModelDoc, SwApp);
            mHoleCount = RGHole.AnalyzeHoles(curves, out mHoleInfo);
            List<IHole> holes = new List<IHole>();
            // Each hole is compared with the entries collected so far. On the first CompareTypes
            // match its Count is added to that entry; otherwise the hole itself becomes a new
            // entry. For example, curve holes of counts 1 and 1 and a base hole of count 3, all of
            // one type, end up as a single entry with Count 5.
            foreach (var hole in curves.OfType<IHole>().Concat(base.Holes))
            {
                bool found = false;
                foreach (var holeType in holes)
                {
                    if (hole.CompareTypes(holeType))
                    {
                        holeType.Count += hole.Count;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    holes.Add(hole);
                }
            }
            mHoles = holes;
        }

        /// <summary>
        /// Reorders three values in place so that length ≥ width ≥ height. For example, (1, 2, 3)
        /// becomes (2, 3, 1) after the first swap, then (2, 3, 1) with height 1 after the second,
        /// and (3, 2, 1) after the third.
        /// </summary>
        private void AdjustLWH(ref double length, ref double width, ref double height)
        {
            if (height > width)
            {
                double temp = height;
                height = width;
                width = temp;
            }
            if (height > length)
            {
                double temp = height;
                height = length;
                length = temp;
            }
            if (width > length)
            {
                double temp = length;
                length = width;
                width = temp;
            }
        }


        /// <summary>
        /// Makes a single pass over every face of every solid body in SwModelDoc. It bins faces by
        /// size and by surface type, picks TopCutDirection, sums feature area, counts feature-name
        /// patterns and decides HasLathe.
        /// </summary>
        private void CountFaces()
        {
            TopCutDirection = new Vector3D(0, 0, 0);
            var largestFaceArea = 0.0;
            mTotalFeatureArea = 0d;
            mNumberOfFacesSmall = 0;
            mNumberOfFacesMedium = 0;
            mNumberOfFacesLarge = 0;
            TotalNumberOfFaces = 0;
            var cylinderFacesArea = 0d;
            var otherFacesArea = 0d;
            foreach (var body in SwModelDoc.GetSolidBodiesFromDoc())
            {
                foreach (var face in body.GetFacesAsEnum())
                {
                    TotalNumberOfFaces++;
                    double area = face.GetArea();
                    Surface surface = face.IGetSurface();
                    // The comparison is strictly greater, so among planar faces with inner loops
                    // and equal area, the first one seen keeps the direction.
                    if (area > largestFaceArea && surface.IsPlane() && face.HasInnerLoops())
                    {
                        largestFaceArea = area;
                        TopCutDirection = face.GetNormal();
                    }

                    if (area < SMALL_FACE_MARGIN)
                    {
                        mNumberOfFacesSmall++;
                    }
                    else if (area < MEDIUM_FACE_MARGIN)
                    {
                        mNumberOfFacesMedium++;
                    }
                    else
                    {
                        mNumberOfFacesLarge++;
                    }

                    if (surface.IsCylinder())
                    {
                        cylinderFacesArea += area;
                    }
                    else
                    {
                        otherFacesArea += area;
                    }

                    // Identity() is compared with swSurfaceTypes_e values; any other surface type
                    // falls through without being binned.
                    switch (surface.Identity())
                    {
                        case (int)swSurfaceTypes_e.swBlendSurface:
                            if (area < SMALL_FACE_MARGIN)
                            {
                                BlendSmall++;
                            }
                            else if (area < MEDIUM_FACE_MARGIN)
                            {
                                BlendMedium++;
                            }
                            else
                            {
                                BlendLarge++;
                            }
                            break;

                        case (int)swSurfaceTypes_e.swBSurface:
                            if (area < SMALL_FACE_MARGIN)
                            {
                                BSurfSmall++;
                            }
                            else if (area < MEDIUM_FACE_MARGIN)
                            {
                                BSurfMedium++;
                            }
                            else
                            {
                                BSurfLarge++;
                            }
                            break;

                        case (int)swSurfaceTypes_e.swCone:
                            if (area < SMALL_FACE_MARGIN)
                            {
                                ConeSmall++;
                            }
                            else if (area < MEDIUM_FACE_MARGIN)
                            {
                                ConeMedium++;
                            }
                            else
                            {
                                ConeLarge++;
                            }
                            break;

                        case (int)swSurfaceTypes_e.swCylinder:
                            if (area < SMALL_FACE_MARGIN)
                            {
                                CylinderSmall++;
                            }
                            else if (area < MEDIUM_FACE_MARGIN)
                            {
                                CylinderMedium++;
                            }
                            else
                            {
                                CylinderLarge++;
                            }
                            break;

                        case (int)swSurfaceTypes_e.swExtrudedSurface:
                            if (area < SMALL_FACE_MARGIN)
                            {
                                ExtrusionSmall++;
                            }
                            else if (area < MEDIUM_FACE_MARGIN)
                            {
                                ExtrusionMedium++;
                            }
                            else
                            {
                                ExtrusionLarge++;
                            }
                            break;

                        case (int)swSurfaceTypes_e.swOffsetSurface:
                            if (area < SMALL_FACE_MARGIN)
                            {
                                OffsetSmall++;
                            }
                            else if (area < MEDIUM_FACE_MARGIN)
                            {
                                OffsetMedium++;
                            }
                            else
                            {
                                OffsetLarge++;
                            }
                            break;

                        case (int)swSurfaceTypes_e.swPlaneType:
                            if (area < SMALL_FACE_MARGIN)
                            {
                                PlaneSmall++;
                            }
                            else if (area < MEDIUM_FACE_MARGIN)
                            {
                                PlaneMedium++;
                            }
                            else
                            {
                                PlaneLarge++;
                            }
                            break;

                        case (int)swSurfaceTypes_e.swSphere:
                            if (area < SMALL_FACE_MARGIN)
                            {
                                SphereSmall++;
                            }
                            else if (area < MEDIUM_FACE_MARGIN)
                            {
                                SphereMedium++;
                            }
                            else
                            {
                                SphereLarge++;
                            }
                            break;

                        case (int)swSurfaceTypes_e.swRevolvedSurface:
                            if (area < SMALL_FACE_MARGIN)
                            {
                                RevolveSmall++;
                            }
                            else if (area < MEDIUM_FACE_MARGIN)
                            {
                                RevolveMedium++;
                            }
                            else
                            {
                                RevolveLarge++;
                            }
                            break;

                        case (int)swSurfaceTypes_e.swTorus:
                            if (area < SMALL_FACE_MARGIN)
                            {
                                TorusSmall++;
                            }
                            else if (area < MEDIUM_FACE_MARGIN)
                            {
                                TorusMedium++;
                            }
                            else
                            {
                                TorusLarge++;
                            }
                            break;
                    }

                    // Binning has already happened above, so tiny faces still count in the size
                    // bins but add nothing to feature area or name counts.
                    if (area < MINIMAL_FACE_AREA)
                    {
                        continue;
                    }
                    mTotalFeatureArea += area;

                    {
                        // Faces without an owning feature keep an empty name, which matches no
                        // pattern.
                        var feature = face.IGetFeature();
                        string faceFeatureName = "";
                        if (feature != null)
                        {
                            faceFeatureName = face.IGetFeature().Name.ToLower();
                        }

                        if (faceFeatureName.Contains(FILLET_PATTERN))
                        {
                            mFilletCount++;
                        }
                        else if (faceFeatureName.Contains(CHAMFER_PATTERN))
                        {
                            if (area > MINIMAL_CHAMFER_AREA)
                            {
                                mChamferCount++;
                            }
                        }
                        else if (faceFeatureName.Contains(SURFACE_PATTERN))
                        {
                            mSurfaceCount++;
                        }
                        else if (faceFeatureName.Contains(TAPPED_PATTERN))
                        {
                            mTappedCount++;
                        }
                        else if (faceFeatureName.Contains(HOLE_PATTERN))
                        {
                            mHoleCount++;
                        }
                        else if (faceFeatureName.Contains(EXTRUDE_PATTERN))
                        {
                            if (area > MINIMAL_EXTRUDE_AREA)
                            {
                                mExtrudeCount++;
                            }
                        }
                        else if (faceFeatureName.Contains(IMPORTED_PATTERN) || faceFeatureName.Contains(SOLID_PATTERN))
                        {
                            if (area > MINIMAL_SOLID_AREA)
                            {
                                mImportedCount++;
                            }
                        }
                        else if (faceFeatureName.Contains(CBORE_PATTERN))
                        {
                            mCboreCount++;
                        }
                    }
                }
            }
            // A part with no faces, or with equal areas, leaves HasLathe false.
            if (cylinderFacesArea > otherFacesArea)
            {
                mHasLathe = true;
            }
        }

        /// <summary>
        /// Bins by area every face whose normal is neither parallel nor antiparallel to any
        /// machining direction. If the direction array is empty, every face is binned.
        /// </summary>
        private void CountAngledFaces()
        {
            foreach (var body in SwModelDoc.GetSolidBodiesFromDoc())
            {
                foreach (var face in body.GetFacesAsEnum())
                {
                    double area = face.GetArea();
                    var normalizeVec = face.GetNormal().GetNormalized();
                    if (mMachiningDirectionVectors.Any(dir => dir.GetNormalized().ApproximatelyEquals(normalizeVec) || dir.GetNormalized().GetNegative().ApproximatelyEquals(normalizeVec)))
                        continue;

                    if (area < SMALL_FACE_MARGIN)
                    {
                        AngledSmall++;
                    }
                    else if (area < MEDIUM_FACE_MARGIN)
                    {
                        AngledMedium++;
                    }
                    else
                    {
                        AngledLarge++;
                    }
                }
            }
        }


        /// <summary>
        /// Thresholds in square meters: SMALL_FACE_MARGIN is a 0.032-inch square and
        /// MEDIUM_FACE_MARGIN is one square inch (about 6.45e-4 m²). The ramp limits are inch sizes
        /// converted to meters and are compared against the sorted stock sides in the dot
        /// calculation.
        /// </summary>
        private static readonly double SMALL_FACE_MARGIN = .032 * .032 * MathUtils.InchToMeters * MathUtils.InchToMeters;
        private static readonly double MEDIUM_FACE_MARGIN = 1.0 * MathUtils.InchToMeters * MathUtils.InchToMeters;
        private static readonly double MAX_PART_SIZE_RAMP_X = 18.94 * MathUtils.InchToMeters;
        private static readonly double MAX_PART_SIZE_RAMP_Y = 15.94 * MathUtils.InchToMeters;
        private static readonly double MAX_PART_SIZE_RAMP_Z = 2.25 * MathUtils.InchToMeters;

        /// <summary>
        /// Adds the base class's ValidatePartInfo results, then adds OneStepToolingFileImport
        /// whenever the try block completes. ParseErrors becomes a deferred Concat over the live
        /// mValidationErrors list and the previous ParseErrors, so each enumeration reflects the
        /// list's contents at that moment.
        /// </summary>
        private void validatePartInfo(ISldWorks swApp, MaterialWCF selectedMaterial)
        {
            mValidationErrors.AddRange(this.ValidatePartInfo(selectedMaterial).ToList());

            try
            {
                //Helps optimize the part open process
                if (SwModelDoc.IActiveView != null)
                {
                    SwModelDoc.IActiveView.EnableGraphicsUpdate = false;
                }
                mValidationErrors.Add(new ValidationError(ValidationErrorType.OneStepToolingFileImport));
            }
            catch (Exception ex)
            {
                LogWithInfo(ex);
            }
            finally
            {
                if (SwModelDoc != null && SwModelDoc.IActiveView != null)
                {
                    // Graphics updates are switched back on even when adding the error throws, so
                    // the view is not left frozen.
                    SwModelDoc.IActiveView.EnableGraphicsUpdate = true;
                }
                if (ParseErrors == null)
                {
                    ParseErrors = new ValidationError[0];
                }
                //This was done because of class hierarchy (i don't want to create another var to store the errors,
                //or to refactor)
                ParseErrors = mValidationErrors.Concat(ParseErrors);
            }
        }

        /// <summary>
        /// Overridden with an empty body, so no material validation runs for this document type
        /// through this method.
        /// </summary>
        public override void ValidateMaterial(MaterialWCF selectedMaterial)
        {
        }

        /// <summary>
        /// Writes the collected messages, hole details and main measured values to the information
        /// log; it is called only after construction succeeds.
        /// </summary>
        private void PrintInfo()
        {
            swDocInfo.LogInformationHandler("RMSwPartInfo : Start ");

            swDocInfo.LogInformationHandler("PartName               : " + Name);
            foreach (string item in mAmpMessages)
            {
                swDocInfo.LogInformationHandler("mAmpMessages           : " + item);
            }
            foreach (string item in mFeaturesMessageList)
            {
                swDocInfo.LogInformationHandler("mFeaturesMessageList   : " + item);
            }
            foreach (string item in mNoQuoteMsg)
            {
                swDocInfo.LogInformationHandler("mNoQuoteMsg            : " + item);
            }
            foreach (var item in mHoleInfo)
            {
                swDocInfo.LogInformationHandler("mHoleInfo  Diameter  : " + item.Diameter.ToString());
                swDocInfo.LogInformationHandler("mHoleInfo  Depth     : " + item.Depth.ToString());
                swDocInfo.LogInformationHandler("mHole DiaToDepthRatio: " + item.DiameterToDepthRatio.ToString());
            }


            swDocInfo.LogInformationHandler("mMaterialLength          : " + mMaterialLength.ToString());
            swDocInfo.LogInformationHandler("mMaterialWidth           : " + mMaterialWidth.ToString());
            swDocInfo.LogInformationHandler("mMaterialHeight          : " + mMaterialHeight.ToString());
            swDocInfo.LogInformationHandler("mPartVolume              : " + mPartVolume.ToString());
            swDocInfo.LogInformationHandler("mMaterialVolume          : " + mMaterialVolume.ToString());
            swDocInfo.LogInformationHandler("mCutOutVolume            : " + mCutOutVolume.ToString());
            swDocInfo.LogInformationHandler("mHoleCount               : " + mHoleCount.ToString());
            swDocInfo.LogInformationHandler("mImportedCount           : " + mImportedCount.ToString());
            swDocInfo.LogInformationHandler("mFilletCount             : " + mFilletCount.ToString());
            swDocInfo.LogInformationHandler("mChamferCount            : " + mChamferCount.ToString());
            swDocInfo.LogInformationHandler("mSurfaceCount            : " + mSurfaceCount.ToString());
            swDocInfo.LogInformationHandler("mTappedCount             : " + mTappedCount.ToString());
            swDocInfo.LogInformationHandler("mExtrudeCount            : " + mExtrudeCount.ToString());
            swDocInfo.LogInformationHandler("mDotNumber               : " + mDotNumber.ToString());
            swDocInfo.LogInformationHandler("mRunTimes                : " + mQtyOneRunTime.ToString());
            swDocInfo.LogInformationHandler("mMaterialPrice           : " + mQtyOneMaterialPrice.ToString());
            swDocInfo.LogInformationHandler("Extra #'s                : ");
            swDocInfo.LogInformationHandler("Number Of Setups         : " + mMachiningDirections.ToString());
            swDocInfo.LogInformationHandler("Top Cut Direction        : " + TopCutDirection.ToString());
            swDocInfo.LogInformationHandler("Small Faces              : " + mNumberOfFacesSmall.ToString());
            swDocInfo.LogInformationHandler("Medium Faces             : " + mNumberOfFacesMedium.ToString());
            swDocInfo.LogInformationHandler("Large Faces              : " + mNumberOfFacesLarge.ToString());
            swDocInfo.LogInformationHandler("Has Lathe                : " + HasLathe.ToString());
        }
    }
}
