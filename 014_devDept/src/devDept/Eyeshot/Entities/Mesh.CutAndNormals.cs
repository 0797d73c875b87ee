/*
 * Implements face selection, plane cutting, inside testing, normal computation and edge extraction
 * for a triangle mesh whose vertices live in jwc and whose triangles live in _triangles. Most
 * operations read those two arrays and rebuild derived state from them: _normals (indexed by the
 * normal slots of smooth triangles), jwj (a per-edge table of vertex pair, owning triangle and
 * duplicate marker) and _edges. Regen infers the mesh nature from the first vertex and triangle,
 * then fills in normals and edges that are missing. CutByPlane replaces vertices and triangles,
 * then recomputes normals, edge topology and edges in that order, because edges depend on the new
 * topology. Changes that need redrawing raise RegenMode instead of drawing directly.
 */
#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using devDept.Graphics;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Represents a mesh entity (composed of triangles).
    /// </summary>
    public partial class Mesh : Entity, IFace, IFaceSelectable, ISelectionModeHolder
    {
        /// <summary>
        /// Records face faceIndex as selected or deselected for the instance reached through
        /// parents, storing the result in the sub-item list returned by GetSelectionSubItems2.
        /// </summary>
        public void SetFaceSelection(int faceIndex, bool status, Stack<BlockReference> parents = null)
        {
            Environment.SelectionInfoSubItems.SetSubItemSelection<FaceElement>(selectionFilterType.Face, faceIndex, status, this, Faces, GetSelectionSubItems2(), parents);
        }

        public void ClearFacesSelection(Stack<BlockReference> parents = null)
        {
            // Selection entries are keyed by the parents path plus this mesh, so each block
            // instance of the same mesh has its own entry; only the entry for the given path is
            // removed, and a missing entry (index -1) is ignored.
            int index = Environment.SelectedItemBase.IndexOfItem(new Environment.SelectionInfoSubItems(parents, this), GetSelectionSubItems2());

            if (index >= 0)
                GetSelectionSubItems2().RemoveAt(index);
        }

        public void ClearFacesSelectionForAllInstances()
        {
            // Drops the face selection of every instance at once, unlike ClearFacesSelection,
            // which removes one path's entry.
            GetSelectionSubItems2().Clear();
        }

        internal override bool __n4a39c521caad7d00201d0e7f(Stack<BlockReference> parents, selectionStatusType status)
        {
            // Entity mode defers to the base check; Face mode answers true only when an entry for
            // this parents path exists and one of its faces has the given status; any other mode
            // yields false.
            switch (SelectionMode)
            {
                case selectionFilterType.Entity:
                    return base.__n4a39c521caad7d00201d0e7f(parents, status);
                case selectionFilterType.Face:
                    {
                        Environment.SelectionInfoSubItems item;
                        // The Count check skips the lookup when no face is selected anywhere.
                        if (GetSelectionSubItems2().Count > 0 && Environment.SelectionInfoItem.TryFindItem(parents, this, GetSelectionSubItems2(), out item))
                            return Environment.SelectionInfoSubItems.HasSubItemStatus(item.subItems, status);
                    }
                    break;
            }

            return false;
        }

        public FaceCollection Faces
        {
            get { return _faces; }
            // Stored selection refers to faces by index into the old collection, so replacing the
            // collection clears it to keep stale indices from pointing at unrelated faces.
            set
            {
                _faces = value;
                GetSelectionSubItems2().Clear();
            }
        }

        public bool IsAnyFaceSelected()
        {
            return Environment.SelectionInfoSubItems.HasSelectedSubItems(GetSelectionSubItems2());
        }

        /// <summary>
        /// Exposes the same face-selection list to the base class.
        /// </summary>
        internal override List<Environment.SelectionInfoSubItems> GetSelectionSubItems()
        {
            return GetSelectionSubItems2();
        }

        public void ResetSelectionMode()
        {
            // Falls back to whole-entity selection only when no face is still selected, so
            // switching mode never drops an active face selection.
            if (!IsAnyFaceSelected())
                SelectionMode = selectionFilterType.Entity;
        }

        internal void SetNature(natureType meshType, edgeStyleType meshEdgeStyle)
        {
            // Plain and Smooth carry no per-triangle color or texture data and map to the Polygon
            // nature; every other mesh nature maps to RichPolygon, the same pairing InferNature
            // uses.
            _meshNature = meshType;

            if (_meshNature == natureType.Plain || _meshNature == natureType.Smooth)
                entityNature = entityNatureType.Polygon;
            else
                entityNature = entityNatureType.RichPolygon;

            _edgeStyle = meshEdgeStyle;
        }

        public override object Clone()
        {
            return new Mesh(this);
        }

        /// <summary>
        /// Turns the mesh into one entity: with rememberAttributes a new Mesh sharing this mesh's
        /// vertex and normal arrays with smooth triangles, otherwise a TriangleBatch sharing the
        /// vertex and triangle arrays; forceSeparate hands the work to the base class and an empty
        /// mesh yields an empty array.
        /// </summary>
        internal override Entity[] Explode(Environment environment, bool backFacingStatus, bool rememberAttributes, bool forceSeparate)
        {
            if (forceSeparate)
                return base.Explode(environment, backFacingStatus, rememberAttributes, forceSeparate);

            if (_triangles.Length == 0)
                return new Entity[] { };

            Mesh newMesh;

            if (rememberAttributes)
            {
                newMesh = new Mesh();
                newMesh.jwc = jwc;
                newMesh._normals = _normals;

                // Only the first triangle is checked; when it is not smooth, each triangle m is
                // rebuilt as a SmoothTriangle whose three normal indices are all m, so triangle 5
                // reads _normals[5] at every corner, matching one normal per triangle as
                // ComputeFaceNormals produces.
                if (_triangles[0] is SmoothTriangle)
                    newMesh._triangles = _triangles;
                else
                {
                    newMesh._triangles = new IndexTriangle[_triangles.Length];
                    for (int m = 0; m < _triangles.Length; m++)
                    {
                        IndexTriangle tempTri = _triangles[m];
                        newMesh._triangles[m] = new SmoothTriangle(tempTri.V1, tempTri.V2, tempTri.V3, m, m, m);
                    }
                }

                newMesh.CopyAttributesFast(this);

                return new Entity[] { newMesh };
            }


            EntityList.TriangleBatch newListMesh = new EntityList.TriangleBatch();
            newListMesh.jwc = jwc;
            // Arrays are assigned, not copied, so the batch and this mesh see the same triangle
            // array.
            newListMesh._triangles = _triangles;
            newListMesh.CopyAttributesFast(this);

            return new Entity[] { newListMesh };
        }

        internal override Entity[] ToEntityArray()
        {
            return new Entity[] { this };
        }

        public override void Dispose()
        {
            base.Dispose();
            // Releases the edge and selection draw data after the base cleanup; Faces may be null,
            // hence the check.
            drawEdgesData.Dispose();
            drawSelectedData.Dispose();

            if (Faces != null)
                Faces.Clear();
        }


        /// <summary>
        /// Gets a value indicating if the point is inside or on the mesh.
        /// </summary>
        /// <param name="point">Point to query.</param>
        public bool IsPointInside(Point3D point)
        {
            // Probes along X first, then Z, then Y; a probe returning -1 is inconclusive and moves
            // on to the next axis. If all three are inconclusive, the final comparison with 1
            // makes the answer false.
            int res = ProbeInside(point, UtilityEx.apa.X);
            if (res != -1)
                return (res == 1);

            res = ProbeInside(point, UtilityEx.apa.Z);
            if (res != -1)
                return (res == 1);

            return (ProbeInside(point, UtilityEx.apa.Y) == 1);
        }

        private int ProbeInside(Point3D point, UtilityEx.apa dir)
        {
            // π/18 radians is 10 degrees; the second pair of segments uses this angle and gives
            // another try when the untilted ones return -1.
            const double angle = System.Math.PI / 18;
            Segment3D[] collection;
            int value = 0;
            collection = new Segment3D[4];

            Segment3D temp = UtilityEx.qjr(point, dir, point, point, 0);

            Segment3D temp2 = UtilityEx.qjr(point, dir, point, point, angle);
            // Each of the four segments starts or ends at the query point: point to P1 and P0 to
            // point, once for the untilted result and once for the tilted one.
            collection[0] = new Segment3D(point, temp.P1);
            collection[1] = new Segment3D(temp.P0, point);
            collection[2] = new Segment3D(point, temp2.P1);
            collection[3] = new Segment3D(temp2.P0, point);

            for (int i = 0; i < collection.Length; i++)
            {
                // A new tester is built for each segment from the current vertices, triangles and
                // edges; the first segment whose result is not -1 decides, and -1 is returned when
                // all four are inconclusive.
                InsideTester money = new InsideTester(jwc, _triangles, _edges);
                value = money.fux(collection[i], point, dir);

                if (value != -1)
                    return value;
            }

            return value;
        }

        public booleanFailureType CutBy(Plane plane)
        {
            // Without the flag the cut is capped only when the mesh is closed.
            return CutByPlane(plane, PlaneClipMode.SouldIncludeCloseBy);
        }

        public booleanFailureType CutBy(Plane plane, bool close)
        {
            // close false selects WillBeButDoesn, which never caps the cut; true leaves capping to
            // IsClosed.
            if (close)
                return CutByPlane(plane, PlaneClipMode.SouldIncludeCloseBy);
            return CutByPlane(plane, PlaneClipMode.WillBeButDoesn);
        }

        internal booleanFailureType CutByPlane(Plane plane, PlaneClipMode includeCloseBy)
        {
            // Pending vertex changes are regenerated first so the section, subdivision and normals
            // below work on current data.
            if (RegenMode == regenType.RegenAndCompile)
                Regen(0);

            ICurve[] Linee;
            bool rdg;
            // rdg decides whether the cut is capped: IfJustNotWillBe forces capping,
            // WillBeButDoesn disables it, and every other mode caps only closed meshes.
            switch (includeCloseBy)
            {
                case PlaneClipMode.IfJustNotWillBe:
                    rdg = true;
                    break;
                case PlaneClipMode.WillBeButDoesn:
                    rdg = false;
                    break;
                case PlaneClipMode.SouldIncludeCloseBy:
                    rdg = IsClosed;
                    break;
                default:
                    rdg = IsClosed;
                    break;
            }

            Linee = null;
            if (rdg)
            {
                // When capping, section curves are computed before the mesh is subdivided; an
                // empty section means the plane misses the mesh, and nothing is changed.
                Linee = Section(plane, 0);
                if (Linee.Length == 0)
                    return booleanFailureType.NotIntersecting;
            }
            // SubdivideBy returning 0 also aborts with NotIntersecting; when not capping this is
            // the only intersection check.
            if (SubdivideBy(plane) == 0)
                return booleanFailureType.NotIntersecting;

            List<Point3D> resultingVertices = new List<Point3D>();
            List<IndexTriangle> resultingTriangles = new List<IndexTriangle>();

            // initialization of vertices rebuilder
            int[] rebuilderVert_Index = new int[jwc.Length];
            // rebuilderVert_Index maps each old vertex index to its index in resultingVertices; -1
            // means the vertex has not been kept yet.
            for (int TempIndex = 0; TempIndex < rebuilderVert_Index.Length; TempIndex++)
            {
                rebuilderVert_Index[TempIndex] = -1;
            }

            // indexCount predicts the new index a curve vertex will receive; vertexCount counts
            // vertices actually added and is advanced by AddSplitTriangle through ref.
            int indexCount = 0;
            int vertexCount = 0;

            // initialization of Linee rebuilder
            int[][] rebuilderLine_Index;
            // rebuilderLine_Index mirrors the section curves: entry [curve][vertex] will hold the
            // new mesh index of that curve vertex or stay -1; it is null when the cut is not
            // capped.
            rebuilderLine_Index = Linee != null ? new int[Linee.Length][] : null;
            if (rebuilderLine_Index != null)
            {
                for (int tempLindex = 0; tempLindex < Linee.Length; tempLindex++)
                {
                    int currLineLength = ((Entity)Linee[tempLindex]).Vertices.Length;
                    rebuilderLine_Index[tempLindex] = new int[currLineLength];
                    for (int VertIndex = 0; VertIndex < currLineLength; VertIndex++)
                    {
                        rebuilderLine_Index[tempLindex][VertIndex] = -1;
                    }
                }
            }

            Point3D[] trianglePTS;
            //start of for each triangle in original
            foreach (IndexTriangle tri in Triangles)
            {
                trianglePTS = new Point3D[] { Vertices[tri.V1], Vertices[tri.V2], Vertices[tri.V3] };
                int[] triIndexes = new int[] { tri.V1, tri.V2, tri.V3 };

                // Triangles are kept or dropped whole by the signed distance of their centroid: a
                // negative distance means the back side and the triangle is kept, so the part on
                // the positive side of the plane is removed.
                Point3D triCentroid = ComputeCentroid(trianglePTS);

                // if triangle is at the backward of the plane
                if (plane.DistanceTo(triCentroid) < 0)
                {
                    if (Linee != null)
                    {
                        // rewrite collection
                        for (int tempindex = 0; tempindex < trianglePTS.Length; tempindex++)
                        {
                            Point3D vert = trianglePTS[tempindex];

                            for (int lindex = 0; lindex < Linee.Length; lindex++)
                            {
                                Entity le = (Entity)Linee[lindex];

                                int vertindex;
                                for (vertindex = 0; vertindex < le.Vertices.Length; vertindex++)
                                {
                                    // The first curve vertex equal to this corner gets the
                                    // corner's new index: the existing mapping when the old vertex
                                    // was already kept, otherwise the predicted indexCount.
                                    if (vert == le.Vertices[vertindex])
                                    {
                                        if (rebuilderVert_Index[triIndexes[tempindex]] >= 0)
                                            rebuilderLine_Index[lindex][vertindex] = rebuilderVert_Index[triIndexes[tempindex]];
                                        else
                                            rebuilderLine_Index[lindex][vertindex] = indexCount;
                                        break;
                                    }
                                }
                                // A match also ends the search over curves, so a corner is linked
                                // to at most one curve vertex.
                                if (vertindex < le.Vertices.Length)
                                    break;
                            }

                            // Only corners not kept before become new vertices, so only they
                            // advance the prediction.
                            if (rebuilderVert_Index[triIndexes[tempindex]] < 0)
                                indexCount++;
                        }
                    }

                    // repeat vertex removing too, maintaining the rectangle vertex order
                    this.AddSplitTriangle(resultingVertices, resultingTriangles, ref vertexCount, rebuilderVert_Index /*indexTranslation*/, tri, trianglePTS);

                    // Resynchronises the prediction with the real count after AddSplitTriangle has
                    // appended this triangle's new vertices.
                    indexCount = vertexCount;
                }
            }//end of for each triangle in original

            // The kept vertices replace the vertex array; old vertex indices are no longer valid
            // from here on.
            jwc = resultingVertices.ToArray();

            if (rdg && Linee != null)
            {
                #region Closing the cut faces

                int[] planedTriangles;
                int[][] beingcutTriangles;
                // For each entry e, planedTriangles[e] names the curve whose vertices are the
                // first argument to CreatePlanar and beingcutTriangles[e] lists the curves whose
                // vertices form the second.
                UtilityEx.qka(Linee, out planedTriangles, out beingcutTriangles, 1, plane);

                Mesh[] mymeshs = new Mesh[planedTriangles.Length];

                for (int e = 0; e < mymeshs.Length; e++) // for each mesh affected by the section
                {
                    IList<Point3D>[] triangleCollection;
                    triangleCollection = new IList<Point3D>[beingcutTriangles[e].Length];
                    for (int triCollindex = 0; triCollindex < beingcutTriangles[e].Length; triCollindex++)
                    {
                        triangleCollection[triCollindex] = ((Entity)Linee[beingcutTriangles[e][triCollindex]]).Vertices;
                    }

                    // Each cap is built as a separate planar mesh; only its triangles are carried
                    // over, re-indexed through mytranslate, while its own vertex array is
                    // discarded.
                    mymeshs[e] = CreatePlanar(((Entity)Linee[planedTriangles[e]]).Vertices, triangleCollection, _meshNature);

                    int[] mytranslate = new int[mymeshs[e].Vertices.Length];

                    // Cap vertices are matched by equality against the section curves and take the
                    // index stored in rebuilderLine_Index; a vertex found on no curve, or on a
                    // curve vertex never linked to a kept triangle, maps to -1.
                    for (int vi = 0; vi < mymeshs[e].Vertices.Length; vi++)
                    {
                        int lindex;
                        for (lindex = 0; lindex < Linee.Length; lindex++)
                        {
                            Entity le = (Entity)Linee[lindex];

                            int vertindex;
                            for (vertindex = 0; vertindex < le.Vertices.Length; vertindex++)
                            {
                                if (mymeshs[e].Vertices[vi] == le.Vertices[vertindex])
                                {
                                    mytranslate[vi] = rebuilderLine_Index[lindex][vertindex];
                                    break;
                                }
                            }
                            if (vertindex < le.Vertices.Length)
                                break;
                        }
                        if (lindex == Linee.Length)
                        {
                            mytranslate[vi] = -1;
                        }
                    }

                    foreach (IndexTriangle tri in mymeshs[e].Triangles)// for each triangle contained in the mesh
                    {
                        int v1 = mytranslate[tri.V1];
                        int v2 = mytranslate[tri.V2];
                        int v3 = mytranslate[tri.V3];

                        // A cap triangle is added only when all three corners map to kept
                        // vertices; it goes through the short AddTriangle overload, so its texture
                        // and normal indices are 0.
                        if (v1 != -1 && v2 != -1 && v3 != -1)
                        {
                            AddTriangle(this, v1, v2, v3, resultingTriangles);
                        }
                    }
                }

                #endregion
            }

            // Normals, then edge topology, then edges follow in this order, since edge extraction
            // reads the topology built from the new triangles and vertex count.
            _triangles = resultingTriangles.ToArray();

            UpdateNormals();
            jwj = Utility.GetEdgesWithoutDuplicates(_triangles, jwc.Length);
            ApplyEdgeStyle();
            // Geometry changed, so the mesh is marked for full regeneration and compile.
            RegenMode = regenType.RegenAndCompile;

            return booleanFailureType.Success;
        }

        // overload for rich triangles
        private static void AddTriangle(Mesh mesh, int V1, int V2, int V3, List<IndexTriangle> resultingTriangles, IndexTriangle originalTriangles)
        {
            int t1 = 0;
            int t2 = 0;
            int t3 = 0;
            int n1 = 0;
            int n2 = 0;
            int n3 = 0;
            switch (mesh._meshNature)
            {
                case natureType.RichPlain:
                    RichTriangle callThemAll = (RichTriangle)originalTriangles;

                    t1 = callThemAll.T1;
                    t2 = callThemAll.T2;
                    t3 = callThemAll.T3;

                    break;
                case natureType.RichSmooth:
                    RichSmoothTriangle callThemAll2 = (RichSmoothTriangle)originalTriangles;

                    t1 = callThemAll2.T1;
                    t2 = callThemAll2.T2;
                    t3 = callThemAll2.T3;
                    n1 = callThemAll2.N1;
                    n2 = callThemAll2.N2;
                    n3 = callThemAll2.N3;

                    break;
            }

            AddTriangle(mesh, V1, V2, V3, resultingTriangles, t1, t2, t3, n1, n2, n3);
        }
        private static void AddTriangle(Mesh mesh, int V1, int V2, int V3, List<IndexTriangle> resultingTriangles)
        {
            // Used for new triangles with no source triangle, such as cap triangles; all texture
            // and normal indices are 0.
            AddTriangle(mesh, V1, V2, V3, resultingTriangles, 0, 0, 0, 0, 0, 0);
        }

        private static void AddTriangle(Mesh mesh, int V1, int V2, int V3, List<IndexTriangle> resultingTriangles, int t1, int t2, int t3, int n1, int n2, int n3)
        {
            // Picks the triangle class from the mesh nature; color natures, Multicolor ones
            // included, stamp the mesh's current Color on each triangle, and smooth triangles get
            // their normal indices from the averaging in UpdateNormals.
            switch (mesh._meshNature)
            {
                case natureType.Plain:
                    resultingTriangles.Add(new IndexTriangle(V1, V2, V3));
                    break;
                case natureType.ColorPlain:
                case natureType.MulticolorPlain:
                    resultingTriangles.Add(new ColorTriangle(V1, V2, V3, mesh.Color));
                    break;
                case natureType.RichPlain:
                    resultingTriangles.Add(new RichTriangle(V1, V2, V3, t1, t2, t3));
                    break;
                case natureType.Smooth:
                    resultingTriangles.Add(new SmoothTriangle(V1, V2, V3));
                    break;
                case natureType.ColorSmooth:
                case natureType.MulticolorSmooth:
                    resultingTriangles.Add(new ColorSmoothTriangle(V1, V2, V3, mesh.Color));
                    break;
                case natureType.RichSmooth:
                    resultingTriangles.Add(new RichSmoothTriangle(V1, V2, V3, n1, n2, n3, t1, t2, t3));
                    break;
                default:
                    resultingTriangles.Add(new IndexTriangle(V1, V2, V3));
                    break;
            }
        }

        protected internal override bool InsideOrCrossingFrustum(FrustumParams data)
        {
            // In wireframe without internal wires triangles are not tested and the edge tests take
            // over; the two Evaluate methods are exact opposites, so exactly one kind of test
            // applies.
            if (!EvaluateIntersectTriangles(data))
                return false;

            return UtilityEx.InsideOrCrossingFrustum(data, jwc, _triangles);
        }

        protected internal override bool InsideOrCrossingScreenPolygon(ScreenPolygonParams data)
        {
            if (!EvaluateIntersectTriangles(data))
                return false;

            return UtilityEx.qkf(jwc, _triangles, data);
        }

        protected internal override bool ThroughTriangle(FrustumParams data)
        {
            return jww(data, jwc, _triangles);
        }

        protected internal override bool ThroughTriangleScreenPolygon(ScreenPolygonParams data)
        {
            return jwx(jwc, _triangles, data);
        }

        protected override bool EvaluateIntersectEdges(FrustumParams data)
        {
            return data.DisplayMode == rendererDisplayMode.Wireframe && !data.Environment.GetDisplayModeSettings().ShowInternalWires;
        }

        protected override bool EvaluateIntersectTriangles(FrustumParams data)
        {
            return data.DisplayMode != rendererDisplayMode.Wireframe || data.Environment.GetDisplayModeSettings().ShowInternalWires;
        }

        internal override bool IsEdgeInsideFrustum(FrustumParams data)
        {
            if (!EvaluateIntersectEdges(data))
                return false;

            Transformation trf = data.Transformation;

            // A null transformation means vertices are tested as stored; otherwise both endpoints
            // are multiplied by it first. Any single edge inside or crossing is enough to return
            // true.
            if (trf == null)
            {
                foreach (var line in Edges)
                {
                    if (Utility.IsSegmentInsideOrCrossing(data.Frustum, new Segment3D(jwc[line.V1], jwc[line.V2])))
                        return true;
                }
            }
            else
            {
                foreach (var line in Edges)
                {
                    if (Utility.IsSegmentInsideOrCrossing(data.Frustum, new Segment3D(trf * jwc[line.V1], trf * jwc[line.V2])))
                        return true;
                }
            }

            return false;
        }

        internal override bool IsEdgeInsideScreenPolygon(ScreenPolygonParams data)
        {
            if (!EvaluateIntersectEdges(data))
                return false;

            Transformation trf = data.Transformation;

            // Same scheme as IsEdgeInsideFrustum, tested against the screen polygon instead.
            if (trf == null)
            {
                foreach (var line in Edges)
                {
                    if (UtilityEx.qkg(jwc[line.V1], jwc[line.V2], data))
                        return true;
                }
            }
            else
            {
                foreach (var line in Edges)
                {
                    if (UtilityEx.qkg(trf * jwc[line.V1], trf * jwc[line.V2], data))
                        return true;
                }
            }

            return false;
        }

        #region Regen
        /// <summary>
        /// Regenerates this mesh when some of its vertices are changed.
        /// </summary>
        public override void Regen(RegenParams data)
        {
            // The nature is inferred before anything reads it; a mesh whose first vertex and
            // triangle match no known combination keeps its previous nature, and Null then raises
            // an exception.
            InferNature();

            if (_meshNature == natureType.Null) throw new EyeshotException(StringTable.Lookup(1541976735));

            // Normals and edges are computed only when missing, so Regen keeps ones set earlier.
            if (_normals == null)
                UpdateNormals();

            if (_edges == null)
            {
                ComputeEdges();
            }

            // Remove not selected faces.
            if (Faces != null) Faces.ClearIfNotSelected(GetSelectionSubItems2());

            base.Regen(data);
        }

        internal void UpdateEdgeTopology(bool forceCompute)
        {
            // LightWeight meshes skip the topology unless forceCompute is set; each row holds
            // vertex indices in columns 0 and 1, a triangle index in column 2 and -1 in column 3
            // for non-duplicate edges, as BuildEdgeArray reads it.
            if (forceCompute || !LightWeight)
            {                         
                jwj = Utility.GetEdgesWithoutDuplicates(_triangles, jwc.Length);
            }
        }

        private void InferNature()
        {
            // Empty or unset data leaves the nature as it is.
            if (jwc == null || jwc.Length == 0 || jwc[0] == null || 
                _triangles == null || _triangles.Length == 0 || _triangles[0] == null)
                return;

            // Only the first vertex and first triangle are examined, and triangle classes are
            // compared exactly, so a subclass does not match its base; e.g. PointRGB vertices with
            // IndexTriangle give MulticolorPlain, Point3D vertices with SmoothTriangle give
            // Smooth.
            bool ptsContainsColor = jwc[0] is PointRGB;

            if (!ptsContainsColor && _triangles[0].GetType() == typeof(IndexTriangle))
            {
                entityNature = entityNatureType.Polygon;
                _meshNature = natureType.Plain;
            }
            else if (!ptsContainsColor && _triangles[0].GetType() == typeof(ColorTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                _meshNature = natureType.ColorPlain;
            }
            else if (ptsContainsColor && _triangles[0].GetType() == typeof(IndexTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                _meshNature = natureType.MulticolorPlain;
            }
            else if (!ptsContainsColor && _triangles[0].GetType() == typeof(RichTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                _meshNature = natureType.RichPlain;
            }
            else if (!ptsContainsColor && _triangles[0].GetType() == typeof(SmoothTriangle))
            {
                entityNature = entityNatureType.Polygon;
                _meshNature = natureType.Smooth;
            }
            else if (!ptsContainsColor && _triangles[0].GetType() == typeof(ColorSmoothTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                _meshNature = natureType.ColorSmooth;
            }
            else if (ptsContainsColor && _triangles[0].GetType() == typeof(SmoothTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                _meshNature = natureType.MulticolorSmooth;
            }
            else if (!ptsContainsColor && _triangles[0].GetType() == typeof(RichSmoothTriangle))
            {
                entityNature = entityNatureType.RichPolygon;
                _meshNature = natureType.RichSmooth;
            }
        }

        /// <summary>
        /// Calculates triangle normals.
        /// </summary>
        public virtual void UpdateNormals()
        {
            // Plain natures get one face normal per triangle; smooth natures get per-corner
            // normals from Averaged or AveragedByAngle, and any other averaging value leaves
            // _normals as it is.
            switch (_meshNature)
            {
                case natureType.Plain:
                case natureType.ColorPlain:
                case natureType.MulticolorPlain:
                case natureType.RichPlain:
                    _normals = ComputeFaceNormals();
                    break;
                default:
                    {
                        switch (_normalAveraging)
                        {
                            case normalAveragingType.Averaged:
                                AverageNormals();
                                break;

                            case normalAveragingType.AveragedByAngle:
                                SmoothNormalsByAngle();
                                break;
                        }
                    }
                    break;
            }

            // Only None is upgraded, so a pending RegenAndCompile is not weakened.
            if (RegenMode == regenType.None)
                RegenMode = regenType.CompileOnly;
        }

        /// <summary>
        /// Computes averaged normals with angle to triangles.
        /// </summary>
        internal void SmoothNormalsByAngle()
        {
            Vector3D[] tmpTriangleNormals = ComputeFaceNormals();

            // Holds the cosine of the smoothing angle, so comparing dot products of unit normals
            // with it tests angles; e.g. a smoothing angle of π/6 gives about 0.866, so faces
            // meeting at under 30 degrees share a normal.
            double angle = Math.Cos(_smoothingAngle);

            // pointsTriConnections[v] lists every triangle using vertex v with a flag: 1 marks
            // triangles grouped with the current one, 2 marks corners whose normal index is
            // already assigned.
            List<IndexFlagPair>[] pointsTriConnections = new List<IndexFlagPair>[jwc.Length];
            for (int k = 0; k < jwc.Length; k++)
            {
                pointsTriConnections[k] = new List<IndexFlagPair>();
            }

            for (int t = 0; t < _triangles.Length; t++)
            {
                IndexTriangle tri = _triangles[t];
                pointsTriConnections[tri.V1].Add(new IndexFlagPair(t));
                pointsTriConnections[tri.V2].Add(new IndexFlagPair(t));
                pointsTriConnections[tri.V3].Add(new IndexFlagPair(t));
            }

            List<Vector3D> newNormals = new List<Vector3D>(_triangles.Length * 3);

            for (int i = 0; i < pointsTriConnections.Length; i++)
            {
                int count = pointsTriConnections[i].Count;

                // Each unassigned triangle m is compared only with later triangles at this vertex
                // and against m's own normal, not the growing sum, so grouping is not transitive
                // and a triangle joins only the first group that reaches it.
                for (int m = 0; m < count; m++)
                {
                    IndexFlagPair tempTR = pointsTriConnections[i][m];

                    if (tempTR.Flags == 2)
                        continue;

                    Vector3D tempTriCurNormal = tmpTriangleNormals[tempTR.Index];
                    Vector3D averagingNormal = tempTriCurNormal;
                    bool averagingDone = false;

                    for (int n = m + 1; n < count; n++)
                    {
                        IndexFlagPair tempTR2 = pointsTriConnections[i][n];

                        if (tempTR2.Flags == 2)
                            continue;

                        Vector3D tempTriCurNormal2 = tmpTriangleNormals[tempTR2.Index];

                        if (tempTriCurNormal.X * tempTriCurNormal2.X     //x current +  //x next +
                           + tempTriCurNormal.Y * tempTriCurNormal2.Y    //y current +  //y next +
                           + tempTriCurNormal.Z * tempTriCurNormal2.Z    //z current +  //z next =
                                > angle)
                        {
                            averagingNormal += tempTriCurNormal2;
                            pointsTriConnections[i][m] = new IndexFlagPair(tempTR.Index, 1);
                            pointsTriConnections[i][n] = new IndexFlagPair(tempTR2.Index, 1);

                            averagingDone = true;
                        }
                    }

                    // A group gets one new normal, the normalized sum, shared by all flagged
                    // corners; e.g. three grouped triangles at vertex i add one entry to
                    // newNormals and each stores its index in the N slot whose V equals i.
                    if (averagingDone)
                    {
                        averagingNormal.Normalize();
                        int currentNormalIndex = -1;
                        for (int Nindex = m; Nindex < count; Nindex++)
                        {
                            IndexFlagPair tempTRin = pointsTriConnections[i][Nindex];

                            if (tempTRin.Flags != 1)
                                continue;

                            if (currentNormalIndex == -1)
                            {
                                newNormals.Add(averagingNormal);
                                currentNormalIndex = newNormals.Count - 1;
                            }

                            // For non-smooth natures the index write is skipped, but the corners
                            // are still marked as done.
                            switch (_meshNature)
                            {
                                case natureType.Smooth:
                                case natureType.ColorSmooth:
                                case natureType.MulticolorSmooth:
                                case natureType.RichSmooth:
                                    if (((IndexLine)_triangles[tempTRin.Index]).V1 == i)
                                        ((SmoothTriangle)_triangles[tempTRin.Index]).N1 = currentNormalIndex;
                                    else if (((IndexLine)_triangles[tempTRin.Index]).V2 == i)
                                        ((SmoothTriangle)_triangles[tempTRin.Index]).N2 = currentNormalIndex;
                                    else
                                        ((SmoothTriangle)_triangles[tempTRin.Index]).N3 = currentNormalIndex;
                                    break;
                            }

                            pointsTriConnections[i][Nindex] = new IndexFlagPair(tempTRin.Index, 2);
                        }
                    }
                    else
                    {
                        // No later triangle was close enough, so this corner keeps its own face
                        // normal as a separate entry.
                        IndexFlagPair tempTRo = pointsTriConnections[i][m];
                        newNormals.Add(tmpTriangleNormals[tempTRo.Index]);
                        int tempNindex = newNormals.Count - 1;

                        if (((IndexLine)_triangles[tempTRo.Index]).V1 == i)
                        {
                            ((SmoothTriangle)_triangles[tempTRo.Index]).N1 = tempNindex;
                        }
                        else if (((IndexLine)_triangles[tempTRo.Index]).V2 == i)
                        {
                            ((SmoothTriangle)_triangles[tempTRo.Index]).N2 = tempNindex;
                        }
                        else
                        {
                            ((SmoothTriangle)_triangles[tempTRo.Index]).N3 = tempNindex;
                        }

                        pointsTriConnections[i][m] = new IndexFlagPair(tempTRo.Index, 2);
                    }
                }
            }

            // Each vertex yields one normal per group, so the array size ranges from the number of
            // used vertices up to three per triangle.
            _normals = newNormals.ToArray();
        }
        
        /// <summary>
        /// Computes averaged normals
        /// </summary>
        internal void AverageNormals()
        {
            // Every corner at a vertex receives the same normal, the normalized sum of the face
            // normals of all triangles using it, with no angle limit.
            Vector3D[] tmpTriangleNormals = ComputeFaceNormals();

            List<IndexFlagPair>[] pointsTriConnections = new List<IndexFlagPair>[jwc.Length];
            for (int k = 0; k < jwc.Length; k++)
            {
                pointsTriConnections[k] = new List<IndexFlagPair>();
            }

            for (int t = 0; t < _triangles.Length; t++)
            {
                IndexTriangle tri = _triangles[t];
                pointsTriConnections[tri.V1].Add(new IndexFlagPair(t));
                pointsTriConnections[tri.V2].Add(new IndexFlagPair(t));
                pointsTriConnections[tri.V3].Add(new IndexFlagPair(t));
            }

            List<Vector3D> resultingNormals = new List<Vector3D>(_triangles.Length * 3);

            int count;
            for (int i = 0; i < pointsTriConnections.Length; i++)
            {
                count = pointsTriConnections[i].Count;
                Vector3D averagingNormal = new Vector3D();

                for (int c = 0; c < count; c++)
                {
                    IndexFlagPair tempTR = pointsTriConnections[i][c];
                    Vector3D tempTriCurNormal = tmpTriangleNormals[tempTR.Index];
                    averagingNormal += tempTriCurNormal;
                }

                // Summing unit face normals weighs every triangle equally regardless of its area.
                averagingNormal.Normalize();

                int currentNormalIndex = -1;
                for (int Nindex = 0; Nindex < count; Nindex++)
                {
                    IndexFlagPair tempTRin = pointsTriConnections[i][Nindex];

                    // A vertex used by no triangle adds no normal, so indices into _normals follow
                    // the order of used vertices rather than vertex indices.
                    if (currentNormalIndex == -1)
                    {
                        resultingNormals.Add(averagingNormal);
                        currentNormalIndex = resultingNormals.Count - 1;
                    }

                    if (((IndexLine)_triangles[tempTRin.Index]).V1 == i)
                        ((SmoothTriangle)_triangles[tempTRin.Index]).N1 = currentNormalIndex;
                    else if (((IndexLine)_triangles[tempTRin.Index]).V2 == i)
                        ((SmoothTriangle)_triangles[tempTRin.Index]).N2 = currentNormalIndex;
                    else
                        ((SmoothTriangle)_triangles[tempTRin.Index]).N3 = currentNormalIndex;
                }
            }

            _normals = resultingNormals.ToArray();

            return;
        }

        internal Vector3D[] ComputeFaceNormals()
        {
            return ComputeFaceNormals(_triangles, jwc);
        }

        /// <summary>
        /// Returns one unit normal per triangle, in triangle order.
        /// </summary>
        static private Vector3D[] ComputeFaceNormals(IList<IndexTriangle> triangles, Point3D[] vertices)
        {
            int n = triangles.Count;
            Vector3D[] tn = new Vector3D[n];

            for (int j = 0; j < n; j++)
            {
                IndexTriangle t = triangles[j];

                Point3D p1 = vertices[t.V1];
                Point3D p2 = vertices[t.V2];
                Point3D p3 = vertices[t.V3];

                // C is P1 - P3 and cp2 is P2 - P1; their cross product equals (P2-P1) × (P3-P1).
                // Example: P1=(0,0,0), P2=(1,0,0), P3=(0,1,0) gives C=(0,-1,0), cp2=(1,0,0) and
                // normal (0,0,1), so corners counterclockwise seen from +Z face +Z.
                double[] C = new double[] { p1.X - p3.X, p1.Y - p3.Y, p1.Z - p3.Z };
                double[] cp2 = new double[3] { p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z };

                // normal = (P2-P1) ^ (P3-P1)
                tn[j] = new Vector3D(C[1] * cp2[2] - C[2] * cp2[1],
                                     C[2] * cp2[0] - C[0] * cp2[2],
                                     C[0] * cp2[1] - C[1] * cp2[0]);

                // A degenerate triangle with collinear corners has a zero cross product, fails to
                // normalize and gets AxisX, so the array never holds a zero vector.
                if (!tn[j].Normalize())
                    tn[j] = Vector3D.AxisX;
            }

            return tn;
        }
        #endregion

        public virtual void ComputeEdges()
        {
            // Rebuilds _edges from the current edge style, then asks for a recompile only when
            // nothing else is pending.
            ApplyEdgeStyle();

            if (RegenMode == regenType.None)
                RegenMode = regenType.CompileOnly;
        }

        private void ApplyEdgeStyle()
        {
            // LightWeight meshes keep whatever _edges they already have.
            if (LightWeight)
                return;

            // Free takes every non-duplicate edge from the topology as stored; Sharp asks
            // GetFeatureEdges for edges using the smoothing angle; None and other styles leave
            // _edges unchanged.
            switch (_edgeStyle)
            {
                default:
                    // nothing to do
                    break;

                case edgeStyleType.Free:
                    _edges = ExtractEdges(_triangles, false);
                    break;

                case edgeStyleType.Sharp:

                    _edges = GetFeatureEdges(_smoothingAngle, _triangles, jwc);

                    break;

                case edgeStyleType.None:
                    break; // nothing to do
            }
        }

        private IndexLine[] ExtractEdges(IList<IndexTriangle> triangles, bool force)
        {
            // The edge topology is built on demand, forced even for LightWeight meshes.
            if (jwj == null)
                UpdateEdgeTopology(true);

            return BuildEdgeArray(triangles, force);
        }

        public void FlipOutward()
        {
            // Finds the triangle holding the highest vertex by Z, ties keeping the first found; if
            // the vector built from its three corners points more than 90 degrees away from +Z,
            // FlipNormal is called.
            double maxZ = double.MinValue;
            int maxIndex = 0;

            for (int i = 0; i < _triangles.Length; i++)
            {
                IndexTriangle tempTri = _triangles[i];

                if (jwc[tempTri.V1].Z > maxZ)
                {
                    maxZ = jwc[tempTri.V1].Z;
                    maxIndex = i;
                }
                if (jwc[tempTri.V2].Z > maxZ)
                {
                    maxZ = jwc[tempTri.V2].Z;
                    maxIndex = i;
                }
                if (jwc[tempTri.V3].Z > maxZ)
                {
                    maxZ = jwc[tempTri.V3].Z;
                    maxIndex = i;
                }
            }

            IndexTriangle triangle = _triangles[maxIndex];
            Vector3D normal = new Vector3D(jwc[triangle.V1], jwc[triangle.V2], jwc[triangle.V3]);

            if (Vector3D.AngleBetween(normal, Vector3D.AxisZ) > Math.PI / 2)
            {
                FlipNormal();
            }
        }

        private IndexLine[] BuildEdgeArray(IList<IndexTriangle> triangles, bool force)
        {
            List<IndexLine> lineArr = new List<IndexLine>();

            // With force, each edge is oriented like the triangle in column 2 and swapped when
            // stored against its winding; without force it is taken as stored. Rows whose column 3
            // is not -1 are skipped either way.
            if (force)
            {
                for (int i = 0; i < jwj.GetLength(0); i++)
                {
                    if (jwj[i, 3] == -1) // not duplicate
                    {
                        if (IsEdgeReversed(triangles[jwj[i, 2]], jwj[i, 0], jwj[i, 1]))
                            lineArr.Add(new IndexLine(jwj[i, 1], jwj[i, 0]));
                        else
                            lineArr.Add(new IndexLine(jwj[i, 0], jwj[i, 1]));
                    }
                }
            }
            else
            {
                for (int i = 0; i < jwj.GetLength(0); i++)
                {
                    if (jwj[i, 3] == -1) // not duplicate
                    {
                        lineArr.Add(new IndexLine(jwj[i, 0], jwj[i, 1]));
                    }
                }
            }

            return lineArr.ToArray();
        }

        static private bool IsEdgeReversed(IndexTriangle tri, int V1, int V2)
        {
            // Returns false when (V1, V2) follows the winding V1→V2→V3→V1; any other pair,
            // including one not in the triangle, counts as reversed. E.g. for triangle (4,7,9),
            // (7,9) is not reversed while (9,7) is.
            if (V1 == tri.V1 && V2 == tri.V2) return false;
            if (V1 == tri.V2 && V2 == tri.V3) return false;
            if (V1 == tri.V3 && V2 == tri.V1) return false;

            return true;
        }
    }
}
