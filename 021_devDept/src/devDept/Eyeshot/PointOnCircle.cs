using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// A point on a circle together with its angle on that circle.
    /// </summary>
    public class PointOnCircle : Point3D
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PointOnCircle"/> class.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="angle">The angle of the point on the circle, in radians.</param>
        public PointOnCircle(Point3D point, double angle) : base(point.X, point.Y, point.Z)
        {
            Angle = angle;
        }

        /// <summary>
        /// Gets or sets the angle of the point on the circle, in radians.
        /// </summary>
        public double Angle { get; set; }
    }
}
