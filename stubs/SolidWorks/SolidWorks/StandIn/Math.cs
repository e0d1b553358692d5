// Stand-in for SolidWorks (the host's math and modeler objects): points, vectors and transforms with their
// real products, curves and surfaces of the model answered exactly, tessellation of planar and cylindrical faces,
// and the modeler's primitive bodies (box, cylinder, planar surface).
using System;
using System.Collections.Generic;
using System.Linq;
using SolidWorks.Interop.sldworks;

namespace SolidWorks.StandIn
{
    internal sealed class MathUtilityImpl : MathUtility
    {
        public object CreatePoint(object ArrayDataIn) => new MathPointImpl { P = V3.From(ArrayDataIn) };
        public object CreateVector(object ArrayDataIn) => new MathVectorImpl { V = V3.From(ArrayDataIn) };
        public object CreateTransformRotateAxis(object AxisPosition, object AxisVector, double Angle)
        {
            V3 p = (AxisPosition as MathPointImpl)?.P ?? V3.From(AxisPosition), v = (AxisVector as MathVectorImpl)?.V ?? V3.From(AxisVector);
            return new MathTransformImpl(Xf.RotateAxis(p, v, Angle));
        }
    }

    internal sealed class MathPointImpl : MathPoint
    {
        internal V3 P;
        public object ArrayData { get => P.Array(); set => P = V3.From(value); }
        public object MultiplyTransform(object Transform) => IMultiplyTransform(Transform as MathTransform);
        public MathPoint IMultiplyTransform(MathTransform Transform) => new MathPointImpl { P = ((MathTransformImpl)Transform).X.Point(P) };
    }

    internal sealed class MathVectorImpl : MathVector
    {
        internal V3 V;
        public object ArrayData { get => V.Array(); set => V = V3.From(value); }
        public object MultiplyTransform(object Transform) => new MathVectorImpl { V = ((MathTransformImpl)Transform).X.Vector(V) };
    }

    internal sealed class MathTransformImpl : MathTransform
    {
        internal Xf X;
        internal MathTransformImpl(Xf x) { X = x; }
        public object ArrayData { get => X.ToArray(); set => X = Xf.FromArray(value); }
        public MathTransform IInverse() => new MathTransformImpl(X.Inverse());
    }

    // An edge's curve, bounded by the edge.
    internal sealed class CurveImpl : Curve
    {
        readonly EdgeImpl edge;
        internal CurveImpl(EdgeImpl e) { edge = e; }
        public bool IsCircle() => edge.Curve is CircleGeom;
        public object CircleParams
        {
            get { var c = edge.Curve as CircleGeom; return c == null ? null : c.C.Array().Concat(c.A.Array()).Concat(new[] { c.R }).ToArray(); }
        }
        public bool GetEndParams(out double Start, out double End, out bool IsClosed, out bool IsPeriodic)
        {
            Start = edge.T0; End = edge.T1; IsClosed = edge.Closed; IsPeriodic = edge.Curve is CircleGeom;
            return true;
        }
        public double GetLength3(double StartParam, double EndParam) => edge.Curve.Length(StartParam, EndParam);
        /// <summary>
        /// LengthTolerance is ignored, and only circles are split by ChordTolerance. SolidWorks
        /// also limits the chord length by LengthTolerance.
        /// </summary>
        public object GetTessPts(double ChordTolerance, double LengthTolerance, object StartPoint, object EndPoint)
        {
            var c = edge.Curve;
            double t0 = c.Param(V3.From(StartPoint)), t1 = c.Param(V3.From(EndPoint));
            if (c is CircleGeom) { if (t1 <= t0 + 1e-12) t1 += 2 * Math.PI; }
            // chords whose sagitta stays within the tolerance
            int n = 1;
            if (c is CircleGeom circle && ChordTolerance > 0 && ChordTolerance < circle.R)
                n = Math.Min(100000, Math.Max(1, (int)Math.Ceiling((t1 - t0) / (2 * Math.Acos(1 - ChordTolerance / circle.R)))));
            return Enumerable.Range(0, n + 1).SelectMany(i => c.At(t0 + (t1 - t0) * i / n).Array()).ToArray();
        }
    }

