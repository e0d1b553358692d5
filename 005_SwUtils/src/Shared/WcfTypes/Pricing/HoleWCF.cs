using System;
using Utils;

namespace Shared.WcfTypes.Pricing
{
    public enum HoleTypeWCF
    {
        NONE,
        SIMPLE,
        TAP,
        CSINK
    }

    /// <summary>A set of equal holes of a part as sent for pricing (sizes in metres).</summary>
    public interface IHoleWCF
    {
        string FeatureName { get; }
        int Count { get; }
        double Depth { get; }
        double Diameter { get; }
        double CSinkAngleDegrees { get; }
        HoleTypeWCF HoleType { get; }
        bool IsThrough { get; }
        bool IsTap { get; }
    }

    public static class HoleWCFExtension
    {
        /// <summary>
        /// One hole as the quote describes it, ready for its count to follow: e.g. <c>Ø0.136" x 0.5" deep, 82° x</c>;
        /// without the size only the feature name.
        /// </summary>
        public static string GetDescription(this IHoleWCF hole, bool withSize)
        {
            if (!withSize)
            {
                return hole.FeatureName + " x";
            }
            string text = "Ø" + Math.Round(hole.Diameter * MathUtils.MetersToInch, 3) + "\"";
            text += hole.IsThrough ? " thru" : " x " + Math.Round(hole.Depth * MathUtils.MetersToInch, 3) + "\" deep";
            if (hole.HoleType == HoleTypeWCF.CSINK && hole.CSinkAngleDegrees > 0)
            {
                text += ", " + Math.Round(hole.CSinkAngleDegrees, 1) + "°";
            }
            return text + " x";
        }
    }
}
