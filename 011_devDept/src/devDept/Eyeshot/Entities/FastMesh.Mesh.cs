using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class FastMesh
    {
        /// <summary>Draws the normal of each point as a segment of the given length.</summary>
        internal void DrawNormals(DrawParams data, double length)
        {
            if (NormalArray == null)
                return;
            Vector3D[] normals = new Vector3D[NormalArray.Length / 3];
            for (int i = 0; i < normals.Length; i++)
                normals[i] = new Vector3D(NormalArray[3 * i], NormalArray[3 * i + 1], NormalArray[3 * i + 2]);
            data.RenderContext.DrawNormalsPerVertex(GetPoints(), GetTriangles(), normals, length);
        }

        /// <summary>
        /// A Mesh of the given nature with these points and triangles; the mesh is already tessellated, so
        /// deviation and angle are not used. With weld, coincident points are merged.
        /// </summary>
        public Mesh ConvertToMesh(double deviation, double angle, Mesh.natureType nature, bool weld)
        {
            Mesh mesh = new Mesh(nature);
            mesh.Vertices = GetPoints();
            mesh.Triangles = GetTriangles();
            if (weld)
                mesh.WeldQuadratic(0);
            return mesh;
        }
    }
}
