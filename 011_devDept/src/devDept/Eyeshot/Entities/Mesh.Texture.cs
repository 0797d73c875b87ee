using System;
using System.Collections.Generic;
using System.Drawing;

using devDept.Geometry;
using devDept.Graphics;


namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Represents two dimensional finite element meshes made of plain or smooth triangles and optionally filled with color.
    /// </summary>
    public partial class Mesh : Entity, IFace, ICloneable, IFaceSelectable, ISelectableSubItems
    {
        #region Methods

        /// <summary>
        /// Subdivide a mesh by a plane.
        /// The subdivision is not performed if the plane does not intersect the mesh. 
        /// In other words: the plane intersects AT LEAST one pair of consecutive mesh vertices.
        /// </summary>
        /// <param name="plane">Intersecting plane.</param>
        /// <returns>Returns 'Success' if the subdivision was performed successfully otherwise returns 'NotIntersecting'.</returns>
        public booleanFailureType SubdivideBy(Plane plane)
        {
            int Ii;
            short[] sign;

            int i;
            LinkedListNode<SharedEdge> node;

            // Collects each undirected edge once; current_num_edges starts as that count and grows
            // with every split so GetUniqueEdges gets the final total.
            int current_num_edges = Utility.GetEdgesWithoutDuplicates(TriangleIndices, _vertices.Length, out var Vij);
            // copy edges to a list
            var edges2 = new List<LinkedList<SharedEdge>>(Vij);

            int Vij_len = Vij.Length;

            // 1) creazione nuovi punti
            sign = new short[_vertices.Length];

            // BoxSize is only valid after a regen, so a mesh never regenerated is regenerated here
            // before its diagonal is used as the tolerance.
            if (BoxMin == null || BoxMax == null) Regen(0);

            // The box diagonal is the tolerance for treating a vertex as lying on the plane, so
            // the on-plane band scales with the mesh size.
            double delta = BoxSize.Diagonal;

            List<Point3D> newVertices = new List<Point3D>(_vertices);
            List<IndexTriangle> newTriangles = new List<IndexTriangle>(TriangleIndices);
            List<Vector3D> newNormals = new List<Vector3D>(cachedNormals);

            bool onPlane = false;

            // Records for every original vertex its side of the plane: -1, +1, or 0 when it lies
            // within tolerance of it.
            for (i = 0; i < _vertices.Length; i++)
            {
                // calculate the distance from the plane
                double d = plane.DistanceTo(_vertices[i]);

                // check the distance 
                if (Utility.AreEqual(d, 0, delta))
                {
                    sign[i] = 0;
                    onPlane = true;
                }
                else
                    // this vertex is in the semispace with positive or negative normal
                    sign[i] = (short)Math.Sign(d);
            }

            var retValue = booleanFailureType.NotIntersecting;

            // A vertex lying on the plane counts as an intersection even when no edge crosses it
            // and no triangle is added.
            if (onPlane) retValue = booleanFailureType.Success;


            // Only the original vertices are visited; vertices appended by SplitEdge are never
            // scanned again, and sign has no entry for them.
            for (Ii = 0; Ii < Vij_len; Ii++)
            {
                // if this vertex does not intersect the plane continue with next vertex
                if (sign[Ii] == 0) continue;

                // scan all connected vertices
                for (node = Vij[Ii].First; node != null; node = node.Next)
                {
                    // Edges whose far end has no sign entry stop the scan of that vertex's list,
                    // so an out-of-range V2 is not used as an index into sign.
                    if (node.Value.V2 >= sign.Length) break; // Workaround: Fix a bug

                    // check whether the vertices node.V2 in the node belong to the two different semispaces

                    // if sign(I) * sign(V2) == -1 than the edge I-V2 must be subdivided
                    if (sign[Ii] * sign[node.Value.V2] == -1) current_num_edges += SplitEdge(nature, plane, Ii, node.Value, edges2, newVertices, newTriangles, newNormals);
                }
            }

            // Any added triangle means the plane cut through the mesh, so the result is Success
            // even when no vertex lay on the plane.
            if (TriangleIndices.Length != newTriangles.Count) retValue = booleanFailureType.Success;

            // let's update the mesh variables //
            _vertices = newVertices.ToArray();
            TriangleIndices = newTriangles.ToArray();
            cachedNormals = newNormals.ToArray();

            // Rebuilds the adjacency from the edge lists as SplitEdge left them, using the edge
            // count that includes the split edges.
            AdjacencyCounts = Utility.GetUniqueEdges(edges2.ToArray(), current_num_edges);

            UpdateEdges();

            // Clearing helperSize makes the helper get recomputed for the new geometry.
            helperSize = null; // force helper recomputation

            // Only a recompile is requested, because the arrays have already been replaced here.
            RegenMode = regenType.CompileOnly;

            return retValue;
        }


        /// <summary>
        /// Perform subdivision of a triangle by a plane.
        /// The triangle must be intersected by the plane!
        /// This method is used by the 'SubdivideBy' method (Internal use only).
        /// </summary>
        /// <returns>The number of added subdivisions.</returns>
        private static int SplitEdge(natureType natur, Plane plane, int vi, SharedEdge edges, List<LinkedList<SharedEdge>> edges2, List<Point3D> vertArr, List<IndexTriangle> triArr, List<Vector3D> normArr)
        {
            // Precondition: vi and edges.V2 lie on opposite sides of the plane; if the segment
            // misses the plane, nothing is added and 0 is returned.
            Segment3D line = new Segment3D(vertArr[vi], vertArr[edges.V2]);

            int added_subdivisions_count = 0;

            if (line.IntersectWith(plane, out var newPoint) == false) return added_subdivisions_count;

            Point3D newVertex;
            // create a new vertex 
            newVertex = (Point3D)vertArr[0].Clone();
            newVertex.X = newPoint.X;
            newVertex.Y = newPoint.Y;
            newVertex.Z = newPoint.Z;

            // The new vertex index equals the old count, and edges2 gets its slot at the same
            // position, so vertex and edge-list indices stay aligned.
            int index_of_newV = vertArr.Count;
            // add the new vertex to the global vertices array
            vertArr.Add(newVertex);

            // add a linked list node connected to the new vertex
            edges2.Add(new LinkedList<SharedEdge>());

            int normIndex = 0;

            // Plain natures keep one normal per triangle, so -1 tells SplitTriangle to duplicate
            // the facet normal instead of sharing a vertex normal.
            if (natur == natureType.Plain || natur == natureType.ColorPlain || natur == natureType.MulticolorPlain || natur == natureType.RichPlain)
                normIndex = -1;
            else
            {
                int n1, n2;
                // The two normals used are the ones edges.Mum assigns to the two ends of the edge
                // being split.
                GetSmoothNeighbors(vi, edges.V2, (SmoothTriangle)triArr[edges.Mum], out n1, out n2);
                normIndex = normArr.Count;

                // The new vertex normal is interpolated between the normals of the two ends,
                // according to where the new point sits on the edge.
                normArr.Add(Utility.NormalInterpolation(vertArr[vi], normArr[n1], vertArr[edges.V2], normArr[n2], vertArr[index_of_newV]));
            }

            // create a new edge relative to the new vertex
            SharedEdge newEdge = new SharedEdge
            {
                V2 = index_of_newV,
                Mum = SplitTriangle(vi, edges.V2, index_of_newV, edges.Mum, edges2, triArr, normArr, normIndex)
            };
            added_subdivisions_count++;

            // Dad is -1 on a boundary edge with only one adjacent triangle; otherwise the second
            // triangle is split as well.
            if (edges.Dad != -1)
            {
                newEdge.Dad = SplitTriangle(vi, edges.V2, index_of_newV, edges.Dad, edges2, triArr, normArr, normIndex);
                added_subdivisions_count++;
            }

            // next time from the new vertex we'll go to vi
            edges2[edges.V2].AddLast(newEdge);

            // that means that we are not connected directly to vi and we must go to the new vertex
            edges.V2 = index_of_newV;
            // The count is one for each new triangle plus one for the extra half edge, and it is
            // added to current_num_edges by the caller.
            added_subdivisions_count++;

            return added_subdivisions_count;
        }

        /// <summary>
        /// Points the normal of whichever corner holds oldVertIndex at normIndex; any vertex other
        /// than V1 or V2 falls through to N3.
        /// </summary>
        private static void SetSmoothNeighbor(int oldVertIndex, int normIndex, SmoothTriangle triangle)
        {
            if (triangle.V1 == oldVertIndex)
            {
                triangle.N1 = normIndex;
                return;
            }

            if (triangle.V2 == oldVertIndex)
            {
                triangle.N2 = normIndex;
                return;
            }

            triangle.N3 = normIndex;
        }

        /// <summary>
        /// Outputs the normals stored at oldVertIndex (n1) and verIndex (n2); both must be corners
        /// of the triangle, since the last case falls back to N3 and N2 without checking.
        /// </summary>
        private static void GetSmoothNeighbors(int oldVertIndex, int verIndex, SmoothTriangle triangle, out int n1, out int n2)
        {
            if (triangle.V1 == oldVertIndex)
            {
                n1 = triangle.N1;

                if (triangle.V2 == verIndex)
                {
                    n2 = triangle.N2;
                    return;
                }

                n2 = triangle.N3;
                return;
            }

            if (triangle.V2 == oldVertIndex)
            {
                n1 = triangle.N2;

                if (triangle.V1 == verIndex)
                {
                    n2 = triangle.N1;
                    return;
                }

                n2 = triangle.N3;
                return;
            }

            n1 = triangle.N3;

            if (triangle.V1 == verIndex)
            {
                n2 = triangle.N1;
                return;
            }

            n2 = triangle.N2;
        }

        /// <summary>
        /// Update the shared edges properties.
        /// </summary>
        private static void ReplaceAdjacentTriangle(SharedEdge edge, int triangle, int new_mum)
        {
            // Any triangle that is not Mum is assumed to be Dad, so the edge must already border
            // the triangle being replaced.
            if (edge.Mum == triangle)
                edge.Mum = new_mum;
            else
                edge.Dad = new_mum;
        }

        /// <summary>
        /// Subdivide the current triangle in two.
        /// </summary>
        /// <remarks>This method is used by the 'SubdivideBy' method.</remarks>
        private static int SplitTriangle(int vi, int V2, int index_of_newV, int mum, List<LinkedList<SharedEdge>> vertices_by_edges, List<IndexTriangle> triangles, List<Vector3D> normals, int normIndex)
        {
            // The original triangle keeps its index and is narrowed to (vi, new, third), and the
            // clone becomes (new, V2, third) at index triangles.Count.
            IndexTriangle orig = triangles[mum];
            IndexTriangle triangle = (IndexTriangle)orig.Clone();

            int second_mum;

            // The third vertex is read before ReplaceVertexIndex changes orig, because after that
            // V2 is no longer one of its corners.
            int thirdV = orig.GetThirdVertex(vi, V2);

            orig.ReplaceVertexIndex(V2, index_of_newV);
            second_mum = triangles.Count;
            triangle.ReplaceVertexIndex(vi, index_of_newV);
            triangles.Add(triangle);

            // In plain mode a normal is appended for each new triangle, so normals stay one per
            // triangle, in the same order as triangles.
            if (normIndex == -1)
                normals.Add((Vector3D)normals[mum].Clone());
            else
            {
                // Both halves share the new vertex, so both get the interpolated normal at that
                // corner.
                SetSmoothNeighbor(index_of_newV, normIndex, (SmoothTriangle)orig);
                SetSmoothNeighbor(index_of_newV, normIndex, (SmoothTriangle)triangle);
            }

            // update the vertices_by_edges node connected to vi
            Utility.GetMinMax(V2, thirdV, out int min, out int max);
            // The V2-thirdV edge now borders the clone and not the original, so its adjacency is
            // moved to second_mum.
            ReplaceAdjacentTriangle(Utility.GetEdge(min, max, vertices_by_edges), mum, second_mum);


            // create a new node and update the vertices_by_edges node connected to thirdV
            SharedEdge node = new SharedEdge
            {
                V2 = index_of_newV,
                Mum = mum,
                Dad = second_mum
            };
            // The new inner edge third-to-new borders both halves, the original as Mum and the
            // clone as Dad.
            vertices_by_edges[thirdV].AddLast(node);

            return second_mum;
        }

        /// <summary>
        /// Returns true if all triangles of the mesh lay on the same plane.
        /// </summary>
        /// <param name="tolerance">Tolerance used to compare the triangle normals.</param>
        /// <param name="plane">Outputs the plane the mesh lays on.</param>
        /// <returns>True if all triangles of the mesh lay on the same plane, otherwise returns false.</returns>
        internal bool TryGetPlane(double tolerance, out Plane plane)
        {
            Vector3D n = null;
            plane = null;

            // Every triangle normal must be parallel within tolerance to the first one. An empty
            // mesh leaves n null, and Vertices[0] is read anyway.
            for (int i = 0; i < TriangleIndices.Length; i++)
            {
                Triangle t = new Triangle(Vertices[TriangleIndices[i].V1], Vertices[TriangleIndices[i].V2], Vertices[TriangleIndices[i].V3]);
                t.Regen(tolerance);
                t.Normal.Normalize();

                // AreParallel accepts opposite normals too, so back-facing triangles in the same
                // plane still count as coplanar.
                if (n == null) 
                    n = t.Normal;
                else if (!Vector3D.AreParallel(n, t.Normal, tolerance)) 
                    return false;
            }

            // Let' create a plane passing from the first vertex.
            plane = new Plane(Vertices[0], n);
            return true;
        }


        /// <summary>
        /// Generates texture coordinates for this mesh using the specified mapping method.
        /// </summary>
        /// <param name="mappingMode">Texture mapping method.</param>
        /// <param name="scaleX">Scaling factor for the X axis. Can be used to remove artifacts in the texture.</param>
        /// <param name="scaleY">Scaling factor of the Y axis. Can be used to remove artifacts in the texture.</param>
        /// <param name="boxMin">Minimum bounding box value of the mesh.</param>
        /// <param name="boxMax">Maximum bounding box value of the mesh.</param>
        public void ApplyTextureMapping(textureMappingType mappingMode, double scaleX, double scaleY, Point3D boxMin, Point3D boxMax)
        {
            // Maps with the identity transformation, so the coordinates come straight from the
            // untransformed vertices and normals.
            ApplyTextureMapping(mappingMode, scaleX, scaleY, boxMin, boxMax, new Identity());
        }


        /// <summary>
        /// Method to apply texture mapping by data.
        /// This method is similar to the other ApplyTextureMapping method by using texture mapping data.
        /// </summary>
        /// <param name="mapping">Object containing the necessary data for texture mapping</param>
        public void ApplyTextureMapping(TextureMappingData mapping)
        {
            // Without a transformation in the data, the identity is used.
            ApplyTextureMapping(mapping.MappingMode, mapping.ScaleX, mapping.ScaleY, mapping.Min, mapping.Max, mapping.Transformation ?? new Identity());
        }

        /// <summary>
        /// Generates texture coordinates for this mesh using the specified mapping method.
        /// </summary>
        /// <param name="mappingMode">Texture mapping method.</param>
        /// <param name="scaleX">Scaling factor for the X axis. Can be used to remove artifacts in the texture.</param>
        /// <param name="scaleY">Scaling factor of the Y axis. Can be used to remove artifacts in the texture.</param>
        /// <param name="boxMin">Minimum bounding box value of the mesh.</param>
        /// <param name="boxMax">Maximum bounding box value of the mesh.</param>
        /// <param name="transformation">A transformation can be provided to transform the image</param>
        public void ApplyTextureMapping(textureMappingType mappingMode, double scaleX, double scaleY, Point3D boxMin, Point3D boxMax, Transformation transformation)
        {
            // Plain and smooth natures become their Rich forms so every triangle can store texture
            // indices; Rich natures are left as they are.
            switch (nature)
            {
                case natureType.Plain:
                case natureType.ColorPlain:
                case natureType.MulticolorPlain:
                    {
                        int numTriangles = TriangleIndices.Length;

                        RichTriangle[] newTri = new RichTriangle[numTriangles];

                        for (int i = 0; i < numTriangles; i++)
                        {
                            IndexTriangle t = TriangleIndices[i];
                            // The smooth normal indices are not carried over here; the plain Rich
                            // path uses cachedNormals[i], one per triangle.
                            newTri[i] = new RichTriangle(t.V1, t.V2, t.V3);
                        }

                        TriangleIndices = newTri;

                        nature = natureType.RichPlain;
                        break;
                    }
                case natureType.Smooth:
                case natureType.ColorSmooth:
                case natureType.MulticolorSmooth:
                    {
                        int nTri = TriangleIndices.Length;

                        RichSmoothTriangle[] newTri = new RichSmoothTriangle[nTri];

                        for (int i = 0; i < nTri; i++)
                        {
                            SmoothTriangle t = (SmoothTriangle)TriangleIndices[i];
                            // The texture indices start at 0 and are filled in by the mapping
                            // routine chosen below.
                            newTri[i] = new RichSmoothTriangle(t.V1, t.V2, t.V3, t.N1, t.N2, t.N3, 0, 0, 0);
                        }

                        TriangleIndices = newTri;

                        nature = natureType.RichSmooth;
                        break;
                    }
            }

            if (cachedNormals == null) UpdateNormals();

            // Every triangle corner gets its own texture coordinate, so shared vertices can hold
            // different UVs; a mesh with n triangles stores 3n entries.
            textureCoords = new PointF[TriangleIndices.Length * 3];

            Size3D boxSize = new Size3D(boxMin, boxMax);

            // The largest box dimension is the divisor for positions, so a box 10 wide puts the
            // centre at 0.5 and the edges near 0 and 1 before scaling.
            float fTextureRepeating = (float)Math.Max(boxSize.X, Math.Max(boxSize.Y, boxSize.Z));

            // A scale above 1 shrinks the coordinates and a scale below 1 repeats the texture. A
            // scale of zero produces an infinite factor.
            float fScaleFactorX = 1.0f / (float)scaleX;
            float fScaleFactorY = 1.0f / (float)scaleY;

            // This is the box centre, the origin the mapping routines measure positions from.
            Point3D centre = boxMin + new Point3D(boxSize.X, boxSize.Y, boxSize.Z) / 2.0;

            switch (mappingMode)
            {
                case textureMappingType.Plate:                   // Plane-shaped texture mapping
                    MapPlateTexture(fTextureRepeating, fScaleFactorX, fScaleFactorY, centre, transformation);
                    break;
                case textureMappingType.Cubic:                   // Cube-shaped texture mapping
                    MapCubicTexture(fTextureRepeating, fScaleFactorX, fScaleFactorY, centre, transformation);
                    break;
                case textureMappingType.Cylindrical:                   // Cylindrical mapping
                    MapCylindricalTexture(fTextureRepeating, fScaleFactorX, fScaleFactorY, centre, transformation);
                    break;
                case textureMappingType.Spherical:                   // Spherical mapping
                    // Spherical mapping uses only the normal direction, so it takes neither the
                    // size nor the centre.
                    MapSphericalTexture(fScaleFactorX, fScaleFactorY, transformation);
                    break;
            }

            // Compile texture at next regen
            if (RegenMode == regenType.RegenAndCompile)
                RegenMode = regenType.CompileOnly;

        }

        /// <summary>
        /// Removes texture mapping.
        /// </summary>
        public void RemoveTextureMapping()
        {
            if (TextureCoords != null) // has texture
            {
                // The mapping is cleared before the coordinates are dropped, and the triangles are
                // then turned back from their Rich forms.
                SetTextureMapping(null);
                TextureCoords = null;

                int nTri = TriangleIndices.Length;

                if (MeshNature == natureType.RichPlain)
                {
                    IndexTriangle[] newTri = new IndexTriangle[nTri];

                    for (int i = 0; i < nTri; i++)
                    {
                        IndexTriangle t = TriangleIndices[i];
                        // Copying only the vertex indices drops the texture indices, so the
                        // triangles are plain again.
                        newTri[i] = new IndexTriangle(t.V1, t.V2, t.V3);
                    }

                    TriangleIndices = newTri;

                    nature = natureType.Plain;
                }
                else if (MeshNature == natureType.RichSmooth)
                {
                    SmoothTriangle[] newTri = new SmoothTriangle[nTri];

                    for (int i = 0; i < nTri; i++)
                    {
                        SmoothTriangle t = (SmoothTriangle)TriangleIndices[i];
                        newTri[i] = new SmoothTriangle(t.V1, t.V2, t.V3, t.N1, t.N2, t.N3);
                    }

                    TriangleIndices = newTri;

                    nature = natureType.Smooth;
                }

                // A full regen runs because the triangle type and nature have changed.
                Regen(0);
                RegenMode = regenType.CompileOnly;
            }
        }

        /// <summary>
        /// Generates texture coordinates for this mesh using the plate method.
        /// </summary>
        /// <param name="repeat">Texture repeating factor.</param>
        /// <param name="scaleX">Scaling factor of the X axis. Used to remove artifacts in the texture.</param>
        /// <param name="scaleY">Scaling factor of the Y axis. Used to remove artifacts in the texture.</param>
        /// <param name="center">Center point coordinate.</param>
        /// <param name="trsf">A transformation can be provided to transform the image</param>
        private void MapPlateTexture(float repeat, float scaleX, float scaleY, Point3D center, Transformation trsf)
        {
            int index = 0;
            // Smooth meshes take each corner's own normal; plain meshes use the one facet normal
            // cachedNormals[i] for all three corners.
            if (nature == natureType.RichSmooth)
            {
                for (int i = 0; i < TriangleIndices.Length; i++)
                {
                    RichSmoothTriangle tri = (RichSmoothTriangle)TriangleIndices[i];

                    Vector3D n1 = trsf * cachedNormals[tri.N1];
                    Vector3D n2 = trsf * cachedNormals[tri.N2];
                    Vector3D n3 = trsf * cachedNormals[tri.N3];

                    Point3D tv1 = trsf * _vertices[tri.V1];
                    Point3D tv2 = trsf * _vertices[tri.V2];
                    Point3D tv3 = trsf * _vertices[tri.V3];

                    ComputePlateUV(n1, tv1, repeat, scaleX, scaleY, center, out var newpt1);

                    int temp = index;

                    textureCoords[temp] = newpt1;

                    // T1, T2 and T3 are set to consecutive slots, so triangle i always uses
                    // textureCoords[3i..3i+2].
                    tri.T1 = index++;

                    ComputePlateUV(n2, tv2, repeat, scaleX, scaleY, center, out var newpt2);

                    temp = index;

                    textureCoords[temp] = newpt2;

                    tri.T2 = index++;

                    ComputePlateUV(n3, tv3, repeat, scaleX, scaleY, center, out var newpt3);

                    temp = index;

                    textureCoords[temp] = newpt3;

                    tri.T3 = index++;
                }
            }
            else
            {
                for (int i = 0; i < TriangleIndices.Length; i++)
                {
                    RichTriangle tri = (RichTriangle)TriangleIndices[i];

                    // The normal is transformed with the same matrix as the vertices, so the
                    // chosen projection follows the transformed orientation.
                    Vector3D n = trsf * cachedNormals[i];

                    Point3D tv1 = trsf * _vertices[tri.V1];
                    Point3D tv2 = trsf * _vertices[tri.V2];
                    Point3D tv3 = trsf * _vertices[tri.V3];

                    ComputePlateUV(n, tv1, repeat, scaleX, scaleY, center, out var newpt1);

                    int temp = index;

                    textureCoords[temp] = newpt1;

                    tri.T1 = index++;

                    ComputePlateUV(n, tv2, repeat, scaleX, scaleY, center, out var newpt2);

                    temp = index;

                    textureCoords[temp] = newpt2;

                    tri.T2 = index++;

                    ComputePlateUV(n, tv3, repeat, scaleX, scaleY, center, out var newpt3);

                    temp = index;

                    textureCoords[temp] = newpt3;

                    tri.T3 = index++;
                }
            }
        }

        /// <summary>
        /// Generates texture coordinates for this mesh using the cubic method.
        /// Internally, the texture coordinate of a point of the mesh is projected on the appropriate side of a cubic surface YZ, XZ, or XY.
        /// </summary>
        /// <param name="repeat">Texture repeating factor.</param>
        /// <param name="scaleX">Scaling factor of the X axis. Used to remove artifacts in the texture.</param>
        /// <param name="scaleY">Scaling factor of the Y axis. Used to remove artifacts in the texture.</param>
        /// <param name="center">Center point coordinate.</param>
        /// <param name="trsf">A transformation can be provided to transform the image</param>
        private void MapCubicTexture(float repeat, float scaleX, float scaleY, Point3D center, Transformation trsf)
        {
            int index = 0;
            if (nature == natureType.RichSmooth)
            {
                for (int i = 0; i < TriangleIndices.Length; i++)
                {
                    RichSmoothTriangle tri = (RichSmoothTriangle)TriangleIndices[i];

                    Vector3D n1 = trsf * cachedNormals[tri.N1];
                    Vector3D n2 = trsf * cachedNormals[tri.N2];
                    Vector3D n3 = trsf * cachedNormals[tri.N3];

                    Point3D tv1 = trsf * _vertices[tri.V1];
                    Point3D tv2 = trsf * _vertices[tri.V2];
                    Point3D tv3 = trsf * _vertices[tri.V3];


                    ComputeCubicUV(n1, tv1, repeat, scaleX, scaleY, center, out var newpt1);

                    int temp = index;

                    textureCoords[temp] = newpt1;

                    tri.T1 = index++;

                    ComputeCubicUV(n2, tv2, repeat, scaleX, scaleY, center, out var newpt2);

                    temp = index;

                    textureCoords[temp] = newpt2;

                    tri.T2 = index++;

                    ComputeCubicUV(n3, tv3, repeat, scaleX, scaleY, center, out var newpt3);

                    temp = index;

                    textureCoords[temp] = newpt3;

                    tri.T3 = index++;
                }
            }
            else
            {
                for (int i = 0; i < TriangleIndices.Length; i++)
                {
                    RichTriangle tri = (RichTriangle)TriangleIndices[i];

                    Vector3D n = trsf * cachedNormals[i];

                    Point3D tv1 = trsf * _vertices[tri.V1];
                    Point3D tv2 = trsf * _vertices[tri.V2];
                    Point3D tv3 = trsf * _vertices[tri.V3];

                    ComputeCubicUV(n, tv1, repeat, scaleX, scaleY, center, out var newpt1);

                    int temp = index;

                    textureCoords[temp] = newpt1;

                    tri.T1 = index++;

                    ComputeCubicUV(n, tv2, repeat, scaleX, scaleY, center, out var newpt2);

                    temp = index;

                    textureCoords[temp] = newpt2;

                    tri.T2 = index++;

                    ComputeCubicUV(n, tv3, repeat, scaleX, scaleY, center, out var newpt3);

                    temp = index;

                    textureCoords[temp] = newpt3;

                    tri.T3 = index++;
                }
            }
        }

        /// <summary>
        /// Generates texture coordinates for this mesh using the cylindrical method.
        /// </summary>
        /// <param name="repeat">Texture repeating factor.</param>
        /// <param name="scaleX">Scaling factor of the X axis. Used to remove artifacts in the texture.</param>
        /// <param name="scaleY">Scaling factor of the Y axis. Used to remove artifacts in the texture.</param>
        /// <param name="center">Center point coordinate.</param>
        /// <param name="trsf">A transformation can be provided to transform the image</param>
        private void MapCylindricalTexture(float repeat, float scaleX, float scaleY, Point3D center, Transformation trsf)
        {
            int temp;
            int index = 0;

            // Starts from the second cached normal as the reference direction, or the first when
            // only one exists.
            Vector3D n = trsf * cachedNormals[cachedNormals.Length > 1 ? 1 : 0];
            {
                if (nature == natureType.RichSmooth)
                {
                    for (int i = 0; i < TriangleIndices.Length; i++)
                    {
                        RichSmoothTriangle tri = (RichSmoothTriangle)TriangleIndices[i];

                        Vector3D n1 = trsf * cachedNormals[tri.N1];
                        Vector3D n2 = trsf * cachedNormals[tri.N2];
                        Vector3D n3 = trsf * cachedNormals[tri.N3];

                        // The sum of the three corner normals is passed as the triangle's overall
                        // direction, which is used in the seam test of the UV calculation.
                        n = n1 + n2 + n3;

                        Point3D tv1 = trsf * _vertices[tri.V1];
                        Point3D tv2 = trsf * _vertices[tri.V2];
                        Point3D tv3 = trsf * _vertices[tri.V3];

                        ComputeCylindricalUV(n1, tv1, n, repeat, scaleX, scaleY, center, out var newpt1);

                        temp = index;

                        textureCoords[temp] = newpt1;

                        tri.T1 = index++;

                        ComputeCylindricalUV(n2, tv2, n, repeat, scaleX, scaleY, center, out var newpt2);

                        temp = index;

                        textureCoords[temp] = newpt2;

                        tri.T2 = index++;

                        ComputeCylindricalUV(n3, tv3, n, repeat, scaleX, scaleY, center, out var newpt3);

                        temp = index;

                        textureCoords[temp] = newpt3;

                        tri.T3 = index++;
                    }
                }
                else
                {
                    for (int i = 0; i < TriangleIndices.Length; i++)
                    {
                        RichTriangle tri = (RichTriangle)TriangleIndices[i];

                        Vector3D normal = trsf * cachedNormals[i];

                        Point3D tv1 = trsf * _vertices[tri.V1];
                        Point3D tv2 = trsf * _vertices[tri.V2];
                        Point3D tv3 = trsf * _vertices[tri.V3];

                        // On plain meshes n keeps the value of cachedNormals[1] for every triangle
                        // and is never recomputed.
                        ComputeCylindricalUV(normal, tv1, n, repeat, scaleX, scaleY, center, out var newpt1);

                        temp = index;

                        textureCoords[temp] = newpt1;

                        tri.T1 = index++;

                        ComputeCylindricalUV(normal, tv2, n, repeat, scaleX, scaleY, center, out var newpt2);

                        temp = index;

                        textureCoords[temp] = newpt2;

                        tri.T2 = index++;

                        ComputeCylindricalUV(normal, tv3, n, repeat, scaleX, scaleY, center, out var newpt3);

                        temp = index;

                        textureCoords[temp] = newpt3;

                        tri.T3 = index++;

                    }
                }
            }
        }

        /// <summary>
        /// Generates texture coordinates for this mesh using the spherical method.
        /// </summary>
        /// <param name="scaleX">Scaling factor of the X axis. Used to remove artifacts in the texture.</param>
        /// <param name="scaleY">Scaling factor of the Y axis. Used to remove artifacts in the texture.</param>
        /// <param name="trsf">A transformation can be provided to transform the image</param>
        private void MapSphericalTexture(float scaleX, float scaleY, Transformation trsf)
        {
            int index = 0;

            if (nature == natureType.RichSmooth)
            {
                for (int i = 0; i < TriangleIndices.Length; i++)
                {
                    RichSmoothTriangle tri = (RichSmoothTriangle)TriangleIndices[i];

                    Vector3D n1 = trsf * cachedNormals[tri.N1];
                    Vector3D n2 = trsf * cachedNormals[tri.N2];
                    Vector3D n3 = trsf * cachedNormals[tri.N3];

                    // The summed normal is only used to decide the seam case in
                    // ComputeSphericalUV.
                    Vector3D n = n1 + n2 + n3;

                    ComputeSphericalUV(index, n1, n, scaleX, scaleY, out var temp);

                    int tempInt = index;

                    textureCoords[tempInt] = temp;

                    tri.T1 = index++;

                    ComputeSphericalUV(index, n2, n, scaleX, scaleY, out temp);

                    tempInt = index;

                    textureCoords[tempInt] = temp;

                    tri.T2 = index++;

                    ComputeSphericalUV(index, n3, n, scaleX, scaleY, out temp);

                    tempInt = index;

                    textureCoords[tempInt] = temp;

                    tri.T3 = index++;

                }
            }
            else
            {
                for (int i = 0; i < TriangleIndices.Length; i++)
                {
                    RichTriangle tri = (RichTriangle)TriangleIndices[i];

                    // For plain meshes the facet normal serves as both the corner normal and the
                    // overall direction, so all three corners get the same UV.
                    Vector3D n = trsf * cachedNormals[i];

                    ComputeSphericalUV(index, n, n, scaleX, scaleY, out var temp);

                    int tempInt = index;

                    textureCoords[tempInt] = temp;

                    tri.T1 = index++;

                    ComputeSphericalUV(index, n, n, scaleX, scaleY, out temp);

                    tempInt = index;

                    textureCoords[tempInt] = temp;

                    tri.T2 = index++;

                    ComputeSphericalUV(index, n, n, scaleX, scaleY, out temp);

                    tempInt = index;

                    textureCoords[tempInt] = temp;

                    tri.T3 = index++;
                }
            }

        }

        private static void ComputePlateUV(Vector3D norm, Point3D cd, float a, float b, float c, Point3D m, out PointF p)
        {
            // AngleFromXY is shifted by pi/2, so atan2 lies between 0 and pi, and faces pointing
            // mostly up or down fall outside pi/4..3pi/4.
            double atan2 = 1.5707963267948966 + norm.AngleFromXY;

            float x = (float)(cd.X - m.X) / a;
            float y = (float)(cd.Y - m.Y) / a;

            // Faces within 45 degrees of the Z axis get XY projected coordinates; steeper faces
            // all collapse to (0, 0), which becomes (0.5, 0.5) after the offset.
            if (atan2 >= 2.3561944901923449)
                p = new PointF(x, y);
            else if (atan2 <= 0.7853981633974483)
                p = new PointF(x, y);
            else
                p = new PointF(0, 0);

            // The scale is applied around the centre before the half offset, so the centre of the
            // box always lands at (0.5, 0.5).
            p.X *= b;
            p.Y *= c;

            p.X += 0.5f;
            p.Y += 0.5f;
        }

        private static void ComputeCubicUV(Vector3D norm, Point3D cd, float a, float b, float c, Point3D m, out PointF p)
        {
            // The XY direction of the normal picks the side of the cube; it is moved to 0..2pi so
            // the four 90-degree sectors can be compared.
            double angleToPiHalf = norm.AngleInXY;

            double atan2 = 1.5707963267948966 + norm.AngleFromXY;

            float x = (float)(cd.X - m.X) / a;
            float y = (float)(cd.Y - m.Y) / a;
            float z = (float)(cd.Z - m.Z) / a;

            if (angleToPiHalf < 0) angleToPiHalf += Utility.TwoPI;

            // The first four branches handle side-facing normals, split into four quadrants of 90
            // degrees each centred on +X, +Y, -X and -Y, and project onto YZ or XZ.
            if ((angleToPiHalf >= 5.4977871437821376 || angleToPiHalf < 0.7853981633974483) && atan2 > 0.7853981633974483 && atan2 < 2.3561944901923449)
                p = new PointF(y, z);
            else if (angleToPiHalf >= 0.7853981633974483 && angleToPiHalf < 2.3561944901923449 && atan2 > 0.7853981633974483 && atan2 < 2.3561944901923449)
                p = new PointF(1 - x, z);
            else if (angleToPiHalf >= 2.3561944901923449 && angleToPiHalf < 3.9269908169872414 && atan2 > 0.7853981633974483 && atan2 < 2.3561944901923449)
                p = new PointF(1 - y, z);
            else if (angleToPiHalf >= 3.9269908169872414 && angleToPiHalf < 5.4977871437821376 && atan2 > 0.7853981633974483 && atan2 < 2.3561944901923449)
                p = new PointF(x, z);
            else if (atan2 >= 2.3561944901923449)
                p = new PointF(x, y);
            else
                p = new PointF(x, 1 - y);

            p.X *= b;
            p.Y *= c;

            p.X += 0.5f;
            p.Y += 0.5f;
        }

        private static void ComputeCylindricalUV(Vector3D norm, Point3D cd, Vector3D tn, float a, float b, float c, Point3D m, out PointF p)
        {
            double atan2 = 1.5707963267948966 + norm.AngleFromXY;

            float x = (float)(cd.X - m.X) / a;
            float y = (float)(cd.Y - m.Y) / a;
            float z = (float)(cd.Z - m.Z) / a;

            // The top and bottom caps, more than 45 degrees from the side, use a planar XY
            // projection, and the bottom flips Y.
            if (atan2 > 2.3561944901923449)
                p = new PointF(x, y);
            else if (atan2 < 0.7853981633974483)
                p = new PointF(x, 1 - y);
            else
            {
                double angleToPiHalf = norm.AngleInXY;
                if (angleToPiHalf < 0) angleToPiHalf += Utility.TwoPI;

                // The side wall maps the angle around Z to U: an angle of pi gives 0 and, after
                // the offset, 0.5. Height Z gives V.
                p = new PointF((float)(angleToPiHalf / Utility.TwoPI - 0.5), 0);

                // A normal pointing along +X has angle 0, the seam; if the overall direction
                // points towards -Y, U is set to 0.5 so the corner lines up with neighbours on
                // that side of the seam rather than wrapping to the far edge.
                if (Math.Abs(angleToPiHalf) < 0.001 && Math.Abs(norm.Y) < 0.001 && tn.Y < 0) p.X = 0.5f;

                p.Y = z;
            }

            p.X *= b;
            p.Y *= c;

            p.X += 0.5f;
            p.Y += 0.5f;
        }

        private static void ComputeSphericalUV(int index, Vector3D norm, Vector3D tn, float b, float c, out PointF p)
        {
            double angleToPiHalf = norm.AngleInXY;
            if (angleToPiHalf < 0) angleToPiHalf += Utility.TwoPI;

            p = new PointF((float)(angleToPiHalf / Utility.TwoPI - 0.5), 0);

            if (Math.Abs(angleToPiHalf) < 0.001 && Math.Abs(norm.Y) < 0.001 && tn.Y < 0)
                p.X = 0.5f;

            // The elevation from pi/2 gives V from -0.5 to 0.5, so straight down maps to 0 and
            // straight up to 1 after the offset.
            p.Y = (float)((1.5707963267948966 + norm.AngleFromXY) / Math.PI - 0.5);

            p.X *= b;
            p.Y *= c;

            p.X += 0.5f;
            p.Y += 0.5f;
        }

        #region RenderContext

        /// <summary>
        /// Initializes the mesh graphics data for the current viewport.
        /// </summary>
        /// <param name="renderContext">The current viewport rendering context.</param>
        protected override void InitGraphicsData(RenderContextBase renderContext)
        {
            base.InitGraphicsData(renderContext);

            // The edge and highlight buffers are created once and reused by later compiles.
            if (drawEdgesData == null)
                drawEdgesData = renderContext.CreateEntityGraphicsData(this);

            if (drawSelectedData == null)
                drawSelectedData = renderContext.CreateEntityGraphicsData(this);
        }

        /// <summary>
        /// Compiles graphics data associated to the mesh and stores it into the GraphicsData property.
        /// </summary>
        /// <param name="data">Parameters associated to rendering.</param>
        public override void Compile(CompileParams data)
        {
            InitGraphicsData(data.RenderContext);

            data.RenderContext.Compile(drawData, DrawEntity, null);

            // The zero amplification factor picks the plain edge drawing path in CompileEdges.
            CompileEdges(0, 0, data);

            // Plain and Smooth natures are skipped here because DrawMeshData draws drawData for
            // them instead of drawSelectedData.
            if (MeshNature == natureType.ColorPlain || MeshNature == natureType.MulticolorPlain || MeshNature == natureType.RichPlain || MeshNature == natureType.ColorSmooth || MeshNature == natureType.MulticolorSmooth || MeshNature == natureType.RichSmooth)
                CompileSelected(data);

            if (Faces != null)
            {
                for (int i = 0; i < Faces.Count; i++)
                    CompileSelectedFace(data.RenderContext, Faces[i]);
            }

            // The compile finishes by setting RegenMode to NotNeeded, which replaces the
            // CompileOnly set by the texture and subdivision paths.
            RegenMode = regenType.NotNeeded;
        }

        /// <summary>
        /// Callback function for the GDI renderer and virtual RenderContext which renders mesh content.
        /// </summary>
        /// <param name="context">Current viewport rendering context.</param>
        /// <param name="myParams">Extra parameters</param>
        protected virtual void DrawEntity(RenderContextBase context, object myParams)
        {
            switch (MeshNature)
            {
                case natureType.Plain:
                    context.DrawPlainTriangles(Triangles, Vertices, Normals);
                    break;
                case natureType.Smooth:
                    context.DrawSmoothTriangles(Triangles, Vertices, Normals);
                    break;
                case natureType.ColorPlain:
                    context.DrawColorPlainTriangles(Triangles, Vertices, Normals);
                    break;
                case natureType.ColorSmooth:
                    context.DrawColorSmoothTriangles(Triangles, Vertices, Normals);
                    break;
                case natureType.MulticolorPlain:
                    // Per-vertex colours are drawn fully opaque, alpha 255.
                    context.DrawMulticolorPlainTriangles(Triangles, Vertices, Normals, alpha: 255);
                    break;
                case natureType.MulticolorSmooth:
                    context.DrawMulticolorSmoothTriangles(Triangles, Vertices, Normals, alpha: 255);
                    break;
                case natureType.RichPlain:
                    context.DrawRichPlainTriangles(Triangles, Vertices, Normals, TextureCoords);
                    break;
                case natureType.RichSmooth:
                    context.DrawRichSmoothTriangles(Triangles, Vertices, Normals, TextureCoords);
                    break;
            }
        }

        /// <summary>
        /// Compile the shared edge of the mesh.
        /// </summary>
        /// <param name="ampFactor">Amplification factor of the drawn facet normal of 'ampFactor * length(edge)'.</param>
        /// <param name="mode">Hatch pattern type.</param>
        /// <param name="data">Parameters associated to rendering.</param>
        protected internal void CompileEdges(double ampFactor, int mode, CompileParams data)
        {
            // With edges off or not present, the edge buffer is disposed and Edges is nulled, so
            // the edges are not drawn.
            if (EdgeStyle == edgeStyleType.None || Edges == null)
            {
                Edges = null;
                drawEdgesData.Dispose();
            }
            else
            {
                if (ampFactor == 0)
                    data.RenderContext.Compile(drawEdgesData, DrawEdges2, new EdgeData2 { Weight = ampFactor, Lines = Edges });
                else
                    data.RenderContext.Compile(drawEdgesData, DrawDisplacedEdges, new EdgeData2 { Weight = ampFactor, Lines = Edges, Mode = mode });
            }
        }

        private void DrawDisplacedEdges(RenderContextBase context, object myParams)
        {
            EdgeData2 data = (EdgeData2)myParams;

            if (data.Lines.Length != 0)
                context.DrawIndexLinesWithDisplacement(data.Lines, Vertices, data.Weight, data.Mode, false);
        }

        private void DrawEdges2(RenderContextBase context, object myParams)
        {
            context.DrawIndexLines(((EdgeData2)myParams).Lines, Vertices);
        }


        /// <summary>
        /// Compiles highlighted mesh graphics data.
        /// </summary>
        /// <param name="data">Parameters associated to rendering.</param>
        protected virtual void CompileSelected(CompileParams data)
        {
            // The highlight drawing ignores vertex colours and textures so the selection colour
            // shows through.
            data.RenderContext.Compile(drawSelectedData, DrawSelectedTriangles, null);
        }

        private void DrawSelectedTriangles(RenderContextBase context, object myParams)
        {
            switch (MeshNature)
            {
                case natureType.ColorPlain:
                case natureType.MulticolorPlain:
                case natureType.RichPlain:
                    context.DrawPlainTrianglesNoColors(Triangles, Vertices, Normals);
                    break;
                // Smooth coloured and Rich natures reach the default case and are drawn as smooth
                // triangles.
                default:
                    context.DrawSmoothTriangles(Triangles, Vertices, Normals);
                    break;
            }
        }

        /// <summary>
        /// Draw the mesh (Internal use only).
        /// </summary>
        /// <param name="data"></param>
        protected internal override void Draw(DrawParams data)
        {
            if (ShouldDrawSelectedFaces(data, SelectionMode))
                DrawSelectedSubItems(data, this, Faces, FacesSelectionInfo, DrawSelectedGeometry);
            else
                data.RenderContext.Draw(drawData);
        }


        private void DisableColorMaterial(DrawParams data)
        {
            // Without this the lines will be colored.
            if (MeshNature == natureType.ColorPlain || MeshNature == natureType.MulticolorPlain || MeshNature == natureType.ColorSmooth || MeshNature == natureType.MulticolorSmooth)
                data.RenderContext.ColorMaterialMode = colorMaterialType.Disabled;
        }

        private void EnableColorMaterial(DrawParams data)
        {
            if (MeshNature == natureType.ColorPlain || MeshNature == natureType.MulticolorPlain || MeshNature == natureType.ColorSmooth || MeshNature == natureType.MulticolorSmooth)
                data.RenderContext.ColorMaterialMode = colorMaterialType.FrontAndBackFaceDiffuse;
        }

        private void DrawMeshData(DrawParams data)
        {
            // Under Direct3D the normal buffer is always drawn; other renderers use the colourless
            // buffer for coloured natures.
            if (data.Direct3D)
            {
                data.RenderContext.Draw(drawData);
                return;
            }

            if (MeshNature == natureType.Plain || MeshNature == natureType.Smooth)
            {
                data.RenderContext.Draw(drawData);
                return;
            }

            data.RenderContext.Draw(drawSelectedData);
        }

        /// <summary>
        /// Update the shaders properties before drawing (Internal use only).
        /// </summary>
        /// <param name="data">The draw params.</param>
        protected internal override void SetShader(DrawParams data)
        {
            if (!data.RenderContext.ShadersSupported) return;

            bool changed = false;

            ShaderParameters p = data.ShaderParams;

            // The shader flags that are switched off are saved first, so they can be put back
            // after base.SetShader has used the overrides.
            bool current_texture2d = false;
            bool current_with_normals = p.WithNormals;

            // When the shader is not selected enable the multicolor which is be used if mesh is colored.
            if (data.ForceGray == false && !data.Selected)
            {
                // Coloured meshes that are neither selected nor forced to gray draw with
                // multicolour instead of a texture and need normals.
                if (MeshNature == natureType.ColorPlain || MeshNature == natureType.ColorSmooth || MeshNature == natureType.MulticolorPlain || MeshNature == natureType.MulticolorSmooth)
                {
                    current_texture2d = p.Texture2D;
                    current_with_normals = p.WithNormals;

                    p.Texture2D = false;
                    p.Multicolor = true;
                    p.WithNormals = true;
                    changed = true;
                }
            }

            bool current_selected = p.Selected;

            // Selection turns texturing off and sets the selected flag; this overwrites the
            // Texture2D value saved above with the value already changed above, so the restore
            // below matches this state.
            if (data.Selected)
            {
                current_texture2d = p.Texture2D;
                p.Texture2D = false;

                p.Selected = true;
                changed = true;
            }

            base.SetShader(data);

            // Multicolor is always reset to false after the draw, not restored to the value it had
            // before.
            if (changed)
            {
                p.Multicolor = false;
                p.Texture2D = current_texture2d;
                p.Selected = current_selected;
                p.WithNormals = current_with_normals;

                // The block transform is applied again after the shader parameters were restored.
                data.RenderContext.SetBlockRefTransform(data.ShaderParams.BlockRefTansformMatrix);
            }
        }

        /// <summary>
        /// Render the mesh. Gets called by 'Render' method (Internal use only).
        /// </summary>
        /// <param name="data">Parameters associated to rendering.</param>
        protected internal override void Render(RenderParams data)
        {
            // Colour material is turned on only for the drawing of coloured natures and off again
            // at the end, so later lines do not pick up the vertex colours.
            EnableColorMaterial(data);

            if (ShouldDrawSelectedFaces(data, SelectionMode))
                DrawSelectedSubItems(data, this, Faces, FacesSelectionInfo, DrawSelectedGeometry);
            else
                data.RenderContext.Draw(drawData);

            // Custom normals change the diffuse colour, so an unselected mesh resets it so that it
            // does not carry over to later entities.
            if (HasCustomNormals() && Selected == false)
                data.RenderContext.ResetColorDiffuse();

            DisableColorMaterial(data);
        }

        #endregion

        #endregion
    }
}
