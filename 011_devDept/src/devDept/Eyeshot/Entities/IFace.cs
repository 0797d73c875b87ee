using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// An entity made of faces (a mesh, a solid): it can give its faces as triangle meshes and
    /// tell which of its triangles a segment meets.
    /// </summary>
    public interface IFace
    {
        /// <summary>
        /// The faces of the entity as triangle meshes.
        /// </summary>
        Mesh[] GetTessellation();

        /// <summary>
        /// The triangles met by a segment, nearest first, with the entity placed by the given
        /// transformation.
        /// </summary>
        IList<HitTriangle> FindClosestTriangle(Transformation transf, Segment3D seg);
    }
}
