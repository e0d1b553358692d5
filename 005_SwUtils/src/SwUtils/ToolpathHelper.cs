/*
 * Measures how much of a solid body's bounding-box volume lies inside the body, within
 * ROUGH_CUT_DISTANCE of its surface, or farther out. The constructor does all the work. It rotates
 * the body into XY and lays a 16×16×16 node grid over the bounding box. It marks each node inside
 * or outside by ray-crossing parity and measures its distance to faces found through a coarse
 * 3×3×3 bucket map. It then walks the 15×15×15 cells between nodes and sums volumes three ways
 * into the public totals at the end. The Filling points getters lazily sort cells by those
 * results, and the Debug methods insert bodies into the active SolidWorks part.
 */
using RayTracingUtils;
using SolidWorks.Interop.sldworks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Utils;

namespace SwUtils
{
    public class ToolpathHelper
    {
        /// <summary>
        /// Cells per axis. The node grid has one more layer, so there are 16 nodes per axis and 15³
        /// = 3375 cells.
        /// </summary>
        private const int NUMBER_OF_STEPS = 15;
        /// <summary>
        /// Close/far threshold: 0.125 inch converted to meters. It is public and mutable.
        /// MeshPoint.IsClose and Isfar read it on every call, while the counts and volumes the
        /// constructor stores used the value at construction.
        /// </summary>
        public static double ROUGH_CUT_DISTANCE = 0.125 * MathUtils.InchToMeters;

        private ISldWorks mSwApp;
        /// <summary>
        /// Filled by RotateIntoXY. Every point, face and distance in this class is in that rotated
        /// frame, not the body's original frame.
        /// </summary>
        private MathTransform mTransform;
        private IBody2 mTransformedBody;
        /// <summary>
        /// Corners of the rotated body's axis-aligned bounding box, shrunk slightly inward by the
        /// constructor. The node grid and GetPointGridId both scale against them.
        /// </summary>
        private Point3D mOrigin;
        private Point3D mEnd;
        /// <summary>
        /// Coarse 3×3×3 map from regions of the bounding box to the faces whose boxes reach them.
        /// DistanceToTheBody uses it so it need not test every face.
        /// </summary>
        private List<IFace2>[,,] FacesMap;
        private const int NUMBER_OF_FACES = 3;
        /// <summary>
        /// Grid nodes indexed [i, j, k]. A node also stands for the cell reaching to (i+1, j+1,
        /// k+1), so its volume fields are only filled for indices below NUMBER_OF_STEPS.
        /// </summary>
        private MeshPoint[,,] MeshPoints;
        private Vector3D mXStep;
        private Vector3D mYStep;
        private Vector3D mZStep;

