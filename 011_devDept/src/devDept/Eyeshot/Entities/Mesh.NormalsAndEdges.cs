/*
 * Builds, cuts and finishes triangle meshes. It triangulates planar contours into a new mesh, maps
 * triangle classes to a mesh nature, and tests whether a point is inside by casting rays. It cuts
 * a mesh with a plane and can cap the section, derives face or averaged normals and free or sharp
 * edge lines, and compacts the vertex, normal and texture arrays. Most methods read and replace
 * shared state: _vertices, TriangleIndices, cachedNormals, AdjacencyCounts, edgeLines and
 * RegenMode. After the triangles change, normals and the AdjacencyCounts edge table must be
 * rebuilt before edges, because GetFreeEdges and GetSharpEdges compute that table only when it is
 * null; CutWithPlane follows this order at its end.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
namespace devDept.Eyeshot.Entities
{
    public partial class Mesh
    {
        /// <summary>
        /// Returns null when PrepareContours finds no plane. Otherwise it returns a mesh, which is
        /// empty (zero vertices and zero triangles) when triangulation reports failure or throws.
        /// Triangulation runs on the cleaned 2D contours, and the flat vertices are then passed
        /// through TransformPoints with the contour plane to place them in 3D.
        /// </summary>
        internal static M TriangulateContours<T, M>(Plane commonPlane, IList<T> vertices,
            IList<IList<T>> holes, Mesh.natureType meshNature)
            where T : Point2D
            where M : Mesh, new()
        {
            M mesh;
            Plane myPlane = PrepareContours(commonPlane, vertices, holes, out var cleanedVertices, out var cleanedHoles);
            if (myPlane == null) return null;
            mesh = new M();
            // The nature is fixed before any geometry is set, with Sharp edge style; SetNature
            // also picks Polygon or RichPolygon from it.
            mesh.SetNature(meshNature, edgeStyleType.Sharp);
            try
            {
                if (UtilityEx.Triangulate(cleanedVertices, cleanedHoles, false, out Point2D[] flatVertices, out IndexTriangle[] flatTriangles))
                {
                    mesh.SetFlatGeometry(flatVertices, flatTriangles);
                    TransformPoints(myPlane, mesh._vertices, mesh._vertices.Length);
                }
                else
                {
                    mesh._vertices = new Point3D[0];
                    mesh.TriangleIndices = new IndexTriangle[0];
                }
            }
            catch (Exception)
            {
                mesh._vertices = new Point3D[0];
                mesh.TriangleIndices = new IndexTriangle[0];
            }
            return mesh;
        }
        /// <summary>
        /// Picks the plane and produces the 2D contours to triangulate. For Point3D input with no
        /// common plane, the plane comes from the outer contour. Otherwise commonPlane is used as
        /// given, even when null, and then both outputs stay null.
        /// </summary>
        internal static Plane PrepareContours<T>(Plane commonPlane, IList<T> vertices,
            IList<IList<T>> holes, out IList<Point2D> cleanedVertices, out IList<IList<Point2D>> cleanedHoles)
            where T : Point2D
        {
            cleanedVertices = null;
            cleanedHoles = null;
            Plane myPlane = null;
            // Only contours whose element type is exactly Point3D take the projection branch.
            bool is3DPoint = typeof(T) == typeof(Point3D);
            if (is3DPoint && commonPlane == null)
                myPlane = Utility.GetContourPlane((IList<Point3D>)vertices);
            else myPlane = commonPlane;
            // Duplicates are removed before projection, so the returned contours can be shorter
            // than the input.
            vertices = Utility.RemoveDuplicates(vertices);
            if (holes != null)
            {
                // Each deduplicated hole is written back into the caller's holes list, so the
                // caller sees the cleaned holes afterwards.
                for (int i = 0; i < holes.Count; i++)
                    holes[i] = (IList<T>)Utility.RemoveDuplicates(holes[i]);
            }
            if (myPlane != null)
            {
                if (is3DPoint)
                {
                    ProjectToPlane((IList<Point3D>)vertices, (IList<IList<Point3D>>)holes, myPlane,
                        out cleanedVertices, out cleanedHoles);
                }
                else
                {
                    cleanedVertices = (IList<Point2D>)vertices;
                    cleanedHoles = (IList<IList<Point2D>>)holes;
                }
            }
            return myPlane;
        }
        internal TextureMappingData GetTextureMapping()
        {
            return textureMapping;
        }
        internal void SetTextureMapping(TextureMappingData value)
        {
            textureMapping = value;
        }
        /// <summary>
        /// Only Plain and Smooth map to Polygon; every other nature, including the color,
        /// multicolor and rich variants, maps to RichPolygon.
        /// </summary>
        internal void SetNature(Mesh.natureType meshNature, edgeStyleType edgeStyle)
        {
            this.nature = meshNature;
            if (this.nature == Mesh.natureType.Plain ||
                this.nature == Mesh.natureType.Smooth)
            {
                this.entityNature = entityNatureType.Polygon;
            }
            else
            {
                this.entityNature = entityNatureType.RichPolygon;
            }
            this.edgeStyle = edgeStyle;
        }
        /// <summary>
        /// Make a copy of a mesh.
        /// </summary>
        /// <returns>Cloned instance of the entity.</returns>
        public override object Clone()
        {
            return new Mesh(this, false);
        }
        /// <summary>
        /// Creates a completely independent copy of the entity with updated performances.
        /// </summary>
        /// <returns></returns>
        public override object CloneWithTessellation()
        {
            // The second constructor argument is true unless a regen and compile is still pending.
            return new Mesh(this, RegenMode != regenType.RegenAndCompile);
        }
        private protected override void OnAssigned(Entity entity)
        {
        }
        /// <summary> Checks if a point is inside the mesh.</summary>
        /// <param name="point">Point to check.</param>
        /// <returns>True if the point is inside the mesh.</returns>
        public bool IsPointInside(Point3D point)
        {
            // Points outside the bounding box are rejected at once; when BoxMin is null the test
            // goes straight to ray casting.
            if (BoxMin != null)
            {
                if (!point.IsInside(BoxMin, BoxMax))
                    return false;
            }
            // CountCrossings returns -1 when no ray gives a usable answer, and the next axis is
            // then tried in the order X, Z, Y. A usable result of 1 means inside and any other
            // value means outside. The last axis is not retried, so -1 there also yields false.
            int result = CountCrossings(point, Utility.ProbeMode.X);
            if (result != -1) return result == 1;
            result = CountCrossings(point, Utility.ProbeMode.Z);
            if (result != -1) return result == 1;
            return CountCrossings(point, Utility.ProbeMode.Y) == 1;
        }
        /// <summary>
        /// Casts up to four rays from the point to the ends of two cutting-plane lines through it,
        /// one computed with a zero angle and one tilted by 10 degrees. It returns the first
        /// PointContainmentTester result that is not -1. Only the two untilted rays pass the probe
        /// axis; the tilted ones pass Undefined. When all four rays are inconclusive, -1 is
        /// returned.
        /// </summary>
        private int CountCrossings(Point3D point, Utility.ProbeMode type)
        {
            int j;
            int count = 0;
            Segment3D[] cast = new Segment3D[4];
            Segment3D cutSegment = Utility.CalculateCuttingPlaneLine(point, type, BoxMin, BoxMax, 0.0);
            Segment3D cutSegmentNoIsland = Utility.CalculateCuttingPlaneLine(point, type, BoxMin, BoxMax, Utility.DegToRad(10));
            cast[0] = new Segment3D(point, cutSegment.P1);
            cast[1] = new Segment3D(point, cutSegment.P0);
            cast[2] = new Segment3D(point, cutSegmentNoIsland.P1);
            cast[3] = new Segment3D(point, cutSegmentNoIsland.P0);
            for (j = 0; j < cast.Length; j++)
            {
                // A new tester is built for each ray over the current vertices, triangles and edge
                // lines.
                PointContainmentTester ts = new PointContainmentTester(_vertices, this.TriangleIndices, this.edgeLines);
                count = ts.CountCrossings(cast[j], point, j < 2 ? type : Utility.ProbeMode.Undefined);
                if (count != -1)
                    return count;
            }
            return count;
        }
        /// <summary>
        /// Cuts (with a plane) a mesh, can be used with closed or open mesh.<br/>
        /// In case of closed mesh the algorithm works properly only on meshes with
        /// triangles, same orientation of all triangles normals and with no internal parts.
        /// </summary>
        /// <param name="plane">Cutting plane.</param>
        /// <returns>Boolean operation outcome.</returns>
        public booleanFailureType CutBy(Plane plane)
        {
            // Cuts with CloseIfClosed, so a cap is built only when IsClosed is true; RegenMode is
            // set after the cut whatever its outcome.
            booleanFailureType res = CutWithPlane(plane, CutMode.CloseIfClosed);
            RegenMode = regenType.RegenAndCompile;
            return res;
        }
        /// <summary>Cuts (with a plane) a mesh.</summary>
        /// <remarks>
        ///  This method works with open or closed meshes.<br/>
        ///  Closed meshes work properly only with triangles, same orientation of all triangles normals and
        ///  without internal parts.
        /// </remarks>
        /// <param name="plane">Cutting plane.</param>
        /// <param name = "close">Close the section cap when the mesh is closed.</param>
        /// <returns>Boolean operation outcome.</returns>
        public booleanFailureType CutBy(Plane plane, bool close)
        {
            RegenMode = regenType.RegenAndCompile;
            // RegenMode is set before cutting; CutWithPlane sets it again on success, and on
            // failure this assignment remains.
            return close ? CutWithPlane(plane, CutMode.CloseIfClosed) : CutWithPlane(plane, CutMode.DoNotClose);
        }
#region CutBy
        /// <summary>
        /// Keeps the part of the mesh on the negative side of the plane. It regenerates if pending,
        /// then sections closed meshes to get the cap contours and splits triangles along the plane
        /// with SubdivideBy. It copies the triangles whose centroid lies behind the plane into new
        /// arrays, recording where section vertices land, and caps each section island with
        /// CreatePlanar. Finally it rebuilds normals, the edge table and edge lines. It returns
        /// NotIntersecting before the copy step when a capped cut finds no section or SubdivideBy
        /// reports zero.
        /// </summary>
        internal booleanFailureType CutWithPlane(Plane plane, CutMode cutType)
        {
            if (RegenMode == regenType.RegenAndCompile)
                Regen(0);
            ICurve[] sect = null;
            bool closedMesh = false;
            // CloseAnyway forces capping even for an open mesh; CloseIfClosed and any other value
            // cap only when IsClosed is true.
            switch (cutType)
            {
                case CutMode.CloseAnyway:
                    closedMesh = true;
                    break;
                case CutMode.DoNotClose:
                    closedMesh = false;
                    break;
                case CutMode.CloseIfClosed:
                    closedMesh = IsClosed;
                    break;
                default:
                    closedMesh = IsClosed;
                    break;
            }
            if (closedMesh)
            {
                sect = Section(plane, 0.0);
                // if mesh is closed and we want to cut it we assume that the mesh has no holes hence
                // the result of the cut operation must have at least 1 contour
                if (sect.Length == 0)
                    return booleanFailureType.NotIntersecting;
            }
            // A zero result from SubdivideBy ends the cut; for capped cuts the section has already
            // been computed from the mesh as it was before splitting.
            if (SubdivideBy(plane) == 0)
                return booleanFailureType.NotIntersecting;
            int i;
            int j;
            int k;
            //Allocate Vertices and triangles for building new Mesh
            List<Point3D> verticesNew = new List<Point3D>();
            var indexesVn = new List<IndexTriangle>();
            // oldToNew maps an old vertex index to its index in verticesNew, with -1 meaning not
            // copied yet.
            int[] oldToNew = new int[_vertices.Length];
            for (i = 0; i < oldToNew.Length; i++)
                oldToNew[i] = -1;
            // vSegParentCount predicts the index the next uncopied vertex will get, so section
            // vertices can be tied to new indices before AddSplitTriangle appends them. Example:
            // with 10 vertices copied, a kept triangle whose V1 already maps to 4 and whose V2 and
            // V3 are new gives V2 the index 10 and V3 the index 11. A section vertex equal to V3
            // then records 11. The prediction holds only if AddSplitTriangle appends unmapped
            // corners in V1, V2, V3 order.
            int vSegParentCount = 0;
            int newVertexCount = 0;
            // sec runs parallel to the section polylines: sec[j][k] will hold the new vertex index
            // of vertex k of polyline j, or -1 if no kept triangle touched it. It stays null for
            // uncapped cuts.
            int[][] sec = sect == null ? null : new int[sect.Length][];
            if (sec != null)
            {
                for (j = 0; j < sect.Length; j++)
                {
                    LinearPath lp = (LinearPath)sect[j];
                    int vCount = lp.Vertices.Length;
                    int[] s = new int[vCount];
                    for (k = 0; k < vCount; k++)
                        s[k] = -1;
                    sec[j] = s;
                }
            }
            //Check every triangle in the mesh
            foreach (var triangle in Triangles)
            {
                var tv = new Point3D[] { Vertices[triangle.V1], Vertices[triangle.V2], Vertices[triangle.V3] };
                int[] vi = new[] { triangle.V1, triangle.V2, triangle.V3 };
                // The centroid decides which side a whole triangle is on; a centroid exactly on
                // the plane (distance 0) drops the triangle.
                var triCenter = ComputeCentroid(tv);
                double distTrinagleNormalToPlane = plane.DistanceTo(triCenter);
                if (distTrinagleNormalToPlane < 0) //keep only the triangles whose center is behind the plane
                {
                    //for each vertex of the triangle
                    if (sect != null)
                    {
                        for (i = 0; i < tv.Length; i++)
                        {
                            var v = tv[i];
                            for (j = 0; j < sect.Length; j++)
                            {
                                var l = (LinearPath)sect[j];
                                for (k = 0; k < l.Vertices.Length; k++)
                                {
                                    // Matching uses the Point3D inequality operator, so a section
                                    // vertex is linked only if it compares equal to a vertex of
                                    // the split mesh.
                                    if (v != l.Vertices[k]) continue;
                                    // An already copied vertex reuses its recorded index; an
                                    // uncopied one takes the predicted index.
                                    if (oldToNew[vi[i]] >= 0)
                                    {
                                        sec[j][k] = oldToNew[vi[i]];
                                        break;
                                    }
                                    sec[j][k] = vSegParentCount;
                                    break;
                                }
                                // k below the length means a match was found. The search stops at
                                // the first matching polyline, so a point shared by two polylines
                                // is recorded only in the first.
                                if (k < l.Vertices.Length) break;
                            }

                            // The counter advances for every uncopied corner, whether or not it
                            // matched a section vertex, so it stays in step with the vertices
                            // about to be appended.
                            if (oldToNew[vi[i]] < 0)
                                vSegParentCount++;
                        }
                    }
                    AddSplitTriangle(verticesNew, indexesVn, ref newVertexCount, oldToNew, triangle, tv);
                    // Resynchronizes the prediction with the real count once the triangle's
                    // corners have been appended.
                    vSegParentCount = newVertexCount;
                }
            }
            // The vertex array is replaced before capping, so the indices held in sec and later in
            // sameV refer to this new array.
            _vertices = verticesNew.ToArray();
            if (closedMesh && sect != null)
            {
                // Trim Linear path section segments, and rebuild Planar islands
                UtilityEx.FindLoopIndices(sect, out int[] island, out int[][] ins, 1.0, plane);
                Mesh[] pIslands = new Mesh[island.Length];
                
                //Create planar geometry of the island to cover the inside of the planar section
                for (i = 0; i < pIslands.Length; i++)
                {
                    //From island contour get allocated planar mesh (inside of the contour)
                    var singleIslandContour = new IList<Point3D>[ins[i].Length];
                    //Allocate boundaries of island-hole
                    for (j = 0; j < ins[i].Length; j++)
                        singleIslandContour[j] = (IList<Point3D>)((LinearPath)sect[ins[i][j]]).Vertices;
                    IList<Point3D> vcontour = ((LinearPath)sect[island[i]]).Vertices;
                    
                    // The cap is a separate planar mesh of the same nature; only its triangles are
                    // used, and its vertices are mapped back onto existing ones.
                    pIslands[i] = CreatePlanar(vcontour, singleIslandContour, nature);
                    
                    //Find the relation between the created planar islands vertices and the old mesh vertices
                    int[] sameV = new int[pIslands[i].Vertices.Length];
                    for (j = 0; j < pIslands[i].Vertices.Length; j++)
                    {
                        int k2;
                        for (k2 = 0; k2 < sect.Length; k2++)
                        {
                            var l = (LinearPath)sect[k2];
                            int k1;
                            for (k1 = 0; k1 < l.Vertices.Length; k1++)
                            {
                                if (pIslands[i].Vertices[j] != l.Vertices[k1]) continue;
                                sameV[j] = sec[k2][k1];
                                break;
                            }
                            if (k1 < l.Vertices.Length) break;
                        }
                        if (k2 == sect.Length)
                            sameV[j] = -1;
                    }
                    //connect the created triangles to the planar contour triangles
                    foreach (var tr in pIslands[i].Triangles)
                    {
                        int v1 = sameV[tr.V1];
                        int v2 = sameV[tr.V2];
                        int v3 = sameV[tr.V3];
                        // A cap triangle is kept only if all three corners map to existing
                        // vertices. The cap adds no vertices of its own, and its triangles get
                        // zero texture and normal indices.
                        if (v1 != -1 && v2 != -1 && v3 != -1)
                            AddTriangle(this, v1, v2, v3, indexesVn);
                    }
                }
            }
            // Order matters here: normals are computed on the new triangles, then the edge table
            // is rebuilt, so UpdateEdges reads the fresh table instead of the old one.
            TriangleIndices = indexesVn.ToArray();
            UpdateNormals();
            RegenMode = regenType.RegenAndCompile;
            //Eliminate duplicates for mesh graphics execution
            AdjacencyCounts = Utility.GetUniqueEdges(TriangleIndices, _vertices.Length);
            UpdateEdges();
            return booleanFailureType.Success;
        }

        /// <summary>
        /// Copies texture indices from a RichTriangle, or texture and normal indices from a
        /// RichSmoothTriangle, depending on the mesh nature; other natures pass zeros. oldTriangle
        /// must be of the class that matches the nature, or the cast throws.
        /// </summary>
        private static void AddTriangle(Mesh mesh, int v1, int v2, int v3,
            List<IndexTriangle> trianglesNew, IndexTriangle oldTriangle)
        {
            int t1 = 0, t2 = 0, t3 = 0, n1 = 0, n2 = 0, n3 = 0;
            switch (mesh.nature)
            {
                case Mesh.natureType.RichPlain:
                    {
                        var tr = (RichTriangle)oldTriangle;
                        t1 = tr.T1;
                        t2 = tr.T2;
                        t3 = tr.T3;
                    }
                    break;
                case Mesh.natureType.RichSmooth:
                    {
                        var tr = (RichSmoothTriangle)oldTriangle;
                        t1 = tr.T1;
                        t2 = tr.T2;
                        t3 = tr.T3;
                        n1 = tr.N1;
                        n2 = tr.N2;
                        n3 = tr.N3;
                    }
                    break;
            }
            AddTriangle(mesh, v1, v2, v3, trianglesNew, t1, t2, t3, n1, n2, n3);
        }

        /// <summary>
        /// Overload for triangles with no source data: all texture and normal indices are zero.
        /// </summary>
        private static void AddTriangle(Mesh mesh, int v1, int v2, int v3, List<IndexTriangle> trianglesNew)
        {
            AddTriangle(mesh, v1, v2, v3, trianglesNew, 0, 0, 0, 0, 0, 0);
        }

        /// <summary>
        /// Creates the triangle class that matches the mesh nature. Color and multicolor natures
        /// both take the mesh's Color per triangle, and rich natures carry the given texture
        /// indices, plus normal indices for RichSmooth. An unlisted nature falls back to a plain
        /// IndexTriangle.
        /// </summary>
        private static void AddTriangle(Mesh mesh, int v1, int v2, int v3, List<IndexTriangle> trianglesNew, int t1,
            int t2, int t3, int n1, int n2, int n3)
        {
            switch (mesh.nature)
            {
                case Mesh.natureType.Plain:
                    trianglesNew.Add(new IndexTriangle(v1, v2, v3));
                    break;
                case Mesh.natureType.ColorPlain:
                case Mesh.natureType.MulticolorPlain:
                    trianglesNew.Add(new ColorTriangle(v1, v2, v3, mesh.Color));
                    break;
                case Mesh.natureType.RichPlain:
                    trianglesNew.Add(new RichTriangle(v1, v2, v3, t1, t2, t3));
                    break;
                case Mesh.natureType.Smooth:
                    trianglesNew.Add(new SmoothTriangle(v1, v2, v3));
                    break;
                case Mesh.natureType.ColorSmooth:
                case Mesh.natureType.MulticolorSmooth:
                    trianglesNew.Add(new ColorSmoothTriangle(v1, v2, v3, mesh.Color));
                    break;
                case Mesh.natureType.RichSmooth:
                    trianglesNew.Add(new RichSmoothTriangle(v1, v2, v3, n1, n2, n3, t1, t2, t3));
                    break;
                default:
                    trianglesNew.Add(new IndexTriangle(v1, v2, v3));
                    break;
            }
        }
        #endregion
        /// <summary>Calculates the edge table without computing edges nor edge normals.</summary>
        internal void ComputeUniqueEdges()
        {
            // Rebuilds the edge table only. As this file reads it, columns 0 and 1 of each row
            // hold the two vertex indices of an edge. Column 2 holds one adjacent triangle and
            // column 3 the other, with -1 in column 3 for a free edge.
            AdjacencyCounts = Utility.GetUniqueEdges(TriangleIndices, _vertices.Length);
        }

        /// <summary>
        /// Derives nature and entity nature from the first vertex and the first triangle only, so
        /// mixed arrays are classified by their first elements. ExtendedIndexTriangle and its
        /// subclasses are matched with is, while the other tests compare exact types. Empty or null
        /// arrays, and combinations not listed such as PointRGB vertices with rich triangles, leave
        /// both fields unchanged.
        /// </summary>
        private void InferNature()
        {
            if (_vertices == null || _vertices.Length == 0 || _vertices[0] == null || TriangleIndices == null || TriangleIndices.Length == 0 || TriangleIndices[0] == null)
                return;

            if (TriangleIndices[0] is ExtendedIndexTriangle)
            {
                this.entityNature = entityNatureType.Polygon;
                this.nature = natureType.Plain;
                return;
            }
            var vertexRGB = _vertices[0] is PointRGB;
            if (!vertexRGB && TriangleIndices[0].GetType() == typeof(IndexTriangle))
            {
                entityNature = entityNatureType.Polygon;
                this.nature = natureType.Plain;
            }
            else if (!vertexRGB && TriangleIndices[0].GetType() == typeof(ColorTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                this.nature = natureType.ColorPlain;
            }
            else if (vertexRGB && TriangleIndices[0].GetType() == typeof(IndexTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                this.nature = natureType.MulticolorPlain;
            }
            else if (!vertexRGB && TriangleIndices[0].GetType() == typeof(RichTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                this.nature = natureType.RichPlain;
            }
            else if (!vertexRGB && TriangleIndices[0].GetType() == typeof(SmoothTriangle))
            {
                entityNature = entityNatureType.Polygon;
                this.nature = natureType.Smooth;
            }
            else if (!vertexRGB && TriangleIndices[0].GetType() == typeof(ColorSmoothTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                this.nature = natureType.ColorSmooth;
            }
            else if (vertexRGB && TriangleIndices[0].GetType() == typeof(SmoothTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                this.nature = natureType.MulticolorSmooth;
            }
            else if (!vertexRGB && TriangleIndices[0].GetType() == typeof(RichSmoothTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                this.nature = natureType.RichSmooth;
            }
        }
        /// <summary>
        /// Plain natures get one normal per triangle. Smooth natures follow normalAveraging, and an
        /// unlisted value leaves cachedNormals as it was. The Averaged and AveragedByAngle paths
        /// also write normal indices into the triangles as SmoothTriangle.
        /// </summary>
        public virtual void UpdateNormals()
        {
            switch (nature)
            {
                case Mesh.natureType.Plain:
                case Mesh.natureType.ColorPlain:
                case Mesh.natureType.MulticolorPlain:
                case Mesh.natureType.RichPlain:
                    cachedNormals = ComputeFaceNormals(_vertices, TriangleIndices);
                    break;
                default:
                    switch (normalAveraging)
                    {
                        case normalAveragingType.Averaged:
                            cachedNormals = ComputeAveragedNormals(_vertices, TriangleIndices, true);
                            break;
                        case normalAveragingType.AveragedByAngle:
                            ComputeSmoothNormals();
                            break;
                        case normalAveragingType.PerTriangle:
                            cachedNormals = ComputeFaceNormals(_vertices, TriangleIndices);
                            break;
                        default:
                            break;
                    }
                    break;
            }
            // A pending RegenAndCompile is kept; only NotNeeded is raised to CompileOnly.
            if (RegenMode == regenType.NotNeeded)
                RegenMode = regenType.CompileOnly;
        }
        /// <summary>Used by UpdateNormals for NormalAveraging.AveragedByAngle case.</summary>
        internal void ComputeSmoothNormals()
        {
            int i, j, t, c;
            Vector3D[] faceNormals = ComputeFaceNormals(_vertices, TriangleIndices);
            // Example: with AngleThreshold at 30 degrees, cosAngle is about 0.866. Around a vertex
            // with face normals A, B and C where A·B = 0.9 and A·C = 0.1, A and B share one
            // averaged normal and C gets its own, so two entries are added to norms.
            double cosAngle = Math.Cos(AngleThreshold);
            // flag values: 1 = found, 2 = done
            List<IndexFlagPair>[] vTris = new List<IndexFlagPair>[_vertices.Length];
            for (j = 0; j < vTris.Length; j++)
                vTris[j] = new List<IndexFlagPair>();
            for (i = 0; i < TriangleIndices.Length; i++)
            {
                var tr = TriangleIndices[i];
                vTris[tr.V1].Add(new IndexFlagPair(i));
                vTris[tr.V2].Add(new IndexFlagPair(i));
                vTris[tr.V3].Add(new IndexFlagPair(i));
            }
            // norms gains one entry per group, so cachedNormals ends up indexed by the new N
            // indices, not by vertex.
            List<Vector3D> norms = new List<Vector3D>(TriangleIndices.Length * 3);
            for (i = 0; i < vTris.Length; i++)
            {
                var vc = vTris[i].Count;
                for (c = 0; c < vc; c++)
                {
                    //Encountered a new normal for the current vertex, average with peers with demand
                    var v1 = vTris[i][c];
                    if (v1.Flag == 2) continue;
                    var n = faceNormals[v1.Index];
                    var normal = n;
                    var hasAveraged = false;

                    for (t = c + 1; t < vc; t++)
                    {
                        var v2 = vTris[i][t];
                        if (v2.Flag == 2) continue;
                        var n2 = faceNormals[v2.Index];
                        //The scalar product is a measure of how much two vectors point in the same direction.
                        //it is compared with the cosine of the smoothing angle
                        if (n.X * n2.X + n.Y * n2.Y + n.Z * n2.Z > cosAngle)
                        {
                            //Combine mesh vertex normal information with triangle vertex index.
                            normal += n2;
                            vTris[i][c] = new IndexFlagPair(v1.Index, (byte)1); //the origin is Found
                            vTris[i][t] = new IndexFlagPair(v2.Index, (byte)1); //peers are set as Found
                            hasAveraged = true;
                        }
                    }

                    if (hasAveraged) //averaged normal
                    {
                        normal.Normalize();
                        int iNewNormal = -1;
                        // The scan starts at c because earlier entries are already assigned, and
                        // the entry at c was itself flagged 1 when it averaged.
                        for (j = c; j < vc; j++)
                        {
                            var v = vTris[i][j];
                            if (v.Flag != 1)
                                continue;
                            if (iNewNormal == -1)
                            {
                                norms.Add(normal);
                                iNewNormal = norms.Count - 1;
                            }
                            switch (nature)
                                //not necessary but prevent exception when VertexNormals is assigned by user to other elements
                            {
                                case Mesh.natureType.Smooth:
                                case Mesh.natureType.ColorSmooth:
                                case Mesh.natureType.MulticolorSmooth:
                                case Mesh.natureType.RichSmooth:
                                    if (TriangleIndices[v.Index].V1 == i)
                                        ((SmoothTriangle)TriangleIndices[v.Index]).N1 = iNewNormal;
                                    else if (TriangleIndices[v.Index].V2 == i)
                                        ((SmoothTriangle)TriangleIndices[v.Index]).N2 = iNewNormal;
                                    else
                                        ((SmoothTriangle)TriangleIndices[v.Index]).N3 = iNewNormal;
                                    break;
                            }

                            // Marking the entry as assigned keeps later passes for this vertex
                            // from regrouping it.
                            vTris[i][j] = new IndexFlagPair(v.Index, (byte)2);
                        }
                    }
                    else //not averaged normal
                    {
                        //Not averaged, change single id normal to current face for this vertex
                        var v = vTris[i][c];
                        norms.Add(faceNormals[v.Index]);
                        var iNewNorm = norms.Count - 1;
                        if (TriangleIndices[v.Index].V1 == i)
                            ((SmoothTriangle)TriangleIndices[v.Index]).N1 = iNewNorm;
                        else if (TriangleIndices[v.Index].V2 == i)
                            ((SmoothTriangle)TriangleIndices[v.Index]).N2 = iNewNorm;
                        else
                            ((SmoothTriangle)TriangleIndices[v.Index]).N3 = iNewNorm;
                        vTris[i][c] = new IndexFlagPair(v.Index, (byte)2);
                    }
                }
            }
            cachedNormals = norms.ToArray();
        }
        /// <summary>
        /// Gives each vertex the normalized sum of the face normals of all triangles around it,
        /// with no angle limit. A vertex used by no triangle adds no entry, so entries follow the
        /// order of used vertices rather than vertex indices. With mapFaces, each corner's normal
        /// index is written into its triangle, which requires SmoothTriangle instances. Example:
        /// face normals (0,0,1) and (1,0,0) sum to (1,0,1), which is stored as about
        /// (0.707,0,0.707).
        /// </summary>
        private static Vector3D[] ComputeAveragedNormals(Point3D[] vertices, IndexTriangle[] triangles, bool mapFaces)
        {
            Vector3D[] faceNormals = ComputeFaceNormals(vertices, triangles);
            List<IndexFlagPair>[] vTris = new List<IndexFlagPair>[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
                vTris[i] = new List<IndexFlagPair>();
            for (int i = 0; i < triangles.Length; i++)
            {
                var tr = triangles[i];
                vTris[tr.V1].Add(new IndexFlagPair(i));
                vTris[tr.V2].Add(new IndexFlagPair(i));
                vTris[tr.V3].Add(new IndexFlagPair(i));

            }
            List<Vector3D> norms = new List<Vector3D>(triangles.Length * 3);
            for (int i = 0; i < vTris.Length; i++)
            {
                var nc = vTris[i].Count;
                Vector3D v = new Vector3D();
                for (int c = 0; c < nc; c++)
                {
                    var v1 = vTris[i][c];
                    var n = faceNormals[v1.Index];
                    v += n;
                }
                v.Normalize();
                int j = -1;
                for (int c = 0; c < nc; c++)
                {
                    var v1 = vTris[i][c];
                    if (j == -1)
                    {
                        norms.Add(v);
                        j = norms.Count - 1;
                    }
                    if (mapFaces)
                    {
                        if (triangles[v1.Index].V1 == i) ((SmoothTriangle)triangles[v1.Index]).N1 = j;
                        else if (triangles[v1.Index].V2 == i) ((SmoothTriangle)triangles[v1.Index]).N2 = j;
                        else ((SmoothTriangle)triangles[v1.Index]).N3 = j;
                    }
                }
            }
            return norms.ToArray();
        }

        /// <summary>
        /// Computes one unit normal per triangle as the cross product of (V1 - V3) and (V2 - V1).
        /// For V1 (0,0,0), V2 (1,0,0) and V3 (0,1,0) that is (0,-1,0) × (1,0,0) = (0,0,1), so
        /// corners that run counter-clockwise seen from +Z give +Z. A degenerate triangle whose
        /// vector can't be normalized gets AxisX.
        /// </summary>
        internal static Vector3D[] ComputeFaceNormals(Point3D[] vertices, IndexTriangle[] triangles)
        {
            int l = triangles.Length;
            Vector3D[] norms = new Vector3D[l];
            for (int j = 0; j < l; j++)
            {
                var tr = triangles[j];
                var p1 = vertices[tr.V1];
                var p2 = vertices[tr.V2];
                var p3 = vertices[tr.V3];

                Vector3D v1 = new Vector3D(p1.X - p3.X, p1.Y - p3.Y, p1.Z - p3.Z);
                Vector3D v2 = new Vector3D(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
                norms[j] = new Vector3D(
                    v1.Y * v2.Z - v1.Z * v2.Y,
                    v1.Z * v2.X - v1.X * v2.Z,
                    v1.X * v2.Y - v1.Y * v2.X);
                if (norms[j].Normalize() == false)
                    norms[j] = Vector3D.AxisX;
            }
            return norms;
        }

        /// <summary>
        /// Public entry point for rebuilding edge lines; like UpdateNormals, it raises only
        /// NotNeeded to CompileOnly.
        /// </summary>
        public virtual void ComputeEdges()
        {
            UpdateEdges();

            if (RegenMode == regenType.NotNeeded)
                RegenMode = regenType.CompileOnly;
        }

        /// <summary>
        /// LightWeight meshes keep their current edgeLines. Free yields only boundary edges, Sharp
        /// yields boundary edges plus creases, and any other edge style leaves edgeLines untouched.
        /// </summary>
        private void UpdateEdges()
        {
            if (LightWeight)
                return;

            switch (edgeStyle)
            {
                case edgeStyleType.Free:
                    edgeLines = GetFreeEdges(TriangleIndices, false);
                    break;
                case edgeStyleType.Sharp:
                    edgeLines = GetSharpEdges(AngleThreshold, TriangleIndices, _vertices);
                    break;
            }
        }
        /// <summary>
        /// The edge table is computed only when null, so after the triangles change it must be
        /// rebuilt with ComputeUniqueEdges, or edges come from the old table.
        /// </summary>
        private IndexLine[] GetFreeEdges(IList<IndexTriangle> triangles, bool flipped)
        {
            if (AdjacencyCounts == null)
            {
                ComputeUniqueEdges();
            }
            return BuildEdgeLines(triangles, flipped);
        }
        /// <summary>
        /// A negative signed volume from GetVolume is taken as inward-facing; the winding is then
        /// reversed and true is returned.
        /// </summary>
        public bool FlipOutward()
        {
            if (GetVolume(out _) < 0.0)
            {
                FlipNormal();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Emits one line per free edge (column 3 is -1). With flipped set, each line follows the
        /// winding of its triangle: for triangle (5,7,9) and a row (9,7), the pair is not in the
        /// cyclic order 5→7→9→5, so the line becomes (7,9). Without it, rows keep their stored
        /// order.
        /// </summary>
        private IndexLine[] BuildEdgeLines(IList<IndexTriangle> triangles, bool flipped)
        {
            List<IndexLine> iLines = new List<IndexLine>();
            if (flipped)
            {
                for (int i = 0; i < AdjacencyCounts.GetLength(0); i++)
                {
                    if (AdjacencyCounts[i, 3] == -1)
                    {
                        if (IsEdgeReversed(triangles[AdjacencyCounts[i, 2]], AdjacencyCounts[i, 0], AdjacencyCounts[i, 1]))
                            iLines.Add(new IndexLine(AdjacencyCounts[i, 1], AdjacencyCounts[i, 0]));
                        else
                            iLines.Add(new IndexLine(AdjacencyCounts[i, 0], AdjacencyCounts[i, 1]));
                    }
                }
            }
            else
            {
                for (int i = 0; i < AdjacencyCounts.GetLength(0); i++)
                {
                    if (AdjacencyCounts[i, 3] == -1)
                        iLines.Add(new IndexLine(AdjacencyCounts[i, 0], AdjacencyCounts[i, 1]));
                }
            }
            return iLines.ToArray();
        }

        /// <summary>
        /// Returns false only when i1→i2 follows V1→V2→V3→V1; any other pair, including one not on
        /// the triangle, counts as reversed.
        /// </summary>
        private static bool IsEdgeReversed(IndexTriangle tri, int i1, int i2)
        {
            if (i1 == tri.V1 && i2 == tri.V2)
                return false;
            if (i1 == tri.V2 && i2 == tri.V3)
                return false;
            if (i1 == tri.V3 && i2 == tri.V1)
                return false;
            return true;
        }

        /// <summary>
        /// Uses the same lazy edge-table rule as GetFreeEdges.
        /// </summary>
        internal IndexLine[] GetSharpEdges(double angleRadius, IndexTriangle[] triangles, Point3D[] vertices)
        {
            if (AdjacencyCounts == null)
            {
                ComputeUniqueEdges();
            }
            return GetEdgesByAngle(angleRadius, triangles, vertices);
        }

        /// <summary>
        /// Keeps every free edge, plus every shared edge whose two face normals have a product at
        /// or below cos(angleRadius). Example: at 30 degrees the limit is about 0.866, so faces
        /// meeting at 90 degrees (product 0) give an edge and coplanar faces (product 1) don't.
        /// Face normals are recomputed from the passed vertices, not taken from cachedNormals.
        /// </summary>
        private IndexLine[] GetEdgesByAngle(double angleRadius, IndexTriangle[] triangles,
            Point3D[] vertices)
        {
            List<IndexLine> iLines = new List<IndexLine>(AdjacencyCounts.GetLength(0));
            double cosa = Math.Cos(angleRadius);
            var vettNorm = ComputeFaceNormals(vertices, triangles);
            for (int i = 0; i < AdjacencyCounts.GetLength(0); i++)
            {
                if (AdjacencyCounts[i, 3] == -1)
                    iLines.Add(new IndexLine(AdjacencyCounts[i, 0], AdjacencyCounts[i, 1])); //Add free edge
                else if ((vettNorm[AdjacencyCounts[i, 2]] * vettNorm[AdjacencyCounts[i, 3]]) <= cosa)
                    iLines.Add(new IndexLine(AdjacencyCounts[i, 0], AdjacencyCounts[i, 1])); //Add Sharp edge
            }
            return iLines.ToArray();
        }

        /// <summary>
        /// Reverses every triangle's winding and negates the cached normals. RegenMode becomes
        /// CompileOnly only for the non-rich natures and only when cached normals exist; otherwise
        /// it is left unchanged.
        /// </summary>
        public void FlipNormal()
        {
            Utility.FlipTriangles(TriangleIndices);
            if (cachedNormals != null)
            {
                foreach (Vector3D v in cachedNormals)
                    v.Negate();
                switch (nature)
                {
                    case natureType.Plain:
                    case natureType.ColorPlain:
                    case natureType.MulticolorPlain:
                    case natureType.Smooth:
                    case natureType.ColorSmooth:
                    case natureType.MulticolorSmooth:
                        RegenMode = regenType.CompileOnly;
                        break;
                }
            }
        }

        /// <summary>
        /// Compacts the vertex, normal and texture-coordinate arrays to the entries the triangles
        /// reference, in order of first use, and rewrites the triangle indices to match. Example:
        /// triangles (4,2,0) and (2,4,3) over five points give _vertices [p4,p2,p0,p3] and
        /// triangles (0,1,2) and (1,0,3), and p1 is dropped. numVertices, numNormals and
        /// numTexCoords size the new arrays and must cover every distinct referenced entry.
        /// </summary>
        internal void RemapVertices(List<Point3D> origPoints, List<PointF> texCoords, List<Vector3D> origNormals,
            int numVertices, int numNormals, int numTexCoords)
        {
            int[] oldToNew = CreateIndexMap(origPoints.Count);

            _vertices = new Point3D[numVertices];
            var newPoints = 0;
            for (var i = 0; i < TriangleIndices.Length; i++)
            {
                var tri = TriangleIndices[i];
                tri.V1 = CopyMapped(tri.V1, origPoints, _vertices, oldToNew, ref newPoints);
                tri.V2 = CopyMapped(tri.V2, origPoints, _vertices, oldToNew, ref newPoints);
                tri.V3 = CopyMapped(tri.V3, origPoints, _vertices, oldToNew, ref newPoints);
            }

            // When normals are given, every triangle is cast to SmoothTriangle; a triangle whose
            // N1 is -1 or lower is skipped and keeps its normal indices.
            if (origNormals != null)
            {
                oldToNew = CreateIndexMap(origNormals.Count);
                newPoints = 0;
                cachedNormals = new Vector3D[numNormals];
                for (var i = 0; i < TriangleIndices.Length; i++)
                {
                    var tri = (SmoothTriangle)TriangleIndices[i];
                    if (tri.N1 <= -1) continue;
                    tri.N1 = CopyMapped(tri.N1, origNormals, cachedNormals, oldToNew, ref newPoints);
                    tri.N2 = CopyMapped(tri.N2, origNormals, cachedNormals, oldToNew, ref newPoints);
                    tri.N3 = CopyMapped(tri.N3, origNormals, cachedNormals, oldToNew, ref newPoints);
                }
            }

            // Texture coordinates are remapped only for rich natures and only when a non-empty
            // list is given; otherwise textureCoords stays as it was.
            if (texCoords == null || texCoords.Count <= 0 ||
                (nature != natureType.RichPlain && nature != natureType.RichSmooth)) return;
            oldToNew = CreateIndexMap(texCoords.Count);
            newPoints = 0;
            textureCoords = new PointF[numTexCoords];
            for (var i = 0; i < TriangleIndices.Length; i++)
            {
                // RichPlain triangles are RichTriangle, RichSmooth triangles are RichSmoothTriangle.
                if (nature == natureType.RichPlain)
                {
                    var rt = (RichTriangle)TriangleIndices[i];
                    if (rt.T1 <= -1) continue;
                    rt.T1 = CopyMapped(rt.T1, texCoords, textureCoords, oldToNew, ref newPoints);
                    rt.T2 = CopyMapped(rt.T2, texCoords, textureCoords, oldToNew, ref newPoints);
                    rt.T3 = CopyMapped(rt.T3, texCoords, textureCoords, oldToNew, ref newPoints);
                    continue;
                }
                var tri = (RichSmoothTriangle)TriangleIndices[i];
                if (tri.T1 <= -1) continue;
                tri.T1 = CopyMapped(tri.T1, texCoords, textureCoords, oldToNew, ref newPoints);
                tri.T2 = CopyMapped(tri.T2, texCoords, textureCoords, oldToNew, ref newPoints);
                tri.T3 = CopyMapped(tri.T3, texCoords, textureCoords, oldToNew, ref newPoints);
            }
        }

        /// <summary>
        /// -1 marks an entry that has not been copied yet.
        /// </summary>
        private int[] CreateIndexMap(int cnt)
        {
            var oldToNew = new int[cnt];
            for (var i = 0; i < cnt; i++)
                oldToNew[i] = -1;
            return oldToNew;
        }

        /// <summary>
        /// Returns the compacted index for source entry tri. On first use it copies a clone of that
        /// entry into the next free slot of vector; afterwards it reuses the recorded index. The
        /// new array therefore holds no instance shared with the source list.
        /// </summary>
        private int CopyMapped<T>(int tri, List<T> source, T[] vector, int[] oldToNew, ref int newPoints)
            where T : ICloneable
        {
            var newId = oldToNew[tri];
            if (newId == -1)
            {
                vector[newPoints] = (T)source[tri].Clone();
                newId = oldToNew[tri] = newPoints++;
            }

            return newId;
        }

        /// <summary>
        /// PointF is a value type, so plain assignment copies it and no Clone is needed.
        /// </summary>
        private int CopyMapped(int tri, List<PointF> source, PointF[] vector, int[] oldToNew,
            ref int newPoints)
         {
            var newId = oldToNew[tri];
            if (newId == -1)
            {
                vector[newPoints] = source[tri];
                newId = oldToNew[tri] = newPoints++;
            }

            return newId;
        }

        /// <summary>
        /// After the base transform, triangle winding is flipped for reflections, and cached
        /// normals are transformed with xform rather than recomputed.
        /// </summary>
        public override void TransformBy(Transformation xform)
        {
            base.TransformBy(xform);
            if (xform.HasReflection) Utility.FlipTriangles(TriangleIndices);
            //Reflection: consider that trasformation by reflection also inverts the orientation of triangles loops
            if (cachedNormals != null) Utility.TransformNormals(xform, cachedNormals);
        }
        /// <summary>Removes duplicate Vertices (with respect to Tolerance.<see cref="Tolerance.ZeroTolerance"/>).</summary>
        public void Weld()
        {
            WeldAtReferenceCenter(false, true, false);
        }

        /// <summary>Removes duplicate Vertices within the given gap.</summary>
        /// <param name="maxGap">Tolerance for welding.</param>
        /// <param name="updateEdges">Compute again free and sharp edges.</param>
        public void Weld(double maxGap, bool updateEdges = false)
        {
            WeldWithGap(maxGap, updateEdges, true, false);
        }


        /// <summary>
        /// Forwards to Weld with the same gap and no edge update.
        /// </summary>
        [Obsolete("Does not actually skip any vertices anymore. Please use Weld instead.")]
        public void WeldFreeEdges(double maxGap)
        {
            Weld(maxGap, false);
        }

        [Obsolete("Does not actually skip any vertices anymore. Please use Weld instead.")]
        public void WeldFreeEdges()
        {
            Weld();
        }
    }
}
