// Stand-in for SolidWorks (the host's bodies): bodies made of faces, loops, coedges, edges and vertices,
// each face on a plane, cylinder or cone. Boxes, extreme points, areas, lengths and evaluations are computed
// exactly from this data; circles are divided into chords only where a list of points is asked for.
using System;
using System.Collections.Generic;
using System.Linq;
using SolidWorks.Interop.sldworks;

namespace SolidWorks.StandIn
{
    // What every selectable object shares: selection through its document's selection manager.
    internal abstract class Ent : Entity
    {
        internal abstract DocImpl OwnerDoc { get; }
        public bool Select4(bool Append, SelectData Data) => OwnerDoc != null && OwnerDoc.Selection.Select(this, Append, Data?.Mark ?? 0);
        public bool DeSelect() => OwnerDoc != null && OwnerDoc.Selection.Remove(this);
        /// <summary>
        /// SolidWorks hands back a separate safe entity that stays valid across rebuilds. This stub
        /// hands back the entity itself.
        /// </summary>
        public Entity GetSafeEntity() => this;
        /// <summary>
        /// This stub always returns null, even for an entity reached through an assembly.
        /// SolidWorks returns the component that owns the entity.
        /// </summary>
        public Component2 IGetComponent2() => null;
    }

    internal sealed class VertexImpl : Ent, Vertex
    {
        internal V3 P; internal BodyImpl Body;
        internal override DocImpl OwnerDoc => Body.Doc;
        public object GetPoint() => P.Array();
    }

    internal sealed class EdgeImpl : Ent, Edge
    {
        internal CurveGeom Curve; internal VertexImpl V0, V1; internal double T0, T1; internal BodyImpl Body;
        internal readonly List<CoEdgeImpl> CoEdges = new List<CoEdgeImpl>();
        internal override DocImpl OwnerDoc => Body.Doc;
        internal bool Closed => V0 == null;
        internal double Length => Curve.Length(T0, T1);

        // points along the edge from T0 to T1: the ends of a line; chords of a circle no longer than 1/64 turn
        internal List<V3> Points()
        {
            int n = Curve is CircleGeom ? Math.Max(2, (int)Math.Ceiling((T1 - T0) / (2 * Math.PI / 64))) : 1;
            return Enumerable.Range(0, n + 1).Select(i => Curve.At(T0 + (T1 - T0) * i / n)).ToList();
        }
        // the point of the edge furthest along d
        internal V3 Extreme(V3 d)
        {
            var best = Curve.At(T0);
            var c = Curve as CircleGeom;
            if (c != null)
            {
                var e = c.Extreme(d); var t = c.Param(e);
                if (Closed || (t >= T0 - 1e-12 && t <= T1 + 1e-12)) return e;
            }
            var end = Curve.At(T1);
            return end.Dot(d) > best.Dot(d) ? end : best;
        }
        internal V3 ClosestPoint(V3 p)
        {
            var t = Curve.Param(p);
            if (Curve is CircleGeom && Closed) return Curve.At(t);
            t = Math.Max(T0, Math.Min(T1, t));
            return Curve.At(t);
        }

        public object GetCurve() => IGetCurve();
        public Curve IGetCurve() => new CurveImpl(this);
        public CurveParamData GetCurveParams3() => new CurveParamDataImpl { Start = Curve.At(T0), End = Curve.At(T1), Type = Curve.Type };
        public Vertex IGetStartVertex() => V0;
        public Vertex IGetEndVertex() => V1;
        public EnumCoEdges EnumCoEdges() => new Enumerator<CoEdge>(CoEdges.Cast<CoEdge>().ToList());
        public object Evaluate2(double Parameter, int NumDerivs) => Evaluate(Curve, Parameter, NumDerivs, 1, true);
        public object GetTwoAdjacentFaces2() => CoEdges.Count == 0 ? null : new object[] { CoEdges[0].Loop.Face, CoEdges.Count > 1 ? CoEdges[1].Loop.Face : null };

        // the point, then its derivatives (only the first is non-zero for a line; a circle's alternate)
        internal static double[] Evaluate(CurveGeom c, double t, int n, double sign, bool status)
        {
            var r = new List<double>(c.At(t).Array());
            for (int k = 1; k <= n; k++)
            {
                V3 d = k == 1 ? c.Tangent(t) * sign : new V3();
                var circle = c as CircleGeom;
                if (circle != null && k > 1)
                {
                    var rad = c.At(t) - circle.C; var tan = c.Tangent(t);
                    d = (k % 4 == 2 ? -rad : k % 4 == 3 ? -tan : k % 4 == 0 ? rad : tan) * (k % 2 == 1 ? sign : 1);
                }
                r.AddRange(d.Array());
            }
            if (status) r.Add(0);
            return r.ToArray();
        }
    }

