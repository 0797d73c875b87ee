using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A single point of the scene, drawn as a dot of the given size.
    /// </summary>
    [Serializable]
    public class Point : Entity
    {
        /// <summary>
        /// Constructor requiring the position. The point is used as it is, not copied.
        /// </summary>
        public Point(Point3D position) : base(entityNatureType.Point)
        {
            vertices = new Point3D[] { position };
            UpdateBoundingBox();
        }

        /// <summary>
        /// Constructor requiring the position and the size of the dot in pixels.
        /// </summary>
        public Point(Point3D position, float size) : this(position)
        {
            Size = size;
        }

        /// <summary>
        /// Constructor requiring the coordinates.
        /// </summary>
        public Point(double x, double y, double z) : this(new Point3D(x, y, z))
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Point(Point another) : base(another)
        {
            Size = another.Size;
        }

        /// <summary>
        /// Where the point is.
        /// </summary>
        public Point3D Position
        {
            get { return vertices[0]; }
            set { vertices[0] = value; UpdateBoundingBox(); RegenMode = regenType.RegenAndCompile; }
        }

        /// <summary>
        /// Size of the dot in pixels; 0 draws it at the size the scene sets for points.
        /// </summary>
        public float Size { get; set; }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new Point(this);
        }
    }
}
