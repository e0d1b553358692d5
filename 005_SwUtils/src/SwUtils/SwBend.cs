using System.Collections.Generic;
using Interop.Interfaces;
using SolidWorks.Interop.sldworks;

namespace SwUtils
{
    /// <summary>A bend of a sheet-metal part, with its bend lines in the flat pattern.</summary>
    public class SwBend : IBend
    {
        public SwBend(string name, double angleDegrees, double radius, double length, ISketchLine[] bendLines, IFeature feature)
        {
            Name = name;
            AngleDegrees = angleDegrees;
            Radius = radius;
            ExtrudeLength = length;
            BendLines = bendLines ?? new ISketchLine[0];
            Feat = feature;
        }

        public string Name { get; }
        public double AngleDegrees { get; }
        public double Radius { get; }
        /// <summary>Length of the bend line.</summary>
        public double ExtrudeLength { get; }
        public IEnumerable<ISketchLine> BendLines { get; }
        public IFeature Feat { get; }
        public bool IntersectsHole { get; set; }
        /// <summary>Indices of the cut bodies (holes) found too near this bend.</summary>
        public List<int> HoleIntersectIndices { get; } = new List<int>();
    }
}
