/*
 * Finds the directions from which a SolidWorks part's faces can be reached, by casting rays from
 * sample points on the faces. Planar faces that lie on the largest-box boundary are set aside
 * first. Points are then sampled on the remaining faces and cached per face in PointsCache. For
 * each direction, a ray-intersection count sorts the points into free and trapped.
 * AnalyzeDirection shows the result for one chosen direction, and AnalyzePart greedily builds a
 * small set of candidate directions whose trapped points have no common member.
 */
using System;
using System.Windows.Media.Media3D;
using SolidWorks.Interop.sldworks;
using Utils;
using System.Collections.Generic;
using System.Linq;
using RayTracingUtils;
using SolidWorks.Interop.swconst;

namespace SwUtils
{
    public class MachineDirectionsHelper
    {
        const int NUMBER_OF_POINTS_ON_EDGE = 3;
        const int NUMBER_OF_POINTS_CROSS_EDGE = 3;
        ISldWorks mSwApp;
        /// <summary>
        /// Set to true by AnalyzeMap when some sample points are trapped in every analysed
        /// direction.
        /// </summary>
        public bool HasInaccessibleFaces { get; private set; }
        double TOLERANCE = 1e-6;
        double OFFSET = 1e-6;
        IEnumerable<Triangle> Triangles;
        /// <summary>
        /// Sample points per face. They are reused across directions, so each face is sampled once
        /// per analysis; AnalyzePart replaces the cache with an empty one.
        /// </summary>
        Dictionary<IFace2, IEnumerable<Point3D>> PointsCache = new Dictionary<IFace2, IEnumerable<Point3D>>();
        /// <summary>
        /// Shared with the caller through the constructor and handed to the intersection routine
        /// for each direction.
        /// </summary>
        public Dictionary<Vector3D, ParallelRayTriIntersector> RayTraceCache = new Dictionary<Vector3D, ParallelRayTriIntersector>();
        /// <summary>
        /// Base multiplier for how far SampleFaceParam pushes a sample off its face: 1e-6 * 200 =
        /// 2e-4.
        /// </summary>
        int times = 200;
        public LargestBoxHelper mBoxHelper;

        public MachineDirectionsHelper(ISldWorks swApp, LargestBoxHelper boxHelper, Dictionary<Vector3D, ParallelRayTriIntersector> rayTraceCache, IEnumerable<Triangle> tessellation)
        {
            Triangles = tessellation;
            RayTraceCache = rayTraceCache;
            mSwApp = swApp;
            mBoxHelper = boxHelper;
        }

        /// <summary>
        /// Checks one direction and either draws the kept points or highlights the faces that own
        /// at least one kept point; the filter chooses whether free or trapped points are kept.
        /// </summary>
        public void AnalyzeDirection(MachineDirections_DirectionSources directionSource, MachineDirections_OutputTypes output, MachineDirections_OutputFilters filter, Vector3D manualVector, bool negateVector )
        {
            var direction = GetVectorByParams(directionSource, manualVector, negateVector);
            List<IFace2> outliningFaces = new List<IFace2>();
            foreach (var body in Utils.GetAllBodiesFromPart(mSwApp.IActiveDoc2 as IPartDoc))
            {
                outliningFaces.AddRange(GetOutliningFaces(Utils.GetFacesAsEnum(body), body));
            }
            var result = CheckDirection(direction, Utils.GetAllBodiesFromPart(mSwApp.IActiveDoc2 as IPartDoc), outliningFaces, output, filter);
            if (output == MachineDirections_OutputTypes.Points)
            {
                Utils.DrawPoints(result.SelectMany(res => res.Value), mSwApp);
            }
            else if (output == MachineDirections_OutputTypes.Faces)
            {
                Utils.HighlightFaces(result.Select(res => res.Key), mSwApp);
            }
        }

