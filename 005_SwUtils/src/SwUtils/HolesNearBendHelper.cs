/*
 * Finds cut bodies that overlap narrow cylinders built along sheet-metal bend lines, counts them,
 * and shows or hides the overlapping geometry as colored temporary bodies. The constructor runs
 * the whole check at once. First getBendLineCylinders turns each qualifying bend line into a
 * cylinder, and mCylinderBends records its bend at the same index. Then CheckHolesNearBends tests
 * every cut body against every cylinder through checkBodiesIntersection, which stores each hit
 * through AddBody. The static methods work on part info objects instead: they display the stored
 * bend, cut and hole bodies with the flat pattern unsuppressed, suppress it again on hide, and are
 * guarded by IsHolesNearBendsGeometryShown.
 */
namespace SwUtils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media.Media3D;

    using Interop.Interfaces;

    using SolidWorks.Interop.sldworks;
    using SolidWorks.Interop.swconst;

    using global::Utils;

    using static global::Utils.MathUtils;

    public class HolesNearBendHelper
    {
        private double mThickness;
        private SldWorks mSwApp;
        private IModelDoc2 mModelDoc;
        /// <summary>
        /// Counts one per overlapping pair of cut body and cylinder, so a cut near two bend lines
        /// counts twice.
        /// </summary>
        private int mHoleNearBendIssues;
        /// <summary>
        /// Counts overlapping pairs whose original cut body has at least one circular edge; this is
        /// also per pair, not per cut body.
        /// </summary>
        private int mHoleNearBendCircular;
        /// <summary>
        /// Number of overlapping cut bodies with different volumes, compared with a relative
        /// tolerance, so repeated identical holes count once.
        /// </summary>
        private int mDistinctHolesNearBend;

        public int HoleNearBendIssues => mHoleNearBendIssues;
        public int HoleNearBendCircular => mHoleNearBendCircular;
        public int DistinctHolesNearBend => mDistinctHolesNearBend;
        public List<IFeature> IntersectingHoleFeats { get; set; }
        public List<IBody2> IntersectBendBodies => mIntersectBendBodies;
        public List<IBody2> IntersectHoleBodies => mIntersectHoleBodies;
        public List<IBody2> IntersectCutBodies => mIntersectCutBodies;

        /// <summary>
        /// Filled in parallel by AddBody: entry i of the three lists comes from the same overlap
        /// and holds the bend cylinder, the transformed cut body copy and the first piece of their
        /// intersection.
        /// </summary>
        private List<IBody2> mIntersectBendBodies = new List<IBody2>();
        private List<IBody2> mIntersectHoleBodies = new List<IBody2>();
        private List<IBody2> mIntersectCutBodies = new List<IBody2>();
        /// <summary>
        /// Holds the bend of each cylinder returned by getBendLineCylinders at the matching index;
        /// a bend with several bend lines appears once per cylinder.
        /// </summary>
        private List<SwBend> mCylinderBends = new List<SwBend>();

        /// <summary>
        /// bends is never reassigned; the IntersectsHole flags and HoleIntersectIndices set by the
        /// check reach the caller's SwBend objects, since assigning a member through the list
        /// indexer means SwBend is a reference type.
        /// </summary>
        public HolesNearBendHelper(SldWorks swApp, IModelDoc2 currentDoc, double thickness, IEnumerable<IBody2> cutBodies, IMathTransform cutBodiesTransform, ref List<SwBend> bends)
        {
            mSwApp = swApp;
            mModelDoc = currentDoc;
            mThickness = thickness;

            CheckHolesNearBends(cutBodies, cutBodiesTransform, ref bends);
        }

        /// <summary>
        /// For an assembly, reports true when any of its parts currently shows the geometry.
        /// </summary>
        public static bool IsGeometryShown(swDocInfo docInfo)
        {
            if (docInfo is IxremexPartInfo)
                return (docInfo as IxremexPartInfo).IsHolesNearBendsGeometryShown;

            if (docInfo is IxremexAssemblyInfo)
                return (docInfo as IxremexAssemblyInfo).IxremexParts.Keys
                       .Any(part => (part as IxremexPartInfo).IsHolesNearBendsGeometryShown);

            return false;
        }

        /// <summary>
        /// A part is shown only when it is the active document; an assembly must itself be active,
        /// and then each of its parts is shown with the active-document check skipped, since the
        /// parts are not the active document.
        /// </summary>
        public static void ShowGeometry(swDocInfo docInfo, bool displayBends)
        {
            if (docInfo is IxremexPartInfo)
            {
                ShowGeometry(docInfo as IxremexPartInfo, displayBends, false);
                return;
            }

            if (docInfo is IxremexAssemblyInfo)
            {
                var asmInfo = (docInfo as IxremexAssemblyInfo);
                if (asmInfo.SwModelDoc == null || asmInfo.SwModelDoc != asmInfo.SwApp.IActiveDoc2)
                    return;
                asmInfo.IxremexParts.Keys.ForEach(
                    part => ShowGeometry(part as IxremexPartInfo, displayBends, true));
            }
        }

        /// <summary>
        /// Unlike ShowGeometry, hiding applies to every part regardless of which document is
        /// active.
        /// </summary>
        public static void HideGeometry(swDocInfo docInfo, bool editSuppress)
        {
            if (docInfo is IxremexPartInfo)
            {
                HideGeometry(docInfo as IxremexPartInfo, editSuppress);
                return;
            }

            if (docInfo is IxremexAssemblyInfo)
                (docInfo as IxremexAssemblyInfo).IxremexParts.Keys.ForEach(
                    part => HideGeometry(part as IxremexPartInfo, editSuppress));
        }

        /// <summary>
        /// A null or empty bends list leaves all counters at zero and stores no bodies.
        /// </summary>
        private void CheckHolesNearBends(IEnumerable<IBody2> cutBodies, IMathTransform cutBodiesTransform, ref List<SwBend> bends)
        {
            if (bends == null || bends.Count() < 1)
                return;

            var bendModels = this.getBendLineCylinders(bends, mThickness);
            var distinctHoles = new List<double>();

            Body2 currentHoleCopy = null;
            int holeIndex = 0;
            foreach (IBody2 holeBody in cutBodies)
            {
                // Works on a copy so the transform leaves the caller's body in place; applying the
                // inverse of cutBodiesTransform lines the cut body up with the bend cylinders.
                currentHoleCopy = holeBody.ICopy();
                if (cutBodiesTransform != null)
                    currentHoleCopy.ApplyTransform(cutBodiesTransform.IInverse());

                int cylinderIndex = 0;
                foreach (var bendModel in bendModels)
                {
                    // checkBodiesIntersection returns false for an overlap worth reporting, so the
                    // negation selects hits; cylinderIndex addresses mCylinderBends, which lines
                    // up with bendModels.
                    if (!this.checkBodiesIntersection(bendModel, currentHoleCopy))
                    {
                        mCylinderBends[cylinderIndex].IntersectsHole = true;
                        mCylinderBends[cylinderIndex].HoleIntersectIndices.Add(holeIndex);
                        // Circularity is read from the original body's edges; one circular edge is
                        // enough, hence the break.
                        foreach (var cedge in holeBody.GetEdges() as object[])
                        {
                            if ((cedge as IEdge).GetCurveParams3().CurveType == (int)swCurveTypes_e.CIRCLE_TYPE)
                            {
                                mHoleNearBendCircular++;
                                break;
                            }
                        }
                        // Volume comes from the untransformed body; a hole reported against two
                        // cylinders adds its volume only once.
                        double holeVol = Utils.GetVolume(holeBody);
                        if (!distinctHoles.Any(vol => vol.ApproximatelyEqualsRelative(holeVol)))
                            distinctHoles.Add(holeVol);
                        ++mHoleNearBendIssues;
                    }
                    ++cylinderIndex;
                }
                ++holeIndex;
            }
            mDistinctHolesNearBend = distinctHoles.Count;
        }

        private IEnumerable<IBody2> getBendLineCylinders(List<SwBend> bends, double thickness)
        {
            var retVal = new List<IBody2>();
            try
            {
                // Only bends sharper than 50 degrees get cylinders; bend lines missing either end
                // point are skipped.
                var thickBends = bends.Where(x => x.AngleDegrees > 50.0);
                foreach (var bend in thickBends)
                {
                    foreach (var bendLine in bend.BendLines)
                    {
                        var startPoint = bendLine.IGetStartPoint2();
                        var endPoint = bendLine.IGetEndPoint2();
                        if (startPoint == null || endPoint == null)
                            continue;
                        Point3D startPtModel = Utils.ToModelSpace(startPoint, mSwApp);
                        Point3D endPtModel = Utils.ToModelSpace(endPoint, mSwApp);

                        // Radius is three thicknesses, plus the bend radius when that exceeds
                        // 0.075·InchToMeters, then clamped to 0.1..2.0·InchToMeters. Example in
                        // InchToMeters units: thickness 0.05 and Radius 0.1 give 0.15 + 0.1 =
                        // 0.25, so the offset is 0.30 and the bend needs ExtrudeLength above 1.1.
                        double bendRadius = thickness * 3.0;
                        if (bend.Radius > 0.075 * InchToMeters)
                            bendRadius += bend.Radius;

                        if (bendRadius < 0.1 * InchToMeters)
                            bendRadius = 0.1 * InchToMeters;
                        if (bendRadius > 2.0 * InchToMeters)
                            bendRadius = 2.0 * InchToMeters;
                        double holeOriginOffsetInToPage = bendRadius + thickness;

                        // ExtrudeLength must exceed both end offsets plus 0.5·InchToMeters; the
                        // bend line is then shortened by the offset at each end, and shorter bends
                        // get no cylinder.
                        if (bend.ExtrudeLength > 2.0 * holeOriginOffsetInToPage + 0.5 * InchToMeters)
                        {
                            //Calc new bend line points
                            var vector = endPtModel - startPtModel;
                            vector.Normalize();
                            vector *= holeOriginOffsetInToPage;
                            startPtModel += vector;
                            endPtModel -= vector;

                            // The bend is recorded only when the cylinder exists, keeping
                            // mCylinderBends aligned with retVal.
                            var model = this.createCylinder(startPtModel, endPtModel, bendRadius);
                            if (model != null)
                            {
                                retVal.Add(model);
                                mCylinderBends.Add(bend);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends construction early; cylinders built so far are still returned.
                global::Utils.Log.Trace("Unable to construct bend bodies");
                global::Utils.Log.Trace(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Returns early when already shown, so repeated calls do not add more display copies, or
        /// when there are no bend bodies.
        /// </summary>
        private static void ShowGeometry(IxremexPartInfo partInfo, bool displayBends, bool ignoreActiveDoc)
        {
            if (partInfo.IsHolesNearBendsGeometryShown || partInfo.IntersectBendBodies.Count == 0)
                return;

            if (!ignoreActiveDoc && partInfo.SwModelDoc != partInfo.SwApp.IActiveDoc2)
                return;

            // Unsuppresses the flat pattern feature if it is suppressed in the current
            // configuration.
            EditFlatPatternSuppression(partInfo, false, ignoreActiveDoc);

            //Bodies with Green Transparency
            if (displayBends)
                DisplayBodies(partInfo.SwModelDoc, partInfo.IntersectBendBodies,
                              new[] { 0, 1, 0, 1, 1, 1, 0.31, 0.8, 0.0 });
            //Bodies with Red Transparency
            DisplayBodies(partInfo.SwModelDoc, partInfo.IntersectCutBodies, new[] { 1, 0, 0, 1, 1, 1, 0.31, 0.0, 0.0 });
            //Bodies with Blue Transparency
            DisplayBodies(partInfo.SwModelDoc, partInfo.IntersectHoleBodies,
                          new[] { 0, 0, 1, 1, 1, 1, 0.31, 0.85, 0.0 });

            partInfo.IsHolesNearBendsGeometryShown = true;
        }

        /// <summary>
        /// With editSuppress false the flat pattern is left as it is; when true it is suppressed
        /// again, with the active-document check skipped.
        /// </summary>
        private static void HideGeometry(IxremexPartInfo partInfo, bool editSuppress)
        {
            if (!partInfo.IsHolesNearBendsGeometryShown)
                return;

            if (editSuppress)
                EditFlatPatternSuppression(partInfo, true, true);

            // These lists hold the copies DisplayBodies put in place, so the displayed bodies are
            // the ones hidden.
            partInfo.IntersectBendBodies.ForEach(body => body.Hide(partInfo.SwModelDoc));
            partInfo.IntersectHoleBodies.ForEach(body => body.Hide(partInfo.SwModelDoc));
            partInfo.IntersectCutBodies.ForEach(body => body.Hide(partInfo.SwModelDoc));
            partInfo.IsHolesNearBendsGeometryShown = false;
        }

        /// <summary>
        /// Returns false only when the cut body overlaps the cylinder and subtracting the cylinder
        /// leaves nothing or one piece, after storing the trio through AddBody. An empty
        /// intersection, a cut split into exactly two pieces, any other piece count, any operation
        /// error and any exception all return true, so failures count as no overlap.
        /// </summary>
        private bool checkBodiesIntersection(IBody2 bendBody, IBody2 cutBody)
        {
            try
            {
                var intersectError = 0;
                
                var intersectResult = 
                    bendBody.ICopy().IOperations2((int)swBodyOperationType_e.SWBODYINTERSECT,
                                                    cutBody.ICopy(), out intersectError);
                if (bendBody == null || cutBody == null)
                    throw new ArgumentNullException("One or more of the intersection bodies is null");

                if (intersectError == (int)swBodyOperationError_e.swBodyOperationNoError)
                {
                    if (intersectResult == null || Utils.ToEnumerable(intersectResult).Count() <= 0)
                        return true;
                    // Subtracts the cylinder from the cut body: null means nothing of the cut
                    // remains outside the cylinder, while two pieces mean the cylinder splits the
                    // cut apart, which is not reported.
                    var cutResult = cutBody.ICopy().IOperations2((int)swBodyOperationType_e.SWBODYCUT,
                                                                          bendBody.ICopy(), out intersectError);
                    if (intersectError == (int)swBodyOperationError_e.swBodyOperationNoError)
                    {
                        if (cutResult == null)
                        {
                            // Only the first intersection piece is kept as the hole body.
                            this.AddBody(bendBody, cutBody, Utils.ToEnumerable(intersectResult).First());
                            return false;
                        }

                        if (Utils.ToEnumerable(cutResult).Count() == 1)
                        {
                            this.AddBody(bendBody, cutBody, Utils.ToEnumerable(intersectResult).First());
                            return false;
                        }

                        if (Utils.ToEnumerable(cutResult).Count() == 2)
                            return true;
                        global::Utils.Log.Trace("Unable to check bodies intersection");
                        global::Utils.Log.Trace("Something went wrong. Cut result num :" + Utils.ToEnumerable(cutResult).Count().ToString());
                        return true;
                    }
                    global::Utils.Log.Trace("Unable to check bodies intersection");
                    global::Utils.Log.Trace("Cut error code is :" + ((swBodyOperationError_e)intersectError).ToString());
                    return true;
                }

                // An empty-result error means no overlap and is not logged.
                if (intersectError == (int)swBodyOperationError_e.swBodyOperationEmptyResult)
                    return true;
                
                global::Utils.Log.Trace("Unable to check bodies intersection");
                global::Utils.Log.Trace("Intersect error code is  : " + ((swBodyOperationError_e)intersectError).ToString());
                return true;
            }
            catch (Exception ex)
            {
                global::Utils.Log.Trace("Failed to check bodies intersection");
                global::Utils.Log.Trace(ex);
                return true;
            }
        }

        private void AddBody(IBody2 bendBody, IBody2 cutBody, IBody2 holeBody)
        {
            mIntersectBendBodies.Add(bendBody);
            mIntersectCutBodies.Add(cutBody);
            mIntersectHoleBodies.Add(holeBody);
        }

        /// <summary>
        /// The modeler gets the base center, the axis vector from center1 to center2 (unnormalized)
        /// and then the radius and the axis length. Returns null on failure, which
        /// getBendLineCylinders skips.
        /// </summary>
        private IBody2 createCylinder(Point3D center1, Point3D center2, double radius)
        {
            try
            {
                var modeler = mSwApp.IGetModeler();
                var baseParam = center2 - center1;
                double baseLength = baseParam.Length;

                double[] cylParam = { center1.X, center1.Y, center1.Z,
                              baseParam.X, baseParam.Y, baseParam.Z,
                              radius, baseLength };

                return modeler.CreateBodyFromCyl(cylParam) as IBody2;
            }
            catch (Exception ex)
            {
                global::Utils.Log.Trace("Unable to construct cylinder");
                global::Utils.Log.Trace(ex);
                return null;
            }
        }

        /// <summary>
        /// Each entry is replaced by a fresh copy before display, so afterwards the list holds the
        /// displayed temporary bodies. The material array follows MaterialPropertyValues2 order
        /// (red, green, blue, ambient, diffuse, specular, shininess, transparency, emission): bends
        /// show green at 0.8 transparency, cut bodies opaque red and hole pieces blue at 0.85.
        /// </summary>
        private static void DisplayBodies(IModelDoc2 modelDoc, List<IBody2> bodies, double[] material)
        {
            for (int i = 0; i < bodies.Count; ++i)
            {
                bodies[i] = bodies[i].ICopy();
                bodies[i].Display3(modelDoc, 255, (int)swTempBodySelectOptions_e.swTempBodySelectOptionNone);
                bodies[i].MaterialPropertyValues2 = material;
            }
        }
        /// <summary>
        /// Returns false when no open model window shows doc, leaving the active window unchanged.
        /// </summary>
        private static bool DocumentSwitch(IModelDoc2 doc, Frame frame)
        {
            //Switch active document
            var window = ((object[])frame.ModelWindows).FirstOrDefault(mod => (mod as ModelWindow).ModelDoc == doc);
            if (window == null)
                return false;
            
            frame.ShowModelWindow(window as ModelWindow);
            return true;
        }
        /// <summary>
        /// Acts when ignoreActiveDoc is set or the part is active. If a different part is active,
        /// the part's window is brought forward for the edit and the previous window restored
        /// afterwards; with an assembly active, no switch happens. Only the first feature whose
        /// type name is flatpattern, ignoring case, is changed, and only when its state in the
        /// current configuration differs from suppress.
        /// </summary>
        private static void EditFlatPatternSuppression(IxremexPartInfo partInfo, bool suppress, bool ignoreActiveDoc)
        {
            var doc = partInfo.SwModelDoc;
            var currentDoc = partInfo.SwApp.IActiveDoc2;
            var frame = partInfo.SwApp.IFrameObject();
            try
            {
                if (ignoreActiveDoc || doc == currentDoc)
                {
                    var isSwitched = false;
                    if (Utils.IsPart(currentDoc) && doc != currentDoc)
                        isSwitched = DocumentSwitch(doc, frame);

                    var flat = Utils.GetAllFeatures(doc, true).FirstOrDefault(
                        feat => feat.GetTypeName2().ToLower() == "flatpattern");

                    if (flat != null)
                    {
                        var configNames = string.Empty;
                        var sup = flat.IIsSuppressed2((int)swInConfigurationOpts_e.swThisConfiguration, 0, ref configNames);
                        if (sup && !suppress)
                        {
                            // Suppress and unsuppress act on the selection, so the feature is
                            // selected alone first.
                            flat.Select2(false, 0);
                            doc.EditUnsuppress2();
                        }
                        else if (!sup & suppress)
                        {
                            flat.Select2(false, 0);
                            doc.EditSuppress2();
                        }
                    }
                    if (isSwitched)
                        DocumentSwitch(currentDoc, frame);
                }
            }
            catch (Exception e)
            {
                // Errors are only logged and not rethrown.
                global::Utils.Log.Trace(e);
            }
        }
    }
}
