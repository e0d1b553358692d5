using System;
using Shared.WcfTypes.Pricing;
using Utils;

namespace Interop
{
    /// <summary>A set of equal holes of a part: the hole data sent for pricing, with a count the analysis adds up.</summary>
    public interface IHole : IHoleWCF
    {
        new int Count { get; set; }
    }

    public static class HoleExtension
    {
        /// <summary>True when both holes would be made the same way: same type, diameter, depth and countersink.</summary>
        public static bool CompareTypes(this IHole hole, IHole other)
        {
            if (hole == null || other == null)
            {
                return false;
            }
            return hole.HoleType == other.HoleType
                && hole.IsTap == other.IsTap
                && hole.IsThrough == other.IsThrough
                && hole.Diameter.ApproximatelyEquals(other.Diameter)
                && (hole.IsThrough || hole.Depth.ApproximatelyEquals(other.Depth))
                && hole.CSinkAngleDegrees.ApproximatelyEquals(other.CSinkAngleDegrees);
        }
    }
}