        /// <summary>
        /// Tries up to 30 candidate directions (the box axes are passed as defaults) and returns
        /// the smallest covering set that AnalyzeMap finds. The elapsed time is written to the log.
        /// </summary>
        public IEnumerable<Vector3D> AnalyzePart()
        {
            var time = DateTime.Now;
            PointsCache = new Dictionary<IFace2, IEnumerable<Point3D>>();
            var bodies = Utils.GetAllBodiesFromPart(mSwApp.IActiveDoc2 as IPartDoc);
            IEnumerable<Vector3D> defaultVectors = new Vector3D[] {
                mBoxHelper.ZAxis.GetNormalized(),
                mBoxHelper.XAxis.GetNormalized(),
                mBoxHelper.YAxis.GetNormalized()
            };
            var directions = Utils.GetDirectionsFromPart(mSwApp.IActiveDoc2, bodies, defaultVectors.ToArray());
            Dictionary<Vector3D, IEnumerable<Point3D> > map = new Dictionary<Vector3D, IEnumerable<Point3D>>();
            List<IFace2> outliningFaces = new List<IFace2>();
            foreach (var body in bodies)
            {
                outliningFaces.AddRange(GetOutliningFaces(Utils.GetFacesAsEnum(body), body));
            }
            foreach (var direction in directions.Take(30))
            {
                // Only trapped points are collected, and the per-face lists are flattened into one
                // point set per direction.
                map[direction] = CheckDirection(direction, bodies, outliningFaces, MachineDirections_OutputTypes.Points, MachineDirections_OutputFilters.Trapped).SelectMany(item => item.Value);
            }
            // Rebuilds the map so that the direction with the fewest trapped points is enumerated
            // first, which AnalyzeMap's first entry and its greedy order rely on.
            map = map.OrderBy(item => item.Value.Count()).ToDictionary(item => item.Key, item => item.Value);
            // AnalyzeMap updates HasInaccessibleFaces 
            var result = AnalyzeMap(map);
            Log.Trace((DateTime.Now - time).ToString());
            return result;
        }

        /// <summary>
        /// Works on sample points, despite the face-based names. Trapped point sets are compared
        /// with Point3D value equality, and Intersect/Except are evaluated lazily, so trappedFaces
        /// is recomputed on each call.
        /// </summary>
        private IEnumerable<Vector3D> AnalyzeMap(Dictionary<Vector3D, IEnumerable<Point3D>> map)
        {
            var unReachableFaces = new List<Point3D>();

            // A point trapped in every direction must also be trapped in the first entry, so only
            // that entry's points need to be tested.
            foreach (var face in map.First().Value)
            {
                if (!map.Any(entry => !entry.Value.Contains(face)))
                {
                    unReachableFaces.Add(face);
                }
            }

            if (unReachableFaces.Any())
            {
                HasInaccessibleFaces = true;
                // A snapshot of the entries is iterated while each value is replaced; removing the
                // universally trapped points keeps the greedy loop below able to reach an empty
                // trapped set.
                foreach (var item in map.ToArray())
                {
                    map[item.Key] = item.Value.Except(unReachableFaces);
                }
            }
            var sets = new List<IEnumerable<Vector3D>>();
            // Each direction takes a turn as master. Example: map C {p1}, A {p1,p2}, B {p2,p3};
            // with master C, A overlaps {p1} by 1 and B by 0, so B is added, C∩B is empty, and the
            // set is {B, C}.
            for (var i = 0; i < map.Count; i++)
            {
                var master = map.ElementAt(i).Key;
                List<Vector3D> compiments = new List<Vector3D>();
                var otherVectors = map.Where(item => item.Key != master).ToArray();
                Func<IEnumerable<Point3D>> trappedFaces = () =>
                 {
                     // The points still trapped are those trapped by the master and by every
                     // complement chosen so far.
                     return compiments.Concat(new Vector3D[] { master }).Select(vect => map[vect]).Aggregate((result, current) => result.Intersect(current));
                 };
                while (otherVectors.Any() && trappedFaces().Any())
                {
                    // The direction sharing the fewest points with what is still trapped comes
                    // first; OrderBy is stable, so ties keep map order.
                    otherVectors = otherVectors.OrderBy(item => item.Value.Intersect(trappedFaces()).Count()).ToArray();
                    var master2 = otherVectors.First().Key;
                    compiments.Add(master2);
                    otherVectors = otherVectors.Where(item => item.Key != master2).ToArray();
                }
                var set = compiments.Concat(new Vector3D[]{master});
                sets.Add(set);
                // An empty complement list means the master alone traps nothing, so no smaller set
                // can exist; more than ten directions also stops the search.
                if (!compiments.Any() || set.Count() > 10) break; // if compiment not found or too much compiments   
            }
            // The set with the fewest directions wins; ties go to the one built first.
            var s = sets.OrderBy(i => i.Count()).First();
            foreach (var item in s)
            {
                Log.Trace(item.ToString());
            }
            return s;
        }