        public ToolpathHelper(IBody2 body, LargestBoxHelper boxHelper, ISldWorks swApp)
        {
            Log.TraceTime("Starting ToolpathHelper");

            mSwApp = swApp;
            mTransformedBody = Utils.RotateIntoXY(body, boxHelper.XAxis.ToDoubleArray(), swApp, out mTransform); 

            // Each minimum comes from the extreme point toward the negative axis and each maximum
            // from the positive axis, one coordinate per query.
            mOrigin.X = Utils.GetExtremePoint(mTransformedBody, MathUtils.GetNegative(MathUtils.Standard_X)).X;
            mOrigin.Y = Utils.GetExtremePoint(mTransformedBody, MathUtils.GetNegative(MathUtils.Standard_Y)).Y;
            mOrigin.Z = Utils.GetExtremePoint(mTransformedBody, MathUtils.GetNegative(MathUtils.Standard_Z)).Z;

            mEnd.X = Utils.GetExtremePoint(mTransformedBody, MathUtils.Standard_X).X;
            mEnd.Y = Utils.GetExtremePoint(mTransformedBody, MathUtils.Standard_Y).Y;
            mEnd.Z = Utils.GetExtremePoint(mTransformedBody, MathUtils.Standard_Z).Z;

            mXStep = MathUtils.Standard_X * ((mEnd.X - mOrigin.X) / NUMBER_OF_STEPS);
            mYStep = MathUtils.Standard_Y * ((mEnd.Y - mOrigin.Y) / NUMBER_OF_STEPS);
            mZStep = MathUtils.Standard_Z * ((mEnd.Z - mOrigin.Z) / NUMBER_OF_STEPS);

            // Moves both corners inward by 1/500 of a step on every axis, so the outer node layers
            // sit just inside the extreme points rather than on them. Example: a 0.15 m X extent
            // gives a 0.01 m step and a 0.00002 m shrink per side, for a new step of 0.14996 / 15
            // ≈ 0.0099973 m.
            mOrigin += mXStep / 500 + mYStep / 500 + mZStep / 500;
            mEnd -= mXStep / 500 + mYStep / 500 + mZStep / 500;

            // Steps are recomputed after shrinking; otherwise the last node would land beyond
            // mEnd.
            mXStep = MathUtils.Standard_X * ((mEnd.X - mOrigin.X) / NUMBER_OF_STEPS);
            mYStep = MathUtils.Standard_Y * ((mEnd.Y - mOrigin.Y) / NUMBER_OF_STEPS);
            mZStep = MathUtils.Standard_Z * ((mEnd.Z - mOrigin.Z) / NUMBER_OF_STEPS);

            // Volume of one cell. It is split evenly among the cell's 8 corners, hence
            // pointVolume. bitDiagonal is the cell's space diagonal, and half of it is the blend
            // width in CalculateDistanceCorrection.
            double cuttingBitVolume = mXStep.Length * mYStep.Length * mZStep.Length;
            double pointVolume = cuttingBitVolume / 8;
            double bitDiagonal = (mXStep + mYStep + mZStep).Length;

            Log.Trace("Bit Volume : " + cuttingBitVolume);

            Log.TraceTime("Starting mapping faces");

            // Must run after mOrigin and mEnd are final, because faces are bucketed through
            // GetPointGridId.
            FacesMap = GetFacesMap(mTransformedBody);
            var planes = Utils.Tessellate(mTransformedBody);
            // The inside test casts rays along +X against the triangles of the tessellated body.
            ParallelRayTriIntersector tracer = new ParallelRayTriIntersector(MathUtils.Standard_X, planes, feedbackOff: true);
            Log.TraceTime("Starting mapping points");
            MeshPoints = new MeshPoint[NUMBER_OF_STEPS + 1, NUMBER_OF_STEPS + 1, NUMBER_OF_STEPS + 1];
            // Inclusive bounds place nodes on both ends, giving 16 per axis.
            for (int i = 0; i <= NUMBER_OF_STEPS; i++)
                for (int j = 0; j <= NUMBER_OF_STEPS; j++)
                    for (int k = 0; k <= NUMBER_OF_STEPS; k++)
                    {
                        var point = mOrigin + mXStep * i + mYStep * j + mZStep * k;
                        bool isInside = IsInsideTheBody(point, tracer);
                        double distanceToTheBody = DistanceToTheBody(point);
                        MeshPoints[i, j, k] = new MeshPoint(point, isInside, distanceToTheBody, i, j, k);
                    }

            Log.TraceTime("Starting calculating");
            // Exclusive bounds: each (i, j, k) is a cell whose corners GetRelatedPoints reads at
            // index +1 on every axis.
            for (int i = 0; i < NUMBER_OF_STEPS; i++)
                for (int j = 0; j < NUMBER_OF_STEPS; j++)
                    for (int k = 0; k < NUMBER_OF_STEPS; k++)
                    {
                        var meshPoint = MeshPoints[i, j, k];
                        int inside = 0;
                        int close = 0;
                        int far = 0;
                        var relatedPoints = GetRelatedPoints(i, j, k, MeshPoints);
                        // Uses the same precedence as MeshPoint: inside first, then close if
                        // nearer than ROUGH_CUT_DISTANCE, else far. So inside + close + far is
                        // always 8.
                        foreach (var point in relatedPoints)
                        {
                            if (point.IsInside)
                                inside++;
                            else if (point.DistanceToTheBody < ROUGH_CUT_DISTANCE)
                                close++;
                            else
                                far++;
                        }

                        // Each close or far corner adds an eighth of the cell. For example, 3
                        // close and 5 far corners give 3/8 and 5/8 of the cell. Inside corners add
                        // to neither.
                        CloseVolume2 += meshPoint.CloseVolume2 = close * pointVolume;
                        FarAwayVolume2 += meshPoint.FarAwayVolume2 = far * pointVolume;
                        meshPoint.BitsInside = inside;
                        meshPoint.BitsClose = close;
                        meshPoint.BitsFar = far;

                        // Mixed cells get distance-weighted volumes. Uniform cells keep the
                        // corner-count values, since all 8 corners agree.
                        if (meshPoint.IsDirty)
                            CalculateDistanceCorrection(meshPoint, relatedPoints, pointVolume, bitDiagonal);
                        else
                        {
                            meshPoint.CloseVolume3 = meshPoint.CloseVolume2;
                            meshPoint.FarAwayVolume3 = meshPoint.FarAwayVolume2;
                        }

                        CloseVolume3 += meshPoint.CloseVolume3;
                        FarAwayVolume3 += meshPoint.FarAwayVolume3;

                        // The coarsest measure counts the whole cell for any close or far corner.
                        // A mixed cell can therefore add its full volume to both CloseVolume and
                        // FarAwayVolume.
                        if (meshPoint.HasCloseBits)
                            CloseVolume += cuttingBitVolume;
                        if (meshPoint.HasFarBits)
                            FarAwayVolume += cuttingBitVolume;
                        if (meshPoint.IsDirty)
                            DirtySquaresVolume += cuttingBitVolume;
                    }
            Log.TraceTime("ToolPath done");
        }

