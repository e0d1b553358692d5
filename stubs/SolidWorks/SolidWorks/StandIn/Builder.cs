// Stand-in for SolidWorks (the host's modelling): builds a body's faces, edges and vertices from the model
// file's primitives - boxes and plates, holes (countersunk: a cone first) and bosses as cylinders, rods, bends as
// ring sectors, fillets as quarter cylinders - sharing
// vertices and edges where primitives meet; where two primitives touch face to face that face is inside and goes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolidWorks.StandIn
{
    internal sealed class Builder
    {
        internal readonly BodyImpl Body; internal FeatureImpl Feature;
        internal Builder(BodyImpl body, FeatureImpl feature) { Body = body; Feature = feature; }

        VertexImpl Vert(V3 p)
        {
            var v = Body.Vertices.FirstOrDefault(x => x.P.Near(p));
            if (v == null) Body.Vertices.Add(v = new VertexImpl { P = p, Body = Body });
            return v;
        }
        EdgeImpl Line(V3 a, V3 b, out bool sense)
        {
            VertexImpl va = Vert(a), vb = Vert(b);
            var e = Body.Edges.FirstOrDefault(x => x.Curve is LineGeom && ((x.V0 == va && x.V1 == vb) || (x.V0 == vb && x.V1 == va)));
            if (e == null) Body.Edges.Add(e = new EdgeImpl { Curve = new LineGeom(a, b - a), V0 = va, V1 = vb, T0 = 0, T1 = (b - a).Length, Body = Body });
            sense = e.V0 == va;
            return e;
        }
        EdgeImpl Circle(CircleGeom g)
        {
            var e = Body.Edges.FirstOrDefault(x => x.Closed && x.Curve is CircleGeom c && c.C.Near(g.C) && Math.Abs(c.R - g.R) < 1e-9 && Math.Abs(Math.Abs(c.A.Dot(g.A)) - 1) < 1e-9);
            if (e == null) Body.Edges.Add(e = new EdgeImpl { Curve = g, T0 = 0, T1 = 2 * Math.PI, Body = Body });
            return e;
        }
        EdgeImpl Arc(CircleGeom g, double t0, double t1)
        {
            VertexImpl va = Vert(g.At(t0)), vb = Vert(g.At(t1));
            var e = Body.Edges.FirstOrDefault(x => x.Curve is CircleGeom c && c.C.Near(g.C) && ((x.V0 == va && x.V1 == vb) || (x.V0 == vb && x.V1 == va)));
            if (e == null) Body.Edges.Add(e = new EdgeImpl { Curve = g, V0 = va, V1 = vb, T0 = t0, T1 = t1, Body = Body });
            return e;
        }

        FaceImpl Face(SurfaceGeom s, bool sense, params List<(EdgeImpl e, bool sense)>[] loops)
        {
            var f = new FaceImpl { Surface = s, Sense = sense, Body = Body, Feature = Feature };
            for (int i = 0; i < loops.Length; i++)
            {
                var l = new LoopImpl { Face = f, Outer = i == 0 || !(s is PlaneGeom) };
                foreach (var (e, se) in loops[i]) { var c = new CoEdgeImpl { Edge = e, Sense = se, Loop = l }; e.CoEdges.Add(c); l.CoEdges.Add(c); }
                f.Loops.Add(l);
            }
            Body.Faces.Add(f); Feature?.Faces.Add(f);
            return f;
        }
        void Remove(FaceImpl f)
        {
            foreach (var c in f.Loops.SelectMany(l => l.CoEdges)) c.Edge.CoEdges.Remove(c);
            Body.Faces.Remove(f); f.Feature?.Faces.Remove(f);
            Body.Edges.RemoveAll(e => e.CoEdges.Count == 0);
            Body.Vertices.RemoveAll(v => !Body.Edges.Any(e => e.V0 == v || e.V1 == v));
        }

        // a planar face with straight edges through pts, facing n; a face already there on the same corners is inside: both go
        internal FaceImpl Polygon(IList<V3> pts, V3 n)
        {
            var newell = new V3();
            for (int i = 0; i < pts.Count; i++) newell = newell + pts[i].Cross(pts[(i + 1) % pts.Count]);
            if (newell.Dot(n) < 0) pts = pts.Reverse().ToList();
            // Only a face with exactly the same corners counts as inside and goes, with its twin;
            // faces that overlap only in part both stay, where SolidWorks would merge the solids
            // into one.
            var twin = Body.Faces.FirstOrDefault(f => f.Plane != null && f.Loops.Count == 1 && f.Loops[0].CoEdges.Count == pts.Count
                && pts.All(p => f.Loops[0].CoEdges.Any(c => c.Start.Near(p))));
            if (twin != null) { Remove(twin); return null; }
            var loop = new List<(EdgeImpl, bool)>();
            for (int i = 0; i < pts.Count; i++) { var e = Line(pts[i], pts[(i + 1) % pts.Count], out var s); loop.Add((e, s)); }
            return Face(new PlaneGeom(pts[0], n, pts[1] - pts[0]), true, loop);
        }

        internal void Box(V3 min, V3 size)
        {
            V3 dx = new V3(size.X, 0, 0), dy = new V3(0, size.Y, 0), dz = new V3(0, 0, size.Z), max = min + size;
            Polygon(new[] { min, min + dy, min + dy + dz, min + dz }, new V3(-1, 0, 0));
            Polygon(new[] { max, max - dy, max - dy - dz, max - dz }, new V3(1, 0, 0));
            Polygon(new[] { min, min + dx, min + dx + dz, min + dz }, new V3(0, -1, 0));
            Polygon(new[] { max, max - dx, max - dx - dz, max - dz }, new V3(0, 1, 0));
            Polygon(new[] { min, min + dx, min + dx + dy, min + dy }, new V3(0, 0, -1));
            Polygon(new[] { max, max - dx, max - dx - dy, max - dy }, new V3(0, 0, 1));
            Body.Mass.Add(MassPart.Box(min, size, 1));
        }

        // the planar face on which point p lies (inside its outer loop)
        internal FaceImpl FaceAt(V3 p) => Body.Faces.FirstOrDefault(f => f.Plane != null && Math.Abs((p - f.Plane.O).Dot(f.Plane.N)) < 1e-9 && f.Contains(p));

        // a hole from centre c on a face, into the material along a, of radius r and depth (0: through to the face it meets);
        // with a countersink it starts as a cone of radius csink at the face, of the included angle given (radians)
        internal void Hole(V3 c, V3 a, double r, double depth, double csink = 0, double angle = 0)
        {
            a = a.Unit();
            var entry = FaceAt(c);
            if (depth <= 0)
            {
                // A through hole stops at the nearest planar face it meets, where a SolidWorks
                // through-all hole cuts through every face of the body along its axis.
                var hits = Body.Faces.Where(f => f != entry && f.Plane != null).SelectMany(f => f.Hits(c, a)).ToList();
                depth = hits.Count == 0 ? 0 : hits.Min();
            }
            if (csink > r && angle > 0)
            {
                double h = (csink - r) / Math.Tan(angle / 2);
                var e1 = a.AnyPerpendicular();
                var c0 = Circle(new CircleGeom(c, a, csink, e1)); var c1 = Circle(new CircleGeom(c + a * h, a, r, e1));
                if (entry != null) AddLoop(entry, c0);
                // the cone narrows along a: its radius at the middle, shrinking by tan(angle / 2) per unit
                var cone = Face(new RevGeom(c + a * (h / 2), a, (csink + r) / 2, e1, -angle / 2), false, new List<(EdgeImpl, bool)> { (c0, false) }, new List<(EdgeImpl, bool)> { (c1, true) });
                cone.U0 = 0; cone.U1 = 2 * Math.PI; cone.V0 = -h / 2; cone.V1 = h / 2;
                Body.Mass.Add(MassPart.Frustum(c, a, csink, r, h, -1));
                c = c + a * h; depth -= h; entry = null;
            }
            Cylinder(c, a, r, depth, entry, false);
            Body.Mass.Add(MassPart.Cylinder(c, a, r, depth, -1));
        }

        // a boss standing on a face at centre c, along a, of radius r and height h
        internal void Boss(V3 c, V3 a, double r, double h)
        {
            a = a.Unit();
            Cylinder(c, a, r, h, FaceAt(c), true);
            Body.Mass.Add(MassPart.Cylinder(c, a, r, h, 1));
        }

        // the wall (hole: facing the axis; boss: facing away) with its end circles; the far end closes on a face there or a disk.
        // A wall's surface has its origin halfway along it (the axial parameter runs from -h/2 to h/2) and its normal away from the axis.
        void Cylinder(V3 c, V3 a, double r, double h, FaceImpl start, bool boss)
        {
            var e1 = a.AnyPerpendicular();
            var c0 = Circle(new CircleGeom(c, a, r, e1)); var c1 = Circle(new CircleGeom(c + a * h, a, r, e1));
            if (start != null) AddLoop(start, c0);
            var end = boss ? null : FaceAt(c + a * h);
            // its loops run with the wall on their left seen from outside the material (a hole's wall faces the axis)
            var wall = Face(new RevGeom(c + a * (h / 2), a, r, e1), boss, new List<(EdgeImpl, bool)> { (c0, boss) }, new List<(EdgeImpl, bool)> { (c1, !boss) });
            wall.U0 = 0; wall.U1 = 2 * Math.PI; wall.V0 = -h / 2; wall.V1 = h / 2;
            if (end != null) AddLoop(end, c1);
            else { var n = boss ? a : -a; Face(new PlaneGeom(c + a * h, n, e1), true, new List<(EdgeImpl, bool)> { (c1, a.Dot(n) > 0) }); }
        }
        // a closed cylinder: its wall and two end disks (the modeler's primitive)
        internal void Rod(V3 c, V3 a, double r, double h)
        {
            a = a.Unit(); var e1 = a.AnyPerpendicular();
            var c0 = Circle(new CircleGeom(c, a, r, e1)); var c1 = Circle(new CircleGeom(c + a * h, a, r, e1));
            var wall = Face(new RevGeom(c + a * (h / 2), a, r, e1), true, new List<(EdgeImpl, bool)> { (c0, true) }, new List<(EdgeImpl, bool)> { (c1, false) });
            wall.U0 = 0; wall.U1 = 2 * Math.PI; wall.V0 = -h / 2; wall.V1 = h / 2;
            Face(new PlaneGeom(c, -a, e1), true, new List<(EdgeImpl, bool)> { (c0, false) });
            Face(new PlaneGeom(c + a * h, a, e1), true, new List<(EdgeImpl, bool)> { (c1, true) });
            Body.Mass.Add(MassPart.Cylinder(c, a, r, h, 1));
        }
        // rounds the straight convex edge through p between two perpendicular planar faces with a quarter cylinder of
        // radius r: the faces are cut back by r, the faces at the edge's ends get an arc
        internal void Fillet(V3 p, double r)
        {
            // Only a straight edge between two perpendicular planar faces can be rounded here;
            // SolidWorks also fillets curved edges and faces meeting at other angles.
            var e = Body.Edges.FirstOrDefault(x => x.Curve is LineGeom && x.CoEdges.Count == 2 && (x.ClosestPoint(p) - p).Length < 1e-7)
                ?? throw new System.IO.InvalidDataException("fillet: no edge between two faces at " + p);
            CoEdgeImpl ca = e.CoEdges[0], cb = e.CoEdges[1];
            FaceImpl fa = ca.Loop.Face, fb = cb.Loop.Face;
            V3 na = fa.OutwardNormal, nb = fb.OutwardNormal, ax = na.Cross(nb).Unit();
            var ends = new[] { e.V0, e.V1 }; var a = new VertexImpl[2]; var b = new VertexImpl[2]; var arcs = new EdgeImpl[2]; var centres = new V3[2];
            for (int k = 0; k < 2; k++)
            {
                var v = ends[k];
                centres[k] = v.P - na * r - nb * r;
                Body.Vertices.Add(a[k] = new VertexImpl { P = v.P - nb * r, Body = Body });
                Body.Vertices.Add(b[k] = new VertexImpl { P = v.P - na * r, Body = Body });
                arcs[k] = new EdgeImpl { Curve = new CircleGeom(centres[k], ax, r, na), V0 = a[k], V1 = b[k], T0 = 0, T1 = Math.PI / 2, Body = Body };
                Body.Edges.Add(arcs[k]);
                // in the loop of the face at this end, the arc goes between the edge coming to v and the edge leaving it
                var into = Body.Faces.Where(f => f != fa && f != fb).SelectMany(f => f.Loops).SelectMany(l => l.CoEdges)
                    .FirstOrDefault(c => (c.Sense ? c.Edge.V1 : c.Edge.V0) == v);
                foreach (var x in Body.Edges.Where(x => x != e && (x.V0 == v || x.V1 == v)).ToList())
                    MoveEnd(x, v, x.CoEdges.Any(c => c.Loop.Face == fa) ? a[k] : b[k]);
                if (into != null)
                {
                    bool fromA = into.Edge.CoEdges.Any(c => c.Loop.Face == fa);
                    var arc = new CoEdgeImpl { Edge = arcs[k], Sense = fromA, Loop = into.Loop };
                    arcs[k].CoEdges.Add(arc); into.Loop.CoEdges.Insert(into.Loop.CoEdges.IndexOf(into) + 1, arc);
                }
                Body.Vertices.Remove(v);
            }
            // the edge stays with fa, cut back; fb gets its own
            MoveEnd(e, e.V0, a[0]); MoveEnd(e, e.V1, a[1]);
            var eb = new EdgeImpl { Curve = new LineGeom(b[0].P, b[1].P - b[0].P), V0 = b[0], V1 = b[1], T0 = 0, T1 = (b[1].P - b[0].P).Length, Body = Body };
            Body.Edges.Add(eb); e.CoEdges.Remove(cb); cb.Edge = eb; eb.CoEdges.Add(cb);
            // the wall's loop runs against the faces it meets: back along fa's edge, then from a to b, along fb's edge, b to a
            double len = (centres[1] - centres[0]).Length;
            int i = ca.Sense ? 1 : 0;   // where fa's coedge ends
            var wall = Face(new RevGeom((centres[0] + centres[1]) * 0.5, ax, r, na), true,
                Loop((e, !ca.Sense), (arcs[1 - i], true), (eb, i == 1), (arcs[i], false)));
            wall.U0 = 0; wall.U1 = Math.PI / 2; wall.V0 = -len / 2; wall.V1 = len / 2;
            // the corner's square prism goes, the quarter disc stays
            var pts = new[] { ends[0].P, ends[1].P, centres[0], centres[1] };
            V3 lo = new V3(pts.Min(q => q.X), pts.Min(q => q.Y), pts.Min(q => q.Z)), hi = new V3(pts.Max(q => q.X), pts.Max(q => q.Y), pts.Max(q => q.Z));
            Body.Mass.Add(MassPart.Box(lo, hi - lo, -1));
            Body.Mass.Add(MassPart.Sector(centres[0].Dot(ax) < centres[1].Dot(ax) ? centres[0] : centres[1], ax, na, 0, r, Math.PI / 2, len));
        }
        // a straight edge's end at v moved to w
        static void MoveEnd(EdgeImpl x, VertexImpl v, VertexImpl w)
        {
            if (x.V0 == v) x.V0 = w; else if (x.V1 == v) x.V1 = w; else return;
            x.Curve = new LineGeom(x.V0.P, x.V1.P - x.V0.P); x.T0 = 0; x.T1 = (x.V1.P - x.V0.P).Length;
        }
        void AddLoop(FaceImpl f, EdgeImpl circle)
        {
            var l = new LoopImpl { Face = f, Outer = false };
            var c = new CoEdgeImpl { Edge = circle, Sense = ((CircleGeom)circle.Curve).A.Dot(f.OutwardNormal) < 0, Loop = l };
            circle.CoEdges.Add(c); l.CoEdges.Add(c); f.Loops.Add(l);
        }

        // a bend: the ring sector about the axis through p along a (width w), from the radial direction s by angle th,
        // inner radius ri, thickness t; its end faces meet the plates it joins
        internal void Bend(V3 p, V3 a, V3 s, double ri, double t, double th, double w)
        {
            a = a.Unit(); s = (s - a * s.Dot(a)).Unit();
            double ro = ri + t;
            CircleGeom i0 = new CircleGeom(p, a, ri, s), i1 = new CircleGeom(p + a * w, a, ri, s), o0 = new CircleGeom(p, a, ro, s), o1 = new CircleGeom(p + a * w, a, ro, s);
            var ai0 = Arc(i0, 0, th); var ai1 = Arc(i1, 0, th); var ao0 = Arc(o0, 0, th); var ao1 = Arc(o1, 0, th);
            V3 pi0 = i0.At(0), pi1 = i1.At(0), po0 = o0.At(0), po1 = o1.At(0), qi0 = i0.At(th), qi1 = i1.At(th), qo0 = o0.At(th), qo1 = o1.At(th);
            var inner = Face(new RevGeom(p + a * (w / 2), a, ri, s), false, Loop((ai0, true), L(qi0, qi1), (ai1, false), L(pi1, pi0)));
            var outer = Face(new RevGeom(p + a * (w / 2), a, ro, s), true, Loop((ao0, true), L(qo0, qo1), (ao1, false), L(po1, po0)));
            foreach (var f in new[] { inner, outer }) { f.U0 = 0; f.U1 = th; f.V0 = -w / 2; f.V1 = w / 2; }
            Face(new PlaneGeom(p, -a, s), true, Loop((ai0, true), L(qi0, qo0), (ao0, false), L(po0, pi0)));
            Face(new PlaneGeom(p + a * w, a, s), true, Loop((ai1, true), L(qi1, qo1), (ao1, false), L(po1, pi1)));
            var mid = (s * Math.Cos(th) + a.Cross(s) * Math.Sin(th));
            Polygon(new[] { pi0, po0, po1, pi1 }, s.Cross(a));
            Polygon(new[] { qi0, qo0, qo1, qi1 }, a.Cross(mid));
            Body.Mass.Add(MassPart.Sector(p, a, s, ri, ro, th, w));
        }
        (EdgeImpl, bool) L(V3 from, V3 to) { var e = Line(from, to, out var s); return (e, s); }
        static List<(EdgeImpl, bool)> Loop(params (EdgeImpl, bool)[] c) => c.ToList();
    }
}
