/*
 * Builds arrow meshes (a cylinder with a cone on top) and spring meshes through chains of factory
 * overloads. It also cuts a triangle mesh with a plane and returns the cut as polylines. The
 * Section overloads hand triangles, vertices, optional per-vertex edge lists and the octree to
 * ComputeSectionChains, then turn each returned chain of EdgeLink into a LinearPath. The section
 * helpers share two pieces of state that they change in place. One is a list of EdgeKey hits; its
 * order must stay grouped by start vertex and then by end vertex, because it is binary-searched,
 * and each hit carries an IsFlagged mark. The other is a visited flag per triangle.
 */
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Represents triangle meshes with support for color, transparency, selective edge flipping, and normal computation.
    /// </summary>
    public partial class Mesh : Entity, IFace, IFaceSelectable, IMeshData
    {
        /// <summary>
        /// Paints a triangle beige when the nature is ColorPlain or ColorSmooth; triangles of any
        /// other nature are left as they are. The casts throw InvalidCastException if the triangle
        /// is not of the class that matches the nature.
        /// </summary>
        internal static void ApplyNatureColor(natureType meshNature, IndexTriangle triangle) {
            switch (meshNature) {
                case natureType.ColorPlain:
                    ColorTriangle colorTri = (ColorTriangle)triangle;
                    colorTri.R = Color.Beige.R;
                    colorTri.G = Color.Beige.G;
                    colorTri.B = Color.Beige.B;
                    break;
                case natureType.ColorSmooth:
                    ColorSmoothTriangle smoothTri = (ColorSmoothTriangle)triangle;
                    smoothTri.R = Color.Beige.R;
                    smoothTri.G = Color.Beige.G;
                    smoothTri.B = Color.Beige.B;
                    break;
            }
        }
        /// <summary>
        /// Create a mesh representing an arrow.
        /// </summary>
        /// <param name="cylRadius">Cylinder radius.</param>
        /// <param name="cylLength">Cylinder height.</param>
        /// <param name="coneRadius">Cone radius.</param>
        /// <param name="coneLength">Cone height.</param>
        /// <param name="slices">Number of slices.</param>
        public static Mesh CreateArrow(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature)
        {
            // Uses the Sharp edge style when none is given.
            Mesh res = Mesh.CreateArrow<Mesh>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyleType.Sharp);
            return res;
        }

        /// <summary>
        /// Generic form of the overload above, so callers can get a Mesh subclass; it also defaults
        /// to Sharp edges.
        /// </summary>
        public static T CreateArrow<T>(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature) where T : Mesh, new()
        {
            T res = Mesh.CreateArrow<T>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyleType.Sharp);
            return res;
        }

        public static Mesh CreateArrow(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature, edgeStyleType edgeStyle)
        {
            Mesh res = Mesh.CreateArrow<Mesh>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyle);
            return res;
        }

        /// <summary>
        /// Every CreateArrow overload ends up here. The nature and edge style must be set before
        /// BuildArrow runs, because BuildArrow reads them to decide whether to store explicit
        /// normals and whether to build edges. Invalid dimensions make BuildArrow return false, and
        /// that turns into the thrown Exception.
        /// </summary>
        public static T CreateArrow<T>(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : Mesh, new()
        {
            T res = new T();

            res.SetNature(meshNature, edgeStyle);

            if (!res.BuildArrow(cylRadius, cylLength, coneRadius, coneLength, slices))
                throw new Exception("Something went wrong in the generation of the arrow mesh.");

            return res;
        }

        /// <summary>
        /// Create a mesh representing an arrow.
        /// </summary>
        /// <param name="startPoint">Location of the start of the cylinder.</param>
        /// <param name="direction">Unit vector identifying the orientation of the arrow.</param>
        /// <param name="cylRadius">Cylinder radius.</param>
        /// <param name="cylLength">Cylinder height.</param>
        /// <param name="coneRadius">Cone radius.</param>
        /// <param name="coneLength">Cone height.</param>
        /// <param name="slices">Number of slices.</param>
        public static Mesh CreateArrow(Point3D startPoint, Vector3D direction, double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature, edgeStyleType edgeStyle)
        {
            Mesh res = Mesh.CreateArrow<Mesh>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyle);

            // BuildArrow always lays the arrow along +X from the origin. This transformation then
            // moves the base to startPoint and turns the axis toward direction.
            res.TransformBy(Utility.GetOrientationTransformation(startPoint, direction));

            return res;
        }

        public static T CreateArrow<T>(Point3D startPoint, Vector3D direction, double cylRadius, double cylLength, double coneRadius, double coneLength, int slices, natureType meshNature, edgeStyleType edgeStyle) where T : Mesh, new()
        {
            T msh = new T();
            // Builds the arrow in its canonical +X frame and then places it the same way as the
            // non-generic overload.
            T res = Mesh.CreateArrow<T>(cylRadius, cylLength, coneRadius, coneLength, slices, meshNature, edgeStyle);

            res.TransformBy(Utility.GetOrientationTransformation(startPoint, direction));

            return res;
        }

        /// <summary>
        /// Fills Vertices, _triangles, the optional _normals and the optional Edges for an arrow
        /// lying along +X. The result is 6*slices triangles over 3*slices+2 vertices. For example,
        /// slices = 8 gives 26 vertices and 48 triangles.
        /// </summary>
        private bool BuildArrow(double cylRadius, double cylLength, double coneRadius, double coneLength, int slices) {
            // Every dimension must be at least 1e-9 and there must be at least three slices.
            // Otherwise no geometry is written and the caller throws.
            if (cylRadius < 1e-9) { return false; }
            if (cylLength < 1e-9) { return false; }
            if (coneRadius < 1e-9) { return false; }
            if (coneLength < 1e-9) { return false; }
            if (slices < 3) { return false; }
            int slice;
            int s1p1;
            int s2p1;
            int s3p1;
            int fi;
            int s1p2p1;
            int s2p2p1;
            int s3p2p1;
            int s;
            int s2;

            bool useNormals = true;
            natureType _meshNature = this._meshNature;
            // The unsigned cast makes any nature value below 1 wrap to a large number, so only the
            // enum values 1 through 4 skip explicit normals; those meshes get normals from
            // UpdateNormals at the end.
            if ((uint)(_meshNature - 1) <= 3u) { useNormals = false; }
            // Vertex layout: ring 0 (indices 0..slices-1) is the cylinder base at x=0. Ring 1
            // (slices..2*slices-1) is the cylinder top at x=cylLength. Ring 2
            // (2*slices..3*slices-1) is the cone base at x=cylLength with coneRadius. Then come
            // the base centre at 3*slices and the tip at 3*slices+1.
            Vertices = new Point3D[slices * 3 + 2];

            // Normal layout: slices radial normals for the cylinder side, then slices tilted
            // normals for the cone, then one shared -X normal at index 2*slices for both flat
            // faces.
            if (useNormals) { _normals = new Vector3D[slices * 2 + 1]; }

            // Half-angle of the cone. For example, coneRadius = coneLength gives 45 degrees.
            double alpha = Math.Atan2(coneRadius, coneLength);

            double ang, Cos, Sin;
            Vector3D twistedNormal;

            for (s = 0; s < slices; s++)
            {
                ang = s * 2 * Math.PI / slices;

                Cos = Math.Cos(ang);
                Sin = Math.Sin(ang);

                if (useNormals)
                {
                    _normals[s] = new Vector3D(0, Cos, Sin);
                    // The x component tan(alpha) tilts the radial direction toward the tip. With
                    // alpha = 45 degrees and ang = 0 this is (1,1,0), which normalises to about
                    // (0.707,0.707,0).
                    twistedNormal = new Vector3D(Math.Tan(alpha), Cos, Sin);
                    twistedNormal.Normalize();
                    _normals[s + slices] = twistedNormal;
                }

                // All three rings share the same angle, so vertex s, s+slices and s+2*slices sit
                // on the same ray seen from the axis.
                Vertices[s] = UtilityEx.CreateMeshPoint(_meshNature, 0, Cos * cylRadius, Sin * cylRadius);

                Vertices[s + slices] = UtilityEx.CreateMeshPoint(_meshNature, cylLength, Cos * cylRadius, Sin * cylRadius);

                Vertices[s + slices * 2] = UtilityEx.CreateMeshPoint(_meshNature, cylLength, Cos * coneRadius, Sin * coneRadius);
            }

            // Centre of the base disk, used as the hub of the base fan.
            Vertices[slices * 3] = UtilityEx.CreateMeshPoint(_meshNature, 0, 0, 0);

            // Tip of the cone, coneLength beyond the cylinder top.
            Vertices[slices * 3 + 1] = UtilityEx.CreateMeshPoint(_meshNature, coneLength + cylLength, 0, 0);

            // A single normal serves every triangle of both the base disk and the annulus behind
            // the cone, since both are flat and face the same way.
            if (useNormals) { _normals[slices * 2] = new Vector3D(-1, 0, 0); }

            // Six triangles per slice: two for the cylinder side, two for the annulus between the
            // cylinder top and the cone base, one for the cone and one for the base fan.
            int triangleCount = slices * 2 + slices * 2 * 2;
            _triangles = new IndexTriangle[triangleCount];

            fi = 0;

            for (slice = 0; slice < slices; slice++)
            {
                // points
                s1p1 = slice;
                // The next slice wraps to 0 on the last slice, which closes the ring. Both this
                // test and the ring-1 test below amount to slice+1 < slices.
                if (slice + 1 < slices) { s2p1 = slice + 1; }
                else { s2p1 = 0; }

                // Next vertex on ring 1, wrapping back to index slices.
                if (slice + slices + 1 < slices * 2) { s3p1 = slice + slices + 1; }
                else { s3p1 = slices; }

                // normals
                s1p2p1 = s1p1;
                s2p2p1 = s2p1;
                s3p2p1 = s3p1 - slices;
                // Cylinder-side triangle: current and next vertex on ring 0, next vertex on ring
                // 1. Its normal indices are the ring-0 positions, because ring-1 vertices share
                // the radial normals of ring 0.
                _triangles[fi++] = UtilityEx.CreateTriangle(_meshNature, s1p1, s2p1, s3p1, s1p2p1, s2p2p1, s3p2p1);

                s1p1 = slice;
                if (slice + slices + 1 < slices * 2) { s2p1 = slice + slices + 1; }
                else { s2p1 = slices; }
                s3p1 = slice + slices;

                s1p2p1 = s1p1;
                s2p2p1 = s2p1 - slices;
                s3p2p1 = s3p1 - slices;
                // Second cylinder-side triangle, closing the quad with the current and next vertex
                // on ring 1. Subtracting slices maps each ring-1 index back to its radial normal.
                _triangles[fi++] = UtilityEx.CreateTriangle(_meshNature, s1p1, s2p1, s3p1, s1p2p1, s2p2p1, s3p2p1);

                s1p1 = slice + slices;
                if (slice + 1 < slices) { s2p1 = slice + slices + 1; }
                else { s2p1 = slices; }
                if (slice + slices + 1 < slices * 2) { s3p1 = slice + slices * 2 + 1; }
                else { s3p1 = slices * 2; }

                s1p2p1 = slices * 2;
                s2p2p1 = slices * 2;
                s3p2p1 = slices * 2; 
                // First half of the flat annulus at x=cylLength between the cylinder radius and
                // the cone radius. All three corners use the -X normal.
                _triangles[fi++] = UtilityEx.CreateTriangle(_meshNature, s1p1, s2p1, s3p1, s1p2p1, s2p2p1, s3p2p1);

                s1p1 = slice + slices;
                if (slice + slices + 1 < slices * 2) { s2p1 = slice + slices * 2 + 1; }
                else { s2p1 = slices * 2; }
                s3p1 = slice + slices * 2;

                s1p2p1 = slices * 2;
                s2p2p1 = slices * 2;
                s3p2p1 = slices * 2;
                // Second half of the annulus, from ring 1 to ring 2, with the same -X normal.
                _triangles[fi++] = UtilityEx.CreateTriangle(_meshNature, s1p1, s2p1, s3p1, s1p2p1, s2p2p1, s3p2p1);

                s1p1 = slice + slices * 2;
                if (slice + slices + 1 < slices * 2) { s2p1 = slice + slices * 2 + 1; }
                else { s2p1 = slices * 2; }
                s3p1 = slices * 3 + 1;

                s1p2p1 = s1p1 - slices;
                s2p2p1 = s2p1 - slices;
                s3p2p1 = s1p2p1;
                // Cone triangle from two ring-2 vertices to the tip. Subtracting slices lands in
                // the tilted normal block. The tip reuses the first corner's normal, so its
                // shading follows the slice it belongs to.
                _triangles[fi++] = UtilityEx.CreateTriangle(_meshNature, s1p1, s2p1, s3p1, s1p2p1, s2p2p1, s3p2p1);

                s1p1 = slices * 3;
                if (slice + 1 < slices) { s2p1 = slice + 1; }
                else { s2p1 = 0; }
                s3p1 = slice;

                s1p2p1 = slices * 2;
                s2p2p1 = slices * 2;
                s3p2p1 = slices * 2;
                // Base fan triangle from the centre to ring 0, wound as centre, next, current.
                _triangles[fi++] = UtilityEx.CreateTriangle(_meshNature, s1p1, s2p1, s3p1, s1p2p1, s2p2p1, s3p2p1);
            }

            // Only the Sharp style gets explicit edges: one closed loop for each of the three
            // rings, three segments per slice.
            if (_edgeStyle == edgeStyleType.Sharp)
            {
                Edges = new IndexLine[slices * 3];

                fi = 0;

                for (s2 = 0; s2 < slices; s2++)
                {
                    // Each pair of tests closes its ring by linking the last vertex back to the
                    // ring's first index (0, slices or 2*slices).
                    if (s2 + 1 < slices) { Edges[fi++] = new IndexLine(s2, s2 + 1); }
                    else { Edges[fi++] = new IndexLine(s2, 0); }

                    if (slices + s2 + 1 < slices * 2) { Edges[fi++] = new IndexLine(slices + s2, slices + s2 + 1); }
                    else { Edges[fi++] = new IndexLine(slices + s2, slices); }

                    if (slices * 2 + s2 + 1 < slices * 3) { Edges[fi++] = new IndexLine(slices * 2 + s2, slices * 2 + s2 + 1); }
                    else { Edges[fi++] = new IndexLine(slices * 2 + s2, slices * 2); }
                }
            }

            // For natures without explicit normals, UpdateNormals fills them in. It runs after
            // triangles are in place, and the bounding box is refreshed after that.
            if (!useNormals) { UpdateNormals(); }
            UpdateBoundingBox(null);
            // Marks the mesh so the new geometry gets compiled.
            RegenMode = regenType.CompileOnly;
            return true;
        }

        /// <summary>
        /// Create a mesh representing a spring.
        /// </summary>
        /// <param name="radius">Spring radius.</param>
        /// <param name="wireRadius">Wire radius.</param>
        /// <param name="sides">Number of sides.</param>
        /// <param name="rings">Number of rings.</param>
        /// <param name="pitch">Pitch.</param>
        /// <param name="turns">Number of turns.</param>
        /// <param name="reverseTwist">Twist direction.</param>
        public static Mesh CreateSpring(double radius, double wireRadius, int sides, int rings, double pitch, double turns, bool reverseTwist)
        {
            // Passes through to the generic version, which adds closed = true and the ColorPlain
            // nature.
            return Mesh.CreateSpring<Mesh>(radius, wireRadius, sides, rings, pitch, turns, reverseTwist);
        }

        public static T CreateSpring<T>(double radius, double wireRadius, int sides, int rings, double pitch, double turns, bool reverseTwist) where T : Mesh, new()
        {
            return Mesh.CreateSpring<T>(radius, wireRadius, sides, rings, pitch, turns, reverseTwist, true, natureType.ColorPlain);
        }

        public static Mesh CreateSpring(double radius, double wireRadius, int sides, int rings, double pitch, double turns, bool reverseTwist, bool closed, natureType meshNature)
        {
            return Mesh.CreateSpring<Mesh>(radius, wireRadius, sides, rings, pitch, turns, reverseTwist, closed, meshNature);
        }

        public static T CreateSpring<T>(double radius, double wireRadius, int sides, int rings, double pitch, double turns, bool reverseTwist, bool closed, natureType meshNature) where T : Mesh, new()
        {
            T res = new T();

            // The nature must be set before BuildTorus fills the geometry; the edge style is
            // always Sharp here. BuildTorus's return value is not checked.
            res.SetNature(meshNature, edgeStyleType.Sharp);
            res.BuildTorus(radius, wireRadius, sides, rings, pitch, turns, reverseTwist, closed);

            return res;
        }

        /// <summary>
        /// Returns a collection of curves obtained by intersecting the mesh with the given plane.
        /// </summary>
        /// <param name="plane">Cutting plane.</param>
        public ICurve[] Section(Plane plane, double tol)
        {
            return Section(plane.Equation);
        }

        public ICurve[] Section(Plane plane, double tol, LinkedList<SharedEdge>[] edgesPerVertex = null)
        {
            return Section(plane.Equation, edgesPerVertex);
        }

        public ICurve[] Section(PlaneEquation planeEquation, LinkedList<SharedEdge>[] edgesPerVertex = null)
        {
            // Uses the mesh's own triangles, vertices and octree. edgesPerVertex may be null; the
            // hit search then builds the edge lists itself.
            return BuildSectionCurves(planeEquation, _triangles, Vertices, edgesPerVertex, _octree);
        }

        /// <summary>
        /// Returns a collection of curves obtained by intersecting the mesh with the given plane.
        /// </summary>
        /// <param name="plane">Cutting plane.</param>
        /// <param name="edges">Contains the index for SharedEdge to retrieve normals and adjacent faces.</param>
        public ICurve[] Section(Plane plane, double tol, out SharedEdge[][] edges)
        {
            return Section(plane.Equation, out edges);
        }

        public ICurve[] Section(PlaneEquation planeEquation, out SharedEdge[][] edges)
        {
            // With an octree, the octree path runs and no per-point edges are produced, so edges
            // comes back null. Without one, edges is filled in parallel with the curves.
            if (_octree != null)
            {
                edges = null;
                return BuildSectionCurves(planeEquation, _triangles, Vertices, null, _octree);
            }
            else
                return BuildSectionCurves(planeEquation, _triangles, Vertices, null, out edges);
        }

        //////////////////////////// section with octree /////////////////////


        internal static ICurve[] BuildSectionCurves(PlaneEquation eq, IList<IndexTriangle> triangles, IList<Point3D> vertices, LinkedList<SharedEdge>[] edgesPerVertex, Octree octree)
        {
            int s, j;
            // Each chain becomes one LinearPath whose points come in chain order. The array has
            // one curve per chain, so no chains means an empty array.
            List<EdgeLink[]> res = ComputeSectionChains(eq, triangles, vertices, edgesPerVertex, octree);
            Point3D[] tempPoints;
            ICurve[] resToReturn = new ICurve[res.Count];
            for (s = 0; s < res.Count; s++)
            {
                tempPoints = new Point3D[res[s].Length];
                for (j = 0; j < tempPoints.Length; j++)
                {
                    tempPoints[j] = res[s][j].Point;
                }
                resToReturn[s] = new LinearPath(tempPoints);
            }
            return resToReturn;
        }
        /// <summary>
        /// Same as the overload above, but without the octree. It also returns, for every curve
        /// point, the SharedEdge it came from, with edges[s][j] matching point j of curve s.
        /// </summary>
        private static ICurve[] BuildSectionCurves(PlaneEquation eq, IList<IndexTriangle> triangles, IList<Point3D> vertices, LinkedList<SharedEdge>[] edgesPerVertex, out SharedEdge[][] edges)
        {
            int s, j;
            List<EdgeLink[]> res = ComputeSectionChains(eq, triangles, vertices, edgesPerVertex, null);
            Point3D[] tempPoints;
            ICurve[] resToReturn = new ICurve[res.Count];
            edges = new SharedEdge[res.Count][];
            EdgeLink tempPoint;
            SharedEdge[] tempEdges;

            for (s = 0; s < res.Count; s++)
            {
                tempPoints = new Point3D[res[s].Length];
                edges[s] = new SharedEdge[tempPoints.Length];
                tempEdges = edges[s];
                for (j = 0; j < tempPoints.Length; j++)
                {
                    tempPoint = res[s][j];
                    tempPoints[j] = tempPoint.Point;
                    // Copies the edge reference next to its point, so the jagged array lines up
                    // with the curve vertices one to one.
                    tempEdges[j] = tempPoint.Edge;
                }
                resToReturn[s] = new LinearPath(tempPoints);
            }
            return resToReturn;
        }
        /// <summary>Returns a set of triangles indices whose bounding boxes are intersected by given equation.</summary>
        private static int[] CollectTriangleIndices(PlaneEquation eq, QuadEntityDataNode node)
        {
            // Walks the quad tree from node downward. A node whose box the plane crosses gives its
            // own element indices and is searched further; a node the plane misses is skipped
            // along with all its children.
            List<int> tempList = new List<int>();

            Point2D bb_min, bb_max;
            node.GetBoudingBox(out bb_min, out bb_max);

            // The node box is two-dimensional and is converted to Point3D before the corner test.
            if (IsPlaneCrossingBox(eq, (Point3D)bb_min, (Point3D)bb_max))
            {
                tempList.AddRange(node.ElementsIndices);

                if (node.HasChildren)
                {
                    foreach (QuadEntityDataNode child in node.Children)
                    {
                        tempList.AddRange(CollectTriangleIndices(eq, child));
                    }
                }
            }

            return tempList.ToArray();
        }

        /// <summary>Returns true if given equation intersects bounding box defined by min and max.</summary>
        private static bool IsPlaneCrossingBox(
          PlaneEquation eq,
          Point3D bb_min, Point3D bb_max)
        {
            // Compares the sign of the plane equation at all eight corners with the sign at the
            // first. Any difference means corners lie on different sides.
            Point3D[] corners = Utility.GetBoundingBoxCorners(bb_min, bb_max);

            // A corner lying exactly on the plane has sign 0, which differs from +1 or -1 and so
            // counts as crossing. If every corner has sign 0, the result is false.
            int sign = Math.Sign(eq.ValueAt(corners[0]));

            for (int k = 1; k < 8; ++k)
            {
                int sign1 = Math.Sign(eq.ValueAt(corners[k]));

                if (sign != sign1)
                { return true; }
            }
            return false;
        }

        /// <summary>Joins chains having same extremes.</summary>
        private static List<EdgeLink[]> MergeOpenChains(List<EdgeLink[]> chains)
        {
            // Chains whose first and last links compare equal with == are treated as closed and go
            // straight to the result. The others are merged pairwise while two of them share an
            // end.
            List<EdgeLink[]> remainingChains; // catene rimanenti
            List<EdgeLink[]> res; // catene ottenute
            EdgeLink[] tempStored, tempCurrent, concatenation;
            int k;
            bool wasSingleChainAdded;


            res = new List<EdgeLink[]>(chains.Count);
            remainingChains = new List<EdgeLink[]>();

            // divisione delle catene singole (end == start) da quelle da concatenare
            for (int s = 0; s < chains.Count; s++)
            {
                tempCurrent = chains[s];
                // Sorting pass: a chain with equal ends is final; all others wait for merging.
                if (tempCurrent[0] == tempCurrent[tempCurrent.Length - 1]) { res.Add(tempCurrent); }
                else { remainingChains.Add(tempCurrent); }
            }

            // Each merge removes one chain, and a chain with no partner is moved out, so the loop
            // always ends. A merged result stays at position 0 and is tested again, so it can grow
            // several times before it is retired.
            while (remainingChains.Count > 0)
            {
                tempStored = remainingChains[0];
                wasSingleChainAdded = false;
                for (k = 1; k < remainingChains.Count; k++)
                {
                    tempCurrent = remainingChains[k];
                    // Any one of the four end pairings counts as a match. ConcatChains then
                    // chooses the order and the reversal.
                    if (tempStored[0] == tempCurrent[0] ||
                      tempStored[0] == tempCurrent[tempCurrent.Length - 1] ||
                      tempStored[tempStored.Length - 1] == tempCurrent[0] ||
                      tempStored[tempStored.Length - 1] == tempCurrent[tempCurrent.Length - 1])
                    {
                        // Only called after a match has been found, so the null return of
                        // ConcatChains for disjoint chains does not occur here.
                        concatenation = ConcatChains(tempStored, tempCurrent);
                        remainingChains.RemoveAt(k);
                        remainingChains[0] = concatenation;
                        wasSingleChainAdded = true;
                        break;
                    }
                }
                // No other chain touches the first one, so it is final, even if merging has closed
                // it.
                if (!wasSingleChainAdded)
                {
                    res.Add(remainingChains[0]);
                    remainingChains.RemoveAt(0);
                }
            }
            return res;
        }

        /// <summary>Unisce le due catene prendendo i vertici di una e poi dell'altra.</summary>
        private static EdgeLink[] ConcatChains(EdgeLink[] _current, EdgeLink[] _stored)
        {
            // Works on copies of both arrays and joins them at the shared end. The duplicated
            // joint link is dropped with GetRange(1, ...).
            List<EdgeLink> current = new List<EdgeLink>(_current); List<EdgeLink> stored = new List<EdgeLink>(_stored);
            // Both chains start at the same link: one is reversed so the chains meet. For example,
            // current [A,B] and stored [A,C] give [C,A,B].
            if (current[0] == stored[0])
            {
                stored.Reverse();
                stored.AddRange(current.GetRange(1, current.Count - 1));
                return stored.ToArray();
            }
            else if (current[0] == stored[stored.Count - 1])
            {
                // stored ends where current begins, so current minus its first link is appended.
                // For example, stored [C,D,A] and current [A,B] give [C,D,A,B].
                stored.AddRange(current.GetRange(1, current.Count - 1));
                return stored.ToArray();
            }
            else if (current[current.Count - 1] == stored[0])
            {
                // current ends where stored begins. For example, current [A,B,C] and stored [C,D]
                // give [A,B,C,D].
                current.AddRange(stored.GetRange(1, stored.Count - 1));
                return current.ToArray();
            }
            else if (current[current.Count - 1] == stored[stored.Count - 1])
            {
                stored.Reverse();
                // Both chains end at the same link, so stored is reversed and appended. For
                // example, current [A,B] and stored [C,B] give [A,B,C].
                current.AddRange(stored.GetRange(1, stored.Count - 1));
                return current.ToArray();
            }
            else
                return null;
        }


        /// <summary>
        /// Sets IsFlagged on every hit that falls on a mesh vertex (StartVertex or EndVertex role).
        /// Crossing hits and role-less in-plane hits keep their flag.
        /// </summary>
        private static void MarkBoundaryHits(List<EdgeKey> _allPoints, IList<Point3D> o_meshPoints)
        {
            for (int k = 0; k < _allPoints.Count; k++)
            {
                EdgeKey tempCnIn = _allPoints[k];
                if (tempCnIn.Role == FaceRole.StartVertex || tempCnIn.Role == FaceRole.EndVertex)
                {
                    _allPoints[k].IsFlagged = true;
                }
            }
        }

        /// <summary>Restituisce una lista di indici di vertici appartenenti al triangolo. Questa lista verrà utilizzata come key. l'ordine è ascendente</summary>
        private static List<int> SortedTriangleVertices(IndexTriangle tri)
        {
            // Returns the triangle's three vertex indices in ascending order. For example, (7,2,5)
            // gives [2,5,7], so each edge key is built from its smaller index.
            int tempi1 = tri.V1;
            int tempi2 = tri.V2;
            int tempi3 = tri.V3;

            List<int> tempList = new List<int>(new int[] { tempi1, tempi2, tempi3 });
            tempList.Sort();
            return tempList;
        }

        private static void AddTriangleEdges(int k, List<EdgeKey> _allPoints, IComparer<EdgeKey> _comparer, IList<IndexTriangle> o_meshTriangles)
        {
            List<int> tempList = SortedTriangleVertices(o_meshTriangles[k]);

            // Looks up the triangle's edges (a,b), (a,c) and (b,c) with a<b<c, reusing one key. A
            // hit is found only if it was recorded with the smaller vertex as Index and the larger
            // as end vertex.
            EdgeKey cn = new EdgeKey { Index = tempList[0] };
            cn.SetEndVertex(tempList[1]);
            MarkMatchingEdge(cn, _allPoints, _comparer);
            cn.SetEndVertex(tempList[2]);
            MarkMatchingEdge(cn, _allPoints, _comparer);
            // The end vertex is still c from the line above, so this key is the edge (b,c).
            cn.Index = tempList[1];
            MarkMatchingEdge(cn, _allPoints, _comparer);
        }

        private static void MarkMatchingEdge(EdgeKey key, List<EdgeKey> _allPoints, IComparer<EdgeKey> _comparer)
        {
            // The list must be sorted in the order _comparer uses, or BinarySearch can miss. Hits
            // with role None are found but never flagged here.
            int k = _allPoints.BinarySearch(key, _comparer);
            if (k >= 0 && _allPoints[k].Role != FaceRole.None)
            {
                _allPoints[k].IsFlagged = true;
            }
        }
        /// <summary>Restituisce un bool intendendo se ho stabilito che quella è la giusta direzione da prendere.</summary>
        private static bool IsNormalAligned(PlaneEquation eq, EdgeKey subStartingPoint, LinkedList<EdgeLink> supportChain, IList<IndexTriangle> o_meshTriangles, IList<Point3D> o_meshVertices)
        {
            // Uses the Mum triangle of the hit's edge. It crosses the direction of the first chain
            // segment with a vector built from that triangle's three vertices. The product is then
            // measured against a plane through the origin that has the section plane's normal,
            // since d is set to 0. The result is true when that distance is zero or positive.
            // supportChain needs at least two links.
            bool res = false;
            IndexTriangle tri;

            tri = o_meshTriangles[subStartingPoint.Edge.Mum];
            int[] tinds = new int[] { tri.V1, tri.V2, tri.V3 };

            Point3D baseP = supportChain.First.Value.Point;
            Vector3D projAxis = Vector3D.Cross(
              Vector3D.Subtract(supportChain.First.Next.Value.Point,
              baseP),
              new Vector3D(
              o_meshVertices[tinds[0]],
              o_meshVertices[tinds[1]],
              o_meshVertices[tinds[2]]));
            Plane proj_plane = new Plane(new double[] {
        eq[0], eq[1], eq[2], 0 });
            double valOffset = proj_plane.DistanceTo(projAxis.AsPoint);

            if (valOffset >= 0)
            { res = true; }
            return res;
        }

        private static List<EdgeKey> CollectSegmentHits(
          PlaneEquation eq,
          IList<IndexTriangle> meshTriangles, IList<Point3D> meshVertices,
          LinkedList<SharedEdge>[] meshEdges)
        {
            // With no edge lists given, they are built here, one list per vertex. meshEdges is
            // then indexed by vertex, and each SharedEdge runs from that vertex to V2.
            if (meshEdges == null)
            {
                Utility.GetEdgesWithoutDuplicates(meshTriangles, meshVertices.Count, out meshEdges);
            }

            LinkedListNode<SharedEdge> sharedEdgeNode;
            int current;
            Segment3D segment = new Segment3D();
            Plane plane = new Plane(((Vector3D)eq).ToArray());

            // The result is grouped by start vertex in ascending order and, within each group,
            // sorted by end vertex. The binary searches in the tracing helpers depend on that
            // order.
            List<EdgeKey> res = new List<EdgeKey>(meshEdges.Length);
            List<EdgeKey> neighborTermPoints = new List<EdgeKey>();

            int vt1, vt2;
            IndexTriangle totalTri;
            for (current = 0; current < meshEdges.Length; current++)
            {
                neighborTermPoints.Clear();
                segment.P0 = meshVertices[current];

                for (sharedEdgeNode = meshEdges[current].First; sharedEdgeNode != null; sharedEdgeNode = sharedEdgeNode.Next)
                {
                    segment.P1 = meshVertices[sharedEdgeNode.Value.V2];
                    double normalSegProjPlane;
                    Point3D currentTermPoint;
                    // Crossing, StartVertex and EndVertex hits are stored at once. For vertex
                    // roles the point stays null, and GetPointOf later reads the point from the
                    // mesh.
                    FaceRole role = IntersectSegmentPlane(segment, eq, out currentTermPoint);
                    if (role == FaceRole.Outside) { continue; } // non ci sono intersezioni del segmento col piano

                    if (role != FaceRole.None)
                    {
                        neighborTermPoints.Add(new EdgeKey(current, currentTermPoint, role, sharedEdgeNode.Value));
                        continue;
                    }

                    // Role None means the edge is parallel to the plane. It matters only if both
                    // ends lie on the plane within a tolerance scaled by the edge length.
                    normalSegProjPlane = Math.Abs(plane.DistanceTo(segment.P0));
                    if (normalSegProjPlane < segment.Length * 1e-12)
                    {
                        normalSegProjPlane = Math.Abs(plane.DistanceTo(segment.P1));
                        if (normalSegProjPlane < segment.Length * 1e-12)
                        {
                            // For an edge lying in the plane, the opposite vertex of the Mum
                            // triangle decides the outcome. If that vertex is off the plane by
                            // 1e-9 or more, the edge borders a face outside the plane and is kept
                            // as a role-None hit.
                            totalTri = meshTriangles[sharedEdgeNode.Value.Mum];
                            vt1 = GetOtherVertex(totalTri, current, sharedEdgeNode.Value.V2);
                            normalSegProjPlane = Math.Abs(plane.DistanceTo(meshVertices[vt1]));
                            if (!(normalSegProjPlane < 1e-9)) { neighborTermPoints.Add(new EdgeKey(current, null, FaceRole.None, sharedEdgeNode.Value)); continue; }
                            // If the Mum triangle lies flat in the plane, the Dad triangle is
                            // checked the same way, when there is one. An edge whose adjacent
                            // triangles all lie in the plane produces no hit.
                            if (sharedEdgeNode.Value.Dad >= 0)
                            {
                                totalTri = meshTriangles[sharedEdgeNode.Value.Dad];
                                vt2 = GetOtherVertex(totalTri, current, sharedEdgeNode.Value.V2);
                                normalSegProjPlane = Math.Abs(plane.DistanceTo(meshVertices[vt2]));
                                if (!(normalSegProjPlane < 1e-9)) { neighborTermPoints.Add(new EdgeKey(current, null, FaceRole.None, sharedEdgeNode.Value)); continue; }
                            }
                        }
                    }
                }
                // Sorting each vertex's hits by end vertex keeps the whole list ordered for binary
                // search, because vertices are visited in ascending order.
                res.AddRange(from x in neighborTermPoints orderby x.GetEndVertex() select x);
            }
            return res;
        }

        /// <summary>Individua se e dove il segmento (P0,P1) interseca il piano 'eq'.</summary>
        private static FaceRole IntersectSegmentPlane(Segment3D line, PlaneEquation eq, out Point3D res)
        {
            // Solves eq(P0 + s*(P1-P0)) = 0 for the segment parameter s. res is set only for a
            // true interior crossing.
            res = null;

            Vector3D line_dir = Vector3D.Subtract(line.P1, line.P0);
            double dotNormalPlaneSegm = eq * line_dir;
            double relTol = line.Length * 1e-12;
            // The direction is nearly parallel to the plane, relative to the segment length, so
            // the parameter cannot be solved and the role is None.
            if (Math.Abs(dotNormalPlaneSegm) < relTol)
            {
                return FaceRole.None;
            }
            // For example, a value of -2 at P0 and a dot product of 4 give s = 0.5, a crossing at
            // the midpoint.
            double s = -eq.ValueAt(line.P0) / dotNormalPlaneSegm;
            // Parameters within relTol of 0 or 1 snap to the start or end vertex. Anything further
            // outside [0,1] is Outside, which means no hit on this segment.
            if (s <= relTol || s >= 1 - relTol)
            {
                if (s < -relTol || s > 1 + relTol) { return FaceRole.Outside; }
                else if (s <= relTol) { return FaceRole.StartVertex; }
                else if (s >= 1 - relTol) { return FaceRole.EndVertex; }
                else { return FaceRole.Outside; };
            }
            res = line.P0 + s * line_dir;

            return FaceRole.Crossing;
        }

        /// <summary>Il metodo analizza un triangolo di cui una faccia è rappresentata dalla linea tra indice v1 e v2. E viene ritornato il vertice che non coincide con v1 o v2.</summary>
        private static int GetOtherVertex(IndexTriangle totalTri, int v1, int v2)
        {
            // Returns the corner that is neither v1 nor v2. For example, (4,9,2) with edge 9-2
            // gives 4. V3 is returned when neither V1 nor V2 qualifies.
            if (totalTri.V1 != v1 && totalTri.V1 != v2) { return totalTri.V1; }
            if (totalTri.V2 != v1 && totalTri.V2 != v2) { return totalTri.V2; }
            return totalTri.V3;
        }

        /// <summary>
        /// Copies the list into an array, reversed if asked. For example, [A,B,C] with
        /// reverseResult = true gives [C,B,A].
        /// </summary>
        private static T[] ToArrayOrdered<T>(LinkedList<T> input, bool reverseResult) where T : class
        {
            T[] res = new T[input.Count];
            input.CopyTo(res, 0);
            if (reverseResult)
            {
                List<T> temp = new List<T>(res);
                temp.Reverse();
                res = temp.ToArray();
            }
            return res;
        }

        private static LinkedList<EdgeLink> PrependNodes(LinkedList<EdgeLink> res, LinkedList<EdgeLink> current)
        {
            // Skips the first node of current. Each following value is put at the front of res, so
            // they end up reversed ahead of it: res [X,Y] and current [A,B,C] give [C,B,X,Y].
            LinkedListNode<EdgeLink> lln = current.First;
            if (lln != null)
            {
                lln = lln.Next;
            }
            while (lln != null)
            {
                // A new node is made for every value, because a LinkedListNode can belong to only
                // one list.
                res.AddFirst(new LinkedListNode<EdgeLink>(lln.Value));
                lln = lln.Next;
            }
            return res;
        }

        /// <summary>
        /// Follows the section from hit startedFrom into triangle neighborTri, going from triangle
        /// to triangle across hit edges and adding one EdgeLink per hit. It marks triangles in
        /// visited and sets IsFlagged on hits as it goes. It stops on a flagged hit, a missing or
        /// visited triangle, or a dead end. It returns null when the start triangle is missing or
        /// already visited, or when only the starting point was collected.
        /// </summary>
        private static LinkedList<EdgeLink> TraceLoop(int startedFrom, int neighborTri,
            List<EdgeKey> allPoints, bool[] visited, IComparer<EdgeKey> comparer, HitComparer norComparer, IList<IndexTriangle> meshTriangles,
            IList<Point3D> meshVertices)
        {
            if (neighborTri < 0) return null;

            EdgeKey startingNode = allPoints[startedFrom];
            LinkedList<EdgeLink> res = new LinkedList<EdgeLink>();
            // The chain always starts with the point of the starting hit, before any check on the
            // triangle.
            res.AddLast(new EdgeLink(GetPointOf(startingNode, meshVertices), startingNode.Edge));

            if (visited[neighborTri]) return null;

            while (true)
            {
                if (neighborTri < 0)
                {
                    break;
                }

                // The triangle is marked before its exits are searched, so the walk cannot enter
                // it again.
                visited[neighborTri] = true;

                // A hit without a role is an edge lying in the plane. The chain then runs along
                // that edge to its end vertex instead of crossing a triangle.
                if (startingNode.HasNoRole())
                {
                    // An in-plane edge that has already been used ends the walk, so it is not
                    // traced twice.
                    if (allPoints[startedFrom].IsFlagged) { break; }

                    AppendLink(res, new EdgeLink((Point3D)meshVertices[startingNode.GetEndVertex()].Clone(), startingNode.Edge));

                    allPoints[startedFrom].IsFlagged = true;
                    LinkedList<EdgeLink> tempRes;

                    // Both faces next to the in-plane edge are marked visited, and their other
                    // edge hits are flagged through AddTriangleEdges, so the walk does not go back
                    // into them.
                    int neighborTri1 = startingNode.Edge.Mum;
                    int neighborTri2 = startingNode.Edge.Dad;
                    if (neighborTri1 >= 0)
                    {
                        visited[neighborTri1] = true;
                        AddTriangleEdges(neighborTri1, allPoints, comparer, meshTriangles);
                    }
                    if (neighborTri2 >= 0)
                    {
                        visited[neighborTri2] = true;
                        AddTriangleEdges(neighborTri2, allPoints, comparer, meshTriangles);
                    }

                    // find new starting point for next neighbors coherence
                    startedFrom = FindStartEdge(allPoints, startingNode, norComparer);

                    // No unused hit starts at the end vertex, so the chain ends here.
                    if (startedFrom < 0) { break; }
                    startingNode = allPoints[startedFrom];

                    // The next hit is a crossing or a vertex hit. It is added and flagged, and the
                    // walk goes on in a recursive call, first through its Mum triangle and then,
                    // if that gives nothing, through its Dad triangle.
                    if (!startingNode.HasNoRole())
                    {
                        AppendLink(res, new EdgeLink(GetPointOf(startingNode, meshVertices), startingNode.Edge));
                        allPoints[startedFrom].IsFlagged = true;
                        tempRes = null;

                        tempRes = TraceLoop(startedFrom, startingNode.Edge.Mum, allPoints, visited, comparer, norComparer, meshTriangles, meshVertices);
                        if (tempRes == null)
                        {
                            // A null result means the Mum side was missing, already visited, or
                            // produced only its starting point.
                            tempRes = TraceLoop(startedFrom, startingNode.Edge.Dad, allPoints, visited, comparer, norComparer, meshTriangles, meshVertices);
                        }
                        if (tempRes != null)
                        {
                            LinkedListNode<EdgeLink> tempNode = tempRes.First;
                            while (tempNode != null)
                            {
                                AppendLink(res, tempNode.Value);
                                tempNode = tempNode.Next;
                            }
                        }

                        // The recursive result has already been appended, so this branch ends the
                        // walk.
                        return res;
                    }

                    // Another in-plane edge follows: keep walking along it, using its Mum triangle
                    // as the next triangle.
                    neighborTri = startingNode.Edge.Mum;
                    continue;
                }

                // Normal case: find the next hit on the same triangle, meaning where the section
                // leaves it.
                startedFrom = FindNextOnTriangle(startingNode, neighborTri, allPoints, comparer, meshTriangles, meshVertices);
                if (startedFrom < 0) { break; }
                startingNode = allPoints[startedFrom];

                // The flag is read before it is set. A hit that was already flagged means the walk
                // has come back to an earlier point, so the loop closes after its point is added.
                bool alreadyVisited = startingNode.IsFlagged; // true se tornato all'inizio del LinkedList res
                if (!startingNode.HasNoRole())
                {
                    startingNode.IsFlagged = true;
                }

                // The next triangle is whichever side of the hit's edge is not the current one. It
                // is -1 when the edge is on the mesh boundary.
                if (startingNode.Edge.Mum == neighborTri) { neighborTri = startingNode.Edge.Dad; }
                else { neighborTri = startingNode.Edge.Mum; }
                AppendLink(res, new EdgeLink(GetPointOf(startingNode, meshVertices), startingNode.Edge));

                if (alreadyVisited) { break; }

                if (!startingNode.HasNoRole())
                {
                    // At a vertex hit with no usable triangle beyond it, FindNextLoopEdge looks
                    // for another unvisited triangle around that vertex. If it finds none, the
                    // walk ends.
                    if ((

                        (startingNode.Role == FaceRole.StartVertex || startingNode.Role == FaceRole.EndVertex) &&

                        (neighborTri == -1 || visited[neighborTri]))
                        && !FindNextLoopEdge(allPoints, ref startedFrom, ref startingNode, ref neighborTri, visited, norComparer, meshVertices))
                    { break; }
                    // A crossing on a boundary edge, or into a triangle already visited, ends the
                    // walk.
                    if (neighborTri == -1 || visited[neighborTri]) { break; }
                }
            }

            // A chain with a single point carries no segment, so the caller gets null instead.
            if (res.Count == 1) { return null; }
            // When the first and last links compare equal, the last is replaced by its Clone, so
            // the chain does not hold the same link object at both ends.
            if (res.First.Value == res.Last.Value) { res.Last.Value = (EdgeLink)res.Last.Value.Clone(); }
            return res;
        }

        /// <summary>
        /// Crossing hits keep their computed point. The vertex roles and None return a clone of the
        /// mesh vertex: the end vertex for EndVertex, the Index vertex otherwise. Any other role
        /// throws EyeshotException.
        /// </summary>
        private static Point3D GetPointOf(EdgeKey cn, IList<Point3D> meshPoints)
        {
            switch (cn.Role)
            {
                case (FaceRole.Crossing):
                    return cn.Point;
                case (FaceRole.StartVertex):
                    return (Point3D)meshPoints[cn.Index].Clone();
                case (FaceRole.EndVertex):
                    return (Point3D)meshPoints[cn.GetEndVertex()].Clone();
                case (FaceRole.None):
                    return (Point3D)meshPoints[cn.Index].Clone();
                default:
                    throw new EyeshotException("Attribute \"nature\" of connection node is not valid.");
            }
        }

        /// <summary>
        /// Tries to leave a vertex hit through a triangle that has not been visited yet. It
        /// searches every hit stored under that mesh vertex. On success it returns true and updates
        /// index, currentNode and currentTri through the ref parameters.
        /// </summary>
        private static bool FindNextLoopEdge(List<EdgeKey> allPoints, ref int index, ref EdgeKey currentNode,
            ref int currentTri, bool[] visited, HitComparer _comparer, IList<Point3D> meshVertices)
        {
            bool wasFound = false;
            int vert = -1;

            // For a StartVertex hit the vertex is the hit's own Index, and the incoming index
            // already points into that vertex's group.
            if (currentNode.Role == FaceRole.StartVertex)
            {
                vert = currentNode.Index;
            }
            else
            {
                // For an EndVertex hit the vertex is the far end, so its group is looked up by
                // binary search. A vertex with no stored hits gives false.
                vert = currentNode.GetEndVertex();

                EdgeKey temp = new EdgeKey();
                temp.Index = vert;
                index = allPoints.BinarySearch(temp, _comparer);
                if (index < 0) { return false; }
                currentNode = allPoints[index];
            }

            int _i, j;

            // The range [_i, j) covers every hit whose Index equals vert, found around the
            // position of the search.
            FindEqualIndexRange(allPoints, vert, index, out _i, out j);
            EdgeKey tempNode;
            int tempTri;

            // The first hit in the group with an unvisited Mum wins. Its Dad is tried only when
            // Dad exists (>= 0), because boundary edges have none.
            for (int iInner = _i; iInner < j; iInner++)
            {
                tempNode = allPoints[iInner];
                tempTri = tempNode.Edge.Mum;
                if (!visited[tempTri])
                {
                    currentNode = tempNode;
                    index = iInner;
                    currentTri = tempTri;
                    return true;
                }
                tempTri = tempNode.Edge.Dad;
                if (tempTri >= 0 && !visited[tempTri])
                {
                    currentNode = tempNode;
                    index = iInner;
                    currentTri = tempTri;
                    return true;
                }
            }
            return wasFound;
        }


        /// <summary>
        /// Returns the index of an unflagged hit starting at startingPoint's end vertex, or -1. The
        /// binary search depends on the hit list being grouped by Index.
        /// </summary>
        private static int FindStartEdge(List<EdgeKey> allPoints, EdgeKey startingPoint, HitComparer _comparer)
        {
            EdgeKey temp = new EdgeKey();
            temp.Index = startingPoint.GetEndVertex();

            int index = allPoints.BinarySearch(temp, _comparer);
            if (index < 0) { return -1; }

            int i, j; int k;
            FindEqualIndexRange(allPoints, temp.Index, index, out i, out j);
            // The first pass prefers in-plane edges (no role), so a walk along the plane continues
            // on the plane where it can.
            for (k = i; k < j; k++)
            {
                if (!allPoints[k].IsFlagged && allPoints[k].HasNoRole())
                {
                    return k;
                }
            }
            // Otherwise the first unflagged hit of any role is taken. If every hit at the vertex
            // is flagged, the result is -1 and the walk ends.
            for (k = i; k < j; k++)
            {
                if (!allPoints[k].IsFlagged)
                {
                    return k;
                }
            }

            return -1;
        }

    }
}