    internal sealed class CoEdgeImpl : CoEdge
    {
        internal EdgeImpl Edge; internal bool Sense; internal LoopImpl Loop;
        internal V3 Start => Sense ? Edge.Curve.At(Edge.T0) : Edge.Curve.At(Edge.T1);
        internal V3 End => Sense ? Edge.Curve.At(Edge.T1) : Edge.Curve.At(Edge.T0);
        // edge points in the direction of this coedge
        internal List<V3> Points() { var p = Edge.Points(); if (!Sense) p.Reverse(); return p; }

        public object GetCurveParams() => Start.Array().Concat(End.Array()).Concat(new[] { Edge.T0, Edge.T1, Sense ? 1.0 : 0.0, Edge.Curve.Type }).ToArray();
        public object Evaluate2(double Parameter, int NumDerivs) => EdgeImpl.Evaluate(Edge.Curve, Parameter, NumDerivs, Sense ? 1 : -1, false);
        public Loop2 IGetLoop2() => Loop;
        public object GetPartner() => IGetPartner();
        public CoEdge IGetPartner() => Edge.CoEdges.FirstOrDefault(c => c != this);
        public CoEdge IGetNext() { var l = Loop.CoEdges; return l[(l.IndexOf(this) + 1) % l.Count]; }
    }

    internal sealed class LoopImpl : Loop2
    {
        internal readonly List<CoEdgeImpl> CoEdges = new List<CoEdgeImpl>(); internal FaceImpl Face; internal bool Outer;
        internal List<V3> Points() => CoEdges.SelectMany(c => c.Points().Skip(1)).ToList();
        public bool IsOuter() => Outer;
        public Loop2 IGetNext() { var l = Face.Loops; var i = l.IndexOf(this); return i + 1 < l.Count ? l[i + 1] : null; }
        public int GetCoEdgeCount() => CoEdges.Count;
        public CoEdge IGetFirstCoEdge() => CoEdges.FirstOrDefault();
        public object GetEdges() => CoEdges.Select(c => (Edge)c.Edge).ToArray();
        public Face2 IGetFace() => Face;

        // the area enclosed (planar loops): exact for lines and arcs
        internal double Area(V3 n)
        {
            var sum = new V3();
            foreach (var c in CoEdges)
            {
                var circle = c.Edge.Curve as CircleGeom;
                if (circle == null) { sum = sum + c.Start.Cross(c.End); continue; }
                double t0 = c.Sense ? c.Edge.T0 : c.Edge.T1, t1 = c.Sense ? c.Edge.T1 : c.Edge.T0;
                var chord = circle.E1 * (Math.Cos(t1) - Math.Cos(t0)) + circle.E2 * (Math.Sin(t1) - Math.Sin(t0));
                sum = sum + circle.C.Cross(chord * circle.R) + circle.A * (circle.R * circle.R * (t1 - t0));
            }
            return Math.Abs(sum.Dot(n)) / 2;
        }
    }

    internal sealed class FaceImpl : Ent, Face2
    {
        internal SurfaceGeom Surface; internal bool Sense = true; internal BodyImpl Body; internal FeatureImpl Feature;   // Sense: the face's normal is its surface's
        internal readonly List<LoopImpl> Loops = new List<LoopImpl>();
        internal double U0, U1, V0, V1;           // parameter bounds of a cylinder or cone face
        internal double[] Material;
        internal override DocImpl OwnerDoc => Body.Doc;
        internal PlaneGeom Plane => Surface as PlaneGeom;
        internal V3 OutwardNormal => Plane == null ? new V3() : Sense ? Plane.N : -Plane.N;
        internal IEnumerable<EdgeImpl> Edges => Loops.SelectMany(l => l.CoEdges).Select(c => c.Edge).Distinct();

