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
        public PointCloud(Point3D[] points)
        {
            _vertices = points;
        }

        /// <summary>Copy constructor: the base copies the points.</summary>
        public PointCloud(PointCloud another) : base(another)
        {
        }

        public override object Clone()
        {
            return new PointCloud(this);
        }
    }
}