        /// <summary>
        /// Vector3D is a struct, so Negate flips only this local copy before it is returned.
        /// </summary>
        Vector3D GetVectorByParams(MachineDirections_DirectionSources directionSource, Vector3D manualVector, bool negateVector)
        {
            Vector3D vector;
            switch (directionSource)
            {
                case MachineDirections_DirectionSources.X: vector = new Vector3D(1, 0, 0);
                    break;
                case MachineDirections_DirectionSources.Y: vector = new Vector3D(0, 1, 0);
                    break;
                case MachineDirections_DirectionSources.Z: vector = new Vector3D(0, 0, 1);
                    break;
                case MachineDirections_DirectionSources.Face: vector = GetNormalFromSelectedFace();
                    break;
                case MachineDirections_DirectionSources.Manual: vector = manualVector;
                    break;
                default: throw new Exception(directionSource + " is not supported by " + GeneralUtils.GetCurrentMethodName());
            }
            if (negateVector)
            {
                vector.Negate();
            }
            return vector;
        }

        private Vector3D GetNormalFromSelectedFace()
        {
            var doc = mSwApp.IActiveDoc2;
            // Reads the first selected object (index 1, mark 0) as a face, and the face's Normal
            // array gives x, y and z.
            var selectedFace = (doc.ISelectionManager).GetSelectedObject6(1, 0) as IFace2;
            var normal = selectedFace.Normal as double[];
            return new Vector3D(normal[0], normal[1], normal[2]);
        }

        Dictionary<IFace2, List<Point3D>> CheckDirection(Vector3D direction, IEnumerable<IBody2> bodies, IEnumerable<IFace2> outliningFaces, MachineDirections_OutputTypes outputType, MachineDirections_OutputFilters outputFilter)
        {
            Dictionary<IFace2, List<Point3D>> allFaces = new Dictionary<IFace2, List<Point3D>>();
            // Only the three bodies with the largest volume are checked.
            bodies = bodies.OrderByDescending(x => x.GetVolume()).Take(3).ToArray();
            
            foreach (var body in bodies)
            {
                // Faces on the box boundary are skipped, and larger faces come first so that they
                // get the denser sampling.
                var faces = Utils.GetFacesAsEnum(body).Except(outliningFaces).OrderByDescending(face => face.GetArea()).ToArray();
                int count = 0;
                foreach (var face in faces)
                {
                    count++;
                    // The first 99 faces get a 5x5 grid (up to 25 points); later faces get one
                    // point. A face already cached keeps its earlier points.
                    PointsCache[face] = PointsCache.ContainsKey(face) ? PointsCache[face] : SampleFaceParam(face, count < 100 ? 5 : 1, true);
                }

                // The points are enumerated once into allPoints and again in the same order below,
                // so the running index n lines up with faceIntersectionsArr.
                var bodyPoints = PointsCache.Where(pp => faces.Contains(pp.Key)).ToArray();
                IEnumerable<Point3D> allPoints = bodyPoints.SelectMany(pp => pp.Value);

                // The hit tolerance is TOLERANCE * 20 = 2e-5.
                var faceIntersectionsArr = Utils.GetNumberOfIntersectionsFast(Triangles.ToArray(), allPoints.ToArray(), direction, mSwApp, TOLERANCE * 20, RayTraceCache);

                int n = 0;
                foreach (var face in bodyPoints)
                {
                    foreach (var pt in face.Value)
                    {
                        bool intersects = false;
                        // A point with fewer than two counted intersections along the direction is
                        // treated as free; two or more mark it as trapped.
                        if (faceIntersectionsArr[n] < 2)
                            intersects = true;
                        if ((outputFilter == MachineDirections_OutputFilters.Free && intersects) || (outputFilter == MachineDirections_OutputFilters.Trapped && !intersects))
                        {
                            if (allFaces.ContainsKey(face.Key))
                                allFaces[face.Key].Add(pt);
                            else
                                allFaces.Add(face.Key, new List<Point3D> { pt});
                        }

                        n++;
                    }
                }
            }

            return allFaces;
        }
        
