using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A four-sided face given by its four corner vertices in order.
    /// </summary>
    [Serializable]
    public class Quad : Entity
    {
        /// <summary>
        /// Bit n set means edge n (from vertex n to vertex n + 1, the last back to vertex 0) is
        /// visible; bits 0 to 3 are used.
        /// </summary>
        public int VisibleEdgeFlag = 0x0F;

        /// <summary>
        /// Unit normal of the face, following the vertex winding; null until <see cref="Regen(double)"/>.
        /// </summary>
        public Vector3D Normal;

        public Quad(Point3D p1, Point3D p2, Point3D p3, Point3D p4) : base(entityNatureType.Polygon)
        {
            _vertices = new Point3D[] { p1, p2, p3, p4 };
            UpdateBoundingBox();
        }

        public Quad(double x1, double y1, double z1, double x2, double y2, double z2, double x3, double y3, double z3, double x4, double y4, double z4)
            : this(new Point3D(x1, y1, z1), new Point3D(x2, y2, z2), new Point3D(x3, y3, z3), new Point3D(x4, y4, z4))
        {
        }

        protected Quad(Quad another) : base(another)
        {
            VisibleEdgeFlag = another.VisibleEdgeFlag;
            if (another.Normal != null)
                Normal = new Vector3D(another.Normal.X, another.Normal.Y, another.Normal.Z);
        }

        /// <summary>
        /// Computes the normal and the bounding box from the vertices. The normal is the cross product
        /// of the two diagonals, so it also suits a slightly warped or concave quad.
        /// </summary>
        public void Regen(double chordalErr)
        {
            Normal = Vector3D.Cross(new Vector3D(_vertices[0], _vertices[2]), new Vector3D(_vertices[1], _vertices[3]));
            Normal.Normalize();
            UpdateBoundingBox();
        }

        public override object Clone()
        {
            return new Quad(this);
        }
    }
}
