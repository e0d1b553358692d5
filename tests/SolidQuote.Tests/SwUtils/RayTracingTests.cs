using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RayTracingUtils;
using Xunit;

namespace SolidQuote.Tests.SwUtils
{
    public class RayTracingTests
    {
        // A unit cube as a tessellation gives it: 12 triangles over 8 shared vertices.
        private static IEnumerable<Triangle> Cube()
        {
            // Vertex i's coordinates are its bits: x bit 0, y bit 1, z bit 2, so 6 is (0, 1, 1).
            var v = Enumerable.Range(0, 8).Select(i => new Vertex(i, new Point3D(i & 1, (i >> 1) & 1, (i >> 2) & 1))).ToArray();
            int[][] quads = { new[] { 0, 2, 6, 4 }, new[] { 1, 5, 7, 3 }, new[] { 0, 4, 5, 1 }, new[] { 2, 3, 7, 6 }, new[] { 0, 1, 3, 2 }, new[] { 4, 6, 7, 5 } };
            int id = 0;
            foreach (var q in quads)
            {
                // Each quad is split along the diagonal from its first to its third corner.
                yield return new Triangle(id++, new[] { v[q[0]], v[q[1]], v[q[2]] });
                yield return new Triangle(id++, new[] { v[q[0]], v[q[2]], v[q[3]] });
            }
        }

        [Fact]
        public void RaysCountTheFacesCrossedAheadAlongEitherDirection()
        {
            var cache = new Dictionary<Vector3D, ParallelRayTriIntersector>();
            // Points: the centre, right of the cube, above it in Y, and inside off-centre.
            var points = new[] { new Point3D(0.5, 0.5, 0.5), new Point3D(2, 0.5, 0.5), new Point3D(0.5, 3, 0.5), new Point3D(0.25, 0.5, 0.75) };

            // No application is passed; only triangles and points are traced.
            var ahead = global::SwUtils.Utils.GetNumberOfIntersectionsFast(Cube(), points, new Vector3D(1, 0, 0), null, 1e-6, cache);
            // the opposite direction reuses the cached tracer, counting the hits behind
            var back = global::SwUtils.Utils.GetNumberOfIntersectionsFast(Cube(), points, new Vector3D(-1, 0, 0), null, 1e-6, cache);

            Assert.Equal(new[] { 1, 0, 0, 1 }, ahead);   // inside: one wall ahead (the first ray runs along a face diagonal)
            // From x = 2 the ray back crosses both X walls; y = 3 misses the cube both ways.
            Assert.Equal(new[] { 1, 2, 0, 1 }, back);
            // Both directions share a single cached tracer.
            Assert.Single(cache);
        }
    }
}