        /// <summary>
        /// Builds CloseVolume3 and FarAwayVolume3 of a mixed cell, starting from zero. Each
        /// corner's eighth is blended linearly over h, half the cell diagonal, at the surface and
        /// at R = ROUGH_CUT_DISTANCE. Example with h = 0.002 and R = 0.003175: a close corner at d
        /// = 0.0025 fails d &lt; h but passes d &gt; R - h. That gives (R - d) / h = 0.3375 close
        /// and 0.6625 far.
        /// </summary>
        private void CalculateDistanceCorrection(MeshPoint meshPoint, IEnumerable<MeshPoint> relatedPoints, double pointVolume, double bitDiagonal)
        {
            foreach (var point in relatedPoints)
            {
                if (point.IsInside)
                {
                    // An inside corner at the surface (d = 0) counts fully as close, falling
                    // linearly to nothing at d = h. Deeper inside corners add nothing to either
                    // total.
                    if (point.DistanceToTheBody < bitDiagonal / 2)
                        meshPoint.CloseVolume3 += GetDistancePecentage(bitDiagonal/2, 0, point.DistanceToTheBody) * pointVolume;
                    continue;
                }
                if (point.IsClose)
                {
                    // A close corner on the surface adds nothing, rising to a full close eighth at
                    // d = h. If h is so large that this range overlaps the one near R, this branch
                    // wins.
                    if (point.DistanceToTheBody < bitDiagonal / 2)
                        meshPoint.CloseVolume3 += GetDistancePecentage(0, bitDiagonal / 2, point.DistanceToTheBody) * pointVolume;
                    else if (point.DistanceToTheBody > ROUGH_CUT_DISTANCE - bitDiagonal / 2)
                    {
                        // The share is (R - d) / h: 1 at d = R - h and 0 at d = R, with the
                        // remainder going to far.
                        var percentage = GetDistancePecentage(ROUGH_CUT_DISTANCE, ROUGH_CUT_DISTANCE - bitDiagonal / 2, point.DistanceToTheBody);
                        meshPoint.CloseVolume3 += percentage * pointVolume;
                        meshPoint.FarAwayVolume3 += (1 - percentage) * pointVolume;
                    }
                    else
                        meshPoint.CloseVolume3 += pointVolume;
                    continue;
                }
                if (point.Isfar)
                {
                    if (point.DistanceToTheBody < ROUGH_CUT_DISTANCE + bitDiagonal / 2)
                    {
                        // The share is (R + h - d) / h: a far corner right at R is all close, and
                        // one at R + h is all far.
                        var percentage = GetDistancePecentage(ROUGH_CUT_DISTANCE + bitDiagonal / 2, ROUGH_CUT_DISTANCE, point.DistanceToTheBody);
                        meshPoint.CloseVolume3 += percentage * pointVolume;
                        meshPoint.FarAwayVolume3 += (1 - percentage) * pointVolume;
                    }
                    else
                        meshPoint.FarAwayVolume3 += pointVolume;
                }
            }
        }

        /// <summary>
        /// Gives the linear position of acualValue between the bounds: 0 at zeroPercent and 1 at
        /// hundredPercent, outside [0, 1] beyond them. For example, (0, 2, 0.5) gives 0.25 and (2,
        /// 0, 0.5) gives 0.75. Equal bounds divide by zero in double arithmetic, giving infinity or
        /// NaN rather than an exception.
        /// </summary>
        private double GetDistancePecentage(double zeroPercent, double hundredPercent, double acualValue)
        {
            return (acualValue - zeroPercent) / (hundredPercent - zeroPercent);
        }

