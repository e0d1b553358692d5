// Stand-in for System.Windows.Media.Media3D (PresentationCore), which Mono does not ship.
// Only the members this project calls, with the same meaning: plain 3D vector and matrix math.
using System;

namespace System.Windows.Media.Media3D
{
    public struct Vector3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector3D(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double LengthSquared => X * X + Y * Y + Z * Z;
        public double Length => Math.Sqrt(LengthSquared);

        public void Normalize()
        {
            double length = Length;
            X /= length; Y /= length; Z /= length;
        }

        public void Negate() { X = -X; Y = -Y; Z = -Z; }

        public static double DotProduct(Vector3D a, Vector3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3D CrossProduct(Vector3D a, Vector3D b) =>
            new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        /// <summary>Angle in degrees, from 0 to 180.</summary>
        public static double AngleBetween(Vector3D a, Vector3D b)
        {
            double cross = CrossProduct(a, b).Length;
            double dot = DotProduct(a, b);
            return Math.Atan2(cross, dot) * 180.0 / Math.PI;
        }

        public static Vector3D operator +(Vector3D a, Vector3D b) => new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3D operator -(Vector3D a, Vector3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3D operator -(Vector3D a) => new Vector3D(-a.X, -a.Y, -a.Z);
        public static Vector3D operator *(Vector3D a, double s) => new Vector3D(a.X * s, a.Y * s, a.Z * s);
        public static Vector3D operator *(double s, Vector3D a) => a * s;
        public static Vector3D operator /(Vector3D a, double s) => new Vector3D(a.X / s, a.Y / s, a.Z / s);
        public static Point3D operator +(Vector3D v, Point3D p) => new Point3D(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static bool operator ==(Vector3D a, Vector3D b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3D a, Vector3D b) => !(a == b);
        public static explicit operator Point3D(Vector3D v) => new Point3D(v.X, v.Y, v.Z);

        public override bool Equals(object o) => o is Vector3D v && v == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        /// <summary>
        /// Components are always joined by commas, with each number in the current culture's
        /// format. PresentationCore uses a semicolon as the separator instead when that culture's
        /// decimal separator is a comma.
        /// </summary>
        public override string ToString() => X + "," + Y + "," + Z;
    }

    public struct Point3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static Point3D operator +(Point3D p, Vector3D v) => new Point3D(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3D operator -(Point3D p, Vector3D v) => new Point3D(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3D operator *(Point3D p, Matrix3D m) => m.Transform(p);
        public static bool operator ==(Point3D a, Point3D b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3D a, Point3D b) => !(a == b);
        public static explicit operator Vector3D(Point3D p) => new Vector3D(p.X, p.Y, p.Z);

        public static Point3D Multiply(Point3D point, Matrix3D matrix) => matrix.Transform(point);

        public override bool Equals(object o) => o is Point3D p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        /// <summary>
        /// Joins the components with commas as Vector3D.ToString does here, also in cultures with a
        /// decimal comma, where PresentationCore separates them with semicolons.
        /// </summary>
        public override string ToString() => X + "," + Y + "," + Z;
    }

    public struct Size3D
    {
        /// <summary>
        /// These setters accept any value, including negative ones. In PresentationCore, setting a
        /// negative X, Y or Z on a Size3D throws ArgumentException, as this constructor does.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Size3D(double x, double y, double z)
        {
            if (x < 0 || y < 0 || z < 0)
                throw new ArgumentException("Size3D dimensions cannot be negative");
            X = x; Y = y; Z = z;
        }

        public static bool operator ==(Size3D a, Size3D b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Size3D a, Size3D b) => !(a == b);
        public override bool Equals(object o) => o is Size3D s && s == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        public override string ToString() => X + "," + Y + "," + Z;
    }

    /// <summary>Affine 4x4 matrix acting on row vectors: p' = p * M (translation in OffsetX/Y/Z).</summary>
    public struct Matrix3D
    {
        private bool mSet;
        private double m11, m12, m13, m14, m21, m22, m23, m24, m31, m32, m33, m34, ox, oy, oz, m44;

        private void Init()
        {
            if (mSet) return;
            mSet = true; m11 = m22 = m33 = m44 = 1;
        }

        public double M11 { get { Init(); return m11; } set { Init(); m11 = value; } }
        public double M12 { get { Init(); return m12; } set { Init(); m12 = value; } }
        public double M13 { get { Init(); return m13; } set { Init(); m13 = value; } }
        public double M14 { get { Init(); return m14; } set { Init(); m14 = value; } }
        public double M21 { get { Init(); return m21; } set { Init(); m21 = value; } }
        public double M22 { get { Init(); return m22; } set { Init(); m22 = value; } }
        public double M23 { get { Init(); return m23; } set { Init(); m23 = value; } }
        public double M24 { get { Init(); return m24; } set { Init(); m24 = value; } }
        public double M31 { get { Init(); return m31; } set { Init(); m31 = value; } }
        public double M32 { get { Init(); return m32; } set { Init(); m32 = value; } }
        public double M33 { get { Init(); return m33; } set { Init(); m33 = value; } }
        public double M34 { get { Init(); return m34; } set { Init(); m34 = value; } }
        public double OffsetX { get { Init(); return ox; } set { Init(); ox = value; } }
        public double OffsetY { get { Init(); return oy; } set { Init(); oy = value; } }
        public double OffsetZ { get { Init(); return oz; } set { Init(); oz = value; } }
        public double M44 { get { Init(); return m44; } set { Init(); m44 = value; } }

        public Point3D Transform(Point3D p)
        {
            double x = p.X * M11 + p.Y * M21 + p.Z * M31 + OffsetX;
            double y = p.X * M12 + p.Y * M22 + p.Z * M32 + OffsetY;
            double z = p.X * M13 + p.Y * M23 + p.Z * M33 + OffsetZ;
            double w = p.X * M14 + p.Y * M24 + p.Z * M34 + M44;
            return w == 1 ? new Point3D(x, y, z) : new Point3D(x / w, y / w, z / w);
        }

        public Vector3D Transform(Vector3D v) =>
            new Vector3D(v.X * M11 + v.Y * M21 + v.Z * M31, v.X * M12 + v.Y * M22 + v.Z * M32, v.X * M13 + v.Y * M23 + v.Z * M33);
    }
}
