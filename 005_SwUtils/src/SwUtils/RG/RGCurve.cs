/*
 * Finds cylindrical faces in a SolidWorks part and records each one as a simple hole. GetCurves
 * walks every solid body and face and skips faces made by a hole wizard feature, faces that fail
 * an orientation test, faces whose radius is above a limit and faces that do not cover a full
 * turn. For each remaining face it builds an RGCurve from the face's cylinder parameters and two
 * point evaluations. It sets the through flag by casting rays from the axis point in both axis
 * directions. SplitToXYZAxis then sorts the results by which world axis their direction matches.
 */
using Shared.WcfTypes.Pricing;
using SolidWorks.Interop.sldworks;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Utils;

namespace SwUtils.RG
{
    /// <summary>
    /// Models one cylindrical face as a simple hole; feature name, hole type, countersink angle and
    /// the tap flag are constants, and only center, axis, radius, depth and the through flag differ
    /// between instances.
    /// </summary>
    public class RGCurve : Interop.IHole, IHoleWCF
    {
        /// <summary>
        /// The center is a point on the cylinder axis at the face's high V boundary, the axis is
        /// the cylinder direction from the surface, and mRadius is a radius, not a diameter.
        /// </summary>
        double center_x, center_y, center_z,
            axis_x, axis_y, axis_z,
            mRadius;

        bool mIsthru;

        double mDepth;

        /// <summary>
        /// Starts at 1 and is not changed anywhere in this class.
        /// </summary>
        public int Count { get { return mCount; } set { this.mCount = value; } }
        int mCount = 1;

        /// <summary>
        /// Each call builds a new array, so writing into the result leaves the curve unchanged.
        /// </summary>
        public double[] Verticies { get { return new double[] { this.center_x, this.center_y, this.center_z }; } }
        public double[] Axis { get { return new double[] { this.axis_x, this.axis_y, this.axis_z }; } }
        public double Radius { get { return mRadius; } }
        public double Diameter { get { return mRadius * 2; } }
        public double Depth { get { return mDepth; } }
        public string FeatureName { get { return "Exctrude Cut"; } }
        public HoleTypeWCF HoleType { get { return HoleTypeWCF.SIMPLE; } }
        public double CSinkAngleDegrees { get { return 0; } }
        public bool IsThrough { get { return mIsthru; } }
        public bool IsTap { get { return false; } }

        public RGCurve(double centerX, double centerY, double centerZ, double axisX, double axisY, double axisZ, double curveRadius, double magnitude, bool isThru)
        {
            this.center_x = centerX;
            this.center_y = centerY;
            this.center_z = centerZ;
            this.axis_x = axisX;
            this.axis_y = axisY;
            this.axis_z = axisZ;
            this.mRadius = curveRadius;
            this.mIsthru = isThru;
            this.mDepth = magnitude;
        }