        /// <summary>
        /// Parity test: a ray from an inside point crosses the closed surface an odd number of
        /// times, and from an outside point an even number.
        /// </summary>
        public bool IsInsideTheBody(Point3D point, ParallelRayTriIntersector tracer)
        {
            var result = Utils.GetNumberOfIntersectionsFast(point, tracer, 1e-06, false);
            return result % 2 != 0;
        }

        /// <summary>
        /// Works in two stages. First, each face's two box corners are turned into bucket indices,
        /// and the face is added to every bucket between them. Then empty buckets take the distinct
        /// union of their filled face-neighbours' lists. A bucket filled early in a sweep can feed
        /// a later one in the same sweep. Another sweep runs only while some empty bucket had no
        /// filled neighbour.
        /// </summary>
        public List<IFace2>[,,] GetFacesMap(IBody2 body)
        {
            List<IFace2>[,,] map = new List<IFace2>[NUMBER_OF_FACES, NUMBER_OF_FACES, NUMBER_OF_FACES];
            foreach (var face in Utils.GetFacesAsEnum(mTransformedBody))
            {
                var box = (double[])face.GetBox();
                var point1 = GetPointGridId(box[0], box[1], box[2]);
                var point2 = GetPointGridId(box[3], box[4], box[5]);

                // Min/Max keep the loops ascending whichever order the corners come back in.
                for (int i = Math.Min(point1.Item1, point2.Item1); i <= Math.Max(point1.Item1, point2.Item1); i++)
                    for (int j = Math.Min(point1.Item2, point2.Item2); j <= Math.Max(point1.Item2, point2.Item2); j++)
                        for (int k = Math.Min(point1.Item3, point2.Item3); k <= Math.Max(point1.Item3, point2.Item3); k++)
                        {
                            if (map[i, j, k] == null)
                                map[i, j, k] = new List<IFace2>();

                            map[i, j, k].Add(face);
                        }
            }

            bool doSmth = true;
            while (doSmth)
            {
                doSmth = false;
                for (int i = 0; i < NUMBER_OF_FACES; i++)
                    for (int j = 0; j < NUMBER_OF_FACES; j++)
                        for (int k = 0; k < NUMBER_OF_FACES; k++)
                            if (map[i, j, k] == null)
                            {
                                var neighbors = new List<List<IFace2>>();

                                foreach (var currenItem in new Tuple<int, int, int>[]
                                {
                                    new Tuple<int, int, int>(i - 1, j, k),
                                    new Tuple<int, int, int>(i + 1, j, k),
                                    new Tuple<int, int, int>(i, j - 1, k),
                                    new Tuple<int, int, int>(i, j + 1, k),
                                    new Tuple<int, int, int>(i, j, k - 1),
                                    new Tuple<int, int, int>(i, j, k + 1),
                                })
                                    if (currenItem.Item1 >= 0 && currenItem.Item2 >= 0 && currenItem.Item3 >= 0
                                        && currenItem.Item1 < NUMBER_OF_FACES
                                        && currenItem.Item2 < NUMBER_OF_FACES
                                        && currenItem.Item3 < NUMBER_OF_FACES
                                        && map[currenItem.Item1, currenItem.Item2, currenItem.Item3] != null)
                                        neighbors.Add(map[currenItem.Item1, currenItem.Item2, currenItem.Item3]);

                                // Filled buckets hold faces from adjacent regions, so
                                // DistanceToTheBody still has candidates in regions no face box
                                // reaches.
                                if (neighbors.Any())
                                    map[i, j, k] = neighbors.SelectMany(option => option).Distinct().ToList();
                                else
                                    doSmth = true;
                            }
            }
            return map;
        }

        /// <summary>
        /// Returns the list stored in the map itself, so the caller sees the same instance the map
        /// holds.
        /// </summary>
        public IEnumerable<IFace2> GetFacesForPoint(Point3D point)
        {
            var index = GetPointGridId(point);
            return FacesMap[index.Item1, index.Item2, index.Item3];
        }

