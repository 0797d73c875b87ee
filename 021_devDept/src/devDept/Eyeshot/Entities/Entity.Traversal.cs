using System;
using System.Collections.Generic;
using devDept.Geometry;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The bounding box of an entity as reached by a traversal of the scene, which carries the
    /// transformation of the block references the entity is reached through.
    /// </summary>
    public abstract partial class Entity
    {
        /// <summary>
        /// In leaf selection, records the entity, reached through the block references of the
        /// test, as picked; not while the sub items of an entity are tested.
        /// </summary>
        protected void AddSelectedItemLeaf(FrustumParams data)
        {
            if (data.IsLeafSelection && !data.ForceSkipLeafAdd)
                data.LeafSelectionInfo.Add(new SelectedItem(Utility.CloneStack(data.Parents), this));
        }

        /// <summary>
        /// In leaf selection, records the entity, reached through the block references of the
        /// test, as picked; not while the sub items of an entity are tested.
        /// </summary>
        protected void AddSelectedItemLeaf(ScreenPolygonParams data)
        {
            if (data.IsLeafSelection && !data.ForceSkipLeafAdd)
                data.LeafSelectionInfo.Add(new SelectedItem(Utility.CloneStack(data.Parents), this));
        }

        /// <summary>
        /// Whether the entity is shown where it is reached through the given block references: it and
        /// they visible, on a visible layer.
        /// </summary>
        protected internal virtual bool IsVisible(Stack<BlockReference> parents, LayerKeyedCollection layers, attributeReferenceVisibilityType attributeReferenceVisibility)
        {
            return GetVisibility(parents) && IsOnVisibleLayer(layers);
        }

        /// <summary>Whether the entity, reached without block references, is shown.</summary>
        internal bool IsVisible(LayerKeyedCollection layers)
        {
            return IsVisible(null, layers, default(attributeReferenceVisibilityType));
        }

        /// <summary>Whether the entity is shown and was found inside the view frustum in the last scene update.</summary>
        protected internal virtual bool IsVisibleAndInFrustum(Stack<BlockReference> parents, LayerKeyedCollection layers, attributeReferenceVisibilityType attributeReferenceVisibility)
        {
            return visibleAndInFrustum && IsVisible(parents, layers, attributeReferenceVisibility);
        }

        /// <summary>The vertices placed by the traversal transformation.</summary>
        protected internal virtual bool GetAllVertices(TraversalParams data, out IList<Point3D> vertices)
        {
            List<Point3D> points = new List<Point3D>();
            if (_vertices != null)
            {
                Transformation xform = data?.Transformation;
                foreach (Point3D v in _vertices)
                    points.Add(xform == null ? v : xform * v);
            }

            vertices = points;
            return points.Count > 0;
        }

        private SelectionInfoItem selectionInfoItem;

        /// <summary>The selection flags of the entity where it is reached without block references above it.</summary>
        internal SelectionInfoItem _selectionInfo
        {
            get { return selectionInfoItem ?? (selectionInfoItem = new SelectionInfoItem(this)); }
        }

        /// <summary>The selection flags of the entity for each chain of block references it is reached through.</summary>
        internal List<SelectionInfoItem> InstanceSelectionInfo { get; } = new List<SelectionInfoItem>();

        /// <summary>The selection flags of the entity where it is reached without block references above it.</summary>
        internal SelectionInfoItem GetSelectionInfoItem()
        {
            return _selectionInfo;
        }

        /// <summary>
        /// The selection flags of the entity where it is reached through the given block references,
        /// made on first use.
        /// </summary>
        internal SelectionInfoItem GetSelectionInfo(Stack<BlockReference> parents)
        {
            return SelectionInfoItemBase.FindInstanceOrCreate(parents, this, _selectionInfo, InstanceSelectionInfo, -1);
        }

        partial void ReadSelected(Stack<BlockReference> parents, selectionStatusType status, ref bool value)
        {
            SelectionInfoItem instance = SelectionInfoItemBase.FindInstance(parents, this, _selectionInfo, InstanceSelectionInfo);
            value = instance != null && instance.SelectionInfo.IsFlagSet(status);
        }

        partial void ReadAnyInstanceSelected(ref bool value)
        {
            foreach (SelectionInfoItem instance in InstanceSelectionInfo)
            {
                if (instance.SelectionInfo.IsSelected())
                    value = true;
            }
        }

        partial void ClearInstanceSelections()
        {
            InstanceSelectionInfo.Clear();
        }

        partial void ReadSelected(ref bool value)
        {
            value = _selectionInfo.SelectionInfo.IsSelected();
        }

        partial void WriteSelected(bool value)
        {
            _selectionInfo.SelectionInfo.SetSelected(value);
        }

        /// <summary>
        /// Clears the given status from the sub items (vertices, edges, faces ...) of an item where
        /// it is set, and returns the sub items cleared, one <typeparamref name="T"/> each; a face
        /// of an inner shell carries that shell's <paramref name="shellIndex"/>.
        /// </summary>
        internal static List<SelectedSubItem> ClearChildrenItemsSelection<T>(selectionStatusType status, Stack<BlockReference> parents, ISelectableItem item, SelectionInfo[] subItems, int shellIndex = -1) where T : SelectedSubItem, new()
        {
            List<SelectedSubItem> cleared = new List<SelectedSubItem>();
            if (subItems == null)
                return cleared;

            for (int i = 0; i < subItems.Length; i++)
            {
                if (!subItems[i].IsFlagSet(status))
                    continue;

                subItems[i].UnsetFlag(status);
                T subItem = new T();
                subItem.Init(parents, item, i, shellIndex);
                cleared.Add(subItem);
            }

            return cleared;
        }

        /// <summary>Whether the entity is inside or crosses the selection polygon on screen.</summary>
        protected internal virtual bool IsCrossingScreenPolygon(ScreenPolygonParams data)
        {
            return InsideOrCrossingScreenPolygon(data);
        }

        /// <summary>
        /// Whether the entity can be picked: selectable (unless <paramref name="ignoreSelectable"/>),
        /// visible and on a visible layer.
        /// </summary>
        internal bool IsSelectable(LayerKeyedCollection layers, bool ignoreSelectable)
        {
            return (ignoreSelectable || Selectable) && Visible && IsOnVisibleLayer(layers);
        }

        /// <summary>Whether the entity is a candidate for a selection: selectable, visible and on a visible layer.</summary>
        internal bool IsCandidateOfSelection(LayerKeyedCollection layers)
        {
            return IsSelectable(layers, false);
        }

        /// <summary>Whether the entity was found visible in the last scene update.</summary>
        internal bool visible;

        /// <summary>Whether the entity was found visible and inside the view frustum in the last scene update.</summary>
        internal bool visibleAndInFrustum;

        /// <summary>Size of the entity on screen, in pixels, from the last time it was measured; the scene sorts by it.</summary>
        internal double screenSize;

        /// <summary>Whether the flattened tree of the blocks holding the entity must be built again.</summary>
        internal bool isDirtyForFlattenTree;

        /// <summary>
        /// Whether the bounding box of the entity, placed by the traversal transformation, is not
        /// wholly behind any plane of the frustum. An entity without a box is taken as inside.
        /// </summary>
        protected internal virtual bool IsInFrustum(FrustumParams data)
        {
            if (boxMin == null || boxMax == null || data.Frustum == null)
                return true;

            Point3D[] corners = GetBoxCorners(data.Transformation);
            foreach (Plane plane in data.Frustum)
            {
                bool allOutside = true;
                foreach (Point3D corner in corners)
                {
                    if (plane.DistanceTo(corner) >= 0)
                    {
                        allOutside = false;
                        break;
                    }
                }
                if (allOutside)
                    return false;
            }

            return true;
        }

        /// <summary>Whether the entity is inside or crosses the selection frustum.</summary>
        protected internal virtual bool IsCrossing(FrustumParams data)
        {
            return IsInFrustum(data) && InsideOrCrossingFrustum(data);
        }

        /// <summary>
        /// Whether the bounding box of the entity is smaller on screen than <see cref="IsSmallParams.SmallSize"/>
        /// pixels; the measured size is kept in <see cref="screenSize"/>. An entity without a box, or with a
        /// corner behind the eye, is not small.
        /// </summary>
        internal virtual bool IsSmall(IsSmallParams data)
        {
            double[] m = data.ModelViewProj;
            int[] viewFrame = data.ViewFrame;
            if (boxMin == null || boxMax == null || m == null || viewFrame == null)
                return false;

            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (Point3D p in GetBoxCorners(null))
            {
                // column-major model-view-projection matrix
                double w = m[3] * p.X + m[7] * p.Y + m[11] * p.Z + m[15];
                if (w <= 0)
                    return false;
                double x = viewFrame[0] + (1 + (m[0] * p.X + m[4] * p.Y + m[8] * p.Z + m[12]) / w) * viewFrame[2] / 2;
                double y = viewFrame[1] + (1 + (m[1] * p.X + m[5] * p.Y + m[9] * p.Z + m[13]) / w) * viewFrame[3] / 2;
                minX = Math.Min(minX, x); maxX = Math.Max(maxX, x);
                minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
            }

            screenSize = Math.Max(maxX - minX, maxY - minY);
            return screenSize < data.SmallSize;
        }

        /// <summary>
        /// Distance from the camera of the viewport to the centre of the bounding box; 0 for an
        /// entity without a box. Transparent entities are drawn farthest first by it.
        /// </summary>
        internal double DistanceFromCamera(Viewport viewport)
        {
            if (boxMin == null || boxMax == null)
                return 0;

            Point3D center = new Point3D((boxMin.X + boxMax.X) / 2, (boxMin.Y + boxMax.Y) / 2, (boxMin.Z + boxMax.Z) / 2);
            return center.DistanceTo(viewport.Camera.Location);
        }

        /// <summary>Whether the layer the entity is on is visible; an entity whose layer is not in the collection counts as on a visible one.</summary>
        internal bool IsOnVisibleLayer(LayerKeyedCollection layers)
        {
            return layers == null || LayerName == null || !layers.TryGetValue(LayerName, out Layer layer) || layer.Visible;
        }

        /// <summary>Shows or hides the entity where it is reached through the given block references; the base has one visibility for all.</summary>
        internal virtual void SetVisibility(bool value, Stack<BlockReference> parents)
        {
            Visible = value;
        }

        /// <summary>The eight corners of the bounding box, placed by the transformation when one is given.</summary>
        private Point3D[] GetBoxCorners(Transformation xform)
        {
            Point3D[] corners = Utility.GetBoundingBoxCorners(boxMin, boxMax);
            if (xform != null)
                for (int i = 0; i < 8; i++)
                    corners[i] = xform * corners[i];
            return corners;
        }

        /// <summary>
        /// Called after boxMin/boxMax were set from outside. The box's sphere (centre and radius) is
        /// worked out from the box where it is used; entities keeping sizes taken from the box drop
        /// them here.
        /// </summary>
        internal virtual void UpdateBoundingBoxSphere()
        {
        }

        /// <summary>
        /// Recomputes the bounding box; with a traversal that carries a transformation, the box
        /// of the entity placed by it.
        /// </summary>
        public void UpdateBoundingBox(TraversalParams data)
        {
            if (ComputeBoundingBox(data, out Point3D min, out Point3D max))
            {
                boxMin = min;
                boxMax = max;
            }
        }

        /// <summary>
        /// Computes the box of the entity placed by the traversal transformation: the box of the
        /// transformed vertices, or of the transformed corners of the entity's own box when it
        /// has no vertices. Returns false when there is nothing to bound.
        /// </summary>
        protected internal virtual bool ComputeBoundingBox(TraversalParams data, out Point3D boxMin, out Point3D boxMax)
        {
            Transformation xform = data?.Transformation;
            if (xform == null)
                return ComputeBoundingBox(out boxMin, out boxMax);

            Point3D[] points;
            if (_vertices != null)
            {
                points = new Point3D[_vertices.Length];
                for (int i = 0; i < points.Length; i++)
                    points[i] = _vertices[i] == null ? null : xform * _vertices[i];
            }
            else if (ComputeBoundingBox(out Point3D min, out Point3D max))
            {
                points = new Point3D[8];
                for (int i = 0; i < 8; i++)
                    points[i] = xform * new Point3D((i & 1) == 0 ? min.X : max.X, (i & 2) == 0 ? min.Y : max.Y, (i & 4) == 0 ? min.Z : max.Z);
            }
            else
            {
                boxMin = boxMax = null;
                return false;
            }

            return ComputeBoundingBox(points, out boxMin, out boxMax);
        }

        /// <summary>
        /// The points the bounding box is computed from: the vertices, or the corners of the
        /// entity's own box when it has none. Returns false when there is nothing to bound.
        /// </summary>
        internal virtual bool CalculateBoundingBox(TraversalParams data, out Point2D[] points, out bool boundingBoxOnly, out int vertexStride, bool force = false)
        {
            vertexStride = 1;
            boundingBoxOnly = _vertices == null;
            if (_vertices != null)
                points = _vertices;
            else if (ComputeBoundingBox(out Point3D min, out Point3D max))
                points = new Point3D[] { min, max };
            else
                points = Point3D.ZeroArray;

            return points.Length > 0;
        }

        /// <summary>
        /// The coordinates of the vertices, three floats each, placed by the traversal transformation.
        /// </summary>
        protected internal virtual bool GetAllVertices(TraversalParams data, out IList<float> verticesCoords)
        {
            List<float> coords = new List<float>();
            if (_vertices != null)
            {
                Transformation xform = data?.Transformation;
                foreach (Point3D v in _vertices)
                {
                    Point3D p = xform == null ? v : xform * v;
                    coords.Add((float)p.X);
                    coords.Add((float)p.Y);
                    coords.Add((float)p.Z);
                }
            }

            verticesCoords = coords;
            return coords.Count > 0;
        }

        /// <summary>Whether the entity is inside or crosses the selection frustum: its edges or its triangles, where they are to be tested.</summary>
        protected internal virtual bool InsideOrCrossingFrustum(FrustumParams data)
        {
            return EvaluateIntersectEdges(data) && IntersectEdgeOrIsoline(data) || EvaluateIntersectTriangles(data) && ThroughTriangle(data);
        }

        /// <summary>Whether the entity is inside or crosses the selection polygon on screen: its edges or its triangles, where they are to be tested.</summary>
        protected internal virtual bool InsideOrCrossingScreenPolygon(ScreenPolygonParams data)
        {
            return EvaluateIntersectEdges(data) && IntersectEdgeOrIsolineScreenPolygon(data) || EvaluateIntersectTriangles(data) && ThroughTriangleScreenPolygon(data);
        }

        /// <summary>Whether the selection frustum passes through a triangle of the entity; the base has none.</summary>
        protected internal virtual bool ThroughTriangle(FrustumParams data)
        {
            return false;
        }

        /// <summary>Whether the selection polygon covers a triangle of the entity; the base has none.</summary>
        protected internal virtual bool ThroughTriangleScreenPolygon(ScreenPolygonParams data)
        {
            return false;
        }

        /// <summary>Whether an edge or isocurve of the entity crosses the selection frustum; the base has none.</summary>
        internal virtual bool IntersectEdgeOrIsoline(FrustumParams data)
        {
            return false;
        }

        /// <summary>Whether an edge or isocurve of the entity crosses the selection polygon; the base has none.</summary>
        internal virtual bool IntersectEdgeOrIsolineScreenPolygon(ScreenPolygonParams data)
        {
            return false;
        }

        /// <summary>Whether the edges are to be tested against the selection frustum; always in the base.</summary>
        protected virtual bool EvaluateIntersectEdges(FrustumParams data)
        {
            return true;
        }

        /// <summary>Whether the triangles are to be tested against the selection frustum; always in the base.</summary>
        protected virtual bool EvaluateIntersectTriangles(FrustumParams data)
        {
            return true;
        }

        /// <summary>Whether the edges are to be tested against the selection polygon; always in the base.</summary>
        protected virtual bool EvaluateIntersectEdges(ScreenPolygonParams data)
        {
            return true;
        }

        /// <summary>Whether the triangles are to be tested against the selection polygon; always in the base.</summary>
        protected virtual bool EvaluateIntersectTriangles(ScreenPolygonParams data)
        {
            return true;
        }

        /// <summary>Whether every vertex lies in the selection frustum.</summary>
        protected internal virtual bool AllVerticesInFrustum(FrustumParams data)
        {
            return _vertices != null && UtilityEx.AllVerticesInFrustum(data, _vertices, _vertices.Length);
        }

        /// <summary>Whether every vertex lies in the selection polygon on screen.</summary>
        protected internal virtual bool AllVerticesInScreenPolygon(ScreenPolygonParams data)
        {
            return _vertices != null && UtilityEx.AllVerticesInScreenPolygon(data, _vertices, _vertices.Length);
        }

        /// <summary>Looks for the vertex closest to the picked point among the vertices; returns whether one closer than any found so far was.</summary>
        internal virtual bool FindClosestVertex(FindClosestVertexParams data, int shellIndex)
        {
            bool found = false;
            if (_vertices != null)
                for (int i = 0; i < _vertices.Length; i++)
                    found |= data.Check(_vertices[i], i, shellIndex);

            return found;
        }

        /// <summary>Collects the vertices near the picked point.</summary>
        internal virtual void FindClosestVertices(FindClosestVerticesParams data, int shellIndex)
        {
            if (_vertices != null)
                for (int i = 0; i < _vertices.Length; i++)
                    data.Check(_vertices[i], i, shellIndex);
        }

        /// <summary>Clears the selection of the faces; the base has no faces.</summary>
        internal virtual void ClearSelectionFaces(selectionStatusType status)
        {
        }

        /// <summary>Clears the selection of the faces reached through the given block references; returns the items cleared, none in the base.</summary>
        internal virtual List<SelectedSubItem> ClearSelectionFaces(Stack<BlockReference> parents, selectionStatusType status)
        {
            return new List<SelectedSubItem>();
        }

        /// <summary>The selection info of the selected sub items; none in the base.</summary>
        internal virtual List<SelectionInfoSubItems> GetSelectionInfoItems()
        {
            return new List<SelectionInfoSubItems>();
        }

        /// <summary>The selection info of the selected faces; none in the base.</summary>
        internal virtual List<SelectionInfoSubItems> GetFacesSelectionInfoList()
        {
            return new List<SelectionInfoSubItems>();
        }
    }
}
