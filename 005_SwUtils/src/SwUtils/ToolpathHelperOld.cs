/*
 * Samples a solid body on a regular grid inside its axis-aligned bounding box and estimates how
 * much of that box lies inside the body, near its surface, or far from it. The constructor does
 * all the work. It rotates the body and finds its bounds, then classifies each of 16×16×16 grid
 * points by ray parity and by distance to the nearest face. It then walks the 15×15×15 cells and
 * sums their volumes by three methods into the public totals. Each cell's results are stored on
 * the MeshPoint at its lowest corner; the getters sort those points into lists on first use, and
 * the two Create methods add the rotated body or one cell as a feature to the active SolidWorks
 * part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;
using System.Windows.Media.Media3D;
using SolidWorks.Interop.sldworks;
using Microsoft.Win32.SafeHandles;
using RayTracingUtils;

namespace SwUtils
{
    public class ToolpathHelperOld
    {

        /// <summary>
        /// Cells per axis; the grid holds one more sample per axis (16), so the point count and the
        /// costly face-distance work grow with the cube of this value.
        /// </summary>
        private const int NUMBER_OF_STEPS = 15;

        private ISldWorks mSwApp;

        private MathTransform mTransform;

        /// <summary>
        /// Body after RotateIntoXY; all grid points, faces and tessellation are in this rotated
        /// frame, not the input body's frame.
        /// </summary>
        private IBody2 mTransformedBody;

        /// <summary>
        /// Faces of the rotated body, read once so DistanceToTheBody can scan them for every grid
        /// point.
        /// </summary>
        private IFace2[] Faces;

        /// <summary>
        /// Indexed [i, j, k] along X, Y, Z; each index runs 0..NUMBER_OF_STEPS, and index
        /// NUMBER_OF_STEPS appears only as a cell's far corner.
        /// </summary>
        private MeshPoint[,,] MeshPoints;
        /// <summary>
        /// Per-cell edge vectors; each lies along one standard axis with length extent /
        /// NUMBER_OF_STEPS, taken from the shrunk box.
        /// </summary>
        private Vector3D mXStep;
        private Vector3D mYStep;
        private Vector3D mZStep;

        /// <summary>
        /// Threshold between close and far outside points: one eighth of an inch expressed in
        /// meters, about 0.003175 m.
        /// </summary>
        public static double ROUGH_CUT_DISTANCE = 0.125 * MathUtils.InchToMeters;

        /// <summary>
        /// Each of these adds a full cell volume for every cell with at least one far, close or
        /// dirty corner respectively, so a single cell can add to both CloseVolume and
        /// FarAwayVolume.
        /// </summary>
        public double DirtySquaresVolume = 0;
        public double FarAwayVolume = 0;
        public double CloseVolume = 0;

        public ToolpathHelperOld(
            IBody2 body,
            LargestBoxHelper boxHelper,
            ISldWorks swApp)

        {
            Log.TraceTime("Starting ToolpathHelperOld");
            mSwApp = swApp;
            // Rotates the body using the box helper's X axis and keeps the transform in
            // mTransform; everything after this works on the rotated body.
            mTransformedBody = Utils.RotateIntoXY(body, boxHelper.XAxis.ToDoubleArray(), swApp, out mTransform);

            Point3D minPoint = new Point3D();
            Point3D maxPoint = new Point3D();
            // Extreme points in the negative and positive direction of each axis give the min and
            // max corners of the axis-aligned bounding box.
            minPoint.X = Utils.GetExtremePoint(mTransformedBody, MathUtils.GetNegative(MathUtils.Standard_X)).X;
            minPoint.Y = Utils.GetExtremePoint(mTransformedBody, MathUtils.GetNegative(MathUtils.Standard_Y)).Y;
            minPoint.Z = Utils.GetExtremePoint(mTransformedBody, MathUtils.GetNegative(MathUtils.Standard_Z)).Z;
            maxPoint.X = Utils.GetExtremePoint(mTransformedBody, MathUtils.Standard_X).X;
            maxPoint.Y = Utils.GetExtremePoint(mTransformedBody, MathUtils.Standard_Y).Y;
            maxPoint.Z = Utils.GetExtremePoint(mTransformedBody, MathUtils.Standard_Z).Z;

            mXStep = MathUtils.Standard_X * (maxPoint.X - minPoint.X) / NUMBER_OF_STEPS;
            mYStep = MathUtils.Standard_Y * (maxPoint.Y - minPoint.Y) / NUMBER_OF_STEPS;
            mZStep = MathUtils.Standard_Z * (maxPoint.Z - minPoint.Z) / NUMBER_OF_STEPS;

            // move the box back 1/500 of the step
            minPoint += mXStep / 500 + mYStep / 500 + mZStep / 500;
            maxPoint -= mXStep / 500 + mYStep / 500 + mZStep / 500;


            // Steps are recomputed from the shrunk box so that 15 steps from minPoint land exactly
            // on maxPoint; e.g. an extent of 15 gives a step of 1, shrinks by 0.002 at each end to
            // 14.996, and the new step is 0.99973.
            mXStep = MathUtils.Standard_X * (maxPoint.X - minPoint.X) / NUMBER_OF_STEPS;
            mYStep = MathUtils.Standard_Y * (maxPoint.Y - minPoint.Y) / NUMBER_OF_STEPS;
            mZStep = MathUtils.Standard_Z * (maxPoint.Z - minPoint.Z) / NUMBER_OF_STEPS;

            // The cubes volume => Bit Volume,
            // Each equal part is 1/8 of the volume
            var bitVolume = mXStep.Length * mYStep.Length * mZStep.Length;
            var bitPointVolume = bitVolume / 8;

            // Length of the cell's space diagonal; half of it is the blend width used by
            // CalculateDistanceCorrection.
            var bitDiagonal = (mXStep + mYStep + mZStep).Length;

            Log.Trace("Bit Volume : " + bitVolume.ToString());

            Faces = Utils.GetFacesAsEnum(mTransformedBody).ToArray();

            var triangles = Utils.Tessellate(mTransformedBody);
            // One tracer along Standard_X, built from the tessellated body, is reused for every
            // inside test.
            var tracer = new ParallelRayTriIntersector(MathUtils.Standard_X, triangles, true);

            Log.TraceTime("Starting mapping");
            // 16×16×16 = 4096 samples, each running one ray test and one closest-point query per
            // face.
            MeshPoints = new MeshPoint[NUMBER_OF_STEPS + 1, NUMBER_OF_STEPS + 1, NUMBER_OF_STEPS + 1];

            for (int i = 0; i < NUMBER_OF_STEPS + 1; i++)
            {
                for (int j = 0; j < NUMBER_OF_STEPS + 1; j++)
                {
                    for (int k = 0; k < NUMBER_OF_STEPS + 1; k++)
                    {
                        // Grid point (i, j, k) is minPoint plus i, j and k whole steps, so index
                        // 15 on an axis reaches maxPoint.
                        var point = minPoint + mXStep * i + mYStep * j + mZStep * k;

                        bool isInside = IsInsideTheBody(point, tracer);
                        double distance = DistanceToTheBody(point);

                        MeshPoints[i, j, k] = new MeshPoint(point, isInside, distance, i, j, k);
                    }
                }
            }

            Log.TraceTime("Starting calculating");

            // Cells run 0..14 on each axis because GetRelatedPoints reads index + 1; the point at
            // a cell's low corner carries that cell's results.
            for (int i = 0; i < NUMBER_OF_STEPS; i++)
            {
                for (int j = 0; j < NUMBER_OF_STEPS; j++)
                {
                    for (int k = 0; k < NUMBER_OF_STEPS; k++)
                    {
                        var meshPoint = MeshPoints[i, j, k];
                        int totalInsideBits = 0;
                        int totalCloseBits = 0;
                        int totalFarBits = 0;

                        // Each corner lands in exactly one of inside, close or far, so the three
                        // counts always add up to 8.
                        var relatedPoints = this.GetRelatedPoints(i, j, k, MeshPoints);
                        foreach (var item in relatedPoints)
                        {
                            if (item.IsInside)
                                totalInsideBits++;
                            else
                            {
                                if (item.DistanceToTheBody < ROUGH_CUT_DISTANCE)
                                    totalCloseBits++;
                                else
                                    totalFarBits++;
                            }
                        }
                        // The chained assignment stores the corner-weighted volume on the cell and
                        // adds it to the class total; e.g. 3 close corners give 3/8 of the cell
                        // volume.
                        CloseVolume2 += meshPoint.CloseVolume2 = totalCloseBits * bitPointVolume;
                        FarAwayVolume2 += meshPoint.FarAwayVolume2 = totalFarBits * bitPointVolume;
                        meshPoint.BitsInside = totalInsideBits;
                        meshPoint.BitsClose = totalCloseBits;
                        meshPoint.BitsFar = totalFarBits;


                        // A dirty cell's method-3 volumes are built up from zero by distance
                        // blending; a cell whose 8 corners share one class copies its method-2
                        // volumes, which are both zero for an all-inside cell.
                        if (meshPoint.IsDirty)
                            this.CalculateDistanceCorrection(meshPoint, relatedPoints, bitPointVolume, bitDiagonal);
                        else
                        {
                            meshPoint.CloseVolume3 = meshPoint.CloseVolume2;
                            meshPoint.FarAwayVolume3 = meshPoint.FarAwayVolume2;
                        }

                        CloseVolume3 += meshPoint.CloseVolume3;
                        FarAwayVolume3 += meshPoint.FarAwayVolume3;

                        if (meshPoint.HasCloseBits)
                            CloseVolume += bitVolume;

                        if (meshPoint.HasFarBits)
                            FarAwayVolume += bitVolume;

                        if (meshPoint.IsDirty)
                            DirtySquaresVolume += bitVolume;
                    }
                }
            }

            Log.TraceTime("ToolPath done");
        }

        /// <summary>
        /// Adds one eighth of the cell volume per corner, split between close and far according to
        /// two blend bands, each half a cell diagonal wide: one at the surface and one around
        /// ROUGH_CUT_DISTANCE. The method only adds to CloseVolume3 and FarAwayVolume3, so these
        /// must start at zero for the cell.
        /// </summary>
        private void CalculateDistanceCorrection(MeshPoint meshPoint, IEnumerable<MeshPoint> relatedPoints, double pointVolume, double bitDiagonal)
        {
            foreach (var item in relatedPoints)
            {

                // An inside corner within half a diagonal of the surface adds a close share that
                // falls from 1 at distance 0 to 0 at the band edge; deeper inside corners add
                // nothing.
                if (item.IsInside)
                {
                    if (item.DistanceToTheBody < bitDiagonal / 2)
                        meshPoint.CloseVolume3 += GetDistancePecentage(bitDiagonal / 2, 0, item.DistanceToTheBody) * pointVolume;
                }
                else
                {
                    // IsClose and Isfar read ToolpathHelper.ROUGH_CUT_DISTANCE.
                    if (item.IsClose)
                    {
                        // A close corner within the surface band gets a close share that rises
                        // from 0 at the surface to 1 at half a diagonal.
                        if (item.DistanceToTheBody < bitDiagonal / 2)
                            meshPoint.CloseVolume3 += GetDistancePecentage(0, bitDiagonal / 2, item.DistanceToTheBody) * pointVolume;
                        else
                        {
                            // Near the threshold the corner is split: the close share is 1 at
                            // ROUGH_CUT_DISTANCE minus half a diagonal and 0 at
                            // ROUGH_CUT_DISTANCE, and the rest goes to far.
                            if (item.DistanceToTheBody > ROUGH_CUT_DISTANCE - bitDiagonal / 2)
                            {
                                var percentage = GetDistancePecentage(ROUGH_CUT_DISTANCE, ROUGH_CUT_DISTANCE - bitDiagonal / 2, item.DistanceToTheBody);

                                meshPoint.CloseVolume3 += percentage * pointVolume;
                                meshPoint.FarAwayVolume3 += (1 - percentage) * pointVolume;
                            }
                            else
                                meshPoint.CloseVolume3 += pointVolume;
                        }
                    }
                    else
                    {
                        if (item.Isfar)
                        {
                            // A far corner within half a diagonal past the threshold is split the
                            // same way; e.g. with half a diagonal of 0.001 m, a corner at 0.003675
                            // m gives (0.003675 − 0.004175) / (0.003175 − 0.004175) = 0.5, so half
                            // close and half far.
                            if (item.DistanceToTheBody < ROUGH_CUT_DISTANCE + bitDiagonal / 2)
                            {
                                var percentage = GetDistancePecentage(ROUGH_CUT_DISTANCE + bitDiagonal / 2, ROUGH_CUT_DISTANCE, item.DistanceToTheBody);

                                meshPoint.CloseVolume3 += percentage * pointVolume;
                                meshPoint.FarAwayVolume3 += (1 - percentage) * pointVolume;
                            }
                            else
                                meshPoint.FarAwayVolume3 += pointVolume;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Gives the linear position of acualValue between the two anchors, 0 at zeroPercent and 1
        /// at hundredPercent; the anchors may come in either order, e.g. (0.002, 0, 0.0005) gives
        /// 0.75. The result is not clamped to 0..1.
        /// </summary>
        private double GetDistancePecentage(double zeroPercent, double hundredPercent, double acualValue)
        {
            return (acualValue - zeroPercent) / (hundredPercent - zeroPercent);
        }

        /// <summary>
        /// Even-odd rule: an odd count of ray crossings with the tessellated body means the point
        /// is inside.
        /// </summary>
        public bool IsInsideTheBody(Point3D point, ParallelRayTriIntersector tracer)
        {
            return Utils.GetNumberOfIntersectionsFast(point, tracer, tolerance: 1e-06, negate: false) % 2 != 0;
        }

        /// <summary>
        /// Smallest distance from the point to the closest point on any face of the rotated body;
        /// if the body has no faces, the result stays double.MaxValue, which counts as far.
        /// </summary>
        private double DistanceToTheBody(Point3D point)
        {
            double minDistance = double.MaxValue;

            foreach (var face in Faces)
            {
                var closestPoint = (face.GetClosestPointOn(point.X, point.Y, point.Z) as double[]).ToSharpPoint();
                minDistance = Math.Min(minDistance, (point - closestPoint).Length);
            }

            return minDistance;
        }

        /// <summary>
        /// Returns the 8 corners of cell (i, j, k): the low corner, three one-step neighbors, three
        /// two-step neighbors and the opposite corner. i, j and k must be at most NUMBER_OF_STEPS -
        /// 1, or the + 1 indices leave the array.
        /// </summary>
        private IEnumerable<MeshPoint> GetRelatedPoints(int i, int j, int k, MeshPoint[,,] map)
        {
            return new MeshPoint[]
                    {
                        map[i, j, k],
                        map[i+1, j, k],

                        map[i, j+1, k],
                        map[i, j, k+1],

                        map[i+1, j+1, k],
                        map[i, j+1, k+1],
                        map[i+1, j, k+1],

                        map[i+1, j+1, k+1],
                    };
        }

        /// <summary>
        /// These caches are filled together by FillPointArrays; null means they are not yet filled.
        /// </summary>
        private IEnumerable<MeshPoint> DirtyPoints
        {
            get;
            set;
        }

        private IEnumerable<MeshPoint> ClosePoints
        {
            get;
            set;
        }
        private IEnumerable<MeshPoint> FarPoints
        {
            get;
            set;
        }

        private IEnumerable<MeshPoint> ClosePoints2
        {
            get;
            set;
        }
        private IEnumerable<MeshPoint> FarPoints2
        {
            get;
            set;
        }
        private IEnumerable<MeshPoint> ClosePoints3
        {
            get;
            set;
        }
        private IEnumerable<MeshPoint> FarPoints3
        {
            get;
            set;
        }

        /// <summary>
        /// Sorts every cell point into seven lists by its flags and volumes, then publishes them;
        /// the locals shadow the properties, hence the this. assignments.
        /// </summary>
        private void FillPointArrays()
        {
            List<MeshPoint> DirtyPoints = new List<MeshPoint>();
            List<MeshPoint> ClosePoints = new List<MeshPoint>();
            List<MeshPoint> FarPoints = new List<MeshPoint>();

            List<MeshPoint> ClosePoints2 = new List<MeshPoint>();
            List<MeshPoint> FarPoints2 = new List<MeshPoint>();
            List<MeshPoint> ClosePoints3 = new List<MeshPoint>();
            List<MeshPoint> FarPoints3 = new List<MeshPoint>();

            for (int i = 0; i < NUMBER_OF_STEPS; i++)
            {
                for (int j = 0; j < NUMBER_OF_STEPS; j++)
                {
                    for (int k = 0; k < NUMBER_OF_STEPS; k++)
                    {
                        var meshPoint = MeshPoints[i, j, k];
                        if (meshPoint.IsDirty)
                            DirtyPoints.Add(meshPoint);

                        if (meshPoint.HasCloseBits)
                            ClosePoints.Add(meshPoint);

                        if (meshPoint.HasFarBits)
                            FarPoints.Add(meshPoint);

                        if (meshPoint.CloseVolume2 > 0)
                            ClosePoints2.Add(meshPoint);

                        if (meshPoint.FarAwayVolume2 > 0)
                            FarPoints2.Add(meshPoint);

                        if (meshPoint.CloseVolume3 > 0)
                            ClosePoints3.Add(meshPoint);

                        if (meshPoint.FarAwayVolume3 > 0)
                            FarPoints3.Add(meshPoint);
                    }
                }
            }

            this.DirtyPoints = DirtyPoints;
            this.ClosePoints = ClosePoints;
            this.FarPoints = FarPoints;

            this.ClosePoints2 = ClosePoints2;
            this.FarPoints2 = FarPoints2;
            this.ClosePoints3 = ClosePoints3;
            this.FarPoints3 = FarPoints3;
        }

        /// <summary>
        /// Each getter fills all the caches on its first call, so later calls from any getter
        /// return the same lists without rescanning.
        /// </summary>
        public IEnumerable<MeshPoint> GetDirtyPoints()
        {
            if (DirtyPoints == null)
                FillPointArrays();

            return DirtyPoints;
        }
        public IEnumerable<MeshPoint> GetClosePoints()
        {
            if (ClosePoints == null)
                FillPointArrays();

            return ClosePoints;
        }
        public IEnumerable<MeshPoint> GetFarPoints()
        {
            if (FarPoints == null)
                FillPointArrays();

            return FarPoints;
        }

        /// <summary>
        /// Method-3 (distance-blended) cells with a positive close or far volume.
        /// </summary>
        public IEnumerable<MeshPoint> GetCloseDistancePoints()
        {
            if (ClosePoints3 == null)
                FillPointArrays();

            return ClosePoints3;
        }
        public IEnumerable<MeshPoint> GetFarDistancePoints()
        {
            if (FarPoints3 == null)
                FillPointArrays();

            return FarPoints3;
        }

        /// <summary>
        /// Method-2 (corner-count) cells with a positive close or far volume.
        /// </summary>
        public IEnumerable<MeshPoint> GetClosePercentagePoints()
        {
            if (ClosePoints2 == null)
                FillPointArrays();

            return ClosePoints2;
        }
        public IEnumerable<MeshPoint> GetFarPercentagePoints()
        {
            if (FarPoints2 == null)
                FillPointArrays();

            return FarPoints2;
        }

        /// <summary>
        /// Returns the 15×15×15 = 3375 cell points in i, j, k order, leaving out the extra far-edge
        /// samples at index 15.
        /// </summary>
        public IEnumerable<MeshPoint> GetAllPoints()
        {
            var points = new List<MeshPoint>();
            for (int i = 0; i < NUMBER_OF_STEPS; i++)
            {
                for (int j = 0; j < NUMBER_OF_STEPS; j++)
                {
                    for (int k = 0; k < NUMBER_OF_STEPS; k++)
                    {
                        points.Add(MeshPoints[i, j, k]);

                    }
                }
            }

            return points;
        }

        /// <summary>
        /// One grid sample; when it is a cell's low corner, it also holds the corner counts and
        /// volumes for that cell.
        /// </summary>
        public class MeshPoint
        {
            private int I;
            private int J;
            private int K;

            public Point3D Point { get; set; }
            public int BitsInside { get; set; }
            public int BitsClose { get; set; }
            public int BitsFar { get; set; }

            public bool HasBitsInside { get { return this.BitsInside > 0; } }

            public bool IsInside { get; set; }

            public double DistanceToTheBody { get; set; }

            /// <summary>
            /// True unless all 8 corners fall in one class; since the counts add to 8, a cell is
            /// dirty exactly when its corners mix classes.
            /// </summary>
            public bool IsDirty
            {
                get
                {
                    return this.BitsFar != 8 && this.BitsClose != 8 && this.BitsInside != 8;
                }
            }
            /// <summary>
            /// Compares against ToolpathHelper.ROUGH_CUT_DISTANCE; a point outside the body is
            /// exactly one of close or far.
            /// </summary>
            public bool IsClose
            {
                get
                {
                    return !this.IsInside && this.DistanceToTheBody < ToolpathHelper.ROUGH_CUT_DISTANCE;
                }
            }
            public bool Isfar
            {
                get
                {
                    return !this.IsInside && this.DistanceToTheBody >= ToolpathHelper.ROUGH_CUT_DISTANCE;
                }
            }

            public bool HasCloseBits
            {
                get
                {
                    return this.BitsClose > 0;
                }
            }

            public bool HasFarBits
            {
                get
                {
                    return this.BitsFar > 0;
                }
            }

            /// <summary>
            /// Method 2 counts eighths of the cell by corner class; method 3 adds distance blending
            /// for dirty cells.
            /// </summary>
            public double FarAwayVolume2 { get; set; }

            public double CloseVolume2 { get; set; }

            public double FarAwayVolume3 { get; set; }

            public double CloseVolume3 { get; set; }

            public MeshPoint(Point3D point, bool isInside, double distanceToTheBody, int i, int j, int k)
            {
                this.Point = point;
                this.IsInside = isInside;
                this.DistanceToTheBody = distanceToTheBody;
                I = i;
                J = j;
                K = k;
            }

            /// <summary>
            /// Two-digit grid indices, e.g. "03  12  00".
            /// </summary>
            public override string ToString()
            {
                return I.ToString("00") + "  " + J.ToString("00") + "  " + K.ToString("00");
            }
        }


        /// <summary>
        /// Class totals of the per-cell method-2 and method-3 volumes, summed in the constructor.
        /// </summary>
        public double FarAwayVolume2 = 0;
        public double CloseVolume2 = 0;

        public double FarAwayVolume3 = 0;
        public double CloseVolume3 = 0;

        /// <summary>
        /// Adds the rotated body to the active document as a feature; the document must be a part
        /// for the IPartDoc cast to succeed.
        /// </summary>
        public void CreateTransformedBody()
        {
            var doc = ((IPartDoc)mSwApp.IActiveDoc);

            doc.CreateFeatureFromBody3(mTransformedBody, false, 0);
        }

        /// <summary>
        /// Builds a box the size of one cell at the given point, shifted half a step in X and Y but
        /// not Z, and adds it to the active part as a feature. The array holds a position, the
        /// direction (0, 0, 1) and the X, Y and Z step lengths as sizes, in the layout
        /// CreateBodyFromBox3 reads.
        /// </summary>
        public void CreateMeshPointBody(MeshPoint point)
        {

            var moveTo = point.Point;

            moveTo = moveTo + mXStep / 2;
            moveTo = moveTo + mYStep / 2;

            double[] vInputProfilePointsArray = new double[9];

            vInputProfilePointsArray[0] = moveTo.X;
            vInputProfilePointsArray[1] = moveTo.Y;
            vInputProfilePointsArray[2] = moveTo.Z;
            vInputProfilePointsArray[3] = 0;
            vInputProfilePointsArray[4] = 0;
            vInputProfilePointsArray[5] = 1;
            vInputProfilePointsArray[6] = mXStep.Length;
            vInputProfilePointsArray[7] = mYStep.Length;
            vInputProfilePointsArray[8] = mZStep.Length;

            var body = mSwApp.IGetModeler().CreateBodyFromBox3(vInputProfilePointsArray);

            var doc2 = ((IPartDoc)mSwApp.IActiveDoc2);

            doc2.CreateFeatureFromBody3(body, false, 0);
        }
    }
}
