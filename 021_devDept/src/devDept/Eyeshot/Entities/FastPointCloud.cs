using System;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A point cloud kept as one flat array of single precision coordinates (x, y, z of each point
    /// in turn), which is drawn without building a point object for each point.
    /// </summary>
    [Serializable]
    public class FastPointCloud : Entity
    {
        public FastPointCloud(float[] pointArray)
        {
            PointArray = pointArray;
        }

        /// <summary>Copy constructor.</summary>
        public FastPointCloud(FastPointCloud another) : base(another)
        {
            PointArray = (float[])another.PointArray.Clone();
        }

        /// <summary>The coordinates, three for each point.</summary>
        public float[] PointArray { get; set; }

        public override object Clone()
        {
            return new FastPointCloud(this);
        }
    }
}
