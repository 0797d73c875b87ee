using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A flat three-sided face given by its three corner vertices.
    /// </summary>
    [Serializable]
    public class Triangle : Entity
    {
        /// <summary>
        /// Bit n set means edge n (from vertex n to vertex n + 1) is visible; bits 0 to 2 are used.
        /// </summary>
        public int VisibleEdgeFlag = 0x07;

        /// <summary>
        /// Unit normal of the face, following the vertex winding; null until <see cref="Regen(double)"/>.
        /// </summary>
        public Vector3D Normal;

        public Triangle(Point3D p1, Point3D p2, Point3D p3) : base(entityNatureType.Polygon)
        {
            _vertices = new Point3D[] { p1, p2, p3 };
            UpdateBoundingBox();
        }

        protected Triangle(Triangle another) : base(another)
        {
            VisibleEdgeFlag = another.VisibleEdgeFlag;
            if (another.Normal != null)
                Normal = new Vector3D(another.Normal.X, another.Normal.Y, another.Normal.Z);
        }

        /// <summary>
        /// Computes the normal and the bounding box from the vertices; the tolerance is not needed
        /// for a flat face.
        /// </summary>
        public void Regen(double chordalErr)
        {
            Normal = new Vector3D(_vertices[0], _vertices[1], _vertices[2]);
            UpdateBoundingBox();
        }

        public override object Clone()
        {
            return new Triangle(this);
        }
    }
}
