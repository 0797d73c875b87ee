using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A round bar from a start point to an end point, drawn as a tube of the given radius with
    /// the given number of side slices.
    /// </summary>
    [Serializable]
    public class Bar : Entity
    {
        /// <summary>
        /// Creates a bar between two points.
        /// </summary>
        public Bar(Point3D startPoint, Point3D endPoint, double radius, int slices) : base(entityNatureType.Polygon)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            Radius = radius;
            Slices = slices;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Bar(Bar another) : base(another)
        {
            StartPoint = (Point3D)another.StartPoint.Clone();
            EndPoint = (Point3D)another.EndPoint.Clone();
            Radius = another.Radius;
            Slices = another.Slices;
            if (another._vertices != null)
            {
                _vertices = new Point3D[another._vertices.Length];
                for (int i = 0; i < _vertices.Length; i++)
                    _vertices[i] = (Point3D)another._vertices[i].Clone();
            }
            if (another.Triangles != null)
            {
                Triangles = new IndexTriangle[another.Triangles.Length];
                for (int i = 0; i < Triangles.Length; i++)
                    Triangles[i] = (IndexTriangle)another.Triangles[i].Clone();
            }
        }

        /// <summary>
        /// The centre of the start section.
        /// </summary>
        public Point3D StartPoint { get; set; }

        /// <summary>
        /// The centre of the end section.
        /// </summary>
        public Point3D EndPoint { get; set; }

        /// <summary>
        /// The radius of the section.
        /// </summary>
        public double Radius { get; set; }

        /// <summary>
        /// The number of side slices of the tube.
        /// </summary>
        public int Slices { get; set; }

        /// <summary>
        /// Triangles of the tessellated tube, as indices into the vertices; null until tessellated.
        /// </summary>
        public IndexTriangle[] Triangles { get; set; }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new Bar(this);
        }

        /// <summary>
        /// The side of the bar as a surface: the circle of <see cref="Radius"/> around
        /// <see cref="StartPoint"/>, square to the axis, swept to <see cref="EndPoint"/>.
        /// </summary>
        public Surface ConvertToSurface()
        {
            Vector3D axis = new Vector3D(StartPoint, EndPoint);
            Circle section = new Circle(new Plane(StartPoint, axis), StartPoint, Radius);
            return section.ExtrudeAsSurface(axis)[0];
        }
    }
}
