// Stand-in for SolidWorks (the host's geometry): plain vectors, 4x4 transforms as SolidWorks lays them out,
// and the curves (line, circle) and surfaces (plane, cylinder, cone) of the stand-in's model, computed exactly.
using System;
using System.Collections.Generic;
using SolidWorks.Interop.sldworks;

namespace SolidWorks.StandIn
{
    internal struct V3
    {
        public readonly double X, Y, Z;
        public V3(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static V3 From(object o, int at = 0)
        {
            var a = o as double[];
            return a == null || a.Length < at + 3 ? new V3() : new V3(a[at], a[at + 1], a[at + 2]);
        }
        public static V3 operator +(V3 a, V3 b) => new V3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static V3 operator -(V3 a, V3 b) => new V3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static V3 operator -(V3 a) => new V3(-a.X, -a.Y, -a.Z);
        public static V3 operator *(V3 a, double s) => new V3(a.X * s, a.Y * s, a.Z * s);
        public double Dot(V3 b) => X * b.X + Y * b.Y + Z * b.Z;
        public V3 Cross(V3 b) => new V3(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
        public double Length => Math.Sqrt(Dot(this));
        public V3 Unit() { var l = Length; return l < 1e-15 ? this : this * (1 / l); }
        public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;
        public double[] Array() => new[] { X, Y, Z };
        // a unit vector perpendicular to this one
        public V3 AnyPerpendicular()
        {
            var a = Math.Abs(X) < 0.9 ? new V3(1, 0, 0) : new V3(0, 1, 0);
            return Cross(a).Cross(this).Unit();
        }
        public bool Near(V3 b, double tol = 1e-9) => (this - b).Length <= tol;
        public override string ToString() => $"{X} {Y} {Z}";
    }

    // A SolidWorks transform: p' = (x*R0 + y*R1 + z*R2) * S + T, with R0..R2 the rows of the 3x3 rotation
    // (ArrayData: 9 rotation values row by row, 3 translation, 1 scale, 3 unused).
    internal sealed class Xf
    {
        public readonly V3 R0, R1, R2, T; public readonly double S;
        public Xf(V3 r0, V3 r1, V3 r2, V3 t, double s = 1) { R0 = r0; R1 = r1; R2 = r2; T = t; S = s; }
        public static readonly Xf Identity = new Xf(new V3(1, 0, 0), new V3(0, 1, 0), new V3(0, 0, 1), new V3());
        public static Xf FromArray(object o)
        {
            var a = o as double[];
            if (a == null || a.Length < 12) return Identity;
            return new Xf(new V3(a[0], a[1], a[2]), new V3(a[3], a[4], a[5]), new V3(a[6], a[7], a[8]),
                new V3(a[9], a[10], a[11]), a.Length > 12 && a[12] != 0 ? a[12] : 1);
        }
        public double[] ToArray() => new[] { R0.X, R0.Y, R0.Z, R1.X, R1.Y, R1.Z, R2.X, R2.Y, R2.Z, T.X, T.Y, T.Z, S, 0, 0, 0 };
        public V3 Vector(V3 v) => (R0 * v.X + R1 * v.Y + R2 * v.Z) * S;
        public V3 Point(V3 p) => Vector(p) + T;
        public V3 Direction(V3 v) => Vector(v).Unit();
        // first this, then b
        public Xf Then(Xf b) => new Xf(b.Vector(R0) * (1 / b.S), b.Vector(R1) * (1 / b.S), b.Vector(R2) * (1 / b.S), b.Point(T), S * b.S);
        public Xf Inverse()
        {
            // rows of the inverse rotation are the columns of this one
            var c0 = new V3(R0.X, R1.X, R2.X); var c1 = new V3(R0.Y, R1.Y, R2.Y); var c2 = new V3(R0.Z, R1.Z, R2.Z);
            var inv = new Xf(c0, c1, c2, new V3(), 1 / S);
            return new Xf(c0, c1, c2, -inv.Vector(T), 1 / S);
        }
        // rotation by angle (radians, right hand) about the axis through point
        public static Xf RotateAxis(V3 point, V3 axis, double angle)
        {
            var k = axis.Unit(); double c = Math.Cos(angle), s = Math.Sin(angle);
            Func<V3, V3> rot = v => v * c + k.Cross(v) * s + k * (k.Dot(v) * (1 - c));
            var r = new Xf(rot(new V3(1, 0, 0)), rot(new V3(0, 1, 0)), rot(new V3(0, 0, 1)), new V3());
            return new Xf(r.R0, r.R1, r.R2, point - r.Vector(point));
        }
    }

    // Curves are parametrised: a line by its length from its start, a circle by its angle from its reference direction.
    internal abstract class CurveGeom
    {
        /// <summary>
        /// Only lines and circles derive from this here; SolidWorks curves also include ellipses,
        /// splines and others, each with its own type value.
        /// </summary>
        public abstract V3 At(double t);
        public abstract V3 Tangent(double t);
        public abstract double Param(V3 p);
        public abstract double Length(double t0, double t1);
        public abstract CurveGeom Transform(Xf x);
        public abstract int Type { get; }
    }

    internal sealed class LineGeom : CurveGeom
    {
        public readonly V3 P, D;
        public LineGeom(V3 p, V3 d) { P = p; D = d.Unit(); }
        public override V3 At(double t) => P + D * t;
        public override V3 Tangent(double t) => D;
        public override double Param(V3 p) => (p - P).Dot(D);
        public override double Length(double t0, double t1) => Math.Abs(t1 - t0);
        public override CurveGeom Transform(Xf x) => new LineGeom(x.Point(P), x.Direction(D));
        public override int Type => 3001;
    }

    internal sealed class CircleGeom : CurveGeom
    {
        public readonly V3 C, A, E1, E2; public readonly double R;
        public CircleGeom(V3 c, V3 a, double r, V3 e1)
        {
            C = c; A = a.Unit(); R = r;
            E1 = (e1 - A * e1.Dot(A)).Length < 1e-12 ? A.AnyPerpendicular() : (e1 - A * e1.Dot(A)).Unit();
            E2 = A.Cross(E1);
        }
        public override V3 At(double t) => C + (E1 * Math.Cos(t) + E2 * Math.Sin(t)) * R;
        public override V3 Tangent(double t) => (E1 * -Math.Sin(t) + E2 * Math.Cos(t)) * R;
        public override double Param(V3 p)
        {
            var d = p - C; var t = Math.Atan2(d.Dot(E2), d.Dot(E1));
            return t < -1e-12 ? t + 2 * Math.PI : Math.Max(t, 0);
        }
        public override double Length(double t0, double t1) => Math.Abs(t1 - t0) * R;
        public override CurveGeom Transform(Xf x) => new CircleGeom(x.Point(C), x.Direction(A), R * x.S, x.Direction(E1));
        public override int Type => 3002;
        // the point of the circle furthest along d
        public V3 Extreme(V3 d)
        {
            var p = d - A * d.Dot(A);
            return p.Length < 1e-12 ? At(0) : C + p.Unit() * R;
        }
    }

    // Surfaces: a plane by (u, v) along its reference directions; a cylinder or cone by (angle, distance along the axis).
    internal abstract class SurfaceGeom
    {
        /// <summary>
        /// Only planes, cylinders and cones derive from this here; SolidWorks surfaces also include
        /// spheres, tori, B-spline surfaces and others.
        /// </summary>
        public abstract int Identity { get; }
        public abstract V3 At(double u, double v);
        public abstract V3 Normal(double u, double v);
        public abstract void UV(V3 p, out double u, out double v);
        public abstract SurfaceGeom Transform(Xf x);
        public V3 Closest(V3 p) { UV(p, out var u, out var v); return At(u, v); }
    }

    internal sealed class PlaneGeom : SurfaceGeom
    {
        public readonly V3 O, N, U, V;
        public PlaneGeom(V3 o, V3 n, V3 u)
        {
            O = o; N = n.Unit();
            U = (u - N * u.Dot(N)).Length < 1e-12 ? N.AnyPerpendicular() : (u - N * u.Dot(N)).Unit();
            V = N.Cross(U);
        }
        public override int Identity => 4001;
        public override V3 At(double u, double v) => O + U * u + V * v;
        public override V3 Normal(double u, double v) => N;
        public override void UV(V3 p, out double u, out double v) { u = (p - O).Dot(U); v = (p - O).Dot(V); }
        public override SurfaceGeom Transform(Xf x) => new PlaneGeom(x.Point(O), x.Direction(N), x.Direction(U));
    }

    // Axis A through O; the radius at O is R and grows by tan(Half) per unit along A (Half = 0: a cylinder).
    internal sealed class RevGeom : SurfaceGeom
    {
        public readonly V3 O, A, E1, E2; public readonly double R, Half;
        public RevGeom(V3 o, V3 a, double r, V3 e1, double half = 0)
        {
            O = o; A = a.Unit(); R = r; Half = half;
            E1 = (e1 - A * e1.Dot(A)).Length < 1e-12 ? A.AnyPerpendicular() : (e1 - A * e1.Dot(A)).Unit();
            E2 = A.Cross(E1);
        }
        public bool IsCone => Half != 0;
        public override int Identity => IsCone ? 4003 : 4002;
        public double RadiusAt(double v) => R + v * Math.Tan(Half);
        V3 Radial(double u) => E1 * Math.Cos(u) + E2 * Math.Sin(u);
        public override V3 At(double u, double v) => O + Radial(u) * RadiusAt(v) + A * v;
        // outward from the axis (tilted for a cone): dS/du x dS/dv
        public override V3 Normal(double u, double v) => (Radial(u) - A * Math.Tan(Half)).Unit();
        public override void UV(V3 p, out double u, out double v)
        {
            var d = p - O; u = Math.Atan2(d.Dot(E2), d.Dot(E1)); if (u < 0) u += 2 * Math.PI;
            var h = d.Dot(A); var rho = (d - A * h).Length;
            // closest point on the generating line of angle u
            var dir = (Radial(u) * Math.Tan(Half) + A).Unit();
            var start = Radial(u) * R;
            v = (new V3(0, 0, 0) + Radial(u) * rho + A * h - start).Dot(dir) * Math.Cos(Half);
        }
        public override SurfaceGeom Transform(Xf x) => new RevGeom(x.Point(O), x.Direction(A), R * x.S, x.Direction(E1), Half);
    }
}
