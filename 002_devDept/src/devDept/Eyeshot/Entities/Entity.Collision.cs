using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public abstract partial class Entity
    {
        /// <summary>
        /// The subdivision tree (an octree of the triangles) the collision checks walk; null until
        /// one is built for the entity.
        /// </summary>
        internal QuadTree subdivisionTree;

        /// <summary>
        /// Gets or sets the box of the entity along its own axes, placed by the transformation
        /// accumulated on it; null until <see cref="UpdateOrientedBoundingBox"/> makes it.
        /// </summary>
        public OrientedBoundingRect OrientedBounding { get; set; }

        /// <summary>
        /// Makes the oriented box of the entity anew from its points (along their principal
        /// directions) and places it by the traversal transformation; with
        /// <paramref name="transformOnly"/> an existing box is only placed by that transformation.
        /// A block reference is bounded by the boxes of its block's entities.
        /// </summary>
        public void UpdateOrientedBoundingBox(TraversalParams data, bool transformOnly = false)
        {
            Transformation transformation = data?.Transformation;
            if (transformOnly && OrientedBounding != null)
            {
                OrientedBounding.AccumulateTransformation(transformation);
                return;
            }

            List<Point2D> points = new List<Point2D>();
            if (this is BlockReference reference)
            {
                Block block;
                if (data?.Blocks == null || !data.Blocks.TryGetValue(reference.BlockName, out block))
                    return;

                Transformation full = reference.GetFullTransformation(data.Blocks);
                foreach (Entity member in block.Entities)
                {
                    if (member.OrientedBounding == null || member.OrientedBounding.ShouldComputeBox)
                        member.UpdateOrientedBoundingBox(new TraversalParams((Transformation)null, data.Blocks));
                    if (member.OrientedBounding == null)
                        continue;
                    foreach (Point3D corner in member.OrientedBounding.GetCorners())
                        points.Add(full * corner);
                }
            }
            else if (CalculateBoundingBox(new TraversalParams((Transformation)null, data?.Blocks), out Point2D[] found, out bool boundingBoxOnly, out _, true))
            {
                if (boundingBoxOnly && found.Length == 2)
                {
                    // Only the corners of the axis-aligned box are known: the box itself.
                    Point3D min = (Point3D)found[0], max = (Point3D)found[1];
                    for (int i = 0; i < 8; i++)
                        points.Add(new Point3D((i & 1) == 0 ? min.X : max.X, (i & 2) == 0 ? min.Y : max.Y, (i & 4) == 0 ? min.Z : max.Z));
                }
                else
                    points.AddRange(found);
            }

            if (points.Count == 0)
                return;

            OrientedBounding = new OrientedBoundingBox(points);
            OrientedBounding.AccumulateTransformation(transformation);
        }

        /// <summary>
        /// The triangles of an entity drawn as a triangulated body (a <see cref="Bar"/>'s tube, a
        /// <see cref="Joint"/>) as one mesh of copies of its vertices; none for other entities.
        /// </summary>
        internal Mesh[] ConvertToMesh(Control.Workspace environment, bool singleMesh, bool weld, bool keepColor)
        {
            IndexTriangle[] triangles = this is Bar bar ? bar.Triangles : this is Joint joint ? joint.Triangles : null;
            if (triangles == null || _vertices == null)
                return new Mesh[0];

            Point3D[] vertices = new Point3D[_vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
                vertices[i] = (Point3D)_vertices[i].Clone();

            IndexTriangle[] copies = new IndexTriangle[triangles.Length];
            for (int i = 0; i < copies.Length; i++)
                copies[i] = (IndexTriangle)triangles[i].Clone();

            return new[] { new Mesh(vertices, copies) };
        }
    }
}
