/*
 * Mesh maintenance for a triangle mesh whose shared state is the _vertices, _triangles, _normals
 * and neighbours arrays plus the _meshNature flag. DetectMeshNature sets _meshNature from the
 * first vertex and the first triangle, and that flag then chooses how UpdateNormals,
 * AverageNormalsByAngle, ImportIndexedData and ConvertToFastMesh read or write the triangles.
 * Normals come from per-face cross products (ComputeFaceNormals), which are then summed per
 * vertex: either all of them, or only those within the smoothing angle. Smooth triangles are
 * rewired to the new normal indices. Free and sharp edges are read from a neighbour table that is
 * built the first time an edge query needs it. Welding collapses vertices that lie within a
 * tolerance and remaps the triangles and edges. Most mutators raise RegenMode so the entity is
 * rebuilt before the next draw.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using devDept.Graphics;
using devDept.Geometry;
using System.Runtime.CompilerServices;
using Array = System.Array;
using Math = System.Math;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A triangular mesh.
    /// </summary>
    public partial class Mesh : Entity, IFace, IFaceSelectable, ISelectionMode
    {
        /// <summary>
        /// Sets the entity nature and the mesh nature from the type of the first vertex and of the first triangle.
        /// </summary>
        private void DetectMeshNature()
        {
            // Returns with both natures unchanged when there is no first vertex or no first
            // triangle, so an empty mesh keeps whatever nature it already had.
            if (_vertices == null || _vertices.Length == 0 || _vertices[0] == null || _triangles == null || _triangles.Length == 0 || _triangles[0] == null)
                return;

            // Only element 0 of each array is inspected, so the whole mesh is assumed to share the
            // vertex class and the triangle class of its first items.
            bool hasColorInfo = _vertices[0] is PointRGB;
            // GetType is compared by exact type below, so a subclass of SmoothTriangle never
            // matches the SmoothTriangle branches. Any pairing not listed, such as a PointRGB
            // vertex with a ColorTriangle, leaves both fields as they were.
            Type triangleType = _triangles[0].GetType();

            if (!hasColorInfo && triangleType == typeof(IndexTriangle))
            {
                entityNature = entityNatureType.Polygon;
                _meshNature = natureType.Plain;
            }
            else if (!hasColorInfo && triangleType == typeof(ColorTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                _meshNature = natureType.ColorPlain;
            }
            else if (hasColorInfo && triangleType == typeof(IndexTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                _meshNature = natureType.MulticolorPlain;
            }
            else if (!hasColorInfo && triangleType == typeof(RichTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                _meshNature = natureType.RichPlain;
            }
            else if (!hasColorInfo && triangleType == typeof(SmoothTriangle))
            {
                entityNature = entityNatureType.Polygon;
                _meshNature = natureType.Smooth;
            }
            else if (!hasColorInfo && triangleType == typeof(ColorSmoothTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                _meshNature = natureType.ColorSmooth;
            }
            else if (hasColorInfo && triangleType == typeof(SmoothTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                _meshNature = natureType.MulticolorSmooth;
            }
            else if (!hasColorInfo && triangleType == typeof(RichSmoothTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                _meshNature = natureType.RichSmooth;
            }
        }

        /// <summary>
        /// Recalculates vertex normals of mesh.
        /// </summary>
        public virtual void UpdateNormals()
        {
            // The four plain natures get one normal per triangle. The smooth natures get
            // per-corner normals that the averaging methods link back into each SmoothTriangle.
            switch (_meshNature)
            {
                case natureType.Plain:
                case natureType.ColorPlain:
                case natureType.MulticolorPlain:
                case natureType.RichPlain:
                    // Here _normals[i] belongs to _triangles[i], which is the one-to-one length
                    // that ConvertToFastMesh checks for plain natures.
                    _normals = ComputeFaceNormals(_vertices, _triangles);
                    break;
                default:
                    // If _normalAveraging has any value other than the two handled here, _normals
                    // is left as it was.
                    switch (_normalAveraging)
                    {
                        case normalAveragingType.Averaged:
                            _normals = ComputeAveragedNormals(_vertices, _triangles, true);
                            break;
                        case normalAveragingType.AveragedByAngle:
                            AverageNormalsByAngle();
                            break;
                    }
                    break;
            }

            // Only a mesh that needs no rebuild is raised to CompileOnly, so a pending
            // RegenAndCompile is never downgraded.
            if (RegenMode == regenType.None) RegenMode = regenType.CompileOnly;
        }

        /// <summary>
        /// Computes vertex normals averaging only the faces whose normals lie within the smoothing angle.
        /// </summary>
        internal void AverageNormalsByAngle()
        {
            // an array of lists, each list related to a vertex
            // each vertex could be in some triangles with different normals

            List<TriangleReference>[] vertNormByFace = new List<TriangleReference>[_vertices.Length];
            // Each vertex gets a list of the triangles that use it. A triangle that lists the same
            // vertex twice is added twice to that vertex's list.
            for (int i = 0; i < vertNormByFace.Length; i++)
            {
                vertNormByFace[i] = new List<TriangleReference>();
            }

            IndexTriangle face;
            // Math.Cos takes radians, so _smoothingAngle is an angle in radians. Two faces join
            // the same smoothing group when the dot product of their unit normals is greater than
            // this cosine.
            Vector3D[] faceNormals = ComputeFaceNormals(_vertices, _triangles);
            double cosTol = Math.Cos(_smoothingAngle);

            // fill the arrays
            for (int i = 0; i < _triangles.Length; i++)
            {
                face = _triangles[i];

                // The statuses start as not saved. Bookmarked marks a face that has been grouped
                // but whose corner index is not yet written, and Saved marks a corner whose normal
                // index is already assigned.
                vertNormByFace[face.V1].Add(new TriangleReference(i));
                vertNormByFace[face.V2].Add(new TriangleReference(i));
                vertNormByFace[face.V3].Add(new TriangleReference(i));
            }

            // The capacity allows one normal per triangle corner, which is the most that can be
            // produced when no two faces at any vertex smooth together.
            List<Vector3D> normalsList = new List<Vector3D>(_triangles.Length * 3);

            // assign normals 
            for (int i = 0; i < vertNormByFace.Length; i++)
            {
                int count = vertNormByFace[i].Count;
                for (int j = 0; j < count; j++)
                {
                    TriangleReference FirstFaceCrs = vertNormByFace[i][j];
                    // After face j is handled, every entry up to j is Saved, so Bookmarked never
                    // outlives one pass of j.
                    if (FirstFaceCrs.Status != normalSavedStatusType.Saved)
                    {
                        Vector3D Normal = faceNormals[FirstFaceCrs.TriangleIndex];
                        Vector3D VertexNormal = Normal;
                        bool needDupDetection = false;

                        // Later faces are compared with face j's own normal, not with the running
                        // sum. With a 30° angle, faces B and C can each be within 30° of A and
                        // join A's group even when they are 60° apart from each other.
                        for (int k = j + 1; k < count; k++)
                        {
                            TriangleReference SecondFaceCrs = vertNormByFace[i][k];
                            if (SecondFaceCrs.Status != normalSavedStatusType.Saved)
                            {
                                Vector3D SecondNormal = faceNormals[SecondFaceCrs.TriangleIndex];
                                // Worked case: a vertex is shared by faces A, B and C, A·B is
                                // above cosTol and A·C is not. At j=0, A and B are summed into one
                                // new normal. At j=2, C gets a normal of its own. The vertex ends
                                // up with two normals.
                                if (Normal * SecondNormal > cosTol)
                                {
                                    // fare la media delle due normali delle facce e poi assegnarla ad entrambi gli spigoli
                                    VertexNormal += SecondNormal;
                                    vertNormByFace[i][j] = new TriangleReference(FirstFaceCrs.TriangleIndex, normalSavedStatusType.Bookmarked);
                                    vertNormByFace[i][k] = new TriangleReference(SecondFaceCrs.TriangleIndex, normalSavedStatusType.Bookmarked);
                                    needDupDetection = true;
                                }
                            }
                        }

                        // When no other face matched, control goes to the else branch, which
                        // stores the face normal itself, because it is already unit length.
                        if (needDupDetection)
                        {
                            VertexNormal.Normalize();
                            int newNormalIndex = -1;

                            // The scan starts at j because face j is Bookmarked in this case. All
                            // members of the group share the single normal that is appended when
                            // the first Bookmarked entry is met.
                            for (int k = j; k < count; k++)
                            {
                                TriangleReference csr = vertNormByFace[i][k];
                                if (csr.Status == normalSavedStatusType.Bookmarked)
                                {
                                    // The group normal is appended lazily, exactly once, so
                                    // newNormalIndex points at it for every Bookmarked face of
                                    // this vertex.
                                    if (newNormalIndex == -1)
                                    {
                                        normalsList.Add(VertexNormal);
                                        newNormalIndex = normalsList.Count - 1;
                                    }

                                    // The corner whose V matches vertex i gets the index. The
                                    // checks run in the order V1, V2, then N3, so a triangle that
                                    // repeats a vertex has only its first matching corner
                                    // rewritten.
                                    switch (_meshNature)
                                    {
                                        case natureType.Smooth:
                                        case natureType.ColorSmooth:
                                        case natureType.MulticolorSmooth:
                                        case natureType.RichSmooth:
                                            if (((SmoothTriangle)_triangles[csr.TriangleIndex]).V1 == i)
                                                ((SmoothTriangle)_triangles[csr.TriangleIndex]).N1 = newNormalIndex;
                                            else if (((SmoothTriangle)_triangles[csr.TriangleIndex]).V2 == i)
                                                ((SmoothTriangle)_triangles[csr.TriangleIndex]).N2 = newNormalIndex;
                                            else
                                                ((SmoothTriangle)_triangles[csr.TriangleIndex]).N3 = newNormalIndex;
                                            break;
                                    }

                                    vertNormByFace[i][k] = new TriangleReference(csr.TriangleIndex, normalSavedStatusType.Saved);
                                }
                            }
                        }
                        else
                        {                            
                            // This branch casts to SmoothTriangle whatever the nature, so the
                            // triangles are expected to be SmoothTriangle instances. UpdateNormals
                            // only reaches this method for smooth natures.
                            TriangleReference csr = vertNormByFace[i][j];
                            normalsList.Add(faceNormals[csr.TriangleIndex]);
                            int insertedIndex = normalsList.Count - 1;

                            if (((IndexTriangle)_triangles[csr.TriangleIndex]).V1 == i)
                                ((SmoothTriangle)_triangles[csr.TriangleIndex]).N1 = insertedIndex;
                            else if (((IndexTriangle)_triangles[csr.TriangleIndex]).V2 == i)
                                ((SmoothTriangle)_triangles[csr.TriangleIndex]).N2 = insertedIndex;
                            else
                                ((SmoothTriangle)_triangles[csr.TriangleIndex]).N3 = insertedIndex;

                            vertNormByFace[i][j] = new TriangleReference(csr.TriangleIndex, normalSavedStatusType.Saved);
                        }
                    }
                }
            }

            // Normals are appended vertex by vertex, so their order follows vertex order. A vertex
            // that no triangle uses contributes nothing.
            _normals = normalsList.ToArray();
        }

        /// <summary>
        /// It averages the normals of each triangle. 
        /// </summary>
        /// <remarks>This function is the same of UpdateNormals if the type of the mesh is Smooth, but you can apply it to every mesh.</remarks>
        private static Vector3D[] ComputeAveragedNormals(Point3D[] vertices, IndexTriangle[] triangles, bool referenceCorrection)
        {
            // Unlike AverageNormalsByAngle, this method sums every face at a vertex with no angle
            // test, so each used vertex gets exactly one normal.
            List<TriangleReference>[] vertNormByFace = new List<TriangleReference>[vertices.Length];
            for (int i = 0; i < vertNormByFace.Length; i++)
            {
                vertNormByFace[i] = new List<TriangleReference>();
            }

            Vector3D[] faceNormals = ComputeFaceNormals(vertices, triangles);

            IndexTriangle face;

            // fill the arrays		
            for (int i = 0; i < triangles.Length; i++)
            {
                face = triangles[i];

                vertNormByFace[face.V1].Add(new TriangleReference(i));
                vertNormByFace[face.V2].Add(new TriangleReference(i));
                vertNormByFace[face.V3].Add(new TriangleReference(i));
            }

            List<Vector3D> normalsList = new List<Vector3D>(triangles.Length * 3);

            // assign normals 
            for (int i = 0; i < vertNormByFace.Length; i++)
            {
                // Faces are counted per vertex, so a vertex that appears twice in one triangle
                // sums that face normal twice.
                int facesLinkedToSameVertex = vertNormByFace[i].Count;
                Vector3D avgNormal = new Vector3D();

                for (int j = 0; j < facesLinkedToSameVertex; j++)
                {
                    TriangleReference faceCrs = vertNormByFace[i][j];
                    Vector3D faceNormal = faceNormals[faceCrs.TriangleIndex];

                    avgNormal += faceNormal;
                }

                // The sum of unit face normals is normalized to give a unit vertex normal. The
                // bool returned by Normalize is ignored here.
                avgNormal.Normalize();
                int newNormalIndex = -1;
                for (int j = 0; j < facesLinkedToSameVertex; j++)
                {
                    TriangleReference faceCrs = vertNormByFace[i][j];

                    // The normal is appended only when the vertex has at least one face. An unused
                    // vertex adds no entry, so normal indices match vertex indices only while
                    // every vertex is referenced.
                    if (newNormalIndex == -1)
                    {
                        normalsList.Add(avgNormal);
                        newNormalIndex = normalsList.Count - 1;
                    }

                    // reference correction
                    if (referenceCorrection)
                    {
                        // With referenceCorrection true, each triangle is cast to SmoothTriangle
                        // and the corner for vertex i is pointed at the new normal. With false,
                        // the triangles are untouched, so any IndexTriangle array can be passed,
                        // as ConvertToFastMesh does.
                        if (triangles[faceCrs.TriangleIndex].V1 == i)
                            ((SmoothTriangle)triangles[faceCrs.TriangleIndex]).N1 = newNormalIndex;
                        else if (triangles[faceCrs.TriangleIndex].V2 == i)
                            ((SmoothTriangle)triangles[faceCrs.TriangleIndex]).N2 = newNormalIndex;
                        else
                            ((SmoothTriangle)triangles[faceCrs.TriangleIndex]).N3 = newNormalIndex;
                    }
                }
            }

            // The result holds one unit normal for each vertex that a triangle references, listed
            // in vertex order.
            return normalsList.ToArray();
        }

        /// <summary>
        /// Returns one unit normal per triangle, in triangle order, taken from the
        /// counter-clockwise winding of V1, V2 and V3. The neighbour-based edge code and both
        /// averaging methods depend on this shared order.
        /// </summary>
        internal static Vector3D[] ComputeFaceNormals(Point3D[] vertices, IndexTriangle[] triangles)
        {
            int toCheck = triangles.Length; // use the entire array
            Vector3D[] normals = new Vector3D[toCheck];            

            double[] edge0;
            double[] edge1;
            IndexTriangle face;

            for (int i = 0; i < toCheck; ++i)
            {
                face = triangles[i];
                // the normal for each face is computed as the cross product between two edges
                Point3D l_V1 = vertices[face.V1];
                Point3D l_V2 = vertices[face.V2];
                Point3D l_V3 = vertices[face.V3];

                // The cross product (V1−V3)×(V2−V1) equals (V2−V1)×(V3−V1). For V1=(0,0,0),
                // V2=(1,0,0) and V3=(0,1,0), the edges are (0,−1,0) and (1,0,0), and the cross
                // product is (0,0,1).
                edge0 = new double[] { l_V1.X - l_V3.X, l_V1.Y - l_V3.Y, l_V1.Z - l_V3.Z };
                edge1 = new double[] { l_V2.X - l_V1.X, l_V2.Y - l_V1.Y, l_V2.Z - l_V1.Z };

                normals[i] = new Vector3D(edge0[1] * edge1[2] - edge0[2] * edge1[1],
                                          edge0[2] * edge1[0] - edge0[0] * edge1[2],
                                          edge0[0] * edge1[1] - edge0[1] * edge1[0]);

                // When Normalize returns false, as it does for a zero-area triangle whose cross
                // product is zero, the entry falls back to AxisX so that later dot products still
                // read a unit vector.
                if (!normals[i].Normalize())
                {
                    normals[i] = Vector3D.AxisX;
                }
            }

            return normals;
        }


        /// <summary>
        /// Computes edges of feature or sharp edges.
        /// </summary>
        /// <remarks> 
        /// If <b>LightWeight</b> is set, <b>ComputeEdges</b> function has no effect, so lines won't be generated.        
        /// Use this member only after effective transformations have been done.
        /// </remarks> 
        public virtual void ComputeEdges()
        {
            // Edges are rebuilt from the current vertices and triangles, so this must be called
            // after those arrays reach their final state.
            ComputeEdgesInternal();
            if (RegenMode == regenType.None) RegenMode = regenType.CompileOnly;
        }

        /// <summary>
        /// In LightWeight mode this returns without touching _edges. Edge styles other than Free
        /// and Sharp also leave _edges unchanged.
        /// </summary>
        void ComputeEdgesInternal()
        {
            if (LightWeight)
                return;

            switch (_edgeStyle)
            {
                case edgeStyleType.Free:
                    // false asks for boundary edges in the order stored in the neighbour table,
                    // with no winding correction.
                    _edges = ComputeFreeEdges(_triangles, false);
                    break;
                case edgeStyleType.Sharp:
                    _edges = GetSharpEdges(_smoothingAngle, _triangles, _vertices);
                    break;
            }
        }

        private IndexLine[] ComputeFreeEdges(IList<IndexTriangle> triangles, bool FreeOnly)
        {
            // The neighbour table is built only when it is missing. After that, an existing table
            // is reused as it is.
            if (neighbours == null)
                FindNeighbourhoods(true);

            return FreeEdgesClass(triangles, FreeOnly);
        }

        /// <summary>
        /// Quickly flips the mesh to have the top part facing up.
        /// The triangle holding the highest vertex is checked and, if its normal points downward, the mesh is flipped.
        /// </summary>
        public void FlipOutward()
        {
            // The scan covers every triangle, starting from triangle 0. An empty triangle array
            // throws at the _triangles[curIndex] read.
            double maxZ = double.MinValue, curMaxZ;
            int curIndex = 0;

            // Each triangle's three corners are tested with strict greater-than, so when several
            // corners tie for the top Z, the first triangle reached keeps the mark.
            for (int i = 0; i < _triangles.Length; i++)
            {
                IndexTriangle curTri = _triangles[i];

                curMaxZ = _vertices[curTri.V1].Z;
                if (curMaxZ > maxZ)
                {
                    maxZ = curMaxZ;
                    curIndex = i;
                }

                curMaxZ = _vertices[curTri.V2].Z;
                if (curMaxZ > maxZ)
                {
                    maxZ = curMaxZ;
                    curIndex = i;
                }

                curMaxZ = _vertices[curTri.V3].Z;
                if (curMaxZ > maxZ)
                {
                    maxZ = curMaxZ;
                    curIndex = i;
                }
            }

            IndexTriangle tri = _triangles[curIndex];

            // The Vector3D built from the three corners is compared with +Z. An angle above π/2
            // means that triangle points downward, and the whole mesh is then flipped through
            // FlipNormal.
            Vector3D triNormal = new Vector3D(_vertices[tri.V1], _vertices[tri.V2], _vertices[tri.V3]);
            Vector3D axisZ = Vector3D.AxisZ;

            double vectAngle = Vector3D.AngleBetween(triNormal, axisZ);
            if (vectAngle > Math.PI * 0.5)
                FlipNormal();
        }

        /// <summary>
        /// Each neighbour row is read as two vertex indices (columns 0 and 1), a triangle (column
        /// 2) and a second triangle (column 3). A column 3 of −1 means only one triangle uses the
        /// edge, so it is a free boundary edge.
        /// </summary>
        private IndexLine[] FreeEdgesClass(IList<IndexTriangle> triangles, bool FreeOnly)
        {
            List<IndexLine> outputMesh = new List<IndexLine>();

            // In oriented mode, each boundary line is emitted in the winding direction of its
            // triangle. For an edge stored as (a,b) in a triangle that runs b→a, IsTriangleOrdered
            // returns true and the line becomes (b,a).
            if (FreeOnly)
            {
                for (int i = 0; i < neighbours.GetLength(0); i++)
                {
                    if (neighbours[i, 3] == -1)
                        if (IsTriangleOrdered(triangles[neighbours[i, 2]], neighbours[i, 0], neighbours[i, 1]))
                            outputMesh.Add(new IndexLine(neighbours[i, 1], neighbours[i, 0]));
                        else
                            outputMesh.Add(new IndexLine(neighbours[i, 0], neighbours[i, 1]));
                }
            }
            else
            {
                // Without orientation, boundary edges keep the vertex order stored in the
                // neighbour table.
                for (int i = 0; i < neighbours.GetLength(0); i++)
                {
                    if (neighbours[i, 3] == -1)
                        outputMesh.Add(new IndexLine(neighbours[i, 0], neighbours[i, 1]));
                }
            }

            return outputMesh.ToArray();
        }

        /// <summary>
        /// Returns false when v1→v2 is one of the triangle's three consecutive corner pairs (V1→V2,
        /// V2→V3, V3→V1). It returns true when the pair is reversed or not found.
        /// </summary>
        private static bool IsTriangleOrdered(IndexTriangle face, int v1, int v2)
        {
            if (v1 == face.V1 && v2 == face.V2)
                return false;

            if (v1 == face.V2 && v2 == face.V3)
                return false;

            if (v1 == face.V3 && v2 == face.V1)
                return false;

            return true;
        }

        /// <summary>
        /// Sharp edges share the lazily built neighbour table with the free-edge code.
        /// </summary>
        internal IndexLine[] GetSharpEdges(double tolerance, IndexTriangle[] faces, Point3D[] p0_vertices)
        {
            if (neighbours is null)
                FindNeighbourhoods(true);

            return ComputeSharpEdgesClass(tolerance, faces, p0_vertices);
        }

        /// <summary>
        /// Every boundary edge is kept, and an interior edge is kept when its two faces meet at the
        /// tolerance angle or more. The test is the complement of the smoothing test in
        /// AverageNormalsByAngle, so sharp edges fall between smoothing groups.
        /// </summary>
        private IndexLine[] ComputeSharpEdgesClass(double tolerance, IndexTriangle[] faces, Point3D[] p0_vertices)
        {
            List<IndexLine> outputMesh = new List<IndexLine>(neighbours.GetLength(0));
            // The tolerance is an angle in radians, as Math.Cos takes. For example, 30° gives a
            // cosine of about 0.866.
            double cosTol = Math.Cos(tolerance);

            Vector3D[] normals = ComputeFaceNormals(p0_vertices, faces);

            for (int i = 0; i < neighbours.GetLength(0); i++)
            {
                if (neighbours[i, 3] == -1)
                    outputMesh.Add(new IndexLine(neighbours[i, 0], neighbours[i, 1]));
                else
                {
                    // With a 30° tolerance, faces at right angles have a dot product of 0, which
                    // is at most 0.866, so the edge is sharp. Coplanar faces have a dot product of
                    // 1 and are skipped.
                    if (normals[neighbours[i, 2]] * normals[neighbours[i, 3]] <= cosTol)
                        outputMesh.Add(new IndexLine(neighbours[i, 0], neighbours[i, 1]));
                }
            }

            return outputMesh.ToArray();
        }

        /// <summary>
        /// Flips meshNormal, swaps vertices to maintain triangle orientation.
        /// </summary>
        public void FlipNormal()
        {
            // triangles must be refilled in order to apply a proper change					
            UtilityEx.FlipNormal(_triangles);

            // The normals are negated after the triangle winding is flipped, so face orientation
            // and stored normals stay in agreement. A mesh with no normals only has its triangles
            // flipped.
            if (_normals != null)
            {
                for (int i = 0; i < _normals.Length; i++)
                {
                    _normals[i].Negate();
                }
            }
        }

        /// <summary>
        /// Rebuilds the mesh arrays from shared lists, keeping only the items referenced by the triangles.
        /// </summary>
        /// <param name="point3Ds">Vertices to append</param>
        /// <param name="pointFs">texture or lightmap coordinates</param>
        /// <param name="vector3Ds">vertex normals</param>
        /// <param name="vLength">number of vertices to append</param>
        /// <param name="nLength">number of normals to append</param>
        /// <param name="tLength">number of tcoords to append</param>
        internal void ImportIndexedData(
            List<Point3D> point3Ds,
            List<PointF> pointFs,
            List<Vector3D> vector3Ds,
            int vLength,
            int nLength,
            int tLength)
        {
            // oldIndex is the next free slot in the compacted target array, and it starts again at
            // 0 for each kind of data.
            int oldIndex = 0;

            // indexToAdd maps an index in the shared list to its new index, with −1 meaning the
            // item has not been copied yet.
            int[] indexToAdd = BeginIndexVector(point3Ds.Count);

            // vLength must be at least the number of distinct vertices the triangles use, or
            // AssignIndex writes past the end. Extra slots stay null.
            _vertices = new Point3D[vLength];
            // Worked case: triangle A is (7,3,5) and triangle B is (3,5,9). A becomes (0,1,2), B
            // becomes (1,2,3), and _vertices holds clones of shared points 7, 3, 5 and 9 in that
            // order.
            for (int i = 0; i < _triangles.Length; i++)
            {
                // The triangles are objects, as the casts to SmoothTriangle and to an interface
                // show, so assigning V1 through V3 rewrites the stored triangle.
                IndexTriangle face = _triangles[i];
                face.V1 = AssignIndex<Point3D>(face.V1, point3Ds, _vertices, indexToAdd, ref oldIndex);
                face.V2 = AssignIndex<Point3D>(face.V2, point3Ds, _vertices, indexToAdd, ref oldIndex);
                face.V3 = AssignIndex<Point3D>(face.V3, point3Ds, _vertices, indexToAdd, ref oldIndex);
            }

            // A non-null normal list requires every triangle to be a SmoothTriangle, because of
            // the cast below.
            if (vector3Ds != null)
            {
                indexToAdd = BeginIndexVector(vector3Ds.Count);

                oldIndex = 0;

                _normals = new Vector3D[nLength];
                for (int i = 0; i < _triangles.Length; i++)
                {
                    SmoothTriangle face = (SmoothTriangle)_triangles[i];

                    // Only N1 is tested. A triangle whose N1 is negative keeps all three normal
                    // indices as they were.
                    if (face.N1 > -1)
                    {
                        face.N1 = AssignIndex<Vector3D>(face.N1, vector3Ds, _normals, indexToAdd, ref oldIndex);
                        face.N2 = AssignIndex<Vector3D>(face.N2, vector3Ds, _normals, indexToAdd, ref oldIndex);
                        face.N3 = AssignIndex<Vector3D>(face.N3, vector3Ds, _normals, indexToAdd, ref oldIndex);
                    }
                }
            }

            // Texture coordinates are remapped only for the rich natures, whose triangles are cast
            // to ITriangleSupportsTextureCoords. Other natures leave _texCoords untouched even
            // when coordinates are given.
            if (pointFs != null && pointFs.Count > 0)
            {
                switch (_meshNature)
                {
                    case natureType.RichPlain:
                    case natureType.RichSmooth:
                        {
                            indexToAdd = BeginIndexVector(pointFs.Count);

                            oldIndex = 0;

                            _texCoords = new PointF[tLength];
                            for (int i = 0; i < _triangles.Length; i++)
                            {
                                ITriangleSupportsTextureCoords face = (ITriangleSupportsTextureCoords)_triangles[i];

                                if (face.T1 > -1)
                                {
                                    face.T1 = AssignIndex(face.T1, pointFs, _texCoords, indexToAdd, ref oldIndex);
                                    face.T2 = AssignIndex(face.T2, pointFs, _texCoords, indexToAdd, ref oldIndex);
                                    face.T3 = AssignIndex(face.T3, pointFs, _texCoords, indexToAdd, ref oldIndex);
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Prepares an integer array to store indexes for AssignIndex.
        /// </summary>
        /// <param name="size">Range of the array.</param>
        /// <returns>Integer array</returns>
        int[] BeginIndexVector(int size)
        {
            // Every slot is set to −1, the not-yet-copied flag that both AssignIndex overloads
            // test.
            int[] array = new int[size];

            for (int i = 0; i < size; i++)
                array[i] = -1;

            return array;
        }

        /// <summary>
        /// Assignes indexes to vertex array.
        /// </summary>
        /// <param name="faceToCheck">index triangle</param>
        /// <param name="subject">vertex list where it takes values</param>
        /// <param name="target">vertex list where assignes values</param>
        /// <param name="indexFlag">list containing vertex indexes.</param>
        /// <param name="oldIndex">-</param>
        /// <returns>assigned vertex</returns>
        int AssignIndex<T>(int faceToCheck, List<T> subject, T[] target, int[] indexFlag, ref int oldIndex) where T : ICloneable
        {
            // The first time a source index is seen, its item is copied into the next free slot
            // and the mapping is stored. Later references to the same index reuse that slot.
            int newIndex = indexFlag[faceToCheck];

            if (newIndex == -1)
            {
                // Cloning gives the mesh its own copy of each point or vector, instead of an
                // element that is shared with the source list.
                target[oldIndex] = (T)subject[faceToCheck].Clone();
                indexFlag[faceToCheck] = newIndex = oldIndex++;
            }

            return newIndex;
        }

        /// <summary>
        /// Assignes indexes to vertex array.
        /// </summary>
        /// <param name="faceToCheck">index triangle</param>
        /// <param name="subject">vertex list where it takes values</param>
        /// <param name="target">vertex list where assignes values</param>
        /// <param name="indexFlag">list containing vertex indexes.</param>
        /// <param name="oldIndex">-</param>
        /// <returns>assigned vertex</returns>
        int AssignIndex(int faceToCheck, List<PointF> subject, PointF[] target, int[] indexFlag, ref int oldIndex)
        {
            // This overload exists because PointF, a value type from System.Drawing, does not
            // implement ICloneable. Copying the struct by assignment already gives an independent
            // value.
            int newIndex = indexFlag[faceToCheck];

            if (newIndex == -1)
            {
                target[oldIndex] = subject[faceToCheck];
                indexFlag[faceToCheck] = newIndex = oldIndex++;
            }

            return newIndex;
        }

        /// <summary>
        /// Performs a geometric transformation on the entity. 
        /// </summary>
        /// <param name="transform">An affine transformation (rotation, translation, scaling).</param>
        public override void TransformBy(Transformation transform)
        {
            // The vertices are transformed before the winding fix and the normal update, and the
            // bounding-box update below reads the moved vertices.
            TransformAllVertices(transform, false, true);

            // When IsReversed is true, only the triangle winding is flipped here. The stored
            // normals are not negated, as FlipNormal would do; they go through TransformNormals
            // instead.
            if (transform.IsReversed())
            {
                UtilityEx.FlipNormal(_triangles);
            }

            // With normals present, they are transformed in place and a recompile is enough. The
            // cached bounding box and the OBB centres are refreshed or cleared because they
            // depended on the old position.
            if (_normals != null)
            {
                Utility.TransformNormals(transform, _normals);

                if (RegenMode == regenType.None) RegenMode = regenType.CompileOnly;
                UpdateBoundingBox(null);
                blockParentOBBCenter = null;

                blockLevelOBBCenter = null;
            }
            else
            {
                // Without normals, RegenAndCompile is set unconditionally, so a full rebuild is
                // forced whatever mode was pending.
                RegenMode = regenType.RegenAndCompile;
            }

            if (OrientedBounding != null)
            {
                // A uniform scale keeps the box's proportions, so the oriented box can be
                // transformed directly. Otherwise it is rebuilt from the geometry.
                if (transform.IsScaleFactorUniform())
                {
                    OrientedBounding.TransformBy(transform);
                }
                else
                {
                    UpdateOrientedBoundingBox(new TraversalParams(null, null), false);
                    OrientedBounding.isWorldLine = true; //world alligned
                }
            }
        }

        #region From Mesh to FastMesh

        /// <summary>
        /// Converts the mesh to a FastMesh.
        /// </summary>
        /// <param name="indexed">Whether to convert the mesh a FastMesh depending on indexed parameter as default.</param>
        public FastMesh ConvertToFastMesh(bool indexed = true)
        {
            // loop and fill vertex array
            bool hasColorInfo = _vertices[0] is PointRGB;
            // The colour decision above reads only vertex 0, so an empty vertex array throws
            // there, and colours are copied for all vertices only when that first vertex is a
            // PointRGB.
            byte[] colors = null;
            FastMesh result;

            if (!indexed)
            {
                // The non-indexed form needs existing normals, because it copies them instead of
                // computing them.
                if (_normals == null)
                    throw new EyeshotException(StringTable.GetString(-908620451));

                if (hasColorInfo)
                    colors = new byte[_triangles.Length * 9];

                // Each triangle expands to nine floats, XYZ for each of its three corners, so two
                // triangles give 18 floats and each shared vertex is repeated once per triangle.
                float[] verticesArray = new float[_triangles.Length * 9];

                int i = 0;
                foreach (IndexTriangle face in _triangles)
                {
                    Point3D l_vert = _vertices[face.V1];
                    verticesArray[i + 0] = (float)l_vert.X;
                    verticesArray[i + 1] = (float)l_vert.Y;
                    verticesArray[i + 2] = (float)l_vert.Z;

                    if (hasColorInfo)
                    {
                        PointRGB l_pt = (PointRGB)l_vert;
                        colors[i + 0] = l_pt.R;
                        colors[i + 1] = l_pt.G;
                        colors[i + 2] = l_pt.B;
                    }

                    l_vert = _vertices[face.V2];
                    verticesArray[i + 3] = (float)l_vert.X;
                    verticesArray[i + 4] = (float)l_vert.Y;
                    verticesArray[i + 5] = (float)l_vert.Z;

                    if (hasColorInfo)
                    {
                        PointRGB l_pt = (PointRGB)l_vert;
                        colors[i + 3] = l_pt.R;
                        colors[i + 4] = l_pt.G;
                        colors[i + 5] = l_pt.B;
                    }

                    l_vert = _vertices[face.V3];
                    verticesArray[i + 6] = (float)l_vert.X;
                    verticesArray[i + 7] = (float)l_vert.Y;
                    verticesArray[i + 8] = (float)l_vert.Z;

                    if (hasColorInfo)
                    {
                        PointRGB l_pt = (PointRGB)l_vert;
                        colors[i + 6] = l_pt.R;
                        colors[i + 7] = l_pt.G;
                        colors[i + 8] = l_pt.B;
                    }

                    i = i + 9; // 3 per face 
                }

                // compute normals
                i = 0;
                // For natures outside the two groups below, the normal array stays all zeros.
                float[] normalsArray = new float[_triangles.Length * 9];
                switch (_meshNature)
                {
                    case natureType.Plain:
                    case natureType.ColorPlain:
                    case natureType.MulticolorPlain:
                    case natureType.RichPlain:
                        // Plain natures must hold exactly one normal per triangle. Each normal is
                        // written three times, once per corner, which gives flat shading.
                        if (_triangles.Length != _normals.Length)
                            throw new EyeshotException(StringTable.GetString(-908620358));

                        for (int j = 0; j < _normals.Length; j++)
                        {
                            // compute normalsArray
                            Vector3D normal = _normals[j];
                            normalsArray[i + 0] = (float)normal.X;
                            normalsArray[i + 1] = (float)normal.Y;
                            normalsArray[i + 2] = (float)normal.Z;

                            normalsArray[i + 3] = (float)normal.X;
                            normalsArray[i + 4] = (float)normal.Y;
                            normalsArray[i + 5] = (float)normal.Z;

                            normalsArray[i + 6] = (float)normal.X;
                            normalsArray[i + 7] = (float)normal.Y;
                            normalsArray[i + 8] = (float)normal.Z;
                            i = i + 9;
                        }

                        break;
                    case natureType.Smooth:
                    case natureType.ColorSmooth:
                    case natureType.MulticolorSmooth:
                    case natureType.RichSmooth:
                        // Smooth natures read the corner normals through N1, N2 and N3, so those
                        // indices must be valid for _normals.
                        foreach (SmoothTriangle face in _triangles)
                        {
                            // The normal for a facet has 9 values (for the three vertices of the triangles)
                            Vector3D normal = _normals[face.N1];
                            normalsArray[i + 0] = (float)normal.X;
                            normalsArray[i + 1] = (float)normal.Y;
                            normalsArray[i + 2] = (float)normal.Z;

                            normal = _normals[face.N2];
                            normalsArray[i + 3] = (float)normal.X;
                            normalsArray[i + 4] = (float)normal.Y;
                            normalsArray[i + 5] = (float)normal.Z;

                            normal = _normals[face.N3];
                            normalsArray[i + 6] = (float)normal.X;
                            normalsArray[i + 7] = (float)normal.Y;
                            normalsArray[i + 8] = (float)normal.Z;
                            i = i + 9;
                        }

                        break;
                }

                // The null index array means the floats are consumed as consecutive triangles.
                // Attributes are then copied from this mesh.
                result = new FastMesh(verticesArray, null, normalsArray, colors);
                result.CopyAttributes(this);
            }
            else
            {
                if (hasColorInfo)
                    colors = new byte[_vertices.Length * 3];

                int ptCount = 0;
                // The indexed form keeps one entry per vertex, three floats each, and the
                // triangles below refer to these by index.
                float[] vertices = new float[_vertices.Length * 3];
                foreach (Point3D pt in _vertices)
                {
                    vertices[ptCount + 0] = (float)pt.X;
                    vertices[ptCount + 1] = (float)pt.Y;
                    vertices[ptCount + 2] = (float)pt.Z;

                    if (hasColorInfo)
                    {
                        PointRGB l_colorPt = (PointRGB)pt;
                        colors[ptCount + 0] = l_colorPt.R;
                        colors[ptCount + 1] = l_colorPt.G;
                        colors[ptCount + 2] = l_colorPt.B;
                    }

                    ptCount = ptCount + 3;
                }

                int triCount = 0;
                // Three indices are written per triangle, in V1, V2, V3 order, which keeps the
                // winding.
                int[] triangles = new int[_triangles.Length * 3];
                foreach (IndexTriangle face in _triangles)
                {
                    triangles[triCount + 0] = face.V1;
                    triangles[triCount + 1] = face.V2;
                    triangles[triCount + 2] = face.V3;
                    triCount = triCount + 3;
                }

                // Normals are always recomputed here by full averaging and the stored _normals are
                // ignored. false leaves the triangle objects unchanged, so any triangle type
                // works.
                Vector3D[] normals = ComputeAveragedNormals(_vertices, _triangles, false);
                int nCount = 0;
                float[] normalsArray = new float[normals.Length * 3];
                foreach (Vector3D vect in normals)
                {
                    normalsArray[nCount + 0] = (float)vect.X;
                    normalsArray[nCount + 1] = (float)vect.Y;
                    normalsArray[nCount + 2] = (float)vect.Z;
                    nCount = nCount + 3;
                }

                result = new FastMesh(vertices, triangles, normalsArray, colors);
            }

            // A cached bounding box is handed over, so the new mesh can skip recomputing it and
            // only needs a compile.
            if (boxMin != null && boxMax != null)
            {
                result.boxMin = boxMin;
                result.boxMax = boxMax;
                result.UpdateBoundingBoxSphere();
                result.RegenMode = regenType.CompileOnly;
            }

            return result;
        }

        #endregion

        #region Mesh Functions

        #region Weld
        /// <summary>
        /// Removes all the coincident vertices and updates the mesh including triangles and normals.
        /// </summary>
        public void Weld()
        {
            // The tolerance comes from the bounding box, so it scales with the model. Edges are
            // cleared because their vertex indices are no longer valid.
            WeldVertices(ref _vertices, ref _triangles);
            _edges = null;
            RegenMode = regenType.RegenAndCompile;
        }

        /// <summary>
        /// Removes all the coincident vertices and updates the mesh including triangles and normals.
        /// </summary>
        public void Weld(double maxGap)
        {
            int[] indexTable;

            // The index table is discarded, because this mesh has no edges to remap here. _edges
            // is nulled instead.
            MergeVertices(ref _vertices, ref _triangles, maxGap, out indexTable);
            _edges = null;
            RegenMode = regenType.RegenAndCompile;
        }

        internal static void WeldVertices(ref Point3D[] vertices, ref IndexTriangle[] triangles)
        {
            // A box diagonal of 1000 gives a tolerance of 1E-6. For a single point, the diagonal
            // is 0, which leaves only exact matches, and even those fail the strict less-than test
            // in RemoveDuplicatePoints.
            Utility.ComputeBoundingBox(vertices, out Point3D min, out Point3D max);
            Size3D bb = new Size3D(min, max);
            MergeVertices(ref vertices, ref triangles, bb.Diagonal * 1E-9, out int[] indexTable);
        }

        internal static void MergeVertices(ref Point3D[] vertices, ref IndexTriangle[] triangles, double tol, out int[] indexTable)
        {
            // sizeV starts as the full count and comes back as the number of unique vertices.
            int sizeV = vertices.Length;
            Point3D[] weldedVertexArray = RemoveDuplicatePoints(vertices, ref sizeV, tol, out indexTable);

            // now rebuild our mesh
            List<IndexTriangle> newTriangles = new List<IndexTriangle>(triangles.Length);
            // Each triangle object is rewired in place, so the old triangle array sees the new
            // indices too.
            for (int i = 0; i < triangles.Length; i++)
            {
                IndexTriangle face = triangles[i];
                face.V1 = indexTable[face.V1];
                face.V2 = indexTable[face.V2];
                face.V3 = indexTable[face.V3];

                // discard the newly generated degenerate traingles
                if (face.V1 != face.V2 && face.V2 != face.V3 && face.V1 != face.V3)
                    newTriangles.Add(face);
            }

            // The triangle array is replaced only after all remapping, so the caller's ref gets
            // the filtered list.
            triangles = newTriangles.ToArray();

            // Copying sizeV entries trims the working array, whose full length still matches the
            // original vertex count.
            vertices = new Point3D[sizeV];
            Array.Copy(weldedVertexArray, vertices, sizeV);
        }

        /// <summary>
        /// Unlike MergeVertices, this keeps the same triangle array and count. Triangles that
        /// collapse after remapping stay in place with repeated indices.
        /// </summary>
        internal static void MergeVerticesInPlace(ref Point3D[] vertices, IndexTriangle[] triangles, double tol)
        {
            int sizeV = vertices.Length;
            Point3D[] weldedVertexArray = RemoveDuplicatePoints(vertices, ref sizeV, tol, out int[] indexTable);

            // now rebuild our mesh            
            for (int i = 0; i < triangles.Length; i++)
            {
                IndexTriangle face = triangles[i];
                face.V1 = indexTable[face.V1];
                face.V2 = indexTable[face.V2];
                face.V3 = indexTable[face.V3];
            }

            vertices = new Point3D[sizeV];
            Array.Copy(weldedVertexArray, vertices, sizeV);
        }

        internal static void WeldVerticesAndEdges(ref Point3D[] vertices, ref IndexTriangle[] triangles, IndexLine[] sharpEdges, double tol)
        {
            // The same index table remaps the edges, so edge endpoints stay consistent with the
            // welded vertices.
            MergeVertices(ref vertices, ref triangles, tol, out int[] indexTable);

            if (sharpEdges != null)
            {
                // Each IndexLine is changed through the foreach variable, which compiles only for
                // a reference type, so the caller's edge objects are updated in place. Edges that
                // collapse to one point are kept.
                foreach (IndexLine line in sharpEdges)
                {
                    line.V1 = indexTable[line.V1];
                    line.V2 = indexTable[line.V2];
                }
            }
        }

        /// <summary>
        /// Only the first knownLength input points are examined. On return, knownLength holds the
        /// unique count, and mergedIndices maps each input index to its representative.
        /// </summary>
        internal static Point3D[] RemoveDuplicatePoints(Point3D[] vertices, ref int knownLength, double testTol, out int[] mergedIndices)
        {
            Point3D[] newVerticesArray = new Point3D[knownLength];
            // mergedIndices is sized to the whole input, so callers can index it with any original
            // vertex number.
            mergedIndices = new int[vertices.Length];

            for (int i = 0; i < knownLength; i++)
            {
                newVerticesArray[i] = (Point3D)vertices[i].Clone();
            }

            // we searched vertices and get rid of coincident a vertex, replacing all the a vertex
            // with the coincident b vertex (somewhat arbitrary choice)
            int lastSearchPoint = 0;
            // Each point is compared with every representative found so far, so the cost grows
            // quadratically with the point count.
            for (int i = 0; i < knownLength; i++)
            {
                int j;
                // The search stops at the first representative within tolerance, so a point joins
                // the earliest match even when a later one is closer.
                for (j = 0; j < lastSearchPoint; j++)
                {
                    // The test compares each axis strictly, so the tolerance region is an
                    // axis-aligned box. Worked case: with tol 1E-9, points (0,0,0), (5,0,0) and
                    // (0,0,1E-12) give mergedIndices {0,1,0} and a unique count of 2.
                    if (Math.Abs(vertices[i].X - newVerticesArray[j].X) < testTol && Math.Abs(vertices[i].Y - newVerticesArray[j].Y) < testTol && Math.Abs(vertices[i].Z - newVerticesArray[j].Z) < testTol)
                        break;
                }

                // No match means this point becomes a new representative in the next compact slot.
                // The first occurrence of any cluster is the one that is kept.
                if (j == lastSearchPoint)
                {
                    newVerticesArray[lastSearchPoint] = (Point3D)vertices[i].Clone();
                    j = lastSearchPoint;
                    lastSearchPoint++;
                }

                // The stored index is the representative's position in the compacted array, which
                // is the value that triangle and edge remapping use.
                mergedIndices[i] = j;
            }

            // The entries in the returned array after this count are leftovers from the initial
            // copy, and callers trim them using knownLength.
            knownLength = lastSearchPoint;

            return newVerticesArray;
        }
        #endregion

        #endregion
    }
}