        /// <summary>
        /// Linear scan of the cache; returns the first face whose samples contain the point, or
        /// null.
        /// </summary>
        private IFace2 FindFaceByPoint(Point3D point)
        {
            foreach (var faces in PointsCache)
            {
                if (faces.Value.Contains(point))
                    return faces.Key;
            }
            return null;
        }

        /// <summary>
        /// Returns planar faces whose normal is parallel to a box axis and that lie at the body's
        /// extreme extent along that axis. Extreme points are taken from a copy of the body.
        /// </summary>
        IEnumerable<IFace2> GetOutliningFaces(IEnumerable<IFace2> faces, IBody2 mainBody)
        {
            mainBody = mainBody.ICopy();
            List<IFace2> outliningFaces = new List<IFace2>();
            var boxXAxis = mBoxHelper.XAxis.GetNormalized();
            var boxYAxis = mBoxHelper.YAxis.GetNormalized();
            var boxZAxis = mBoxHelper.ZAxis.GetNormalized();
            var negativeXAxis = boxXAxis.GetNegative();
            var negativeYAxis = boxYAxis.GetNegative();
            var negativeZAxis = boxZAxis.GetNegative();
            var xExtremePoint = Utils.GetExtremePoint(mainBody, negativeXAxis).ToVector();
            var posExtremePoint = Utils.GetExtremePoint(mainBody, boxXAxis).ToVector();
            // Projecting each extreme point onto its axis gives that side's extent. For example, a
            // body spanning x from -2 to 5 gives minXMagnitude 2 and maxXMagnitude 5.
            var minXMagnitude = Vector3D.DotProduct(xExtremePoint, negativeXAxis); // using only to reduce operations in cycle below
            var maxXMagnitude = Vector3D.DotProduct(posExtremePoint, boxXAxis); // using only to reduce operations in cycle below
            var yExtremePoint = Utils.GetExtremePoint(mainBody, negativeYAxis).ToVector();
            var posYExtremePoint = Utils.GetExtremePoint(mainBody, boxYAxis).ToVector();
            var minYMagnitude = Vector3D.DotProduct(yExtremePoint, negativeYAxis); // using only to reduce operations in cycle below
            var maxYMagnitude = Vector3D.DotProduct(posYExtremePoint, boxYAxis); // using only to reduce operations in cycle below
            var zExtremePoint = Utils.GetExtremePoint(mainBody, negativeZAxis).ToVector();
            var posZExtremePoint = Utils.GetExtremePoint(mainBody, boxZAxis).ToVector();
            var minZMagnitude = Vector3D.DotProduct(zExtremePoint, negativeZAxis); // using only to reduce operations in cycle below
            var maxZMagnitude = Vector3D.DotProduct(posZExtremePoint, boxZAxis); // using only to reduce operations in cycle below
            foreach (var face in faces)
            {
                if (face.IsPlanar())
                {
                    var normal = face.GetNormal();
                    Vector3D normalAxis;
                    Vector3D negativeAxis;
                    double minMagnitude;
                    double maxMagnitude;
                    // The axes are tested in X, Y, Z order and the first parallel one wins; a
                    // normal of either sign matches because of Math.Abs.
                    if (Math.Abs(Vector3D.DotProduct(normal, boxXAxis)).ApproximatelyEquals(1))
                    {
                        normalAxis = boxXAxis;
                        negativeAxis = negativeXAxis;
                        minMagnitude = minXMagnitude;
                        maxMagnitude = maxXMagnitude;
                    }
                    else if (Math.Abs(Vector3D.DotProduct(normal, boxYAxis)).ApproximatelyEquals(1))
                    {
                        normalAxis = boxYAxis;
                        negativeAxis = negativeYAxis;
                        minMagnitude = minYMagnitude;
                        maxMagnitude = maxYMagnitude;
                    }
                    else if (Math.Abs(Vector3D.DotProduct(normal, boxZAxis)).ApproximatelyEquals(1))
                    {
                        normalAxis = boxZAxis;
                        negativeAxis = negativeZAxis;
                        minMagnitude = minZMagnitude;
                        maxMagnitude = maxZMagnitude;
                    }
                    else
                    {
                        continue;
                    }
                    var edges = Utils.GetEdgesAsEnum(face);
                    // A single point, from the first edge at parameter 0, stands for the whole
                    // face; this is enough because a planar face normal to the axis has one
                    // projection. In the example above, a face at x = -2 gives dot(p, -X) = 2,
                    // which matches minMagnitude.
                    var p = (edges.First().Evaluate2(0, 0) as double[]).ToSharpVector();
                    var mag = Vector3D.DotProduct(p, normalAxis);
                    if (Vector3D.DotProduct(p, negativeAxis).ApproximatelyEquals(minMagnitude) || mag.ApproximatelyEquals(maxMagnitude))
                        outliningFaces.Add(face);
                }
            }
            return outliningFaces;
        }

