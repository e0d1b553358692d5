using System;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Utils
{
    public static class MathUtils
    {
        public enum TimeUnitType
        {
            PartsPerHour = 1,
            Hours,
            Minutes,
            Seconds,
            None
        }

        // Multiply by this factor to convert meters to feet.
        private const double METERS_TO_FEET = 3.2808399;

        // Multiply by this factor to convert square meters to square inches.
        private const double METERS_SQ_TO_INCHES_SQ = 1550.0031; // (1000 / 25.4) ^ 2

        // Multiply by this factor to convert radians to degrees.
        private const double RADIAN_TO_DEGREES = 57.29577951308232;

        // Multiply by this factor to convert meters to Inchsec.
        private const double METERS_TO_INCH = 39.3700788;

        // Functions to convert various units
        public static double MetersSqToInchesSq { get { return METERS_SQ_TO_INCHES_SQ; } }
        public static double MetersToFeet { get { return METERS_TO_FEET; } }
        public static double FeetToMeters { get { return 1.0 / METERS_TO_FEET; } }
        public static double MetersToInch { get { return METERS_TO_INCH; } }
        public static double InchToMeters { get { return 1.0 / MetersToInch; } }
        public static double RadianToDegrees { get { return RADIAN_TO_DEGREES; } }
        public static double DegreesToRadian { get { return 1.0 / RADIAN_TO_DEGREES; } }

        // Standard directions for Vector.
        public static Vector3D Standard_X { get { return new Vector3D(1, 0, 0); } }
        public static Vector3D Standard_Y { get { return new Vector3D(0, 1, 0); } }
        public static Vector3D Standard_Z { get { return new Vector3D(0, 0, 1); } }

        // Return the vector as array of double.
        public static double[] ToDoubleArray(this Vector3D vec)
        {
            return new double[] { vec.X, vec.Y, vec.Z };
        }

        // Return the negative vector
        public static Vector3D GetNegative(this Vector3D vec)
        {
            // Vector3D is a struct, so only the local copy is negated and the caller's vector is
            // unchanged.
            vec.Negate();
            return vec;
        }

        // Return the normalized vector
        public static Vector3D GetNormalized(this Vector3D vec)
        {
            // Works on a copy of the struct, so the caller's vector keeps its length.
            vec.Normalize();
            return vec;
        }

        public static Vector3D ToVector(this Point3D point)
        {
            return new Vector3D(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// 10E-7 is 1e-6, which in meters is the 0.001 mm named below.
        /// </summary>
        public const double DefaultTolerance = 10E-7;
        private const int DefaultExponentNum = 10;
        /// <summary>
        /// Compare with 0.001 mm of tolerance.
        /// Double calculation returns little bit less values than oringial value.
        /// 4.7999995 vs 4.8
        /// </summary>
        public static bool ApproximatelyEquals(this double a, double b, double tolerance)
        {
            return Math.Round(Math.Abs(a - b), DefaultExponentNum) <= tolerance;
        }

        // Compare with 0.001 mm tolerance by default
        // This is an Absolute value which should be used if we are comparing two geometry values, diameter, etc.
        public static bool ApproximatelyEquals(this double a, double b)
        {
            return a.ApproximatelyEquals(b, DefaultTolerance);
        }

        // This is relative value which should be used if we are comparing the final Price from Web and Client.
        public static bool ApproximatelyEqualsRelative(this double a, double b)
        {
            // For example:
            //      if a = 1000, b = 1000.005 it returns true because a / 1000 = 1, (a-b) = 0.005 comparing to a tolerance of 1.
            //      if a = 1000, b = 1001.02 it returns false because the tolerance is still 1 comparing to (a-b) of 1.02.

            return a.ApproximatelyEquals(b, a / 1000);
        }

        public static bool ApproximatelyEquals(this Point3D origin, Point3D target)
        {
            return origin.X.ApproximatelyEquals(target.X)
                && origin.Y.ApproximatelyEquals(target.Y)
                && origin.Z.ApproximatelyEquals(target.Z);
        }

        public static bool ApproximatelyEquals(this Vector3D origin, Vector3D target)
        {
            return origin.ApproximatelyEquals(target, DefaultTolerance);
        }

        public static bool ApproximatelyEquals(this Vector3D origin, Vector3D target, double tolerance)
        {
            return origin.X.ApproximatelyEquals(target.X, tolerance)
                && origin.Y.ApproximatelyEquals(target.Y, tolerance)
                && origin.Z.ApproximatelyEquals(target.Z, tolerance);
        }

        /// <summary>
        /// Three decimals plus an inch mark, for example 0.25 gives 0.250". The decimal separator
        /// follows the current culture.
        /// </summary>
        public static string FormatThickness(this double thicknessInInches)
        {
            return thicknessInInches.ToString("0.000") + "\"";
        }

        //Convert Size3D into actual size
        public static Size3D ConvertSize3DUnits(Size3D size3D, double units)
        {
            size3D.X *= units;
            size3D.Y *= units;
            size3D.Z *= units;
            return size3D;
        }

        public static double GetVolume(this Size3D box)
        {
            return box.X * box.Y * box.Z;
        }

        /// <summary>
        /// 0.060 inch in meters, about 0.001524 m.
        /// </summary>
        public const double MINIMUM_ALLOWED_CORNER_RADIUS = 0.060 / METERS_TO_INCH;
    }
}
