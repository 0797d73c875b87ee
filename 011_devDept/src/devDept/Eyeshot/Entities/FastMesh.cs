using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A light triangle mesh kept as flat arrays ready for drawing: x, y, z per point, three point
    /// indices per triangle (null when the points are listed triangle by triangle), x, y, z per
    /// normal, and optionally u, v per point or r, g, b per point.
    /// </summary>
    public partial class FastMesh : Entity
    {
        /// <summary>Point coordinates, x, y, z per point.</summary>
        public float[] PointArray;

        /// <summary>Three point indices per triangle; null when every three points make a triangle.</summary>
        public int[] TriangleArray;

        /// <summary>Normal components, x, y, z per normal.</summary>
        public float[] NormalArray;

        /// <summary>Texture coordinates, u, v per point; null when the mesh has none.</summary>
        public float[] TextureCoordsArray;

        /// <summary>Point colors, r, g, b per point; null when the mesh has none.</summary>
        public byte[] ColorArray;

        /// <summary>True when the arrays are expected to change after creation.</summary>
        public bool Dynamic;

        /// <summary>Extents of the points in the owner's own space, kept by the owner once computed.</summary>
        internal Point3D localMin, localMax;

        public FastMesh(float[] points, int[] triangles, float[] normals, bool dynamic)
        {
            PointArray = points;
            TriangleArray = triangles;
            NormalArray = normals;
            Dynamic = dynamic;
        }

        public FastMesh(float[] points, int[] triangles, float[] normals, float[] textureCoords, bool dynamic)
            : this(points, triangles, normals, dynamic)
        {
            TextureCoordsArray = textureCoords;
        }

        public FastMesh(float[] points, int[] triangles, float[] normals, byte[] colors, bool dynamic)
            : this(points, triangles, normals, dynamic)
        {
            ColorArray = colors;
        }

        public FastMesh(Point3D[] points, IndexTriangle[] triangles, Vector3D[] normals, bool dynamic)
            : this(new float[points.Length * 3], new int[triangles.Length * 3], normals == null ? null : new float[normals.Length * 3], dynamic)
        {
            for (int i = 0; i < points.Length; i++)
            {
                PointArray[3 * i] = (float)points[i].X;
                PointArray[3 * i + 1] = (float)points[i].Y;
                PointArray[3 * i + 2] = (float)points[i].Z;
            }

            for (int i = 0; i < triangles.Length; i++)
            {
                TriangleArray[3 * i] = triangles[i].V1;
                TriangleArray[3 * i + 1] = triangles[i].V2;
                TriangleArray[3 * i + 2] = triangles[i].V3;
            }

            for (int i = 0; normals != null && i < normals.Length; i++)
            {
                NormalArray[3 * i] = (float)normals[i].X;
                NormalArray[3 * i + 1] = (float)normals[i].Y;
                NormalArray[3 * i + 2] = (float)normals[i].Z;
            }
        }

        protected FastMesh(FastMesh another) : base(another)
        {
            PointArray = Copy(another.PointArray);
            TriangleArray = Copy(another.TriangleArray);
            NormalArray = Copy(another.NormalArray);
            TextureCoordsArray = Copy(another.TextureCoordsArray);
            ColorArray = Copy(another.ColorArray);
            Dynamic = another.Dynamic;
        }

        private static T[] Copy<T>(T[] array)
        {
            return array == null ? null : (T[])array.Clone();
        }

        public override object Clone()
        {
            return new FastMesh(this);
        }

        /// <summary>
        /// Appends the points, triangles, normals and per-point data of another mesh to this one;
        /// the other mesh's triangle indices are shifted past this mesh's points.
        /// </summary>
        public void MergeWith(FastMesh other)
        {
            int offset = PointArray.Length / 3;

            // An unindexed mesh lists its points triangle by triangle; merging with an indexed one
            // needs explicit indices on both sides.
            if (TriangleArray != null || other.TriangleArray != null)
            {
                int[] mine = TriangleArray ?? Sequence(offset);
                int[] theirs = other.TriangleArray ?? Sequence(other.PointArray.Length / 3);
                int[] triangles = new int[mine.Length + theirs.Length];
                Array.Copy(mine, triangles, mine.Length);
                for (int i = 0; i < theirs.Length; i++)
                    triangles[mine.Length + i] = theirs[i] + offset;
                TriangleArray = triangles;
            }

            PointArray = Concat(PointArray, other.PointArray);
            NormalArray = Concat(NormalArray, other.NormalArray);
            TextureCoordsArray = TextureCoordsArray != null && other.TextureCoordsArray != null ? Concat(TextureCoordsArray, other.TextureCoordsArray) : null;
            ColorArray = ColorArray != null && other.ColorArray != null ? Concat(ColorArray, other.ColorArray) : null;

            UpdateBoundingBox();
        }

        private static int[] Sequence(int count)
        {
            int[] result = new int[count];
            for (int i = 0; i < count; i++)
                result[i] = i;
            return result;
        }

        private static T[] Concat<T>(T[] first, T[] second)
        {
            if (first == null) return Copy(second);
            if (second == null) return first;
            T[] result = new T[first.Length + second.Length];
            Array.Copy(first, result, first.Length);
            Array.Copy(second, 0, result, first.Length, second.Length);
            return result;
        }

        /// <summary>
        /// Turns the mesh inside out: every normal is reversed and every triangle's winding swapped.
        /// </summary>
        public void FlipNormal()
        {
            for (int i = 0; NormalArray != null && i < NormalArray.Length; i++)
                NormalArray[i] = -NormalArray[i];

            if (TriangleArray != null)
            {
                for (int i = 0; i + 2 < TriangleArray.Length; i += 3)
                {
                    int t = TriangleArray[i + 1];
                    TriangleArray[i + 1] = TriangleArray[i + 2];
                    TriangleArray[i + 2] = t;
                }
            }
            else
            {
                // Unindexed: swap the second and third point of each triangle, with their data.
                for (int i = 0; i + 8 < PointArray.Length; i += 9)
                {
                    SwapBlocks(PointArray, i + 3, i + 6, 3);
                    if (NormalArray != null) SwapBlocks(NormalArray, i + 3, i + 6, 3);
                    if (ColorArray != null) SwapBlocks(ColorArray, i + 3, i + 6, 3);
                    if (TextureCoordsArray != null) SwapBlocks(TextureCoordsArray, i / 3 * 2 + 2, i / 3 * 2 + 4, 2);
                }
            }
        }

        private static void SwapBlocks<T>(T[] array, int a, int b, int length)
        {
            for (int k = 0; k < length; k++)
            {
                T t = array[a + k];
                array[a + k] = array[b + k];
                array[b + k] = t;
            }
        }

        /// <summary>The points as Point3D, one per x, y, z triple.</summary>
        public Point3D[] GetPoints()
        {
            Point3D[] result = new Point3D[PointArray.Length / 3];
            for (int i = 0; i < result.Length; i++)
                result[i] = new Point3D(PointArray[3 * i], PointArray[3 * i + 1], PointArray[3 * i + 2]);
            return result;
        }

        /// <summary>The triangles as IndexTriangle; an unindexed mesh gives one per three points.</summary>
        public IndexTriangle[] GetTriangles()
        {
            int[] indices = TriangleArray ?? Sequence(PointArray.Length / 3);
            IndexTriangle[] result = new IndexTriangle[indices.Length / 3];
            for (int i = 0; i < result.Length; i++)
                result[i] = new IndexTriangle(indices[3 * i], indices[3 * i + 1], indices[3 * i + 2]);
            return result;
        }

        /// <summary>
        /// Moves the points by the transformation and turns the normals by its linear part,
        /// keeping them of unit length.
        /// </summary>
        public override void TransformBy(Transformation xform)
        {
            for (int i = 0; i + 2 < PointArray.Length; i += 3)
                Apply(xform, PointArray, i, 1);

            for (int i = 0; NormalArray != null && i + 2 < NormalArray.Length; i += 3)
            {
                Apply(xform, NormalArray, i, 0);
                double length = Math.Sqrt(NormalArray[i] * NormalArray[i] + NormalArray[i + 1] * NormalArray[i + 1] + NormalArray[i + 2] * NormalArray[i + 2]);
                if (length > 0)
                {
                    for (int k = 0; k < 3; k++)
                        NormalArray[i + k] = (float)(NormalArray[i + k] / length);
                }
            }

            base.TransformBy(xform);
        }

        // w is 1 for a point (translation applies) and 0 for a direction.
        private static void Apply(Transformation xform, float[] array, int i, double w)
        {
            double x = array[i], y = array[i + 1], z = array[i + 2];
            for (int r = 0; r < 3; r++)
                array[i + r] = (float)(xform[r, 0] * x + xform[r, 1] * y + xform[r, 2] * z + xform[r, 3] * w);
        }

        protected override bool ComputeBoundingBox(out Point3D min, out Point3D max)
        {
            min = max = null;
            if (PointArray == null || PointArray.Length < 3)
                return false;

            double[] lo = { double.MaxValue, double.MaxValue, double.MaxValue };
            double[] hi = { double.MinValue, double.MinValue, double.MinValue };
            for (int i = 0; i + 2 < PointArray.Length; i += 3)
            {
                for (int k = 0; k < 3; k++)
                {
                    lo[k] = Math.Min(lo[k], PointArray[i + k]);
                    hi[k] = Math.Max(hi[k], PointArray[i + k]);
                }
            }

            min = new Point3D(lo[0], lo[1], lo[2]);
            max = new Point3D(hi[0], hi[1], hi[2]);
            return true;
        }
    }
}
