using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RayTracingUtils
{
    /// <summary>
    /// Intersects a mesh with lines that all run along one direction. The triangles are projected once onto the
    /// plane across the direction and put in a grid, so a query tests only the triangles of the grid cell the line
    /// passes through. A line through an edge or vertex shared by several triangles meets exactly one of them
    /// (top-left rule), so counting hits tells inside from outside.
    /// </summary>
    public class ParallelRayTriIntersector
    {
        private struct P2
        {
            public double X, Y;
        }

        private class Projected
        {
            public Triangle Triangle;
            public P2 A, B, C;
            public Point3D Origin;
            public Vector3D Normal;
        }

        private readonly Vector3D mUnit, mU, mV;
        private readonly List<Projected> mTriangles = new List<Projected>();
        private readonly List<int>[,] mGrid;
        private readonly double mMinX, mMinY, mCellX, mCellY;
        private readonly int mCellsX, mCellsY;

        public Vector3D Direction { get; }

        public ParallelRayTriIntersector(Vector3D direction, IEnumerable<Triangle> triangles, bool feedbackOff)
        {
            var start = DateTime.Now;
            Direction = direction;
            mUnit = direction;
            mUnit.Normalize();
            mU = Vector3D.CrossProduct(mUnit, Math.Abs(mUnit.X) < 0.9 ? new Vector3D(1, 0, 0) : new Vector3D(0, 1, 0));
            mU.Normalize();
            mV = Vector3D.CrossProduct(mUnit, mU);

            foreach (var triangle in triangles)
            {
                var pts = triangle.Vertices.Select(vertex => vertex.Point).ToArray();
                var normal = Vector3D.CrossProduct(pts[1] - pts[0], pts[2] - pts[0]);
                var a = Project(pts[0]);
                var b = Project(pts[1]);
                var c = Project(pts[2]);
                double area = Edge(a, b, c);
                if (area == 0 || Math.Abs(Vector3D.DotProduct(normal, mUnit)) < 1e-12 * normal.LengthSquared)
                {
                    continue; // along the direction: no line crosses it
                }
                if (area < 0)
                {
                    var swap = b; b = c; c = swap;
                }
                mTriangles.Add(new Projected { Triangle = triangle, A = a, B = b, C = c, Origin = pts[0], Normal = normal });
            }

            mCellsX = mCellsY = Math.Max(1, (int)Math.Sqrt(mTriangles.Count / 2.0));
            mGrid = new List<int>[mCellsX, mCellsY];
            if (mTriangles.Count == 0)
            {
                return;
            }
            mMinX = mTriangles.Min(t => Min(t.A.X, t.B.X, t.C.X));
            mMinY = mTriangles.Min(t => Min(t.A.Y, t.B.Y, t.C.Y));
            mCellX = Math.Max((mTriangles.Max(t => Max(t.A.X, t.B.X, t.C.X)) - mMinX) / mCellsX, 1e-12);
            mCellY = Math.Max((mTriangles.Max(t => Max(t.A.Y, t.B.Y, t.C.Y)) - mMinY) / mCellsY, 1e-12);
            for (int i = 0; i < mTriangles.Count; i++)
            {
                var t = mTriangles[i];
                int x0 = CellX(Min(t.A.X, t.B.X, t.C.X)), x1 = CellX(Max(t.A.X, t.B.X, t.C.X));
                int y0 = CellY(Min(t.A.Y, t.B.Y, t.C.Y)), y1 = CellY(Max(t.A.Y, t.B.Y, t.C.Y));
                for (int x = x0; x <= x1; x++)
                {
                    for (int y = y0; y <= y1; y++)
                    {
                        (mGrid[x, y] ?? (mGrid[x, y] = new List<int>())).Add(i);
                    }
                }
            }

            if (!feedbackOff)
            {
                global::Utils.Log.TraceTime("ParallelRayTriIntersector: " + mTriangles.Count + " triangles along " + direction
                    + " in " + mCellsX + "x" + mCellsY + " cells, " + (DateTime.Now - start).TotalMilliseconds + " ms");
            }
        }

        /// <summary>
        /// The triangles met by the line through <paramref name="origin"/> along <see cref="Direction"/>, each with its
        /// signed distance from the origin (positive ahead, negative behind).
        /// </summary>
        public IEnumerable<Tuple<Triangle, double>> intersect(Point3D origin)
        {
            var hits = new List<Tuple<Triangle, double>>();
            if (mTriangles.Count == 0)
            {
                return hits;
            }
            var p = Project(origin);
            double cx = (p.X - mMinX) / mCellX, cy = (p.Y - mMinY) / mCellY;
            if (cx < 0 || cy < 0 || cx > mCellsX || cy > mCellsY)
            {
                return hits;
            }
            var cell = mGrid[Math.Min((int)cx, mCellsX - 1), Math.Min((int)cy, mCellsY - 1)];
            if (cell == null)
            {
                return hits;
            }
            foreach (var t in cell.Select(i => mTriangles[i]))
            {
                if (Inside(Edge(t.B, t.C, p), t.B, t.C) && Inside(Edge(t.C, t.A, p), t.C, t.A) && Inside(Edge(t.A, t.B, p), t.A, t.B))
                {
                    double distance = Vector3D.DotProduct(t.Origin - origin, t.Normal) / Vector3D.DotProduct(mUnit, t.Normal);
                    hits.Add(Tuple.Create(t.Triangle, distance));
                }
            }
            return hits;
        }

        private P2 Project(Point3D point)
        {
            var v = (Vector3D)point;
            return new P2 { X = Vector3D.DotProduct(v, mU), Y = Vector3D.DotProduct(v, mV) };
        }

        // Which side of a->b the point lies on (> 0: left). Evaluated from the lesser end point, so the edge shared by
        // two triangles gives exactly opposite values in both.
        private static double Edge(P2 a, P2 b, P2 p)
        {
            if (a.X > b.X || (a.X == b.X && a.Y > b.Y))
            {
                return -Edge(b, a, p);
            }
            return (b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X);
        }

        // Inside a counter-clockwise triangle; on an edge only if it is a left or top edge.
        private static bool Inside(double w, P2 from, P2 to)
        {
            double dx = to.X - from.X, dy = to.Y - from.Y;
            return w > 0 || (w == 0 && (dy < 0 || (dy == 0 && dx < 0)));
        }

        private int CellX(double x) => Math.Max(0, Math.Min(mCellsX - 1, (int)((x - mMinX) / mCellX)));
        private int CellY(double y) => Math.Max(0, Math.Min(mCellsY - 1, (int)((y - mMinY) / mCellY)));
        private static double Min(double a, double b, double c) => Math.Min(a, Math.Min(b, c));
        private static double Max(double a, double b, double c) => Math.Max(a, Math.Max(b, c));
    }
}
