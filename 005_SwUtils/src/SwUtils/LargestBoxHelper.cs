/*
 * Searches candidate orientations of a solid body and keeps the bounding box whose longest side is
 * largest, exposing its extents in descending order with the matching axis directions. Candidate
 * frames pair a face normal from the largest planar faces with a longest-edge direction made
 * perpendicular to it. The starting candidate is the body's box along the standard axes, so that
 * box is kept when no frame beats it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Utils;

namespace SwUtils
{
    /// <summary>
    /// Gets the largest box for a given solid body.
    /// </summary>
    public class LargestBoxHelper
    {
        public Vector3D XAxis { get; private set; }
        public Vector3D YAxis { get; private set; }
        public Vector3D ZAxis { get; private set; }
        public Size3D SortedBox { get; private set; }

        public Size3D SortedThickenedBox
        {
            get
            {
                // The margin is added on both sides of every dimension: with a margin of 2 and a
                // box of 40, 25, 10 the result is 44, 29, 14.
                double newVal = Utils.MachiningMaterialMargin * 2;
                return new Size3D(this.SortedBox.X + newVal, this.SortedBox.Y + newVal, this.SortedBox.Z + newVal);
            }
        }

        /// <summary>
        /// Creates a new instance of the LargestBoxHelper class given a solid body.
        /// </summary>
        /// <param name="originalBody">The solid body for which the largest box is desired.</param>
        public LargestBoxHelper(IBody2 originalBody, ISldWorks swApp)
        {
            List<IFace2> faces = new List<IFace2>();
            List<IEdge> edges = new List<IEdge>();
            // Only the 100 largest faces are examined. Edges are gathered from all of them, planar
            // or not, while only planar faces supply normals.
            foreach (IFace2 face in originalBody.GetFacesAsEnum().OrderByDescending(face => face.GetArea()).Take(100))
            {
                if (face.IsPlanar() == true)
                {
                    faces.Add(face);
                }
                foreach (IEdge edge in face.GetEdgesAsEnum())
                {
                    // Edges with a zero direction are skipped because they give no usable axis.
                    if (!MathUtils.ApproximatelyEquals(edge.GetDirection(), default(Vector3D)))
                    {
                        edges.Add(edge);
                    }
                }
            }

            List<Vector3D> metaEdges = edges.OrderByDescending(e => e.GetLength(swApp)).Select(edge => edge.GetDirection()).ToList();
            // With fewer than five edge directions, the standard axes are appended so some
            // candidates still exist.
            if (metaEdges.Count < 5)
            {
                metaEdges.Add(MathUtils.Standard_X);
                metaEdges.Add(MathUtils.Standard_Y);
                metaEdges.Add(MathUtils.Standard_Z);
            }
            // Despite the name, this holds the best box so far, and the comparison below replaces
            // it only with one whose longest side is larger.
            var minSize = originalBody.GetBoundingBox();
            var minAxisInfo = new List<KeyValuePair<Vector3D, double>> { new KeyValuePair<Vector3D, double>(MathUtils.Standard_X, minSize.X),
            new KeyValuePair<Vector3D, double>(MathUtils.Standard_Y, minSize.Y), 
            new KeyValuePair<Vector3D, double>(MathUtils.Standard_Z, minSize.Z)};

            // Faces keep their descending-area order, so the normals of the seven largest planar
            // faces are tried; with no planar faces the standard box stays.
            var sortedMetaFaces = faces.Select(x => x.GetNormal()).Take(7);
            var sortedMetaEdges = metaEdges.Take(7);
            foreach (var metaFace in sortedMetaFaces)
            {
                foreach (var metaEdge in sortedMetaEdges)
                {
                    // Removes the part of the edge direction along the face normal. For edge
                    // (0,1,1) and normal (0,0,1) the dot product is 1, leaving (0,1,0).
                    var normal = metaEdge - System.Windows.Media.Media3D.Vector3D.DotProduct(metaEdge, metaFace) * metaFace;
                    // An edge parallel to the normal projects to zero and cannot define a second
                    // axis.
                    if (MathUtils.ApproximatelyEquals(normal, default(Vector3D))) { continue; }
                    var tempSize = originalBody.GetBoundingBoxByTriad(normal, metaFace);
                    {
                        if (tempSize.GetLargestDimension() > minSize.GetLargestDimension())
                        {
                            minSize = tempSize;
                            minAxisInfo = new List<KeyValuePair<Vector3D, double>>{ new KeyValuePair<Vector3D, double>(metaFace, tempSize.X), 
                            new KeyValuePair<Vector3D, double>(Vector3D.CrossProduct(normal, metaFace), tempSize.Y),
                            new KeyValuePair<Vector3D, double>(normal, tempSize.Z)};
                        }
                    }
                }
            }

            // Sorting by extent makes X the longest side: extents 10, 40, 25 give SortedBox 40,
            // 25, 10, with XAxis the vector that had 40.
            minAxisInfo = minAxisInfo.OrderByDescending(item => item.Value).ToList();

            this.SortedBox = new Size3D(minAxisInfo.ElementAt(0).Value, minAxisInfo.ElementAt(1).Value, minAxisInfo.ElementAt(2).Value);
            this.XAxis = minAxisInfo.ElementAt(0).Key;
            this.YAxis = minAxisInfo.ElementAt(1).Key;
            this.ZAxis = minAxisInfo.ElementAt(2).Key;
        }
    }
}
