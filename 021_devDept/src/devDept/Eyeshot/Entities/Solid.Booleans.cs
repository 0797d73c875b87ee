using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Solid
    {
        /// <summary>
        /// The first solid less the second, as the pieces left. Null when the boolean fails.
        /// </summary>
        /// <param name="tolerance">Chordal error of the pieces made (0 = default).</param>
        public static Solid[] Difference(Solid a, Solid b, double tolerance)
        {
            return Boolean(a, b, tolerance, Brep.Difference);
        }

        /// <summary>
        /// The common part of the two solids. Null when the boolean fails.
        /// </summary>
        public static Solid[] Intersection(Solid a, Solid b, double tolerance)
        {
            return Boolean(a, b, tolerance, Brep.Intersection);
        }

        /// <summary>
        /// The two solids joined. Null when the boolean fails.
        /// </summary>
        public static Solid[] Union(Solid a, Solid b, double tolerance)
        {
            return Boolean(a, b, tolerance, Brep.Union);
        }

        static Solid[] Boolean(Solid a, Solid b, double tolerance, Func<Brep, Brep, Brep[]> operation)
        {
            Brep[] breps = operation(a.ConvertToBrep(), b.ConvertToBrep());
            if (breps == null)
                return null;
            Solid[] result = new Solid[breps.Length];
            for (int i = 0; i < breps.Length; i++)
            {
                result[i] = breps[i].ConvertToSolid(tolerance);
                result[i].CopyAttributes(a);
            }
            return result;
        }

        /// <summary>
        /// Keeps the part of the solid below the plane (against its normal).
        /// </summary>
        public booleanFailureType CutBy(Plane plane)
        {
            Brep brep = ConvertToBrep();
            booleanFailureType result = brep.CutBy(plane);
            if (result == booleanFailureType.Success)
            {
                _portions.Clear();
                _portions.AddRange(brep.ConvertToSolid().Portions);
            }
            return result;
        }

        /// <summary>
        /// A brep with one planar face for each triangle of the solid's portions.
        /// </summary>
        public Brep ConvertToBrep()
        {
            return ConvertToMesh(true).ConvertToBrep();
        }

        /// <summary>
        /// One mesh holding the vertices and triangles of every portion, with the solid's attributes.
        /// </summary>
        /// <param name="weld">When true, coincident vertices of the portions are merged.</param>
        public Mesh ConvertToMesh(bool weld)
        {
            Mesh mesh = new Mesh(0, 0, Mesh.natureType.Plain);
            foreach (Portion portion in _portions)
            {
                Point3D[] all = portion.PackVertices();
                mesh.MergeWith(portion, weld, false);
                portion.Vertices = all;
            }
            mesh.CopyAttributes(this);
            return mesh;
        }

        public partial class Portion
        {
            /// <summary>
            /// Number of faces of the portion: one for each triangle.
            /// </summary>
            internal int faceCount
            {
                get { return Triangles == null ? 0 : Triangles.Length; }
            }

            /// <summary>
            /// The plane equation { a, b, c, d } (a x + b y + c z + d = 0) of each face, counted from 1;
            /// entry 0 is empty.
            /// </summary>
            internal List<double>[] planes
            {
                get
                {
                    int count = faceCount;
                    List<double>[] result = new List<double>[count + 1];
                    result[0] = new List<double>();
                    for (int i = 0; i < count; i++)
                    {
                        IndexTriangle t = Triangles[i];
                        Point3D p1 = Vertices[t.V1], p2 = Vertices[t.V2], p3 = Vertices[t.V3];
                        Vector3D n = Vector3D.Cross(new Vector3D(p1, p2), new Vector3D(p1, p3));
                        n.Normalize();
                        result[i + 1] = new List<double> { n.X, n.Y, n.Z, -(n.X * p1.X + n.Y * p1.Y + n.Z * p1.Z) };
                    }
                    return result;
                }
            }
        }
    }
}
