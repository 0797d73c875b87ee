using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;
using System.Xml.Linq;
using System.Text;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Defines a 3D triangle mesh.<br />
    /// Of the Rhinoceros-like commands that work with all Entities, this Entity supports:<br />
    /// All Transformations, Visual Styles, Color Methods, Blank Status and Model/Paperspace.
    /// </summary>
    /// <remarks>
    /// You can create meshes by following different ways:
    /// <list type="number">
    /// <item><term>
    /// Start with an empty mesh and build it manually by using <see cref="MergeWith(Quad)">MergeWith methods</see>.
    /// <code source = "Examples/VBNET/Entities/Mesh/SamplesVB.vb" region = "CreateManually" lang = "VB.NET" title ="Creating a mesh by merging quads into an initially empty one (example)" />
    /// <code source = "Examples/CS/Entities/Mesh/SamplesCS.cs" region = "CreateManually" lang = "C#" title ="Creating a mesh by merging quads into an initially empty one (example)" />
    /// </term></item>
    /// <item><term>
    /// Start with a mesh and build the desired shape getting free access to its internal triangles.
    /// <code source = "Examples/VBNET/Entities/Mesh/SamplesVB.vb" region = "NewFromShape" lang = "VB.NET" title ="Creating a mesh by triangulating a profile and merging toghether two of them (example)" />
    /// <code source = "Examples/CS/Entities/Mesh/SamplesCS.cs" region = "NewFromShape" lang = "C#" title ="Creating a mesh by triangulating a profile and merging toghether two of them (example)" />
    /// </term></item>
    /// <item><term>
    /// Import a mesh from a file.
    /// <code source = "Examples/Vbnet/Entities/Mesh/SamplesVB.vb" region = "NewFromFile" lang = "VB.NET" title ="Loading a mesh from a DWG file (example)" />
    /// <code source = "Examples/CS/Entities/Mesh/SamplesCS.cs" region = "NewFromFile" lang = "C#" title ="Loading a mesh from a DWG file (example)" />
    /// </term></item>
    /// </list>
    /// <img src="Entity_Mesh.png" />
    /// </remarks>
    public partial class Mesh : Entity, IFace, IFaceSelectable, ISelectionModeHolder
    {
        /// <summary>
        /// String representation for debug purposes.
        /// </summary>
        public override string Dump()
        {
            StringBuilder result = new StringBuilder(base.Dump());

            result.AppendLine("Mesh Nature: " + _meshNature);
            // IsClosed only reflects the first 100 elements checked, per the label.
            result.AppendLine("IsClosed (based on the first 100): " + IsClosed);
            result.AppendLine("_edgeStyle: " + _edgeStyle);
            result.AppendLine("NormalAveragingMode: " + NormalAveragingMode);
            result.AppendLine("_triangles.Count: " + _triangles.Length);
            result.AppendLine("_edges.Count: " + (_edges != null ? _edges.Length : 0));
            result.AppendLine("_angleEdgeM: " + _smoothingAngle);

            return result.ToString();
        }

        /// <summary>
        /// Gets or sets whether a mesh is just adding/modifying the triangles and the vertices without discarding other internal arrays (like edges and others).<br />
        /// If set to true subsequent triangles addition will be done in a faster way, but some specific mesh methods won't show the wanted result, so set it to false before performing any of them.
        /// </summary>
        public bool LightWeight
        {
            get { return _lightWeight; }
            set
            {
                // Switching from lightweight back to full mode forces a full regen, because edge
                // data was dropped while lightweight.
                if (value != _lightWeight && !value)
                {
                    RegenMode = regenType.RegenAndCompile;
                }

                _lightWeight = value;

                // Entering lightweight mode throws away edge drawing data and the cached arrays,
                // so they must be rebuilt once lightweight is turned off.
                if (value)
                {
                    drawEdgesData.Dispose();
                    _edges = null;

                    jwj = null;
                    jwi = null;
                }
            }
        }

        /// <summary>
        /// Gets the Triangles indexes which make up the selected face.
        /// </summary>
        /// <param name="triangleIndex">Index of a triangle that make up the face and that will be used to identify the other triangles forming part of the same face.<br />
        /// To get it you can iterate this property and check if the triangle is selected.</param>
        /// <param name="adjacentNormalAngle">Maximum angle between a triangle belonging to the face and other triangles, in radiants.<br/>
        /// The two triangles needs to have a similar normal vector's direction to belong to the same face.</param>
        /// <returns>The triangles indexes list.</returns>
        public List<int> GetFaceTriangles(int triangleIndex, double adjacentNormalAngle)
        {
            // The angle is in radians and compared strictly; the start triangle is always
            // included.
            return CollectFaceTriangles(triangleIndex, adjacentNormalAngle);
        }

        public selectionFilterType SelectionMode
        {
            get { return _selectionMode; }
            set { _selectionMode = value; }
        }

        protected internal override bool SelectedInternal()
        {
            // Anything but whole-entity mode counts as sub-item (face) selection.
            return (SelectionMode != selectionFilterType.Entity);
        }

        internal List<int> CollectFaceTriangles(
            int startTriangle, double normalAngleThresholdRadiant)
        {
            bool[] triangleChecked = new bool[Triangles.Length];
            List<int> retVal = new List<int>();
            LinkedList<SharedEdge>[] linkedList;         
            // Edges are gathered once per call into lists indexed by vertex, so each call costs a
            // full pass over all triangles whatever the size of the face found.
            devDept.Geometry.Utility.GetEdgesWithoutDuplicates(Triangles, Vertices.Length, out linkedList);

            FloodFaceTriangles(startTriangle, triangleChecked, linkedList, normalAngleThresholdRadiant, retVal);

            return retVal;
        }

        private void FloodFaceTriangles(int startTriangle, bool[] triangleChecked, LinkedList<SharedEdge>[] linkedList, 
            double normalAngleRadiant, List<int> retVal)
        {
            LinkedList<int> trianglesToCheck = new LinkedList<int>();
            trianglesToCheck.AddFirst(startTriangle);

            // Triangles are pushed with AddFirst and popped from the front, so the fill runs depth
            // first as a stack. A triangle can be queued more than once before it is visited; the
            // checked flag below makes later copies do nothing.
            while (trianglesToCheck.First != null)
            {
                startTriangle = trianglesToCheck.First.Value;
                trianglesToCheck.RemoveFirst();
                IndexTriangle it = Triangles[startTriangle];
                Vector3D triangleNormal = ComputeTriangleNormal(startTriangle);

                var order = new List<int>();

                order.Add(it.V1);
                order.Add(it.V2);
                order.Add(it.V3);
                order.Sort();

                int v1, v2, v3;
                v1 = order[0];
                v2 = order[1];
                v3 = order[2];

                // Only the first visit adds the triangle and spreads to its neighbours, so every
                // triangle appears once in the result even when reached along several edges.
                if (!triangleChecked[startTriangle])
                {
                    triangleChecked[startTriangle] = true;

                    retVal.Add(startTriangle);

                    // The three vertex indices are sorted so each edge is looked up from its lower
                    // vertex: edges (v1,v2) and (v1,v3) sit in v1's list and (v2,v3) in v2's list,
                    // each stored with V2 as the higher index.
                    foreach (SharedEdge idx in linkedList[v1])
                    {
                        if (idx.V2 == v2)
                            QueueAdjacentTriangle(startTriangle, triangleChecked, triangleNormal, normalAngleRadiant, idx, trianglesToCheck);
                        else if (idx.V2 == v3)
                        {
                            QueueAdjacentTriangle(startTriangle, triangleChecked, triangleNormal, normalAngleRadiant, idx, trianglesToCheck);
                        }
                    }

                    foreach (SharedEdge idx in linkedList[v2])
                    {
                        if (idx.V2 == v3)
                        {
                            QueueAdjacentTriangle(startTriangle, triangleChecked, triangleNormal, normalAngleRadiant, idx, trianglesToCheck);
                            // Only one edge is expected to join v2 to v3, so the search stops at
                            // the first match.
                            break;
                        }
                    }
                }
            }
        }

        private void QueueAdjacentTriangle(int startTriangle, bool[] triangleChecked, Vector3D triangleNormal, double normalAngleRadiant, SharedEdge idx, 
            LinkedList<int> trianglesToCheck)
        {
            // Mum and Dad are the two triangles that share the edge. When the current triangle is
            // Mum the neighbour is Dad, and a negative Dad means the edge has no second triangle,
            // such as a border edge, so nothing is queued.
            if (idx.Mum == startTriangle)
            {
                int amalgamatedTriangleIndex = idx.Dad;
                if (idx.Dad >= 0 && !triangleChecked[amalgamatedTriangleIndex])
                {
                    Vector3D amalgamatedTriangleNormal = ComputeTriangleNormal(amalgamatedTriangleIndex);
                    // The test is strictly less than, so with a threshold of 0 no neighbour ever
                    // joins and the result holds only the start triangle.
                    if (Vector3D.AngleBetween(triangleNormal, amalgamatedTriangleNormal) < normalAngleRadiant)
                    {
                        trianglesToCheck.AddFirst(amalgamatedTriangleIndex);
                        return;
                    }
                }
            }
            else if (!triangleChecked[idx.Mum])
            {
                int amalgamatedTriangleIndex = idx.Mum;
                Vector3D amalgamatedTriangleNormal = ComputeTriangleNormal(amalgamatedTriangleIndex);
                if (Vector3D.AngleBetween(triangleNormal, amalgamatedTriangleNormal) < normalAngleRadiant)
                    trianglesToCheck.AddFirst(amalgamatedTriangleIndex);
            }
        }

        private Vector3D ComputeTriangleNormal(int startTriangle)
        {
            IndexTriangle it = Triangles[startTriangle];

            Vector3D triangleNormal;
            // Triangles with per-vertex normals get a face normal from the normalized sum of their
            // three vertex normals. Other triangles read Normals at the triangle's own index, so
            // Normals must then hold one entry per triangle.
            if (it is ITriangleSupportsNormals)
            {
                ITriangleSupportsNormals its = (ITriangleSupportsNormals)it;
                triangleNormal = Normals[its.N1] + Normals[its.N2] + Normals[its.N3];
                triangleNormal.Normalize();
            }
            else
                triangleNormal = Normals[startTriangle];
            return triangleNormal;
        }

        internal override void ApplySelectionStatus(selectionStatusType value)
        {
            // Clears face selection on this mesh for the given status before the entity status
            // changes.
            Environment.SelectionInfoSubItems.ClearSelection(value, this, kdq());
                
            // A permanent selection switches the mesh back to whole-entity selection mode.
            if (value == selectionStatusType.Permanent)
                SelectionMode = selectionFilterType.Entity;
        }

        /// <summary>
        /// Determines whether a face is selected or not (to select a whole mesh use SelectionStatus).
        /// </summary>
        /// <param name="faceIndex">Index of the face.</param>
        /// <param name="selectionState">Whether the face should be selected or not.</param>
        /// <param name="parents">When the selection is done at lower levels of the tree, this parameters specifies the path of the various parents.</param>
        [Obsolete("Use SetFaceSelection()")]
        public void SelectFace(int faceIndex, bool selectionState, Stack<BlockReference> parents = null)
        {
        	Environment.SelectionInfoSubItems.SetSubItemSelection<FaceElement>(selectionFilterType.Face, faceIndex, selectionState, this, Faces, kdq(), parents);
        }

        internal override List<Environment.SelectedSubItem> GetSelectedSubItems(Stack<BlockReference> parents, selectionStatusType selectionStatus)
        {
            // When Faces is null the face count passed in is 0.
            return CollectSelectedFaces(parents, this, kdq(), selectionStatus, Faces != null ? Faces.Count : 0);
        }

        internal static List<Environment.SelectedSubItem> CollectSelectedFaces(Stack<BlockReference> parents, ISelectableItem item, List<Environment.SelectionInfoSubItems> faceElements,
            selectionStatusType selectionStatus, int sizeIfNull)
        {
            var retVal = new List<Environment.SelectedSubItem>();

            var faces = Environment.SelectionInfoItemBase.GetOrAddItem<Environment.SelectionInfoSubItems>(
               parents, item, null, faceElements, sizeIfNull, null);

            // When there is no selection data, or it is empty, an empty list is returned.
            if (faces == null || faces.subItems == null || faces.subItems.Length == 0)
                return retVal;

            for (int i = 0; i < faces.subItems.Length; i++)
            {
                // Each face index whose state matches the status is reported together with the
                // parent path.
                if (faces.subItems[i].lzv(selectionStatus))
                    retVal.Add(new Environment.SelectedFace(parents, item, i));

                faces.subItems[i].lzw(selectionStatus);
            }

            return retVal;
        }

        /// <summary>
        /// Gets xml element representing this mesh.
        /// </summary>
        public override System.Xml.Linq.XElement GetXElement(bool includeAttributes = true)
        {
            XElement parent = new XElement("Mesh", GetXAttributes(includeAttributes));

            XElement vertices = new XElement("Vertices");
            AddVerticesToXElement(vertices);
            parent.Add(vertices);

            XElement triangles = new XElement("Triangles");
            // Only vertices and triangles are written; normals, edges and texture coordinates are
            // not.
            for (int i = 0; i < this._triangles.Length; i++)
            {
                IndexTriangle it = this._triangles[i];
                triangles.Add(it.GetXElement());
            }
            parent.Add(triangles);

            return parent;
        }

        internal static void ProjectToPlane(IList<Point3D> profile, IList<IList<Point3D>> holes, Plane plane,
            out IList<Point2D> profile2D, out IList<IList<Point2D>> holes2D)
        {
            // Transform profile and holes in 2D point.
            Transformation tt = new Transformation();
            
            // The rotation maps the given plane onto XY. The cast to Point2D then drops Z, so
            // points off the plane lose their distance from it.
            tt.Rotation(plane, Plane.XY);

            profile2D = new Point2D[profile.Count];

            for (int i = 0; i < profile.Count; i++)
                profile2D[i] = (Point2D)(tt * profile[i]);

            // Null holes give null 2D holes rather than an empty list.
            if (holes == null)
            {
                holes2D = null;
            }
            else
            {
                holes2D = new Point2D[holes.Count][];
                {
                    for (int i = 0; i < holes.Count; i++)
                    {
                        holes2D[i] = new Point2D[holes[i].Count];
                        for (int j = 0; j < holes[i].Count; j++)
                        {
                            holes2D[i][j] = (Point2D)(tt * holes[i][j]);
                        }
                    }
                }
            }
        }

        private void SetFromPlanarData(Point2D[] profile2D, IndexTriangle[] t)
        {          
            // The 2D profile becomes the vertex list at Z = 0, and each triangle is rebuilt in the
            // type that matches the mesh nature, so the existing triangle type is not kept.
            this.jwc = new Point3D[profile2D.Length];
            for (int i = 0; i < profile2D.Length; i++)
                this.jwc[i] = devDept.Geometry.UtilityEx.qkq(this._meshNature, profile2D[i].X, profile2D[i].Y, 0);

            this._triangles = new IndexTriangle[t.Length];
            for (int i = 0; i < t.Length; i++)
            {
                IndexTriangle it = t[i];
                _triangles[i] = devDept.Geometry.UtilityEx.qkp(_meshNature, it.V1, it.V2, it.V3);
                SetBeigeColor(_meshNature, _triangles[i]);
            }

            RegenMode = regenType.RegenAndCompile;
        }

        internal static void TransformPoints(Plane plane, IList<Point3D> points, int pointsCount)
        {
            // The transformation maps the plane's local frame (origin and axes) into world space.
            Transformation tt = new Transformation(plane.Origin, plane.AxisX, plane.AxisY, plane.AxisZ);

            // Only the first pointsCount items are transformed; the list can be longer. Whether a
            // point is PointRGB is judged from the first one and applied to all, so a mixed list
            // is not expected.
            if (pointsCount > 0)
            {
                if (points[0] is PointRGB)
                {
                    // Multiplying as PointRGB keeps the colour through the transformation.
                    for (int i = 0; i < pointsCount; i++)
                        points[i] = (Point3D)(tt * (PointRGB) points[i]);
                }
                else
                {
                for (int i = 0; i < pointsCount; i++)
                    points[i] = tt * points[i];
                }
            }
        }

        /// <summary>
        /// Combines the vertices, triangles and edges of one mesh with the current mesh, and recalculates all edges.
        /// </summary>
        /// <param name="mesh">The mesh which will have its triangles, vertices and edges combined with the current mesh.</param>
        /// <param name="weldNow">Indicates the deletion of exactly matching vertices and triangles.</param>
        /// <param name="recomputeEdges">Indicates, if true, the recalculation of all edges to include those lying astride on
        /// the two meshes, or if false, the combination of only the edges from both meshes.  </param>
        public void MergeWith(Mesh mesh, bool weldNow = true, bool recomputeEdges = true)
        {
			// Triangle and vertex types follow the nature, so meshes of different natures cannot
			// share one set of arrays.
			if (_meshNature != mesh._meshNature)
            {
                throw new EyeshotException("To merge two meshes they need to have the same nature. Nature of the current mesh is " + _meshNature + " while nature of the merged mesh is " + mesh._meshNature + ".");
            }

            // Add vertices of "mesh" to the current mesh.
            int firstMeshPointIdx = jwc.Length;
            int additionalVerticesCount = mesh.jwc.Length;

            Array.Resize(ref jwc, firstMeshPointIdx + additionalVerticesCount);
            // Merged vertices are appended after the existing ones. Every merged index is shifted
            // by the old vertex count: with 10 current vertices, a merged triangle (0,1,2) becomes
            // (10,11,12).
            for (int i = 0; i < additionalVerticesCount; i++)
                jwc[i + firstMeshPointIdx] = (Point3D)((Point2D)mesh.jwc[i]).Clone();            

            // Add normals of "mesh" to the current mesh.
            int firstMeshNormalIdx = 0;
            // Normals are kept only when both meshes have them. Otherwise the result has none, and
            // firstMeshNormalIdx stays 0, so normal indices are not shifted.
            if (_normals != null && mesh.Normals != null)
            {
                firstMeshNormalIdx = _normals.Length;
                Array.Resize(ref _normals, firstMeshNormalIdx + mesh._normals.Length);

                for (int i = 0; i < mesh._normals.Length; i++)
                    _normals[i + firstMeshNormalIdx] = (Vector3D)((Point2D)mesh._normals[i]).Clone();
            }
            else
                _normals = null;

            // Add triangles of "mesh" to the current mesh.
            int firstMeshTriangleIndex = _triangles.Length;
            Array.Resize(ref _triangles, firstMeshTriangleIndex + mesh._triangles.Length);
            int firstTexCoord = 0;

            // Texture coordinates are joined whenever the merged mesh has some; the merged T1..T3
            // indices are shifted by the old count held in firstTexCoord.
            if (mesh._texCoords != null && mesh._texCoords.Length != 0)
            {
                if (_texCoords == null)
                    _texCoords = new PointF[mesh._texCoords.Length];
                else
                {
                    firstTexCoord = _texCoords.Length;
                    Array.Resize(ref _texCoords, firstTexCoord + mesh._texCoords.Length);
                }

                for (int i = 0; i < mesh._texCoords.Length; i++)
                    _texCoords[i + firstTexCoord] = mesh._texCoords[i];
            }

            // When the current mesh started with no triangles, slot 0 is still null after the
            // resize. It borrows the merged mesh's first triangle so the type tests below can pick
            // a branch; the loop then overwrites that slot with a shifted clone, because the
            // offset is 0.
            if (_triangles.Length != 0 && _triangles[0] == null)
                _triangles[0] = mesh._triangles[0];

            if (_triangles.Length != 0)
            {
                // The triangle type is read from the first triangle only, so all triangles in both
                // meshes are expected to be of that same type.
                if (_triangles[0] is RichTriangle)
                {
                    for (int i = 0; i < mesh._triangles.Length; i++)
                    {
                        _triangles[i + firstMeshTriangleIndex] = (IndexTriangle)((IndexLine)mesh._triangles[i]).Clone();
                        _triangles[i + firstMeshTriangleIndex].V1 += firstMeshPointIdx;
                        _triangles[i + firstMeshTriangleIndex].V2 += firstMeshPointIdx;
                        _triangles[i + firstMeshTriangleIndex].V3 += firstMeshPointIdx;
                        ((RichTriangle) _triangles[i + firstMeshTriangleIndex]).T1 += firstTexCoord;
                        ((RichTriangle) _triangles[i + firstMeshTriangleIndex]).T2 += firstTexCoord;
                        ((RichTriangle) _triangles[i + firstMeshTriangleIndex]).T3 += firstTexCoord;
                    }
                }
                else if (_triangles[0] is RichSmoothTriangle)
                {
                    for (int i = 0; i < mesh._triangles.Length; i++)
                    {
                        _triangles[i + firstMeshTriangleIndex] = (IndexTriangle)((IndexLine)mesh._triangles[i]).Clone();
                        _triangles[i + firstMeshTriangleIndex].V1 += firstMeshPointIdx;
                        _triangles[i + firstMeshTriangleIndex].V2 += firstMeshPointIdx;
                        _triangles[i + firstMeshTriangleIndex].V3 += firstMeshPointIdx;
                        // Normal indices are shifted only when the current mesh already had
                        // normals before the merge.
                        if (firstMeshNormalIdx > 0)
                        {
                            ((RichSmoothTriangle)_triangles[i + firstMeshTriangleIndex]).N1 += firstMeshNormalIdx;
                            ((RichSmoothTriangle)_triangles[i + firstMeshTriangleIndex]).N2 += firstMeshNormalIdx;
                            ((RichSmoothTriangle)_triangles[i + firstMeshTriangleIndex]).N3 += firstMeshNormalIdx;
                        }
                        ((RichSmoothTriangle)_triangles[i + firstMeshTriangleIndex]).T1 += firstTexCoord;
                        ((RichSmoothTriangle)_triangles[i + firstMeshTriangleIndex]).T2 += firstTexCoord;
                        ((RichSmoothTriangle)_triangles[i + firstMeshTriangleIndex]).T3 += firstTexCoord;
                    }
                }
                else if (_triangles[0] is ColorTriangle)
                {
                    for (int i = 0; i < mesh._triangles.Length; i++)
                    {
                        _triangles[i + firstMeshTriangleIndex] = (IndexTriangle)((IndexLine)mesh._triangles[i]).Clone();
                        _triangles[i + firstMeshTriangleIndex].V1 += firstMeshPointIdx;
                        _triangles[i + firstMeshTriangleIndex].V2 += firstMeshPointIdx;
                        _triangles[i + firstMeshTriangleIndex].V3 += firstMeshPointIdx;
                    }
                }
                else if (_triangles[0] is ColorSmoothTriangle)
                {
                    for (int i = 0; i < mesh._triangles.Length; i++)
                    {
                        _triangles[i + firstMeshTriangleIndex] = (ColorSmoothTriangle)((IndexLine)mesh._triangles[i]).Clone();
                        if (firstMeshNormalIdx > 0)
                        {
                            ((SmoothTriangle)_triangles[i + firstMeshTriangleIndex]).N1 += firstMeshNormalIdx;
                            ((SmoothTriangle)_triangles[i + firstMeshTriangleIndex]).N2 += firstMeshNormalIdx;
                            ((SmoothTriangle)_triangles[i + firstMeshTriangleIndex]).N3 += firstMeshNormalIdx;
                        }
                        _triangles[i + firstMeshTriangleIndex].V1 += firstMeshPointIdx;
                        _triangles[i + firstMeshTriangleIndex].V2 += firstMeshPointIdx;
                        _triangles[i + firstMeshTriangleIndex].V3 += firstMeshPointIdx;
                    }
                }
                else if (_triangles[0] is SmoothTriangle)
                {
                    for (int i = 0; i < mesh._triangles.Length; i++)
                    {
                        _triangles[i + firstMeshTriangleIndex] = (SmoothTriangle)((IndexLine)mesh._triangles[i]).Clone();
                        _triangles[i + firstMeshTriangleIndex].V1 += firstMeshPointIdx;
                        _triangles[i + firstMeshTriangleIndex].V2 += firstMeshPointIdx;
                        _triangles[i + firstMeshTriangleIndex].V3 += firstMeshPointIdx;
                        if (firstMeshNormalIdx > 0)
                        {
                            ((SmoothTriangle)_triangles[i + firstMeshTriangleIndex]).N1 += firstMeshNormalIdx;
                            ((SmoothTriangle)_triangles[i + firstMeshTriangleIndex]).N2 += firstMeshNormalIdx;
                            ((SmoothTriangle)_triangles[i + firstMeshTriangleIndex]).N3 += firstMeshNormalIdx;
                        }
                    }
                }
                else if (_triangles[0] != null)
                {
                    for (int i = 0; i < mesh._triangles.Length; i++)
                    {
                        _triangles[i + firstMeshTriangleIndex] = (IndexTriangle)((IndexLine)mesh._triangles[i]).Clone();
                        _triangles[i + firstMeshTriangleIndex].V1 += firstMeshPointIdx;
                        _triangles[i + firstMeshTriangleIndex].V2 += firstMeshPointIdx;
                        _triangles[i + firstMeshTriangleIndex].V3 += firstMeshPointIdx;
                    }
                }
            }

            // Add edges of "mesh" to the current mesh.
            if (!recomputeEdges && _edges != null && mesh._edges != null)
            {
                int firstMeshEdgeIndex = _edges.Length;

                Array.Resize(ref _edges, firstMeshEdgeIndex + mesh._edges.Length);

                for (int i = 0; i < mesh._edges.Length; i++)
                {
                    _edges[i + firstMeshEdgeIndex] = (IndexLine) mesh._edges[i].Clone();
                    _edges[i + firstMeshEdgeIndex].V1 += firstMeshPointIdx;
                    _edges[i + firstMeshEdgeIndex].V2 += firstMeshPointIdx;
                }
            }

            // Perform all the resulting vertices and triangles self-matching.
            if(weldNow)
                Weld();

            // With normals the vertex data can be reused and only compiling is needed. Without
            // them normals are cleared and a full regen is requested, and recomputed edges are
            // dropped instead of built.
            if (Normals != null && Normals.Length > 0)
            {
                RegenMode = regenType.CompileOnly;

                UpdateBoundingBox(null);

                // Recompute the mesh edges.
                if (recomputeEdges)
                {
                    // These cached arrays are cleared so ComputeEdges rebuilds from the merged
                    // triangles and does not reuse data from before the merge.
                    jwj = null;
                    jwi = null;

                    ComputeEdges();
                }
            }
            else
            {
                RegenMode = regenType.RegenAndCompile;
                Normals = null;
                // Reset the mesh edges.
                if (recomputeEdges)
                    Edges = null;
            }
        }

        /// <summary>
        /// Merges a grid to the current mesh.
        /// </summary>
        /// <param name="quad">The grid to be added to the current mesh.</param>    
        /// <param name="weldNow">Indicates the deletion of exactly matching vertices and triangles.</param>
        public virtual void MergeWith(Quad quad, bool weldNow)
        {
            // A null vertex or triangle array counts as empty, so an empty mesh can be grown one
            // quad at a time.
            int count = jwc == null ? 0 : jwc.Length;

            Array.Resize(ref jwc, count + 4);

            // Exactly four points are copied from the quad, and the first four are taken to be its
            // corners.
            Array.Copy(quad.jwc, 0, jwc, count, 4);

            int count1 = _triangles == null ? 0 : _triangles.Length;

            Array.Resize(ref _triangles, count1 + 2);

            // The quad's four corners are split into two triangles fanning from the first corner:
            // with 8 existing vertices they are (8,9,10) and (8,10,11). Corner order sets the
            // winding of both.
            IndexTriangle it = new IndexTriangle(); it.V1 = count;it.V2 = 1+count;it.V3 = 2+count;
            this._triangles[count1] = it;

            it = new IndexTriangle();it.V1 = count;it.V2 = 2+count;it.V3 = 3+count;
            this._triangles[count1 + 1] = it;

            RegenMode = regenType.RegenAndCompile;

            // Perform all the resulting vertices and triangles self-matching.
            if(weldNow)
                Weld();
        }

        /// <summary>
        /// Merges the grid with...grid
        /// </summary>
        /// <param name="quad">The grid to be added to the current mesh topology.</param>
        /// <remarks>See <see cref="MergeWith(Mesh, bool, bool)"/></remarks>
        public void MergeWith(Quad quad)
        {
            MergeWith(quad, true);
        }

        /// <summary>
        /// Merges a triangle to the current mesh.
        /// </summary>
        /// <param name="triangle">The triangle to be added to the current mesh.</param>    
        /// <param name="weldNow">Indicates the deletion of exactly matching vertices and triangles.</param>
        public virtual void MergeWith(Triangle triangle, bool weldNow)
        {
            int count = jwc == null ? 0 : jwc.Length;

            Array.Resize(ref jwc, count + 3);

            // Exactly three points are copied, starting at the triangle's first point.
            Array.Copy(triangle.jwc, 0, jwc, count, 3);

            int count1 = _triangles == null ? 0 : _triangles.Length;

            Array.Resize(ref _triangles, count1 + 1);

            // The new triangle indexes the three points just appended, keeping their winding.
            IndexTriangle it = new IndexTriangle(); it.V1 = count;it.V2 = 1+count;it.V3 = 2+count;
            this._triangles[count1] = it;

            RegenMode = regenType.RegenAndCompile;

            // Perform all the resulting vertices and triangles self-matching.
            if(weldNow)
                Weld();
        }

        /// <summary>
        /// Merges the triangle with...triangle
        /// </summary>
        /// <param name="triangle">The triangle to be added to the current mesh.</param>
        /// <remarks>See <see cref="MergeWith(Mesh, bool, bool)"/></remarks>
        public void MergeWith(Triangle triangle)
        {
            MergeWith(triangle, true);
        }

        internal sealed class EdgeBucket
        {
            public double Threshold;
            public IndexLine[] Edges2;

            public EdgeBucket()
            {
            }
        }

        internal sealed class SectionNode
        {
            public SharedEdge Edge;
            public int Index;
            public bool IsMarked;
            internal Point3D Vertex;
            public EdgeKind Kind;

            internal SectionNode()
            {
                this.Edge = new SharedEdge();
            }

            internal SectionNode(int index, Point3D vertex, EdgeKind kind, SharedEdge edge)
            {
                Index = index;
                Vertex = vertex;
                this.Edge = edge;
                Kind = kind;
            }

            /// <summary>
            /// The end is stored as V2 of the node's edge, so nodes sharing an edge object share
            /// the end too.
            /// </summary>
            public void SetEnd(int end)
            {
                this.Edge.V2 = end;
            }

            public int GetEnd()
            {
                return this.Edge.V2;
            }

            /// <summary>
            /// True when Kind holds the enum's zero value.
            /// </summary>
            public bool IsDefaultKind()
            {
                return this.Kind == default(EdgeKind);
            }

            public override string ToString()
            {
                return string.Format("{0} {1} {2}", this.Index, this.GetEnd(), this.IsMarked);
            }
        }

        private sealed class SectionVertex : ICloneable
        {
            public Point3D Vertex;
            public SharedEdge Edge;

            public SectionVertex(Point3D vertex, SharedEdge edge)
            {
                Vertex = vertex;
                this.Edge = edge;
            }

            /// <summary>
            /// Two section vertices are equal when their points are equal; the edge is not
            /// compared.
            /// </summary>
            public bool HasSameVertex(Mesh.SectionVertex other)
            {
                return Vertex == other.Vertex;
            }

            public object Clone()
            {
                // The point is copied but the edge is shared with the source.
                return new Mesh.SectionVertex((Point3D)((Point2D)this.Vertex).Clone(), this.Edge);
            }

            public override bool Equals(object obj)
            {
                if (!(obj is Mesh.SectionVertex))
                {
                    return false;
                }
                return this.HasSameVertex((Mesh.SectionVertex)obj);
            }

            /// <summary>
            /// Goes through object.Equals, so two nulls are equal and a null never equals an
            /// instance.
            /// </summary>
            public static bool operator ==(Mesh.SectionVertex left, Mesh.SectionVertex right)
            {
                return object.Equals(left, right);
            }

            public static bool operator !=(Mesh.SectionVertex left, Mesh.SectionVertex right)
            {
                return !object.Equals(left, right);
            }
        }

        private struct IndexFlagPair
        {
            internal int Index;
            internal byte Flags;

            internal IndexFlagPair(int index)
            {
                Index = index;
                Flags = 0;
            }

            internal IndexFlagPair(int index, byte flags)
            {
                Index = index;
                Flags = flags;
            }
        }

        internal sealed class IndexComparer : IComparer<SectionNode>
        {
            public IndexComparer()
            {
            }

            /// <summary>
            /// Orders nodes by Index only; nodes with the same Index compare equal.
            /// </summary>
            public int Compare(SectionNode x, SectionNode y)
            {
                if (x.Index < y.Index)
                {
                    return -1;
                }
                if (x.Index > y.Index)
                {
                    return 1;
                }
                return 0;
            }
        }

        internal sealed class IndexEndComparer : IComparer<SectionNode>
        {
            public IndexEndComparer()
            {
            }

            /// <summary>
            /// Orders nodes by Index, then by edge end V2 when the Index is the same.
            /// </summary>
            public int Compare(SectionNode x, SectionNode y)
            {
                if (x.Index < y.Index)
                {
                    return -1;
                }
                if (x.Index > y.Index)
                {
                    return 1;
                }
                if (x.GetEnd() < y.GetEnd())
                {
                    return -1;
                }
                if (x.GetEnd() > y.GetEnd())
                {
                    return 1;
                }
                return 0;
            }
        }

        public class FaceCollection : EyeshotDisposableCollection<FaceElement>
        {
            public FaceCollection()
            {
            }

            /// <summary>
            /// The collection is cleared only when no face is selected, so a face selection
            /// survives.
            /// </summary>
            public void ClearIfNotSelected(List<Environment.SelectionInfoSubItems> selectedFaces)
            {
                if (!Environment.SelectionInfoSubItems.HasSelectedSubItems<Environment.SelectionInfoSubItems>(selectedFaces))
                {
                    base.Clear();
                }
            }
        }

        /// <summary>
        /// Part of the mesh which identifies a single face.
        /// </summary>
        public class FaceElement : IDisposable
        {
            List<int> TriangleIndices;
            internal EntityGraphicsData GraphicsData = new EntityGraphicsData();

            /// <summary>
            /// Part of the mesh which identifies a single face.
            /// </summary>
            /// <param name="triangles">Indices of the triangles belonging to the face.</param>
            public FaceElement(List<int> triangles)
            {
                // The list is kept as given, not copied, so later changes by the caller show here.
                Triangles = triangles;
                GraphicsData.SetParent(this);

            }

            /// <summary>
            /// Gets or sets the list of triangles belonging to the face.
            /// </summary>
            public List<int> Triangles
            {
                get { return TriangleIndices; }
                set { TriangleIndices = value; }
            }

            /// <summary>
            /// Dispose
            /// </summary>
            public void Dispose()
            {
                // Only the graphics data is released; the triangle list is left alone.
                GraphicsData.Dispose();
            }
        }

        internal delegate void DrawCallback(DrawParams data);

        /// <summary>
        /// Mesh edge style: none, every triangle edges, free is an edge that belongs to only one triangle, sharp belongs to more than one and can be hidden if the normals of both triangles have the same direction.<br />
        /// 
        /// </summary>
        public enum edgeStyleType : byte
        {
            /// <summary>
            /// None
            /// </summary>
            None,
            /// <summary>
            /// Free edges
            /// </summary>
            Free,
            /// <summary>
            /// Sharp edges
            /// </summary>
            Sharp
        }

        /// <summary>
        /// Mesh nature: if it has both smooth normals and textures, use regular DrawParams.Shader to draw it as in the example below.
        /// <code source = "Examples/CS/Entities/Mesh/SamplesCS.cs" region = "RichSmoothPhong" lang = "C#" title ="Draw a RichSmooth Mesh with all parameters (Phong version) (example)" />
        /// </summary>
        public enum natureType : byte
        {
            /// <summary>
            /// Undefined
            /// </summary>
            Undefined,
            /// <summary>
            /// No colors, no normals, no texture coordinates.<br />
            /// If the mesh is not closed, during simple mesh.ComputeNormals() call the vertices will be duplicated with two different normals, so mesh.Nature becomes Smooth.
            /// </summary>
            Plain,
            /// <summary>
            /// One single color for every triangle, no normals, no texture coordinates.
            /// </summary>
            ColorPlain,
            /// <summary>
            /// Multi (one single color per vertex), no normals, no texture coordinates. 
            /// </summary>
            MulticolorPlain,
            /// <summary>
            /// No colors, no normals, texture coordinates.
            /// </summary>
            RichPlain,
            /// <summary>
            /// No colors, normals, no texture coordinates.
            /// </summary>
            Smooth,
            /// <summary>
            /// One single color for every triangle, normals, no texture coordinates.
            /// </summary>
            ColorSmooth,
            /// <summary>
            /// Multi (one single color per vertex), normals, no texture coordinates. 
            /// </summary>
            MulticolorSmooth,
            /// <summary>
            /// No color, normals, texture coordinates. 
            /// </summary>
            RichSmooth
        }

        /// <summary>
        /// Normal types: Averaged or AveragedByAngle (experimental)<br />
        /// </summary>
        public enum normalAveragingType
        {
            /// <summary>
            /// Each of the three normal is computed by averaging the normals of the three adjacent triangles.
            /// </summary>
            Averaged,
            /// <summary>
            /// Averaged by angle<br />
            /// (experimental)
            /// </summary>
            AveragedByAngle,
        }
    }
}
