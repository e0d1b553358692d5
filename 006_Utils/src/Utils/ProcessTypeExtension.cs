/*
 * Converts ProcessType values to display labels and back; the two switches must use the same
 * labels for a value to round-trip.
 */
using System;

namespace Utils
{
    public static class ProcessTypeExtension
    {
        public static string ToDisplayString(this ProcessType type)
        {
            switch (type)
            {
                case ProcessType.Machining:
                    return "CNC Machining";
                case ProcessType.SheetMetal:
                    return "Sheet Metal";
                case ProcessType.Print3D:
                    return "3D Printing";
                default:
                    throw new Exception("Unknown process type " + type.ToString());

            }
        }

        /// <summary>
        /// Labels must match exactly, including case, so other text such as "cnc machining" throws;
        /// null also throws, because the default branch calls ToString on it.
        /// </summary>
        public static ProcessType ToEnumString(this string type)
        {
            switch(type)
            {
                case "CNC Machining":
                    return ProcessType.Machining;
                case "Sheet Metal":
                    return ProcessType.SheetMetal;
                case "3D Printing":
                    return ProcessType.Print3D;
                default:
                    throw new Exception("Unknown process type " + type.ToString());

            }
        }
    }
}
