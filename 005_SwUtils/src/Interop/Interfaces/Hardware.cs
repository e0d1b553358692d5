using System.Windows.Media.Media3D;
using Utils;

namespace Interop.Interfaces
{
    /// <summary>The kind of assembly a part is checked in when deciding whether it is bought hardware.</summary>
    public enum HardwareType
    {
        SheetMetal,
        IxremexHardware,
        Machining
    }

    public static class HardwareExtension
    {
        /// <summary>
        /// True when a part of this size (metres, any order) is too big to be bought hardware of the given kind.
        /// Hardware is small and slender: fasteners pressed into sheet metal stay within 2" x 0.75";
        /// screws, pins and the like of a machined assembly within 4" x 1".
        /// </summary>
        public static bool IsHardwareTooBig(Size3D partSize, HardwareType type)
        {
            double[] dims = { partSize.X, partSize.Y, partSize.Z };
            System.Array.Sort(dims);
            double length = dims[2] * MathUtils.MetersToInch;
            double width = dims[1] * MathUtils.MetersToInch;

            double maxLength = type == HardwareType.Machining ? 4.0 : 2.0;
            double maxWidth = type == HardwareType.Machining ? 1.0 : 0.75;
            return length > maxLength || width > maxWidth;
        }
    }

    public interface IHardware
    {
        string Name { get; }
        bool Excluded { get; }
    }
}