        public object Normal => OutwardNormal.Array();
        public object MaterialPropertyValues { get => Material ?? Body.Material; set => Material = value as double[]; }
        public double GetArea()
        {
            if (Plane != null)
                return Loops.Sum(l => l.Outer ? l.Area(Plane.N) : -l.Area(Plane.N));
            var rev = (RevGeom)Surface;
            return (U1 - U0) * (rev.R * (V1 - V0) + Math.Tan(rev.Half) * (V1 * V1 - V0 * V0) / 2) / Math.Cos(rev.Half);
        }
        public object GetBox() => BodyImpl.Box(d => Extreme(d));
        internal V3 Extreme(V3 d)
        {
            var pts = Edges.Select(e => e.Extreme(d)).ToList();
            return pts.Count == 0 ? new V3() : pts.OrderByDescending(p => p.Dot(d)).First();
        }
        public object GetEdges() => Edges.Cast<object>().ToArray();
        public object GetLoops() => Loops.Cast<object>().ToArray();
        public EnumLoops2 EnumLoops() => new Enumerator<Loop2>(Loops.Cast<Loop2>().ToList());
        public Loop2 IGetFirstLoop() => Loops.FirstOrDefault();
        public Body2 RemoveInnerLoops(int NumOfLoops, object InnerLoopsIn)
        {
            var drop = new HashSet<object>(((object[])InnerLoopsIn ?? new object[0]).Take(NumOfLoops));
            return BodyImpl.SheetOf(this, l => !drop.Contains(l));
        }
        public Surface IGetSurface() => new SurfaceImpl(Surface, V0, V1);
        // true when the face's normal and its surface's point opposite ways
        public bool FaceInSurfaceSense() => !Sense;
        public object GetUVBounds()
        {
            if (Plane == null) return new[] { U0, U1, V0, V1 };
            var uv = Loops.SelectMany(l => l.Points()).Select(p => { Plane.UV(p, out var u, out var v); return new[] { u, v }; }).ToList();
            return new[] { uv.Min(a => a[0]), uv.Max(a => a[0]), uv.Min(a => a[1]), uv.Max(a => a[1]) };
        }
        public object GetClosestPointOn(double X, double Y, double Z)
        {
            var p = new V3(X, Y, Z); V3 q;
            if (Plane != null)
            {
                q = Plane.Closest(p);
                if (!Contains(q)) q = Edges.Select(e => e.ClosestPoint(p)).OrderBy(e => (e - p).Length).First();
            }
            else
            {
                Surface.UV(p, out var u, out var v);
                if (U1 - U0 < 2 * Math.PI - 1e-9 && (u < U0 || u > U1))
                    u = Math.Abs(Math.IEEERemainder(u - U0, 2 * Math.PI)) < Math.Abs(Math.IEEERemainder(u - U1, 2 * Math.PI)) ? U0 : U1;
                q = Surface.At(u, Math.Max(V0, Math.Min(V1, v)));
            }
            Surface.UV(q, out var qu, out var qv);
            return q.Array().Concat(new[] { qu, qv }).ToArray();
        }
        public Body2 IGetBody() => Body;
        public Feature IGetFeature() => Feature;
        public object GetFeature() => Feature;
        public object GetNextFace() { var f = Body.Faces; var i = f.IndexOf(this); return i + 1 < f.Count ? f[i + 1] : null; }

        // whether a point of the face's plane lies inside its outer loop and outside its inner loops
        internal bool Contains(V3 p)
        {
            if (Plane == null)
            {
                Surface.UV(p, out var u, out var v);
                return v >= V0 - 1e-9 && v <= V1 + 1e-9 && (U1 - U0 >= 2 * Math.PI - 1e-9 || (u >= U0 - 1e-9 && u <= U1 + 1e-9));
            }
            return Loops.All(l => Inside(l.Points(), p) == l.Outer);
        }
        bool Inside(List<V3> poly, V3 p)
        {
            Plane.UV(p, out var x, out var y); bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                Plane.UV(poly[i], out var xi, out var yi); Plane.UV(poly[j], out var xj, out var yj);
                if ((yi > y) != (yj > y) && x < (xj - xi) * (y - yi) / (yj - yi) + xi) inside = !inside;
            }
            return inside;
        }

        // triangles covering the face, on the same chord points as its edges
        internal IEnumerable<V3[]> Triangles()
        {
            if (Plane != null) return PlanarTriangles();
            var rev = (RevGeom)Surface;
            int n = Math.Max(2, (int)Math.Ceiling((U1 - U0) / (2 * Math.PI / 64)));
            var list = new List<V3[]>();
            for (int i = 0; i < n; i++)
            {
                double a = U0 + (U1 - U0) * i / n, b = U0 + (U1 - U0) * (i + 1) / n;
                V3 p00 = rev.At(a, V0), p10 = rev.At(b, V0), p01 = rev.At(a, V1), p11 = rev.At(b, V1);
                list.Add(new[] { p00, p10, p11 }); list.Add(new[] { p00, p11, p01 });
            }
            return list;
        }
        // strips between the u values of all loop points; in each strip the loop segments crossing it, paired
        // from below, bound the parts inside the face (trapezoids, two triangles each)
        IEnumerable<V3[]> PlanarTriangles()
        {
            var segs = new List<double[]>();
            foreach (var l in Loops)
            {
                var pts = l.Points().Select(p => { Plane.UV(p, out var u, out var v); return new[] { u, v }; }).ToList();
                for (int i = 0; i < pts.Count; i++) segs.Add(new[] { pts[i][0], pts[i][1], pts[(i + 1) % pts.Count][0], pts[(i + 1) % pts.Count][1] });
            }
            var xs = segs.SelectMany(s => new[] { s[0], s[2] }).Distinct().OrderBy(x => x).ToList();
            var list = new List<V3[]>();
            for (int k = 0; k + 1 < xs.Count; k++)
            {
                double x0 = xs[k], x1 = xs[k + 1], xm = (x0 + x1) / 2;
                if (x1 - x0 < 1e-12) continue;
                Func<double[], double, double> yAt = (s, x) => s[1] + (s[3] - s[1]) * (x - s[0]) / (s[2] - s[0]);
                var cross = segs.Where(s => Math.Min(s[0], s[2]) <= xm && Math.Max(s[0], s[2]) >= xm && s[0] != s[2])
                    .OrderBy(s => yAt(s, xm)).ToList();
                for (int i = 0; i + 1 < cross.Count; i += 2)
                {
                    V3 a = Plane.At(x0, yAt(cross[i], x0)), b = Plane.At(x1, yAt(cross[i], x1));
                    V3 c = Plane.At(x1, yAt(cross[i + 1], x1)), d = Plane.At(x0, yAt(cross[i + 1], x0));
                    list.Add(new[] { a, b, c }); list.Add(new[] { a, c, d });
                }
            }
            return list;
        }