        /// <summary>
        /// Ignores the instance it is called on and compares only the two arguments; it is true
        /// when every center coordinate of the first approximately equals the negated coordinate of
        /// the second, e.g. (1, 2, 3) and (-1, -2, -3).
        /// </summary>
        public bool VerticesAreOpposite(RGCurve curveOne, RGCurve curveTwo)
        {
            bool result = false;
            double[] verticesOne = curveOne.Verticies;
            double[] verticesTwo = curveTwo.Verticies;
            if (MathUtils.ApproximatelyEquals(verticesOne[0], -1 * verticesTwo[0])
                && MathUtils.ApproximatelyEquals(verticesOne[1], -1 * verticesTwo[1])
                && MathUtils.ApproximatelyEquals(verticesOne[2], -1 * verticesTwo[2]))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Tests the axis components in x, y, z order and puts each curve in the first list whose
        /// component is approximately ±1, so an axis of (0, 0, -1) goes to zList. Curves on a
        /// slanted axis appear in no list.
        /// </summary>
        public static void SplitToXYZAxis(List<RGCurve> fromList, out List<RGCurve> xList, out List<RGCurve> yList, out List<RGCurve> zList)
        {
            xList = new List<RGCurve>();
            yList = new List<RGCurve>();
            zList = new List<RGCurve>();
            foreach (RGCurve nextCur in fromList)
            {
                if (MathUtils.ApproximatelyEquals(Math.Abs(nextCur.axis_x), 1))
                {
                    xList.Add(nextCur);
                }
                else if (MathUtils.ApproximatelyEquals(Math.Abs(nextCur.axis_y), 1))
                {
                    yList.Add(nextCur);
                }
                else if (MathUtils.ApproximatelyEquals(Math.Abs(nextCur.axis_z), 1))
                {
                    zList.Add(nextCur);
                }
            }
        }

        /// <summary>
        /// Returns a new list on each call; it is empty when no face qualifies.
        /// </summary>
        public static IEnumerable<RGCurve> GetCurves(IModelDoc2 doc, ISldWorks swApp)
        {
            List<RGCurve> resultList = new List<RGCurve>();

            foreach (var curBody in Utils.GetSolidBodiesFromDoc(doc))
            {
                foreach (var curFace in Utils.GetFacesAsEnum(curBody))
                {
                    Surface srf = curFace.IGetSurface();

                    if (srf.IsCylinder())
                    {
                        Feature curFeature = curFace.IGetFeature();

                        if (curFeature != null)
                        {
                            // The type name is lowercased before the comparison, so any casing of
                            // the hole wizard type name is skipped.
                            if (curFeature.GetTypeName2().ToLower() == "holewzd")
                                continue;
                        }

                        double[] revParams = srf.GetRevsurfParams() as double[];
                        // XOR keeps a face only when the sign test on the seventh revolved-surface
                        // value and the face's sense flag disagree.
                        if (((revParams[6] < 0) ^ curFace.FaceInSurfaceSense()))
                        {
                            double[] cylParams = srf.CylinderParams as double[];
                            // cylParams[6] is the cylinder radius, which is also the value stored
                            // as the curve radius below.
                            if (cylParams[6] > Utils.MAXIMUM_HOLE_RADIUS)
                                continue;

                            Vector3D curveVectorAxis = new Vector3D(cylParams[3], cylParams[4], cylParams[5]);

                            double[] parmBound = (double[])curFace.GetUVBounds();

                            double PARM_min = parmBound[0];  // U direction low parameter value
                            double PARM_max = parmBound[1];  // U direction high parameter value
                            double VCYL_min = parmBound[2];  // V direction low parameter value
                            double VCYL_max = parmBound[3];  // V direction high parameter value

                            // Only faces whose U range spans a full 2π are kept; a face with a U
                            // range of 0 to π is skipped.
                            if (MathUtils.ApproximatelyEquals(PARM_max - PARM_min, 2 * Math.PI))
                            {
                                // Both points use the same U and the two ends of the V range, so
                                // their distance is the face length along the axis, which is
                                // stored as the depth.
                                Point3D measureHighPoint = Utils.ToSharpPoint(srf.Evaluate(PARM_min, VCYL_max, 0, 0) as double[]);
                                Point3D measureLowPoint = Utils.ToSharpPoint(srf.Evaluate(PARM_min, VCYL_min, 0, 0) as double[]);

                                // Points at U = 0 and U = π are diametrically opposite on the
                                // circle, so their midpoint lies on the axis at the high V end.
                                Point3D measureHighPoint1 = Utils.ToSharpPoint(srf.Evaluate(0, VCYL_max, 0, 0) as double[]);
                                Point3D measureHighPoint2 = Utils.ToSharpPoint(srf.Evaluate(Math.PI, VCYL_max, 0, 0) as double[]);
                                Point3D measurePoint = new Point3D()
                                {
                                    X = (measureHighPoint1.X + measureHighPoint2.X) / 2,
                                    Y = (measureHighPoint1.Y + measureHighPoint2.Y) / 2,
                                    Z = (measureHighPoint1.Z + measureHighPoint2.Z) / 2
                                };

                                // The body is probed once along the axis and once along its
                                // negation from that axis point; only the first entry of each
                                // result is read.
                                var intersectResult = Utils.GetNumberOfIntersections(new IBody2[] { curFace.IGetBody() },
                                                                                    new Point3D[] { measurePoint },
                                                                                    curveVectorAxis,
                                                                                    swApp,
                                                                                    1E-6, 1E-6, false);

                                var intersectResult2 = Utils.GetNumberOfIntersections(new IBody2[] { curFace.IGetBody() },
                                                                                      new Point3D[] { measurePoint },
                                                                                      MathUtils.GetNegative(curveVectorAxis),
                                                                                      swApp,
                                                                                      1E-6, 1E-6, false);

                                // The hole counts as through only when neither ray hits the body.
                                bool isThroughHole = intersectResult[0] == 0 && intersectResult2[0] == 0;
                                Vector3D distanceVect = (measureHighPoint - measureLowPoint);
                                double distance = distanceVect.Length;

                                RGCurve newRGCurve = new RGCurve(measurePoint.X, measurePoint.Y, measurePoint.Z,
                                                                     curveVectorAxis.X, curveVectorAxis.Y, curveVectorAxis.Z,
                                                                     cylParams[6], distance, isThroughHole);
                                resultList.Add(newRGCurve);
                            }
                        }
                    }
                }
            }
            return resultList;
        }
    }
}
