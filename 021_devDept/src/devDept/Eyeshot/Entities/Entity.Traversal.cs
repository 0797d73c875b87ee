using devDept.Geometry;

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
    }
}
