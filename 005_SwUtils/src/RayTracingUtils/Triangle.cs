using System.Windows.Media.Media3D;

namespace RayTracingUtils
{
    /// <summary>A mesh vertex; equal points of one tessellation share one vertex.</summary>
    public class Vertex
    {
        public Vertex(int id, Point3D point)
        {
            Id = id;
            Point = point;
        }

        public int Id { get; }
        public Point3D Point { get; }
    }

    /// <summary>A facet of a tessellated body.</summary>
    public class Triangle
    {
        public Triangle(int facetId, Vertex[] vertices)
        {
            FacetId = facetId;
            Vertices = vertices;
        }

        public int FacetId { get; }
        public Vertex[] Vertices { get; }
    }
}
