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
        /// The vertices placed by the traversal transformation. Returns false when there are none.
        /// </summary>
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

        /// <summary>
        /// Whether the entity shows: it and the block references it is reached through are visible, and so is
        /// its layer when it is one of <paramref name="layers"/>. The attribute reference mode only concerns
        /// attribute references.
        /// </summary>
        protected internal virtual bool IsVisible(Stack<BlockReference> parents, LayerKeyedCollection layers, attributeReferenceVisibilityType attributeReferenceVisibility)
        {
            if (!GetVisibility(parents))
                return false;

            return layers == null || LayerName == null || !layers.Contains(LayerName) || layers[LayerName].Visible;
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

        /// <summary>Whether the entity and its layer are both visible.</summary>
        internal bool IsOnVisibleLayer(LayerKeyedCollection layers)
        {
            return Visible && layers[LayerName].Visible;
        }

        /// <summary>Whether the entity can be picked: it and its layer are visible, it is selectable and its layer is not locked.</summary>
        internal bool IsCandidateOfSelection(LayerKeyedCollection layers)
        {
            Layer layer = layers[LayerName];
            return Visible && layer.Visible && Selectable && !layer.Locked;
        }

        /// <summary>Whether the entity is inside or crosses the selection frustum: its vertices crossing its edges or triangles.</summary>
        protected internal virtual bool InsideOrCrossingFrustum(FrustumParams data)
        {
            return EvaluateIntersectEdges(data) || EvaluateIntersectTriangles(data);
        }

        /// <summary>Whether the entity is inside or crosses the selection polygon on screen.</summary>
        protected internal virtual bool InsideOrCrossingScreenPolygon(ScreenPolygonParams data)
        {
            return IntersectEdgeOrIsolineScreenPolygon(data) || ThroughTriangleScreenPolygon(data);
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

        /// <summary>Tests the edges against the selection frustum.</summary>
        protected virtual bool EvaluateIntersectEdges(FrustumParams data)
        {
            return IntersectEdgeOrIsoline(data);
        }

        /// <summary>Tests the triangles against the selection frustum.</summary>
        protected virtual bool EvaluateIntersectTriangles(FrustumParams data)
        {
            return ThroughTriangle(data);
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

        /// <summary>Looks for the vertex closest to the picked point in the given shell; the base has none.</summary>
        internal virtual bool FindClosestVertex(FindClosestVertexParams data, int shellIndex)
        {
            return false;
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