    internal sealed class CurveParamDataImpl : CurveParamData
    {
        internal V3 Start, End; internal int Type;
        public object StartPoint => Start.Array();
        public object EndPoint => End.Array();
        public int CurveType => Type;
    }

    internal sealed class SurfaceImpl : Surface
    {
        internal readonly SurfaceGeom G; readonly double v0, v1;
        // v0..v1: the part of the axis a face of a cylinder or cone uses
        internal SurfaceImpl(SurfaceGeom g, double v0 = 0, double v1 = 0) { G = g; this.v0 = v0; this.v1 = v1; }
        RevGeom Rev => G as RevGeom;
        public int Identity() => G.Identity;
        public bool IsPlane() => G is PlaneGeom;
        public bool IsCylinder() => Rev != null && !Rev.IsCone;
        public bool IsCone() => Rev != null && Rev.IsCone;
        public object CylinderParams => IsCylinder() ? Rev.O.Array().Concat(Rev.A.Array()).Concat(new[] { Rev.R }).ToArray() : null;
        public object ConeParams => IsCone() ? Rev.O.Array().Concat(Rev.A.Array()).Concat(new[] { Rev.R, Rev.Half }).ToArray() : null;
        // the axis from where the face starts along it, then the range of the profile line used (its length from there)
        public object GetRevsurfParams() => Rev == null ? null : (Rev.O + Rev.A * v0).Array().Concat(Rev.A.Array()).Concat(new[] { 0, (v1 - v0) / Math.Cos(Rev.Half) }).ToArray();
        /// <summary>
        /// NumUDeriv and NumVDeriv are ignored, and only the point and normal come back. SolidWorks
        /// also returns the requested derivatives.
        /// </summary>
        public object Evaluate(double UParam, double VParam, int NumUDeriv, int NumVDeriv)
        {
            var p = G.At(UParam, VParam); var n = G.Normal(UParam, VParam);
            return p.Array().Concat(n.Array()).ToArray();
        }
        // the normal and principal directions and curvatures at a point on the surface; null off it
        public object EvaluateAtPoint(double PositionX, double PositionY, double PositionZ)
        {
            var p = new V3(PositionX, PositionY, PositionZ);
            G.UV(p, out var u, out var v);
            if ((G.At(u, v) - p).Length > 1e-6) return null;
            var n = G.Normal(u, v); V3 d1, d2; double k1 = 0, k2 = 0;
            if (G is PlaneGeom pl) { d1 = pl.U; d2 = pl.V; }
            else { d1 = n.Cross(Rev.A).Unit(); d2 = n.Cross(d1); k1 = Math.Cos(Rev.Half) / Rev.RadiusAt(v); }
            return n.Array().Concat(d1.Array()).Concat(d2.Array()).Concat(new[] { k1, k2 }).ToArray();
        }
        public object GetClosestPointOn(double PositionX, double PositionY, double PositionZ)
        {
            var p = new V3(PositionX, PositionY, PositionZ);
            G.UV(p, out var u, out var v);
            return G.At(u, v).Array().Concat(new[] { u, v }).ToArray();
        }
    }

