using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A set of points kept as <see cref="Point3D"/> vertices, one for each point.
    /// </summary>
    [Serializable]
    public class PointCloud : Entity
    {
        /// <summary>How the points are colored.</summary>
        public enum natureType
        {
            /// <summary>All points take the entity color.</summary>
            Uniform,
            /// <summary>Each point has its own color (PointRGB vertices).</summary>
            Rainbow
        }

        /// <summary>Gets or sets how the points are colored.</summary>
        public natureType Nature { get; set; }

        public PointCloud(Point3D[] points)
        {
            _vertices = points;
        }

        /// <summary>Copy constructor: the base copies the points.</summary>
        public PointCloud(PointCloud another) : base(another)
        {
            Nature = another.Nature;
        }

        public override object Clone()
        {
            return new PointCloud(this);
        }
    }
}
