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

        /// <summary>
        /// Signed area of the triangle (x1, y1) (x2, y2) (x3, y3): positive when the corners run
        /// counterclockwise, negative when clockwise, zero when they are aligned.
        /// </summary>
        public static double Area2D(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            return 0.5 * ((x2 - x1) * (y3 - y1) - (x3 - x1) * (y2 - y1));
        }

        /// <summary>
        /// Shape quality of the triangle p1 p2 p3: 4 sqrt(3) area over the sum of the squared edge
        /// lengths, 1 for an equilateral triangle and 0 for a degenerate one.
        /// </summary>
        public static double Quality(Point3D p1, Point3D p2, Point3D p3)
        {
            Vector3D a = new Vector3D(p1, p2);
            Vector3D b = new Vector3D(p1, p3);
            Vector3D c = new Vector3D(p2, p3);
            Vector3D n = Vector3D.Cross(a, b);
            double twiceArea = System.Math.Sqrt(n.X * n.X + n.Y * n.Y + n.Z * n.Z);
            double sum = a.X * a.X + a.Y * a.Y + a.Z * a.Z + b.X * b.X + b.Y * b.Y + b.Z * b.Z + c.X * c.X + c.Y * c.Y + c.Z * c.Z;

            return sum == 0 ? 0 : 2 * System.Math.Sqrt(3) * twiceArea / sum;
        }

        public override object Clone()
        {
            return new Triangle(this);
        }
    }
}
