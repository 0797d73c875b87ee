using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A joint drawn as a closed triangulated body around its vertices.
    /// </summary>
    [Serializable]
    public class Joint : Entity
    {
        private IndexTriangle[] triangles;

        /// <summary>
        /// Creates a joint from its vertices and triangles.
        /// </summary>
        public Joint(Point3D[] vertices, IndexTriangle[] triangles) : base(entityNatureType.Polygon)
        {
            _vertices = vertices;
            this.triangles = triangles;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Joint(Joint another) : base(another)
        {
            if (another._vertices != null)
            {
                _vertices = new Point3D[another._vertices.Length];
                for (int i = 0; i < _vertices.Length; i++)
                    _vertices[i] = (Point3D)another._vertices[i].Clone();
            }
            if (another.triangles != null)
            {
                triangles = new IndexTriangle[another.triangles.Length];
                for (int i = 0; i < triangles.Length; i++)
                    triangles[i] = (IndexTriangle)another.triangles[i].Clone();
            }
        }

        /// <summary>
        /// Triangles of the joint, as indices into the vertices.
        /// </summary>
        public IndexTriangle[] Triangles
        {
            get { return triangles; }
        }

        internal void SetTriangles(IndexTriangle[] value)
        {
            triangles = value;
        }

        /// <summary>
        /// The corners of triangle index and their normals, written into the given vectors: every
        /// corner takes the triangle's own normal.
        /// </summary>
        public void GetTriangleVerticesAndNormals(int index, out Point3D p0, out Point3D p1, out Point3D p2, Vector3D n0, Vector3D n1, Vector3D n2)
        {
            IndexTriangle triangle = triangles[index];
            p0 = _vertices[triangle.V1];
            p1 = _vertices[triangle.V2];
            p2 = _vertices[triangle.V3];

            Vector3D normal = new Vector3D(p0, p1, p2);
            foreach (Vector3D n in new[] { n0, n1, n2 })
            {
                n.X = normal.X;
                n.Y = normal.Y;
                n.Z = normal.Z;
            }
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new Joint(this);
        }

        /// <summary>
        /// The joint as the sphere its vertices lie on: centred at their mean, with their mean
        /// distance from it as radius (a half circle revolved about the vertical through the centre).
        /// </summary>
        public Surface ConvertToSurface()
        {
            double x = 0, y = 0, z = 0;
            foreach (Point3D p in _vertices)
            {
                x += p.X;
                y += p.Y;
                z += p.Z;
            }
            Point3D center = new Point3D(x / _vertices.Length, y / _vertices.Length, z / _vertices.Length);
            double radius = 0;
            foreach (Point3D p in _vertices)
                radius += p.DistanceTo(center);
            radius /= _vertices.Length;

            Arc meridian = new Arc(new Plane(center, Vector3D.AxisX, Vector3D.AxisZ), center, radius, -Math.PI / 2, Math.PI / 2);
            return meridian.GetNurbsForm().RevolveAsSurface(0, 2 * Math.PI, Vector3D.AxisZ, center)[0];
        }
    }
}