        /// <summary>
        /// Samples an interior UV grid of splitNumber by splitNumber points, each moved slightly
        /// off the face along its outward-oriented normal so that a ray starts just off the face
        /// instead of on it.
        /// </summary>
        IEnumerable<Point3D> SampleFaceParam(IFace2 face, int splitNumber, bool forcePointsOnTheFace)
        {
            var times = this.times;
            if (face.IGetSurface().IsCylinder())
                times *= 5;
            var surface = face.IGetSurface();
            var uvBounds = face.GetUVBounds() as double[];
            List<Point3D> result = new List<Point3D>();
            for (int i = 1; i <= splitNumber; i++)
            {
                var uMin = uvBounds[0];
                // The spacing is 1/(splitNumber + 1) of the range, so the bounds are never
                // sampled. For splitNumber 5, u runs from uMin + range/6 to uMin + 5*range/6.
                var uOffset = (uvBounds[1] - uMin) / (splitNumber + 1) * i;
                for (int j = 1; j <= splitNumber; j++)
                {
                    var vMin = uvBounds[2];
                    var vOffset = (uvBounds[3] - vMin) / (splitNumber + 1) * j;

                    double[] desiredPoint = surface.Evaluate(uMin + uOffset, vMin + vOffset, 0, 0) as double[];
                    if (forcePointsOnTheFace)
                    {
                        // A UV point outside the trimmed face boundary projects to a different
                        // point on the face, so that sample is dropped and the face can yield
                        // fewer than splitNumber squared points.
                        var testRes = face.GetClosestPointOn(desiredPoint[0], desiredPoint[1], desiredPoint[2]) as double[];
                        if (!testRes.ToSharpPoint().ApproximatelyEquals(desiredPoint.ToSharpPoint()))
                            continue;
                        desiredPoint = testRes;
                    }
                    
                    var normal = surface.EvaluateAtPoint(desiredPoint[0], desiredPoint[1], desiredPoint[2]) as double[];
                    var normalVector = new Vector3D(normal[0], normal[1], normal[2]);
                    // The surface normal is flipped when the face runs opposite to its surface, so
                    // the offset follows the face's orientation.
                    if (face.FaceInSurfaceSense())
                        normalVector.Negate();
                    // The normal is scaled by TOLERANCE * times: 2e-4, or 1e-3 on cylinders, where
                    // times was multiplied by 5.
                    normalVector = normalVector * TOLERANCE * times;

                    var point = new Point3D(desiredPoint[0], desiredPoint[1], desiredPoint[2]);
                    point += normalVector;
                    result.Add(point);
                    
                }
            }

            return result;
        }
    }
}
