/*
 * Finds small inside corners on the solid bodies of a document and returns the faces and edges
 * that show them. CheckInsideCorners gathers every face and each distinct edge first. It then
 * flags cylindrical or conical faces whose radius is below MINIMUM_ALLOWED_CORNER_RADIUS and whose
 * orientation test passes. After that it flags edges that are tight circular arcs or whose two
 * adjacent faces meet with a negative turn along the edge.
 */
namespace SwUtils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media.Media3D;

    using SolidWorks.Interop.sldworks;
    using SolidWorks.Interop.swconst;

    using global::Utils;

    using static global::Utils.MathUtils;

    internal class InsideCornerHelper
    {
        private IModelDoc2 mDocument;

        public InsideCornerHelper(IModelDoc2 doc)
        {
            mDocument = doc;
        }

        public IEnumerable<IEntity> CheckInsideCorners()
        {
            List<IEntity> output = new List<IEntity>();
            List<IEdge> edges = new List<IEdge>();
            List<IFace2> faces = new List<IFace2>();

            foreach (var body in Utils.GetSolidBodiesFromDoc(mDocument))
            {
                foreach (var face in Utils.GetFacesAsEnum(body))
                {
                    faces.Add(face);
                    foreach (var edge in Utils.GetEdgesAsEnum(face))
                    {
                        // Edges shared by two faces would otherwise be listed twice; Contains uses
                        // the list's default equality.
                        if (!edges.Contains(edge))
                            edges.Add(edge);
                    }
                }
            }

            // Faces come before edges in the returned list.
            foreach (var face in faces)
            {
                if (checkFaceForInsideCorner(face))
                    output.Add(face as IEntity);
            }

            foreach (var edge in edges)
            {
                if (CheckEdgeForInsideCorner(edge))
                    output.Add(edge as IEntity);
            }
            return output;
        }

        /// <summary>
        /// Circular edges below the minimum radius are flagged outright; otherwise the edge is
        /// tested by the orientation of its two adjacent faces at the coedge midpoints.
        /// </summary>
        private bool CheckEdgeForInsideCorner(IEdge edge)
        {
            if (CheckEdgeForInsideCornerSimple(edge))
                return true;

            // Takes the first two coedges; Evaluate2 with one derivative gives the point in
            // elements 0..2 and the tangent in 3..5.
            var cedges = Utils.GetCoEdgesAsEnum(edge);
            var coEdge1 = cedges.ElementAt(0);
            var coEdge2 = cedges.ElementAt(1);
            double[] geom1 = coEdge1.Evaluate2(Utils.GetCoEdgeMidPointParam(coEdge1), 1) as double[];
            double[] geom2 = coEdge2.Evaluate2(Utils.GetCoEdgeMidPointParam(coEdge2), 1) as double[];
            var faces = edge.GetTwoAdjacentFaces2() as object[];
            if (faces.Any(f => f == null))
                return false;


            IFace2 face1 = faces[0] as IFace2;
            IFace2 face2 = faces[1] as IFace2;

            Vector3D normal1 = Utils.GetNormalAtPointSafe(face1, new Point3D(geom1[0], geom1[1], geom1[2]));
            Vector3D normal2 = Utils.GetNormalAtPointSafe(face2, new Point3D(geom2[0], geom2[1], geom2[2]));

            // Normals are flipped where a face runs opposite its surface, so each follows its
            // face's own sense.
            if (!face1.FaceInSurfaceSense())
                normal1.Negate();
            if (!face2.FaceInSurfaceSense())
                normal2.Negate();

            Vector3D edgeV = new Vector3D(geom1[3], geom1[4], geom1[5]);

            // Flags the edge when (normal1 × normal2)·tangent is below -1e-06, so joins where the
            // product is about zero are not flagged. Example: normals (0,0,1) and (1,0,0) give
            // cross (0,1,0); a tangent of (0,-1,0) yields -1 and flags the edge, while (0,1,0)
            // does not.
            if (Vector3D.DotProduct(Vector3D.CrossProduct(normal1, normal2), edgeV) + 1e-06 < 0.0)
                return true;

            return false;
        }
        private bool CheckEdgeForInsideCornerSimple(IEdge edge)
        {
            var curve = edge.IGetCurve();

            if (curve.IsCircle())
            {
                var circleParams = curve.CircleParams as double[];
                // Element 6 of CircleParams is the circle radius.
                if (circleParams[6] < MINIMUM_ALLOWED_CORNER_RADIUS)
                    return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// A cone or cylinder below the minimum radius is a candidate. It is flagged when the sign
        /// of element 6 of the revolved-surface parameters disagrees with the face sense: negative
        /// with FaceInSurfaceSense false, or non-negative with it true.
        /// </summary>
        private bool checkFaceForInsideCorner(IFace2 face)
        {
            var isInsideCorner = false;
            var surf = face.IGetSurface();

            if (surf.IsCone())
            {
                var coneParams = surf.ConeParams as double[];
                if (coneParams[6] < MINIMUM_ALLOWED_CORNER_RADIUS)
                    isInsideCorner = true;
            }

            if (surf.IsCylinder())
            {
                var cylinderParams = surf.CylinderParams as double[];
                if (cylinderParams[6] < MINIMUM_ALLOWED_CORNER_RADIUS)
                    isInsideCorner = true;
            }

            if (isInsideCorner)
            {
                var swdmParams = surf.GetRevsurfParams() as double[];
                if (swdmParams[6] < 0.0)
                {
                    if (face.FaceInSurfaceSense())
                        return false;
                    else
                        return true;
                }
                else
                {
                    if (face.FaceInSurfaceSense())
                        return true;
                    else
                        return false;
                }

            }
            return false;
        }
    }
}
