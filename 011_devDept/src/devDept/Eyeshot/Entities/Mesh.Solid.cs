using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Mesh
    {
        /// <summary>
        /// A solid made of one portion holding a copy of the vertices and triangles of this mesh, with its attributes.
        /// </summary>
        public Solid ConvertToSolid()
        {
            Solid.Portion portion = new Solid.Portion();
            Point3D[] vertices = new Point3D[Vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
                vertices[i] = (Point3D)Vertices[i].Clone();
            portion.Vertices = vertices;
            portion.vertexCount = vertices.Length;
            portion.Triangles = (IndexTriangle[])Triangles.Clone();

            Solid solid = new Solid();
            solid.CopyAttributes(this);
            solid.Portions.Add(portion);
            return solid;
        }
    }
}
