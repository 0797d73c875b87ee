using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
    {
        /// <summary>
        /// Sets the weight the lines of the brep (its edges) are drawn with.
        /// </summary>
        private void CalcLineThickness(float weight)
        {
            LineWeight = weight;
        }

        /// <summary>
        /// Releases the graphics of entities that are about to be replaced (e.g. the old tessellation of a face).
        /// </summary>
        internal static void RecursiveClearEntityReferences(IEnumerable<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                entity?.Dispose();
            }
        }

        /// <summary>
        /// Moves the vertices of the brep by the transformation.
        /// </summary>
        private void TransformAllVertices(Transformation xform)
        {
            if (_vertices == null)
                return;

            foreach (Point3D vertex in _vertices)
                vertex.TransformBy(xform);
        }

        /// <summary>
        /// The index of the loop that holds the others, found with the loops projected on the plane.
        /// </summary>
        private static void FindContainingCurveIndex(ICurve[] loops, out int index, Plane plane, double tolerance)
        {
            UtilityEx.FindLoopIndices(loops, out int[] outerCurveIndex, out _, tolerance, plane);
            index = outerCurveIndex.Length > 0 ? outerCurveIndex[0] : 0;
        }

        /// <summary>
        /// Create a Cylinder Brep.
        /// </summary>
        /// <param name="radius">Radius of the Cylinder.</param>
        /// <param name="height">Height of the Cylinder.</param>
        /// <param name="tolerance">Tolerance used in B-REP creation.</param>
        /// <returns></returns>
        public static Brep CreateCylinder(double radius, double height, double tolerance = 0)
        {
            // A zero tolerance selects the 0.001 default.
            if (tolerance == 0)
                tolerance = 0.001;

            // Points

            Point3D[] points = new Point3D[2];
            // Both vertices lie on the seam at angle zero. Each closed circle starts and ends at
            // its own vertex.
            points[0] = new Vertex(radius, 0, 0);
            points[1] = new Vertex(radius, 0, height);

            // Edges
            Edge[] edges = new Edge[3];

            Circle c0 = new Circle(Plane.XY, radius);
            edges[0] = new Edge(c0, 0, 0);

            Circle c1 = new Circle(Plane.XY, radius);
            c1.Translate(0, 0, height);
            edges[1] = new Edge(c1, 1, 1);

            Line l0 = new Line((Point3D)points[0].Clone(), (Point3D)points[1].Clone());
            edges[2] = new Edge(l0, 0, 1);

            // Loops
            OrientedEdge[] lCylinderLoop1 = new OrientedEdge[1];
            // The bottom circle is used reversed, so the bottom cap bounds the area with its
            // normal facing -Z.
            lCylinderLoop1[0] = new OrientedEdge(0, false);

            OrientedEdge[] lCylinderLoop2 = new OrientedEdge[1];
            lCylinderLoop2[0] = new OrientedEdge(1, true);

            // The seam line appears twice in opposite senses, which closes the periodic lateral
            // surface along one cut.
            OrientedEdge[] lCylinderLoop = new OrientedEdge[4];
            lCylinderLoop[0] = new OrientedEdge(0, true);
            lCylinderLoop[1] = new OrientedEdge(2, true);
            lCylinderLoop[2] = new OrientedEdge(1, false);
            lCylinderLoop[3] = new OrientedEdge(2, false);

            // Faces
            Face[] faces = new Face[3];

            PlanarSurf sub1 = new PlanarSurf(points[1], Vector3D.AxisZ, Vector3D.AxisX, 0);
            CylindricalSurf cyl = new CylindricalSurf(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX, radius, 1);
            PlanarSurf sub2 = new PlanarSurf(points[0], Vector3D.AxisZ, Vector3D.AxisX, 2);

            // Sense false flips the +Z plane normal so the bottom cap faces out of the solid.
            faces[0] = new Face(sub2, new Loop(lCylinderLoop1), false);
            faces[1] = new Face(cyl, new Loop(lCylinderLoop), true);
            faces[2] = new Face(sub1, new Loop(lCylinderLoop2), true);

            return new Brep(points, edges, faces, null, tolerance);
        }

        /// <summary>
        /// Tells the pieces of a trimming contour that stand for one oriented edge of a loop.
        /// </summary>
        private sealed class CurveIndexMatcher
        {
            /// <summary>The oriented edge looked for.</summary>
            public OrientedEdge SegmentEdge;

            /// <summary>True when the curve is a piece of the edge.</summary>
            public bool MatchesCurve(ICurve curve)
            {
                return curve.EdgeIndex == SegmentEdge.CurveIndex;
            }
        }

        /// <summary>
        /// Rebuilds the trimmed parametric surfaces of a list of faces, one face per call of
        /// <see cref="MeshFace"/>, so the faces can be processed in parallel.
        /// </summary>
        private sealed class FaceMesher
        {
            /// <summary>The faces to rebuild.</summary>
            public List<Face> Faces2;

            /// <summary>The brep the faces belong to (its edges bound the faces).</summary>
            public Brep Brep;

            /// <summary>The chordal tolerance the trimming is made with.</summary>
            public double RebuildTol;

            /// <summary>
            /// Trims the untrimmed surface of the face at the index with the face's loops and keeps the pieces as its parametric surfaces.
            /// </summary>
            public void MeshFace(int index)
            {
                Face face = Faces2[index];
                ICurve[] loops = face.GetOrientedTrimLoops(Brep.edgeItems, true);
                // An untrimmed face can have no trim curves
                if (loops.Length == 0)
                    return;

                Surface untrimmed = face.Surface.GetUntrimmed(loops, face.Sense, out Surface complement);
                Surface[] trimmed = Surface.aevq(untrimmed, loops, RebuildTol, 0.5);
                // A sphere split the wrong way round is split again on the complementary surface.
                if (trimmed != null && trimmed.Length > 0 && NeedsSphereSplit(trimmed, untrimmed, loops))
                    trimmed = Surface.aevq(complement, loops, RebuildTol, 0.5);

                if (trimmed != null && trimmed.Length > 0)
                    face.SetParametric(trimmed);
            }
        }
    }
}