        public Tuple<int, int, int> GetPointGridId(Point3D point)
        {
            return GetPointGridId(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// Scales each coordinate's position in [mOrigin, mEnd] to 0..3 and truncates toward zero;
        /// halfway along X gives 1.5, so index 1. Out-of-range results are clamped to 0..2, so any
        /// point, however far outside, maps to an edge bucket.
        /// </summary>
        public Tuple<int, int, int> GetPointGridId(double x, double y, double z)
        {
            int[] index = new[]
            {
                (int)((x - mOrigin.X) / (mEnd.X - mOrigin.X) * NUMBER_OF_FACES),
                (int)((y - mOrigin.Y) / (mEnd.Y - mOrigin.Y) * NUMBER_OF_FACES),
                (int)((z - mOrigin.Z) / (mEnd.Z - mOrigin.Z) * NUMBER_OF_FACES),
            };

            // Walks the three coordinate entries. The bound reuses NUMBER_OF_FACES and works
            // because both equal 3.
            for (int i = 0; i < NUMBER_OF_FACES; i++)
            {
                if (index[i] < 0)
                    index[i] = 0;
                else if (index[i] > NUMBER_OF_FACES - 1)
                    index[i] = NUMBER_OF_FACES - 1;
            }
            return new Tuple<int, int, int>(index[0], index[1], index[2]);

        }

        /// <summary>
        /// Takes the minimum distance to the closest points of the faces in the point's bucket,
        /// skipping faces that return null. If none returns a point, the result stays
        /// Double.MaxValue, which the constructor classifies as far. Because only bucket faces are
        /// checked, the value can exceed the true distance to the body.
        /// </summary>
        private double DistanceToTheBody(Point3D point)
        {
            double result = Double.MaxValue;
            foreach(var face in GetFacesForPoint(point))
            {
                var nearest = face.GetClosestPointOn(point.X, point.Y, point.Z) as double[];
                if (nearest != null)
                    result = Math.Min(result, (point - Utils.ToSharpPoint(nearest)).Length);
            }
            return result;
        }

        /// <summary>
        /// The eight corners of cell (i, j, k). Callers must keep each index below NUMBER_OF_STEPS
        /// so the +1 entries stay inside the 16-node array.
        /// </summary>
        private IEnumerable<MeshPoint> GetRelatedPoints(int i, int j, int k, MeshPoint[,,] map)
        {
            return new[] {
                                    map[i, j, k], map[i+1, j, k],
                                    map[i, j+1, k], map[i, j, k+1],
                                    map[i+1, j+1, k], map[i, j+1, k+1],
                                    map[i+1, j, k+1], map[i+1, j+1, k+1]
                                };
        }

        #region Filling points
        private IEnumerable<MeshPoint> DirtyPoints { get; set; }
        private IEnumerable<MeshPoint> ClosePoints { get; set; }
        private IEnumerable<MeshPoint> FarPoints { get; set; }
        private IEnumerable<MeshPoint> ClosePoints2 { get; set; }
        private IEnumerable<MeshPoint> FarPoints2 { get; set; }
        private IEnumerable<MeshPoint> ClosePoints3 { get; set; }
        private IEnumerable<MeshPoint> FarPoints3 { get; set; }

        /// <summary>
        /// Builds all seven lists in one sweep, so whichever getter runs first fills every cache.
        /// The outer node layer is skipped because its volumes are never computed. The 2 lists
        /// select by corner-count volumes and the 3 lists by distance-corrected volumes.
        /// </summary>
        private void FillPointArrays()
        {
            List<MeshPoint> dirtyPoints = new List<MeshPoint>();
            List<MeshPoint> closePoints = new List<MeshPoint>();
            List<MeshPoint> farPoints = new List<MeshPoint>();
            List<MeshPoint> closePoints2 = new List<MeshPoint>();
            List<MeshPoint> farPoints2 = new List<MeshPoint>();
            List<MeshPoint> closePoints3 = new List<MeshPoint>();
            List<MeshPoint> farPoints3 = new List<MeshPoint>();

            for (int i = 0; i < NUMBER_OF_STEPS; i++)
                for (int j = 0; j < NUMBER_OF_STEPS; j++)
                    for (int k = 0; k < NUMBER_OF_STEPS; k++)
                    {
                        var point = MeshPoints[i, j, k];
                        if (point.IsDirty) dirtyPoints.Add(point);
                        if (point.HasCloseBits) closePoints.Add(point);
                        if (point.HasFarBits) farPoints.Add(point);

                        if (point.CloseVolume2 > 0) closePoints2.Add(point);
                        if (point.FarAwayVolume2 > 0) farPoints2.Add(point);
                        if (point.CloseVolume3 > 0) closePoints3.Add(point);
                        if (point.FarAwayVolume3 > 0) farPoints3.Add(point);
                    }

            DirtyPoints = dirtyPoints;
            ClosePoints = closePoints;
            FarPoints = farPoints;
            ClosePoints2 = closePoints2;
            FarPoints2 = farPoints2;
            ClosePoints3 = closePoints3;
            FarPoints3 = farPoints3;
        }

        /// <summary>
        /// Each getter fills the caches only on its first call; later calls return the same lists.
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
        /// Builds a new list on every call holding the 15³ cell-origin nodes, without the index-15
        /// layer.
        /// </summary>
        public IEnumerable<MeshPoint> GetAllPoints()
        {
            List<MeshPoint> points = new List<MeshPoint>();
            for (int i = 0; i < NUMBER_OF_STEPS; i++)
                for (int j = 0; j < NUMBER_OF_STEPS; j++)
                    for (int k = 0; k < NUMBER_OF_STEPS; k++)
                        points.Add(MeshPoints[i, j, k]);
            return points;
        }
        #endregion

        #region Debug
        /// <summary>
        /// Inserts the rotated body as a feature into the active part document, so the rotated
        /// frame can be seen.
        /// </summary>
        public void CreateTransformedBody()
        {
            var newpart = mSwApp.IActiveDoc as IPartDoc;
            newpart.CreateFeatureFromBody3(mTransformedBody, false, 0);
        }

        public void CreateMeshPointBody(MeshPoint point)
        {
            // X and Y are offset by half a step to place the box over the cell in XY. The (0, 0,
            // 1) axis and the three step lengths set its direction and size, in the rotated frame.
            var boxPoint = point.Point + mXStep / 2 + mYStep / 2;
            var dimensions = new double[] { boxPoint.X, boxPoint.Y, boxPoint.Z, 0, 0, 1, mXStep.Length, mYStep.Length, mZStep.Length };
            var meshPointBody = (Body2)mSwApp.IGetModeler().CreateBodyFromBox3(dimensions);
            var newpart = mSwApp.IActiveDoc2 as IPartDoc;
            newpart.CreateFeatureFromBody3(meshPointBody, false, 0);
        }
        #endregion

        #region Internal calasses
        /// <summary>
        /// One grid node, together with the results for the cell it starts.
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
            public bool HasBitsInside { get { return BitsInside > 0; } }
            public bool IsInside { get; set; }
            public double DistanceToTheBody { get; set; }
            /// <summary>
            /// A cell is dirty when its corners do not all share one class. For example, 8 close
            /// corners is clean, while 7 close and 1 inside is dirty.
            /// </summary>
            public bool IsDirty { get { return BitsFar != 8 && BitsClose != 8 && BitsInside != 8; } }
            /// <summary>
            /// Inside takes precedence: an inside node is neither close nor far, whatever its
            /// distance.
            /// </summary>
            public bool IsClose { get { return !IsInside && DistanceToTheBody < ROUGH_CUT_DISTANCE; } }
            public bool Isfar { get { return !IsInside && DistanceToTheBody >= ROUGH_CUT_DISTANCE; } }
            public bool HasCloseBits { get { return BitsClose > 0; } }
            public bool HasFarBits { get { return BitsFar > 0; } }

            /// <summary>
            /// The 2 volumes come from corner counts and the 3 volumes from the distance
            /// correction. For clean cells both hold the same values.
            /// </summary>
            public double FarAwayVolume2 { get; set; }
            public double CloseVolume2 { get; set; }
            public double FarAwayVolume3 { get; set; }
            public double CloseVolume3 { get; set; }

            public MeshPoint(Point3D point, bool isInside, double distanceToTheBody, int i, int j, int k)
            {
                Point = point;
                IsInside = isInside;
                DistanceToTheBody = distanceToTheBody;
                I = i;
                J = j;
                K = k;
            }

            /// <summary>
            /// Prints the node's indices as two-digit numbers, for example "03  07  12".
            /// </summary>
            public override string ToString()
            {
                return I.ToString("00") + "  " + J.ToString("00") + "  " + K.ToString("00");
            }
        }
        #endregion

        /// <summary>
        /// Class-wide totals filled by the constructor. DirtySquaresVolume and the unnumbered
        /// totals add whole cells, the 2 totals add corner eighths, and the 3 totals add
        /// distance-weighted shares.
        /// </summary>
        public double DirtySquaresVolume;
        public double FarAwayVolume;
        public double CloseVolume;

        public double FarAwayVolume2;
        public double CloseVolume2;

        public double FarAwayVolume3;
        public double CloseVolume3;
    }
}
