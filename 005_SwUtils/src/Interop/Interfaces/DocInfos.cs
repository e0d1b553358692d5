using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Interop.DocumentValidation;

namespace Interop.Interfaces
{
    /// <summary>An analysed part of a quote.</summary>
    public interface IPartInfo
    {
        string Name { get; }
        DocumentType DocumentType { get; }
        Size3D FormedSize { get; }
        IEnumerable<ValidationError> ParseErrors { get; set; }
    }

    /// <summary>An analysed assembly: its parts and its hardware, each with its count.</summary>
    public interface IAssemblyInfo
    {
        string Name { get; }
        Dictionary<IPartInfo, int> Parts { get; }
        Dictionary<IHardware, int> Hardware { get; }
        IEnumerable<ValidationError> ParseErrors { get; set; }
    }

    public interface IRmPartInfo : IPartInfo { }

    public interface IRmAssemblyInfo : IAssemblyInfo { }

    public interface IIxremexPartInfo : IPartInfo { }

    public interface IIxremexAssemblyInfo : IAssemblyInfo { }

    public interface IR3dPartInfo { }

    public interface IBend { }

    /// <summary>A size in a plane (metres).</summary>
    public struct SizeD
    {
        public SizeD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }
}