        // the ray's parameters where it meets the face (ahead of its start)
        internal IEnumerable<double> Hits(V3 o, V3 d)
        {
            var ts = new List<double>();
            if (Plane != null)
            {
                var den = d.Dot(Plane.N);
                if (Math.Abs(den) > 1e-15) ts.Add((Plane.O - o).Dot(Plane.N) / den);
            }
            else
            {
                var rev = (RevGeom)Surface;
                if (rev.IsCone) { ts.AddRange(ConeHits(rev, o, d)); }
                else
                {
                    V3 w = o - rev.O, dp = d - rev.A * d.Dot(rev.A), wp = w - rev.A * w.Dot(rev.A);
                    double a = dp.Dot(dp), b = 2 * dp.Dot(wp), c = wp.Dot(wp) - rev.R * rev.R, disc = b * b - 4 * a * c;
                    if (a > 1e-15 && disc >= 0) { ts.Add((-b - Math.Sqrt(disc)) / (2 * a)); ts.Add((-b + Math.Sqrt(disc)) / (2 * a)); }
                }
            }
            return ts.Where(t => t > 1e-12 && Contains(o + d * t)).Distinct();
        }
        static IEnumerable<double> ConeHits(RevGeom rev, V3 o, V3 d)
        {
            // |p - axis point(h)|^2 = (R + h tan)^2, h = (p - O).A
            double k = Math.Tan(rev.Half); V3 w = o - rev.O;
            double dh = d.Dot(rev.A), wh = w.Dot(rev.A);
            V3 dp = d - rev.A * dh, wp = w - rev.A * wh;
            double a = dp.Dot(dp) - k * k * dh * dh, b = 2 * (dp.Dot(wp) - k * dh * (rev.R + k * wh)), c = wp.Dot(wp) - Math.Pow(rev.R + k * wh, 2);
            if (Math.Abs(a) < 1e-15) return Math.Abs(b) < 1e-15 ? new double[0] : new[] { -c / b };
            var disc = b * b - 4 * a * c;
            return disc < 0 ? new double[0] : new[] { (-b - Math.Sqrt(disc)) / (2 * a), (-b + Math.Sqrt(disc)) / (2 * a) };
        }
    }

    // A solid volume the body is made of (added or cut): its volume, centroid and inertia about the centroid.
    internal sealed class MassPart
    {
        public double Volume; public V3 Centroid; public double[,] Inertia = new double[3, 3]; public int Sign = 1;
        public bool IsCylinder; public V3 Base, Axis; public double Radius, Height;   // a cylinder's shape
        public MassPart Transform(Xf x)
        {
            var r = new MassPart { Volume = Volume * Math.Pow(x.S, 3), Centroid = x.Point(Centroid), Sign = Sign,
                IsCylinder = IsCylinder, Base = x.Point(Base), Axis = x.Direction(Axis), Radius = Radius * x.S, Height = Height * x.S };
            var rows = new[] { x.Direction(new V3(1, 0, 0)), x.Direction(new V3(0, 1, 0)), x.Direction(new V3(0, 0, 1)) };
            // I' = R^T I R with R's rows the images of the axes; scaled by S^5
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++)
                {
                    double s = 0;
                    for (int a = 0; a < 3; a++) for (int b = 0; b < 3; b++) s += rows[a][i] * Inertia[a, b] * rows[b][j];
                    r.Inertia[i, j] = s * Math.Pow(x.S, 5);
                }
            return r;
        }
        public static MassPart Box(V3 min, V3 size, int sign)
        {
            var m = new MassPart { Volume = size.X * size.Y * size.Z, Centroid = min + size * 0.5, Sign = sign };
            m.Inertia[0, 0] = m.Volume * (size.Y * size.Y + size.Z * size.Z) / 12;
            m.Inertia[1, 1] = m.Volume * (size.X * size.X + size.Z * size.Z) / 12;
            m.Inertia[2, 2] = m.Volume * (size.X * size.X + size.Y * size.Y) / 12;
            return m;
        }
        public static MassPart Cylinder(V3 c, V3 axis, double r, double h, int sign)
        {
            var a = axis.Unit();
            var m = new MassPart { Volume = Math.PI * r * r * h, Centroid = c + a * (h / 2), Sign = sign, IsCylinder = true, Base = c, Axis = a, Radius = r, Height = h };
            double axial = m.Volume * r * r / 2, perp = m.Volume * (3 * r * r + h * h) / 12;
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) m.Inertia[i, j] = (i == j ? perp : 0) + (axial - perp) * a[i] * a[j];
            return m;
        }
        // a cone's frustum from radius r0 at c to r1 at height h along the axis; the inertia summed over thin discs
        public static MassPart Frustum(V3 c, V3 axis, double r0, double r1, double h, int sign)
        {
            var a = axis.Unit(); double s = r0 * r0 + r0 * r1 + r1 * r1, zc = h * (r0 * r0 + 2 * r0 * r1 + 3 * r1 * r1) / (4 * s);
            var m = new MassPart { Volume = Math.PI * h * s / 3, Centroid = c + a * zc, Sign = sign };
            double axial = 0, perp = 0, sum = 0, dz = h / 64;
            for (int i = 0; i < 64; i++)
            {
                double z = (i + 0.5) * dz, r = r0 + (r1 - r0) * z / h, dm = Math.PI * r * r * dz;
                sum += dm; axial += dm * r * r / 2; perp += dm * (r * r / 4 + (z - zc) * (z - zc));
            }
            axial *= m.Volume / sum; perp *= m.Volume / sum;
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) m.Inertia[i, j] = (i == j ? perp : 0) + (axial - perp) * a[i] * a[j];
            return m;
        }
        // a ring sector: inner radius ri, outer ro, from direction s by angle th about axis a through p, width w along a
        public static MassPart Sector(V3 p, V3 a, V3 s, double ri, double ro, double th, double w)
        {
            a = a.Unit(); var s2 = a.Cross(s);
            var m = new MassPart { Volume = th / 2 * (ro * ro - ri * ri) * w };
            // midpoint sums over a small grid (the inertia only; volume and centroid are exact)
            int n = 12; var pts = new List<V3>(); var wts = new List<double>();
            for (int i = 0; i < n; i++) for (int j = 0; j < n; j++) for (int k = 0; k < n; k++)
                    {
                        double r = ri + (ro - ri) * (i + 0.5) / n, t = th * (j + 0.5) / n, z = w * (k + 0.5) / n;
                        pts.Add(p + (s * Math.Cos(t) + s2 * Math.Sin(t)) * r + a * z); wts.Add(r);
                    }
            double rc = th == 0 ? 0 : 2.0 / 3 * (ro * ro * ro - ri * ri * ri) / (ro * ro - ri * ri) * Math.Sin(th / 2) / (th / 2);
            m.Centroid = p + (s * Math.Cos(th / 2) + s2 * Math.Sin(th / 2)) * rc + a * (w / 2);
            double sw = wts.Sum();
            for (int q = 0; q < pts.Count; q++)
            {
                var d = pts[q] - m.Centroid; double dm = m.Volume * wts[q] / sw;
                for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) m.Inertia[i, j] += dm * ((i == j ? d.Dot(d) : 0) - d[i] * d[j]);
            }
            return m;
        }
    }

    // public (its members are the interfaces'): Mono wraps only objects of public classes in a DispatchWrapper,
    // and the project hands bodies to RayIntersections so wrapped
    public sealed class BodyImpl : Body2, Body
    {
        internal DocImpl Doc; internal string Name; internal int Type;
        internal readonly List<FaceImpl> Faces = new List<FaceImpl>();
        internal readonly List<EdgeImpl> Edges = new List<EdgeImpl>();
        internal readonly List<VertexImpl> Vertices = new List<VertexImpl>();
        internal readonly List<MassPart> Mass = new List<MassPart>();
        internal Xf Frame;                 // where a modeler primitive's own frame was placed
        internal double[] Material; internal bool Hidden, Shown;

        // A sheet-metal body has a formed and a flat state (the flat pattern unsuppressed); the fixed face is one face
        // in both, with the loops of each state.
        internal sealed class State
        {
            internal List<FaceImpl> Faces; internal List<EdgeImpl> Edges; internal List<VertexImpl> Vertices; internal List<MassPart> Mass;
            internal Dictionary<FaceImpl, List<LoopImpl>> Loops;
        }
        internal State Formed, Flat; internal FeatureImpl FlatBy;
        internal State Capture() => new State { Faces = Faces.ToList(), Edges = Edges.ToList(), Vertices = Vertices.ToList(), Mass = Mass.ToList(),
            Loops = Faces.ToDictionary(f => f, f => f.Loops.ToList()) };
        internal void Use(State s)
        {
            Faces.Clear(); Faces.AddRange(s.Faces); Edges.Clear(); Edges.AddRange(s.Edges);
            Vertices.Clear(); Vertices.AddRange(s.Vertices); Mass.Clear(); Mass.AddRange(s.Mass);
            foreach (var kv in s.Loops) { kv.Key.Loops.Clear(); kv.Key.Loops.AddRange(kv.Value); }
        }
        // the state the flat pattern's suppression in the configuration asks for
        internal void Regenerate(string config)
        {
            if (FlatBy != null) Use(FlatBy.IsSuppressedIn(config) ? Formed : Flat);
        }

        internal static double[] Box(Func<V3, V3> extreme)
        {
            double[] r = new double[6];
            for (int i = 0; i < 3; i++)
            {
                var d = new V3(i == 0 ? 1 : 0, i == 1 ? 1 : 0, i == 2 ? 1 : 0);
                r[i] = extreme(-d)[i]; r[i + 3] = extreme(d)[i];
            }
            return r;
        }
        internal V3 Extreme(V3 d)
        {
            var pts = Vertices.Select(v => v.P).Concat(Edges.Where(e => e.Curve is CircleGeom).Select(e => e.Extreme(d))).ToList();
            return pts.Count == 0 ? new V3() : pts.OrderByDescending(p => p.Dot(d)).First();
        }
        internal double Area => Faces.Sum(f => f.GetArea());
        internal double Volume => Mass.Sum(m => m.Sign * m.Volume);

        public new int GetType() => Type;
        public object GetFaces() => Faces.Cast<object>().ToArray();
        public object GetEdges() => Edges.Cast<object>().ToArray();
        public object GetFirstFace() => Faces.FirstOrDefault();
        public bool GetExtremePoint(double X, double Y, double Z, out double Outx, out double Outy, out double Outz)
        {
            var p = Extreme(new V3(X, Y, Z)); Outx = p.X; Outy = p.Y; Outz = p.Z;
            return Vertices.Count + Edges.Count > 0;
        }
        public object GetBodyBox() => Box(Extreme);
        public object GetMassProperties(double Density)
        {
            if (Type != 0)
            {
                var area = Area; var c = new V3();
                foreach (var f in Faces) { var b = (double[])f.GetBox(); c = c + new V3(b[0] + b[3], b[1] + b[4], b[2] + b[5]) * (f.GetArea() / 2); }
                var perimeter = Edges.Where(e => e.CoEdges.Count == 1).Sum(e => e.Length);
                c = area > 0 ? c * (1 / area) : c;
                return new[] { c.X, c.Y, c.Z, area, perimeter, area * Density };
            }
            double vol = Volume; var com = new V3();
            foreach (var m in Mass) com = com + m.Centroid * (m.Sign * m.Volume);
            if (vol > 0) com = com * (1 / vol);
            var I = new double[3, 3];
            foreach (var m in Mass)
            {
                var d = m.Centroid - com;
                for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++)
                        I[i, j] += m.Sign * (m.Inertia[i, j] + m.Volume * ((i == j ? d.Dot(d) : 0) - d[i] * d[j]));
            }
            return new[] { com.X, com.Y, com.Z, vol, Area, vol * Density,
                I[0, 0] * Density, I[1, 1] * Density, I[2, 2] * Density, I[0, 1] * Density, I[2, 0] * Density, I[1, 2] * Density };
        }
        public Body2 ICopy() => CopyOf(Faces, Xf.Identity, l => true, Type);
        public EnumBodies2 IOperations2(int OperationType, Body2 ToolBody, out int ErrorCode) => Booleans.Run(this, ToolBody as BodyImpl, OperationType, out ErrorCode);
        public bool ApplyTransform(MathTransform Xform)
        {
            var x = (Xform as MathTransformImpl)?.X; if (x == null) return false;
            foreach (var v in Vertices) v.P = x.Point(v.P);
            foreach (var e in Edges) e.Curve = e.Curve.Transform(x);
            foreach (var f in Faces) f.Surface = f.Surface.Transform(x);
            for (int i = 0; i < Mass.Count; i++) Mass[i] = Mass[i].Transform(x);
            if (Frame != null) Frame = Frame.Then(x);
            return true;
        }
        public bool GetCoincidenceTransform(object BodyIn, out MathTransform Xform)
        {
            var other = BodyIn as BodyImpl; Xform = null;
            // This stub answers only for bodies that both carry a placement frame. It compares
            // just their face counts and total areas, and it builds the transform from the two
            // frames. SolidWorks instead compares the bodies' geometry to find the transform.
            if (other?.Frame == null || Frame == null || Faces.Count != other.Faces.Count || Math.Abs(Area - other.Area) > 1e-9 * Math.Max(1, Area)) return false;
            Xform = new MathTransformImpl(other.Frame.Inverse().Then(Frame));
            return true;
        }
        /// <summary>
        /// This stub ignores FaceList and tessellates every face of the body. SolidWorks
        /// tessellates only the faces passed in.
        /// </summary>
        public object GetTessellation(object FaceList) => new TessellationImpl(this);
        /// <summary>
        /// This stub only records that the body was shown and ignores Part, Color and Option.
        /// SolidWorks draws the temporary body in the given part's graphics view.
        /// </summary>
        public bool Display3(object Part, int Color, int Option) { Shown = true; return true; }
        /// <summary>
        /// This stub only sets a flag. SolidWorks removes the displayed temporary body from the
        /// graphics view.
        /// </summary>
        public void Hide(object Part) { Hidden = true; }
        public object MaterialPropertyValues2 { get => Material; set => Material = value as double[]; }
        public string GetSelectionId() => Name;

        // a copy of the given faces (only the loops kept), transformed; the copy's mass parts too when all faces are kept
        internal static BodyImpl CopyOf(IList<FaceImpl> faces, Xf x, Func<LoopImpl, bool> keep, int type)
        {
            var src = faces.FirstOrDefault()?.Body;
            var b = new BodyImpl { Doc = src?.Doc, Name = src?.Name, Type = type, Material = src?.Material };
            var vmap = new Dictionary<VertexImpl, VertexImpl>(); var emap = new Dictionary<EdgeImpl, EdgeImpl>();
            Func<VertexImpl, VertexImpl> V = v =>
            {
                if (v == null) return null;
                if (!vmap.TryGetValue(v, out var c)) { vmap[v] = c = new VertexImpl { P = x.Point(v.P), Body = b }; b.Vertices.Add(c); }
                return c;
            };
            foreach (var f in faces)
            {
                var nf = new FaceImpl { Surface = f.Surface.Transform(x), Sense = f.Sense, Body = b, Feature = f.Feature, U0 = f.U0, U1 = f.U1, V0 = f.V0, V1 = f.V1, Material = f.Material };
                foreach (var l in f.Loops.Where(keep))
                {
                    var nl = new LoopImpl { Face = nf, Outer = l.Outer };
                    foreach (var c in l.CoEdges)
                    {
                        if (!emap.TryGetValue(c.Edge, out var ne))
                        {
                            emap[c.Edge] = ne = new EdgeImpl { Curve = c.Edge.Curve.Transform(x), V0 = V(c.Edge.V0), V1 = V(c.Edge.V1), T0 = c.Edge.T0, T1 = c.Edge.T1, Body = b };
                            b.Edges.Add(ne);
                        }
                        var nc = new CoEdgeImpl { Edge = ne, Sense = c.Sense, Loop = nl };
                        ne.CoEdges.Add(nc); nl.CoEdges.Add(nc);
                    }
                    nf.Loops.Add(nl);
                }
                b.Faces.Add(nf);
            }
            if (src != null && faces.Count == src.Faces.Count) { b.Mass.AddRange(src.Mass.Select(m => m.Transform(x))); b.Frame = src.Frame?.Then(x); }
            return b;
        }
        internal static BodyImpl SheetOf(FaceImpl f, Func<LoopImpl, bool> keep) => CopyOf(new[] { f }, Xf.Identity, keep, 1);
    }

    // Booleans answered on bounding boxes (a kernel's work): the result bodies are boxes, but for a body cut from
    // a box that it fills, whose result is its holes.
    internal static class Booleans
    {
        internal static EnumBodies2 Run(BodyImpl a, BodyImpl b, int op, out int error)
        {
            error = 0;
            if (a == null || b == null) { error = 1; return null; }
            double[] ba = (double[])a.GetBodyBox(), bb = (double[])b.GetBodyBox();
            var lo = new double[3]; var hi = new double[3]; bool overlap = true;
            for (int i = 0; i < 3; i++) { lo[i] = Math.Max(ba[i], bb[i]); hi[i] = Math.Min(ba[i + 3], bb[i + 3]); overlap &= hi[i] - lo[i] > 1e-12; }
            var result = new List<BodyImpl>();
            if (op == 15901) // intersect
            {
                if (!overlap) { error = (int)Interop.swconst.swBodyOperationError_e.swBodyOperationEmptyResult; return null; }
                result.Add(Make(a, lo, hi));
            }
            else if (op == 15902) // cut b from a
            {
                if (!overlap) result.Add(Make(a, ba.Take(3).ToArray(), ba.Skip(3).ToArray()));
                else
                {
                    // b splits a when it spans a in two directions and lies inside it in the third
                    int spans = 0, inside = -1;
                    for (int i = 0; i < 3; i++)
                    {
                        if (bb[i] <= ba[i] + 1e-12 && bb[i + 3] >= ba[i + 3] - 1e-12) spans++;
                        else if (bb[i] > ba[i] + 1e-12 && bb[i + 3] < ba[i + 3] - 1e-12) inside = i;
                    }
                    if (spans == 3)
                    {
                        // nothing of a lies outside b's box: what is left are b's holes, within a's box
                        foreach (var h in b.Mass.Where(m => m.Sign < 0 && m.IsCylinder))
                        {
                            double t0 = 0, t1 = h.Height;
                            for (int i = 0; i < 3; i++)
                            {
                                if (Math.Abs(h.Axis[i]) < 1e-12) continue;
                                double u = (ba[i] - h.Base[i]) / h.Axis[i], v = (ba[i + 3] - h.Base[i]) / h.Axis[i];
                                t0 = Math.Max(t0, Math.Min(u, v)); t1 = Math.Min(t1, Math.Max(u, v));
                            }
                            if (t1 - t0 < 1e-12) continue;
                            var rod = new Builder(new BodyImpl { Doc = a.Doc, Type = a.Type, Name = a.Name }, null);
                            rod.Rod(h.Base + h.Axis * t0, h.Axis, h.Radius, t1 - t0);
                            result.Add(rod.Body);
                        }
                        return result.Count == 0 ? null : new Enumerator<Body2>(result.Cast<Body2>().ToList());   // all cut away: nothing, no error
                    }
                    if (spans == 2 && inside >= 0)
                    {
                        var h1 = ba.Skip(3).ToArray(); h1[inside] = bb[inside];
                        var l2 = ba.Take(3).ToArray(); l2[inside] = bb[inside + 3];
                        result.Add(Make(a, ba.Take(3).ToArray(), h1)); result.Add(Make(a, l2, ba.Skip(3).ToArray()));
                    }
                    else result.Add(Make(a, ba.Take(3).ToArray(), ba.Skip(3).ToArray()));
                }
            }
            else if (op == 15903) // union
                result.Add(Make(a, ba.Zip(bb, Math.Min).Take(3).ToArray(), ba.Skip(3).Zip(bb.Skip(3), Math.Max).ToArray()));
            else { error = 1; return null; }
            return result.Count == 0 ? null : new Enumerator<Body2>(result.Cast<Body2>().ToList());
        }
        static BodyImpl Make(BodyImpl like, double[] lo, double[] hi)
        {
            var min = new V3(lo[0], lo[1], lo[2]); var size = new V3(hi[0] - lo[0], hi[1] - lo[1], hi[2] - lo[2]);
            var b = new Builder(new BodyImpl { Doc = like.Doc, Type = like.Type, Name = like.Name }, null);
            b.Box(min, size);
            return b.Body;
        }
    }

    // A generic enumerator (EnumBodies2, EnumLoops2, EnumCoEdges): Next hands out one element at a time, then null.
    internal sealed class Enumerator<T> : EnumBodies2, EnumLoops2, EnumCoEdges where T : class
    {
        readonly IList<T> items; int at;
        internal Enumerator(IList<T> list) { items = list; }
        internal IEnumerable<T> Items => items;
        T Take(ref int fetched) { var r = at < items.Count ? items[at++] : null; fetched = r == null ? 0 : 1; return r; }
        /// <summary>
        /// This stub ignores Celt, so each call hands out at most one element. SolidWorks
        /// enumerators fetch up to Celt elements per call.
        /// </summary>
        public void Next(int Celt, out Body2 Rgelt, ref int PceltFetched) { Rgelt = Take(ref PceltFetched) as Body2; }
        public void Next(int Celt, ref Loop2 Rgelt, ref int PceltFetched) { Rgelt = Take(ref PceltFetched) as Loop2; }
        public void Next(int Celt, ref CoEdge Rgelt, ref int PceltFetched) { Rgelt = Take(ref PceltFetched) as CoEdge; }
        public void Reset() { at = 0; }
    }
}
