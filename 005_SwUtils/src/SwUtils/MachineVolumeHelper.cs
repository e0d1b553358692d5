/*
 * Estimates machining volumes for the active part document and stores them in properties that the
 * constructor fills in. Body volume and surface area give a thickened volume, which is the volume
 * plus the margin times the area; the part of it above the body volume is the precise cut. For
 * each candidate direction, FindSlug projects every solid body onto a plane normal to that
 * direction and samples a 20 by 20 grid by casting rays against the shared tessellation. It turns
 * the empty cells enclosed by the body's shadow into volumes using the body's depth along that
 * direction. The largest first tuple value over all directions is subtracted, with the thickened
 * volume, from the sorted thickened box volume to give the rough cut.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System;
using RayTracingUtils;
using SolidWorks.Interop.sldworks;
using Utils;

namespace SwUtils
{
    public class MachineVolumeHelper
    {
        // nonconstant data
        public double PreciseCutVolume { get; private set; }
        /// <summary>
        /// Sorted thickened box volume minus thickened body volume minus the largest per-direction
        /// spill value from FindSlug; for example 400 - 125 - 60 = 215.
        /// </summary>
        public double RoughCutVolume { get; private set; }
        public double OriginalBodyVolume { get; private set; }
        public double ThickenedBodyVolume { get; private set; }
        public double TotalFeatureArea { get; private set; }
        private LargestBoxHelper BoxHelper { get; set; }

        /// <summary>
        /// Tolerance handed to every ray intersection test in FindSlug.
        /// </summary>
        private double TOLERANCE = 0.000001;
        private double OFFSET = 0.000001;
            
        private const int NUMBER_OF_POINTS_ON_EDGE = 3;
        private const int NUMBER_OF_POINTS_CROSS_EDGE = 3;

        private ISldWorks mSwApp;
        private IEnumerable<Vector3D> mDirections;
        /// <summary>
        /// The constructor replaces this initial dictionary with the caller's instance, so the
        /// caller and this helper share one cache keyed by ray direction.
        /// </summary>
        public Dictionary<Vector3D, ParallelRayTriIntersector> RayTraceCache = new Dictionary<Vector3D, ParallelRayTriIntersector>();
        /// <summary>
        /// Triangles the grid rays are cast against; they are not rebuilt here, so they must
        /// describe the part that is active when the constructor runs.
        /// </summary>
        private IEnumerable<Triangle> Tessellation;

        /// <summary>
        /// All work happens inside the constructor, so the properties are final once it returns,
        /// and an active part document must exist at that moment.
        /// </summary>
        public MachineVolumeHelper(ISldWorks swApp
            , IEnumerable<Vector3D> directions
            , LargestBoxHelper boxHelper
            , Dictionary<Vector3D, ParallelRayTriIntersector> rayTraceCache
            , IEnumerable<Triangle> tessellation)
        {
            mSwApp = swApp;
            mDirections = directions;
            BoxHelper = boxHelper;
            RayTraceCache = rayTraceCache;
            Tessellation = tessellation;
            CalculateVolumes();
        }

        /// <summary>
        /// Throws from Aggregate if the direction sequence is empty, because Aggregate without a
        /// seed needs at least one element.
        /// </summary>
        private void CalculateVolumes()
        {
            var body = Utils.GetSingleSolidBody(mSwApp.IActiveDoc2 as IPartDoc);

            //
            // get the longest direction
            //
            var maxInfo = mDirections
                 .Select (dir => FindSlug(dir))
                 .ToArray ()
                 .Aggregate ((first, second) => first.Item1 > second.Item1 ? first : second);

            // A part without a single solid body gets zero volume and area, but the slug search
            // still runs over whatever solid bodies the part holds.
            OriginalBodyVolume = body != null ? Utils.GetVolume(body) : 0;

            TotalFeatureArea = body != null ? Utils.GetArea(body) : 0;
            // Approximates the thickened shell as the surface area times the margin; with volume
            // 100, area 50 and margin 0.5 this gives 125.
            ThickenedBodyVolume = OriginalBodyVolume + Utils.MachiningMaterialMargin * TotalFeatureArea;
            PreciseCutVolume = ThickenedBodyVolume - OriginalBodyVolume;
            
            double sortedBoxVolume = MathUtils.GetVolume(BoxHelper.SortedThickenedBox);
            // maxInfo is the tuple with the largest Item1 (the spill value); on ties Aggregate
            // keeps the later direction, because the comparison is strict.
            RoughCutVolume = sortedBoxVolume - ThickenedBodyVolume - maxInfo.Item1;
        }

        /// <summary>
        /// Selects every face of the body, sews them into a reference surface, thickens that
        /// surface by the machining margin, and then reads the volume of the part's single solid
        /// body, which changes the model by adding features.
        /// </summary>
        private double GetTHickenedBodyVlolume(IBody2 body)
        {
            var model = mSwApp.IActiveDoc2;
            var mark = model.ISelectionManager.CreateSelectData();
            // Each face and the sewn surface are selected with this mark so the thicken feature
            // can find them.
            mark.Mark = 1;
            foreach (var face in Utils.GetFacesAsEnum(body))
                (face as IEntity).Select4(true, mark);
            (model.FeatureManager.InsertSewRefSurface(true, false, false, 1e-05, 1e-05) as IEntity).Select4(false, mark);
            model.FeatureManager.FeatureBossThicken(Utils.MachiningMaterialMargin, 0, 96, false, true, true, true);
            // Clears the selection so the faces picked for the thicken feature do not stay
            // selected.
            model.ClearSelection2(true);
            return Utils.GetVolume(Utils.GetSingleSolidBody(mSwApp.IActiveDoc2 as IPartDoc));
        }

        /// <summary>
        /// Returns (spill, enclosed volume) summed over all solid bodies for one direction; each
        /// value is a grid cell count times the cell area times the body's depth plus twice the
        /// margin.
        /// </summary>
        private Tuple<double, double> FindSlug(Vector3D direction)
        {
            
            var bdies = Utils.GetSolidBodiesFromPart(mSwApp.IActiveDoc2 as IPartDoc);
            // Vector3D is a struct, so negating this copy leaves direction unchanged.
            Vector3D opisiteDir = direction;
            opisiteDir.Negate();

            double resultBodyVolume = 0;
            double resultspill = 0;

            foreach (var body in bdies)
            {
                //
                // create and point on a plane, normal to the direction ...
                //
                var extremePointOriginal = Utils.GetExtremePoint(body, opisiteDir);
                // The sampling plane passes through the body's extreme point in the direction, so
                // every ray cast along the opposite direction starts on or outside the body.
                var pointOnPlane = Utils.GetExtremePoint(body, direction);

                // build a local csys
                Vector3D aX, aZ;
                // A zero axis tells CreatePlanarSurface to choose an in-plane axis itself.
                aZ = new Vector3D();
                var surface = CreatePlanarSurface(direction, pointOnPlane, ref aZ, out aX);

                // get the proper size for local csys
                var directions = new[]
                {
                    aZ,
                    aX ,
                    MathUtils.GetNegative(aZ) ,
                    MathUtils.GetNegative(aX)
                };

                // Bounds start at opposite extremes so the first projected point sets all four.
                double u1 = double.MaxValue, v1 = double.MaxValue;
                double u2 = double.MinValue, v2 = double.MinValue;
                foreach (var dir in directions)
                {
                    var extremePoint = Utils.GetExtremePoint(body, dir);
                    // The fourth and fifth returned entries are read as the u and v parameters of
                    // the closest point on the plane.
                    var res = surface.GetClosestPointOn(extremePoint.X, extremePoint.Y, extremePoint.Z) as double[];
                    var u = res[3];
                    var v = res[4];
                    u1 = Math.Min(u1, u);
                    v1 = Math.Min(v1, v);
                    u2 = Math.Max(u2, u);
                    v2 = Math.Max(v2, v);
                }

                var origin = Utils.ToSharpPoint(surface.Evaluate(0, 0, 0, 0) as double[]);
                var pointOnX = Utils.ToSharpPoint(surface.Evaluate(u2 - u1, 0, 0, 0) as double[]);
                var pointOnY = Utils.ToSharpPoint(surface.Evaluate(0, v2 - v1, 0, 0) as double[]);

                var length = (origin - pointOnX).Length;
                var width = (origin - pointOnY).Length;

                //
                // now calculate of the difference (in areas MM )  between the planar projection of the body and the cut area 
                // need to generate a map>
                //

                var xsteps = 20;
                var ysteps = 20;

                // Dividing by steps minus one puts the first and last samples on the bounds; a u
                // range of 0.19 gives a step of 0.01 and samples at u1 through u1 + 0.19.
                var xstepsSize = (u2 - u1) / (xsteps - 1);
                var ystepsSize = (v2 - v1) / (ysteps - 1);

                var map = new byte[xsteps, ysteps];

                var points = new List<Point3D>();

                // If no cell hits the body, the minimum stays at 20 and the maximum at 0, so the
                // bounding range is empty.
                int minBodyU = xsteps;
                int minBodyV = ysteps;
                int maxBodyU = 0;
                int maxBodyV = 0;
                int numberOfUndefined = 0;

                for (int x = 0; x < xsteps; x++)
                {
                    for (int y = 0; y < ysteps; y++)
                    {
                        var planarGridPoint = Utils.ToSharpPoint(surface
                            .Evaluate(u1 + xstepsSize * x, v1 + ystepsSize * y, 0, 0) as double[]);

                        points.Add(planarGridPoint);

                        //
                        // find if point inside body
                        //

                        var bodyIntersectionNumber = Utils.GetNumberOfIntersectionsFast(
                            Tessellation,
                            new[] {planarGridPoint} ,
                            opisiteDir,
                            mSwApp,
                            TOLERANCE,
                            RayTraceCache);

                        // The ray goes from the grid point back through the body; any hit puts the
                        // cell in the body's shadow, stored as 1.
                        if (bodyIntersectionNumber[0] > 0)
                        {
                            map[x, y] = 1;
                        }

                        // Cells left at 0 are counted as undefined, and body cells widen the
                        // bounding index range used later by the soft filter.
                        if (map[x, y] != 1)
                        {

                            ++numberOfUndefined;

                        }
                        else
                        {
                            minBodyU = Math.Min(minBodyU, x);
                            minBodyV = Math.Min(minBodyV, y);

                            maxBodyU = Math.Max(maxBodyU, x);
                            maxBodyV = Math.Max(maxBodyV, y);
                        }
                    }
                }

                // Marks the empty cells reachable from the grid edge along a row or column with 5;
                // the remaining zeros are holes enclosed by the shadow.
                var hardFilerigihtedAreas = MarkHardFilterHoles(map, 5);
                // Runs on the map the hard filter has already changed, so cells marked 5 count as
                // non-body here too.
                var softFilteredAreas = MarkSoftFilterHoles(map, minBodyU, maxBodyU, minBodyV, maxBodyV, 0); ;

                // Undefined cells minus edge-reachable cells are the enclosed holes; four hole
                // cells with step 0.01 give an area of 0.0004.
                var hardArea = (numberOfUndefined - hardFilerigihtedAreas) * xstepsSize * ystepsSize;
                var softArea = (numberOfUndefined - softFilteredAreas) * xstepsSize * ystepsSize;

                var offset = extremePointOriginal - pointOnPlane;
                direction.Normalize();


                // Depth of the body along the unit direction plus the margin on both ends; a depth
                // of 0.1 with a margin of 0.002 gives 0.104, so the four-cell hole adds 0.0000416.
                var ltc = Math.Abs(Vector3D.DotProduct(direction, offset)) +  Utils.MachiningMaterialMargin * 2;

                resultBodyVolume += ltc * hardArea;
                resultspill += ltc * softArea;
            }

                
            // Item1 is the soft-filter spill and Item2 is the hard-filter volume; CalculateVolumes
            // compares directions by Item1 only.
            return new Tuple<double, double>(resultspill, resultBodyVolume);
        }


        /// <summary>
        /// Marks the cells outside the body, scanning every row and column inward from both ends
        /// until a body cell is reached, and returns the number of marked cells.
        /// </summary>
        /// <param name="map"></param>
        /// <param name="mark"></param>
        /// <returns></returns>
        int MarkHardFilterHoles(byte[,] map, byte mark)
        {
            var uMin = map.GetLowerBound(0);
            var vMin = map.GetLowerBound(1);

            var uMax = map.GetUpperBound(0);
            var vMax = map.GetUpperBound(1);

            int filteredAreas = 0;

            //
            // loop thru U lanes
            //

            for (int u = uMin; u <= uMax; u++)
            {
                // Walks each row forward from the low end, marking cells until the first body
                // cell.
                int i = vMin;
                while (i <= vMax && map[u, i] != 1)
                {
                    map[u, i] = mark;
                    ++i;
                    filteredAreas++;
                }

                // Scans backward only when the row has a body cell; the forward and backward runs
                // stop at the first and last body cells, so no cell is counted twice.
                if (i <= vMax)
                {
                    i = vMax;
                    while (i > vMin && map[u, i] != 1)
                    {
                        map[u, i] = mark;
                        --i;
                        filteredAreas++;
                    }
                }
            }


            //
            // loop thru v lanes
            //
            for (int v = vMin; v <= vMax; v++)
            {
                int i = uMin;
                while (i <= uMax && map[i, v] != 1)
                {
                    // The column pass counts and marks only cells still at 0, so cells already
                    // marked in the row pass are not counted again.
                    if (map[i, v] == 0)
                    {
                        ++filteredAreas;
                        map[i, v] = mark;                        
                    }
                    ++i;
                }

                if (i <= uMax)
                {
                    i = uMax;
                    while (i > uMin && map[i, v] != 1)
                    {
                        if (map[i, v] == 0)
                        {
                            ++filteredAreas;
                            map[i, v] = mark;
                        }

                        --i;
                    }
                }

            }


            // Returns the number of marked cells; a shadow filling rows 5 to 14 and columns 5 to
            // 14 with a 2 by 2 hole gives 300 of the 304 empty cells.
            return filteredAreas;
        }


        /// <summary>
        /// Counts the non-body cells that lie outside the body's bounding range
        /// </summary>
        /// <param name="map"></param>
        /// <param name="minBodyU"></param>
        /// <param name="maxBodyU"></param>
        /// <param name="minBodyV"></param>
        /// <param name="maxBodyV"></param>
        /// <param name="mark"></param>
        /// <returns></returns>
        int MarkSoftFilterHoles(byte[,] map, int minBodyU, int maxBodyU, int minBodyV, int maxBodyV, byte mark)
        {

            var uMin = map.GetLowerBound(0);
            var vMin = map.GetLowerBound(1);

            var uMax = map.GetUpperBound(0);
            var vMax = map.GetUpperBound(1);

            int filteredAreas = 0;

            for (int u = uMin; u <= uMax; u++)
            {
                for (int v = vMin; v <= vMax; v++)
                {
                    // Skips the bounding rectangle of body cells; when the grid has no body cell,
                    // the range is empty and nothing is skipped.
                    if (u >= minBodyU && u <= maxBodyU && v >= minBodyV && v <= maxBodyV)
                        continue; // body area, ignore


                    if (map[u, v] != 1)
                    {
                        // Resets to 0 even the cells the hard filter marked 5, and counts each
                        // non-body cell outside the rectangle.
                        map[u, v] = 0;
                        filteredAreas++;
                    }
                }

            }

            return filteredAreas;
        }

        /// <summary>
        /// Builds a plane through the point with the given normal; the ref axis is used as given
        /// when it is non-zero, otherwise it is chosen and written back.
        /// </summary>
        private ISurface CreatePlanarSurface(Vector3D normal
            , Point3D pointOnSurface, ref Vector3D firstAxis, out Vector3D secondAxis)
        {
            if (firstAxis.Length == 0)
            {
                Random random = new Random(DateTime.Now.Millisecond);

                var generators = new Vector3D[] { MathUtils.Standard_X, MathUtils.Standard_Y, MathUtils.Standard_Z };

                Vector3D orh;

                // Only accepts a standard axis between 20 and 160 degrees from the normal, so the
                // cross product below is not close to zero.
                var generator = generators
                    .Where(standard => Math.Abs(Vector3D.AngleBetween(normal, standard)) > 20.0 && Math.Abs(Vector3D.AngleBetween(normal, standard)) < 160.0)
                    .FirstOrDefault();

                // FirstOrDefault returns the zero vector when no axis qualifies, which triggers
                // the random fallback.
                if (generator.Length == 0.0)
                    orh = new Vector3D(random.Next(-1000, 1000), random.Next(-1000, 1000), random.Next(-1000, 1000));
                else
                    orh = generator;


                // For normal (0,0,1), the X axis is chosen and firstAxis = Z × X = (0,1,0).
                firstAxis = Vector3D.CrossProduct(normal, orh);
            }

            // Completes the in-plane frame; in the example above secondAxis = Y × Z = (1,0,0).
            secondAxis = Vector3D.CrossProduct(firstAxis, normal);


            //
            // point, normal, axis
            //
            return mSwApp.IGetModeler().CreatePlanarSurface2(
                new[] { pointOnSurface.X, pointOnSurface.Y, pointOnSurface.Z },
                Utils.ToArray(normal),
                Utils.ToArray(firstAxis)) as ISurface;
        }
    }
}