    // Triangles of each face (planar faces in strips, cylinders and cones in quads); three fins per facet.
    internal sealed class TessellationImpl : Tessellation
    {
        readonly BodyImpl body;
        readonly Dictionary<FaceImpl, int[]> facets = new Dictionary<FaceImpl, int[]>();
        readonly List<V3> points = new List<V3>();
        readonly List<int[]> fins = new List<int[]>();      // fin -> its two vertex ids
        readonly List<int[]> facetFins = new List<int[]>(); // facet -> its three fins
        internal TessellationImpl(BodyImpl b) { body = b; }
        /// <summary>
        /// These flags and MatchType are stored but Tessellate never reads them, so no vertex
        /// normals or parameters are produced whatever they hold. In SolidWorks they choose which
        /// data the tessellation prepares.
        /// </summary>
        public bool NeedFaceFacetMap { get; set; }
        public bool NeedVertexParams { get; set; }
        public bool NeedVertexNormal { get; set; }
        public bool ImprovedQuality { get; set; }
        public int MatchType { get; set; }
        public bool Tessellate()
        {
            facets.Clear(); points.Clear(); fins.Clear(); facetFins.Clear();
            foreach (var f in body.Faces)
            {
                var ids = new List<int>();
                foreach (var t in f.Triangles())
                {
                    if (t[0].Near(t[1], 1e-12) || t[1].Near(t[2], 1e-12) || t[0].Near(t[2], 1e-12)) continue;
                    var v = t.Select(Point).ToArray();
                    var tri = new int[3];
                    for (int i = 0; i < 3; i++) { fins.Add(new[] { v[i], v[(i + 1) % 3] }); tri[i] = fins.Count - 1; }
                    facetFins.Add(tri); ids.Add(facetFins.Count - 1);
                }
                facets[f] = ids.ToArray();
            }
            return true;
        }
        int Point(V3 p)
        {
            int i = points.FindIndex(q => q.Near(p, 1e-12));
            if (i < 0) { points.Add(p); i = points.Count - 1; }
            return i;
        }
        public object GetFaceFacets(object FaceDisp) => FaceDisp is FaceImpl f && facets.TryGetValue(f, out var ids) ? ids : null;
        public object GetFacetFins(int FacetId) => FacetId >= 0 && FacetId < facetFins.Count ? facetFins[FacetId] : null;
        public object GetFinVertices(int FinId) => FinId >= 0 && FinId < fins.Count ? fins[FinId] : null;
        public object GetVertexPoint(int VertexId) => VertexId >= 0 && VertexId < points.Count ? points[VertexId].Array() : null;
    }

    internal sealed class ModelerImpl : Modeler
    {
        readonly AppImpl app;
        internal ModelerImpl(AppImpl a) { app = a; }
        // [centre of a base face xyz, axis xyz, radius, height]
        public object CreateBodyFromCyl(object CylData)
        {
            var d = CylData as double[]; if (d == null || d.Length < 8) return null;
            var c = new V3(d[0], d[1], d[2]); var a = new V3(d[3], d[4], d[5]).Unit();
            var b = new Builder(new BodyImpl { Doc = app.ActiveDocImpl, Type = 0 }, null);
            b.Rod(c, a, d[6], d[7]);
            var e1 = a.AnyPerpendicular();
            b.Body.Frame = new Xf(e1, a.Cross(e1), a, c);
            return b.Body;
        }
        // [centre of the base face xyz, axis xyz, width, length, height]
        public Body2 CreateBodyFromBox3(object BoxData)
        {
            var d = BoxData as double[]; if (d == null || d.Length < 9) return null;
            var c = new V3(d[0], d[1], d[2]); var a = new V3(d[3], d[4], d[5]).Unit();
            var b = new Builder(new BodyImpl { Doc = app.ActiveDocImpl, Type = 0 }, null);
            b.Box(new V3(-d[6] / 2, -d[7] / 2, 0), new V3(d[6], d[7], d[8]));
            // the box built about the Z axis, turned onto the given axis and moved to the centre
            var z = new V3(0, 0, 1); var axis = z.Cross(a);
            var x = axis.Length < 1e-12 ? (a.Z < 0 ? Xf.RotateAxis(new V3(), new V3(1, 0, 0), Math.PI) : Xf.Identity)
                : Xf.RotateAxis(new V3(), axis, Math.Acos(Math.Max(-1, Math.Min(1, z.Dot(a)))));
            x = x.Then(new Xf(new V3(1, 0, 0), new V3(0, 1, 0), new V3(0, 0, 1), c));
            b.Body.Frame = Xf.Identity;
            b.Body.ApplyTransform(new MathTransformImpl(x));
            return b.Body;
        }
        public object CreatePlanarSurface2(object RootPoint, object Normal, object Ref) => new SurfaceImpl(new PlaneGeom(V3.From(RootPoint), V3.From(Normal), V3.From(Ref)));
    }
}
