/*
 * Draws a small circle of points around each point of the active sketch, laid in the plane normal
 * to the face at that point. Each left mouse release computes circles for sketch points whose long
 * ID is not yet in mPreview and adds them, then asks for a redraw. The buffer swap handler draws
 * every stored circle. Both handlers take the same lock on this because they share mPreview. A
 * point already in the cache is never recomputed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Utils;
using MathUtils = Utils.MathUtils;

namespace SwUtils.UI
{
    partial class SpotWeldPreview : IDisposable
    {
        ISldWorks mSwApp { get; set; }
        ISketch ActiveSketch { get { return mSwApp.IActiveDoc2.SketchManager.ActiveSketch; } }
        ModelView mView;
        Mouse mViewMouse;
        /// <summary>
        /// Keyed by the sketch point's long ID; each value is one circle with its center first.
        /// </summary>
        Dictionary<long, Point3D[]> mPreview;

        private int mViewMouse_MouseLBtnUpNotify(int X, int Y, int WParam)
        {
            calculatePreview();
            return 0;
        }

        private int mView_BufferSwapNotify()
        {
            lock(this)
            {
                foreach (var circle in mPreview)
                    OGL.DrawPoints(circle.Value);
            }
            return 0;
        }

        private void calculatePreview()
        {
            // New circles are computed outside the lock and merged in one locked step, so drawing
            // never waits on geometry work.
            Dictionary<long, Point3D[]> unlockedPreview = new Dictionary<long, Point3D[]>();

            object[] points = ActiveSketch.GetSketchPoints2() as object[];
            // With no sketch points nothing is added, but the views are still redrawn.
            if (points != null && points.Count() != 0)
            {
                foreach (ISketchPoint point in points)
                {
                    if (!mPreview.ContainsKey(Utils.GetLongID(point)))
                    {
                        Point3D[] circlePoints = calculatePreview(point);
                        // Points whose normal or transform cannot be found give null and get no
                        // entry, so the next click tries them again.
                        if (circlePoints != null && circlePoints.Any())
                            unlockedPreview.Add(Utils.GetLongID(point), circlePoints);
                    }
                }
            }

            lock (this)
            {
                foreach (var circle in unlockedPreview)
                    mPreview.Add(circle.Key, circle.Value);
            }
            mSwApp.IActiveDoc2.GraphicsRedraw2();
            mView.GraphicsRedraw(new int[] { });
        }

        private Point3D[] calculatePreview(ISketchPoint point)
        {
            // Diameter 0.375 inch, so the radius is 0.1875 inch, converted to meters.
            Point3D[] circlePoints = GetDefaultCircle(0.375 * MathUtils.InchToMeters / 2);

            Vector3D faceNormal = Utils.GetNormalAtPoint(point, mSwApp);
            // A zero normal means no face normal was found at the point, so no circle is made.
            if (!MathUtils.ApproximatelyEquals(faceNormal, new Vector3D()))
            {
                IMathTransform transform = GetTransform(Utils.GetGlobalCoordinates(point, mSwApp), faceNormal);

                if (transform != null)
                    return TransformPoints(circlePoints, transform);
            }
            return null;
        }

        /// <summary>
        /// Builds the circle in the XY plane around the origin: the center first, then rim points
        /// every 6 degrees (about 60, depending on rounding in the last step).
        /// </summary>
        private Point3D[] GetDefaultCircle(double radius)
        {
            List<Point3D> resultPoints = new List<Point3D>();
            resultPoints.Add(new Point3D(0, 0, 0));
            for (double u = 0; u <= 2 * Math.PI; u += 6 * Math.PI / 180)
            {
                resultPoints.Add(new Point3D(radius * Math.Cos(u), radius * Math.Sin(u), 0));
            }

            return resultPoints.ToArray();
        }

        /// <summary>
        /// Builds two temporary cylinders, one at the sketch point along the normal and one at the
        /// world origin along Z, and asks the modeler for the transform between them. This carries
        /// the XY circle to the sketch point's plane. Any exception is logged and gives null.
        /// </summary>
        private IMathTransform GetTransform(Point3D origin, Vector3D normal)
        {
            try
            {
                Modeler igeometryBuilder = mSwApp.IGetModeler();

                double[] cylParams1 = { origin.X, origin.Y, origin.Z, normal.X, normal.Y, normal.Z, 0.001, 0.01 };
                double[] cylParams2 = { 0, 0, 0, 0, 0, 1, 0.001, 0.01 };

                // Create cylinders
                IBody2 b1 = (igeometryBuilder.CreateBodyFromCyl(cylParams1)) as IBody2;
                IBody2 b2 = (igeometryBuilder.CreateBodyFromCyl(cylParams2)) as IBody2;

                // Get coincidence transform
                MathTransform resultTransform = null;

                b1.GetCoincidenceTransform(b2, out resultTransform);

                return resultTransform;
            }
            catch (Exception ex) { Log.Trace(ex); }
            return null;
        }

        /// <summary>
        /// Maps every point by the same matrix and keeps input order, so the center stays first.
        /// </summary>
        private Point3D[] TransformPoints(Point3D[] points, IMathTransform matrix)
        {
            Matrix3D matrix3d = asMatrix3d(matrix);

            List<Point3D> result = new List<Point3D>();

            foreach (Point3D point in points)
                result.Add(Point3D.Multiply(point, matrix3d));

            return result.ToArray();
        }

        /// <summary>
        /// The first nine ArrayData values fill the 3×3 rotation part, the next three become the
        /// translation offsets and the thirteenth goes into M44; the last three values are not
        /// read.
        /// </summary>
        public static Matrix3D asMatrix3d(IMathTransform matrix)
        {
            double[] pmat = (double[])matrix.ArrayData;

            return new Matrix3D()
            {
                M11 = pmat[0],
                M12 = pmat[1],
                M13 = pmat[2],
                M14 = 0,

                M21 = pmat[3],
                M22 = pmat[4],
                M23 = pmat[5],
                M24 = 0,

                M31 = pmat[6],
                M32 = pmat[7],
                M33 = pmat[8],
                M34 = 0,

                OffsetX = pmat[9],
                OffsetY = pmat[10],
                OffsetZ = pmat[11],
                M44 = pmat[12],
            };
        }
    }
}
