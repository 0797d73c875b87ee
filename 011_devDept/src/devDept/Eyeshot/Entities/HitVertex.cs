using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A vertex found near the pick point: the vertex, its index, the entity holding it (by its
    /// index in the innermost block) and, where the vertex belongs to a face, the indices that
    /// locate the face (-1 otherwise).
    /// </summary>
    public class HitVertex
    {
        /// <summary>
        /// An empty hit: no vertex, all indices -1.
        /// </summary>
        public HitVertex()
        {
            VertexIndex = -1;
            EntityIndex = -1;
            FaceIndex = -1;
            ShellOrElementIndex = -1;
            ParamSurfaceIndex = -1;
        }

        /// <summary>The vertex found.</summary>
        public Point3D Vertex { get; set; }

        /// <summary>Index of the vertex in its entity.</summary>
        public int VertexIndex { get; set; }

        /// <summary>Index of the entity in the innermost block of <see cref="Parents"/>, or in the scene.</summary>
        public int EntityIndex { get; set; }

        /// <summary>The block references the entity is reached through, outermost first.</summary>
        public IList<BlockReference> Parents { get; set; }

        /// <summary>Index of the face holding the vertex, -1 for none.</summary>
        public int FaceIndex { get; set; }

        /// <summary>Index of the shell or element holding the face, -1 for none.</summary>
        public int ShellOrElementIndex { get; set; }

        /// <summary>Index of the parametric surface holding the face, -1 for none.</summary>
        public int ParamSurfaceIndex { get; set; }
    }
}
