using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The dimension as the workspace draws it among the temporary entities: filled text and lines.
    /// </summary>
    public abstract partial class Dimension
    {
        /// <summary>
        /// The triangles of the dimension text, three corners each, for drawing it filled.
        /// </summary>
        internal Point3D[][] GetTriangles(double tolerance, Control.Workspace workspace)
        {
            var triangles = new System.Collections.Generic.List<Point3D[]>();

            foreach (Mesh m in ConvertToMesh(workspace, true))
                foreach (IndexTriangle t in m.Triangles)
                    triangles.Add(new[] { (Point3D)m.Vertices[t.V1].Clone(), (Point3D)m.Vertices[t.V2].Clone(), (Point3D)m.Vertices[t.V3].Clone() });

            return triangles.ToArray();
        }

        /// <summary>
        /// The lines of the dimension as point pairs in <paramref name="lines"/> (the extension lines only with
        /// <paramref name="includeExtensionLines"/>), and each line on its own in <paramref name="segments"/>.
        /// </summary>
        internal void GetLines(double tolerance, Control.Workspace workspace, bool includeExtensionLines, out Point3D[] lines, out Point3D[][] segments)
        {
            var pairs = new System.Collections.Generic.List<Point3D[]>();
            AddLines(pairs, includeExtensionLines);

            lines = new Point3D[pairs.Count * 2];
            for (int i = 0; i < pairs.Count; i++)
            {
                lines[2 * i] = pairs[i][0];
                lines[2 * i + 1] = pairs[i][1];
            }

            segments = pairs.ToArray();
        }
    }
}
