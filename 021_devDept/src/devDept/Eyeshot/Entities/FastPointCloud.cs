using System;
using devDept.Geometry;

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

        /// <summary>
        /// Constructor requiring the coordinates and the colors of the points.
        /// </summary>
        public FastPointCloud(float[] pointArray, byte[] colorArray) : this(pointArray)
        {
            ColorArray = colorArray;
        }

        /// <summary>Copy constructor.</summary>
        public FastPointCloud(FastPointCloud another) : base(another)
        {
            PointArray = (float[])another.PointArray.Clone();
            ColorArray = (byte[])another.ColorArray?.Clone();
        }

        /// <summary>The coordinates, three for each point.</summary>
        public float[] PointArray { get; set; }

        /// <summary>The colors of the points, as many bytes for each point as the reader gave.</summary>
        public byte[] ColorArray { get; set; }

        /// <summary>
        /// The smallest coordinates of the points: the lower corner of the bounding box, set by a
        /// reader that found it while reading.
        /// </summary>
        public Point3D MinValues
        {
            get { return boxMin; }
            set { boxMin = value; }
        }

        /// <summary>
        /// The largest coordinates of the points: the upper corner of the bounding box.
        /// </summary>
        public Point3D MaxValues
        {
            get { return boxMax; }
            set { boxMax = value; }
        }

        public override object Clone()
        {
            return new FastPointCloud(this);
        }

        /// <summary>The same points as a <see cref="PointCloud"/>, one <see cref="devDept.Geometry.Point3D"/> for each coordinate triple.</summary>
        public PointCloud ConvertToPointCloud()
        {
            var points = new devDept.Geometry.Point3D[PointArray.Length / 3];
            for (int i = 0; i < points.Length; i++)
                points[i] = new devDept.Geometry.Point3D(PointArray[3 * i], PointArray[3 * i + 1], PointArray[3 * i + 2]);
            return new PointCloud(points);
        }
    }
}
