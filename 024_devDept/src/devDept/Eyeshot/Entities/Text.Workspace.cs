using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The text as the workspace draws it among the temporary entities: filled glyph outlines.
    /// </summary>
    public partial class Text
    {
        /// <summary>
        /// Fills the outline of the text with triangles on its plane: the glyphs of
        /// <see cref="TextString"/>, <see cref="Height"/> tall, in the font of the text style named
        /// <see cref="StyleName"/> of the workspace <paramref name="environment"/> (Arial when there is none),
        /// placed by <see cref="Alignment"/> about the insertion point. With
        /// <paramref name="singleMesh"/> all the glyphs make one mesh, else each outer outline
        /// (with its holes) makes its own.
        /// </summary>
        public Mesh[] ConvertToMesh(Control.Workspace environment, bool singleMesh)
        {
            if (string.IsNullOrEmpty(TextString))
                return new Mesh[0];

            string family = "Arial";
            if (environment != null && !string.IsNullOrEmpty(StyleName) && environment.TextStyles != null && environment.TextStyles.Contains(StyleName)
                && !string.IsNullOrEmpty(environment.TextStyles[StyleName].FontFamilyName))
                family = environment.TextStyles[StyleName].FontFamilyName;

            var loops = new System.Collections.Generic.List<System.Collections.Generic.List<Point2D>>();
            System.Drawing.RectangleF bounds;
            using (var path = new System.Drawing.Drawing2D.GraphicsPath())
            using (var fontFamily = new System.Drawing.FontFamily(family))
            {
                // The em size is scaled so that the cap height of the font equals Height.
                float em = 100f;
                path.AddString(TextString, fontFamily, (int)System.Drawing.FontStyle.Regular, em, System.Drawing.PointF.Empty, System.Drawing.StringFormat.GenericTypographic);
                path.Flatten(new System.Drawing.Drawing2D.Matrix(), 0.5f);
                bounds = path.GetBounds();

                double k = Height / (em * fontFamily.GetCellAscent(System.Drawing.FontStyle.Regular) / fontFamily.GetEmHeight(System.Drawing.FontStyle.Regular));
                System.Drawing.PointF[] pts = path.PathPoints;
                byte[] types = path.PathTypes;
                System.Collections.Generic.List<Point2D> loop = null;
                for (int i = 0; i < pts.Length; i++)
                {
                    if ((types[i] & (byte)System.Drawing.Drawing2D.PathPointType.PathTypeMask) == (byte)System.Drawing.Drawing2D.PathPointType.Start)
                        loops.Add(loop = new System.Collections.Generic.List<Point2D>());
                    // Rows count down in the path; up on the plane.
                    loop.Add(new Point2D(pts[i].X * k, -pts[i].Y * k));
                }
                bounds = new System.Drawing.RectangleF((float)(bounds.X * k), (float)(-bounds.Bottom * k), (float)(bounds.Width * k), (float)(bounds.Height * k));
            }

            // Alignment moves the outline so the insertion point lies at the named corner or middle.
            int column = (int)Alignment % 3, row = (int)Alignment / 3;
            double dx = -bounds.X - column * bounds.Width / 2;
            double dy = -bounds.Y - (2 - row) * bounds.Height / 2;

            var outers = new System.Collections.Generic.List<System.Collections.Generic.List<Point2D>>();
            var holes = new System.Collections.Generic.List<System.Collections.Generic.List<Point2D>>();
            foreach (var l in loops)
            {
                if (l.Count < 3)
                    continue;
                for (int i = 0; i < l.Count; i++)
                    l[i] = new Point2D(l[i].X + dx, l[i].Y + dy);
                l.Add(l[0]);
                (SignedArea(l) > 0 ? outers : holes).Add(l);
            }

            var meshes = new System.Collections.Generic.List<Mesh>();
            var allVertices = new System.Collections.Generic.List<Point3D>();
            var allTriangles = new System.Collections.Generic.List<IndexTriangle>();
            foreach (var outer in outers)
            {
                var inner = new System.Collections.Generic.List<System.Collections.Generic.IList<Point2D>>();
                foreach (var hole in holes)
                    if (Inside(outer, hole[0]))
                        inner.Add(hole);

                if (!Geometry.UtilityEx.Triangulate(outer, inner, false, out Point2D[] vertices, out IndexTriangle[] triangles))
                    continue;

                int offset = singleMesh ? allVertices.Count : 0;
                var v3 = new System.Collections.Generic.List<Point3D>();
                foreach (Point2D v in vertices)
                    v3.Add(plane.PointAt(v.X, v.Y));

                if (singleMesh)
                {
                    allVertices.AddRange(v3);
                    foreach (IndexTriangle t in triangles)
                        allTriangles.Add(new IndexTriangle(t.V1 + offset, t.V2 + offset, t.V3 + offset));
                }
                else
                    meshes.Add(new Mesh(v3, triangles));
            }

            if (singleMesh && allTriangles.Count > 0)
                meshes.Add(new Mesh(allVertices, allTriangles));

            return meshes.ToArray();
        }

        private static double SignedArea(System.Collections.Generic.IList<Point2D> loop)
        {
            double a = 0;
            for (int i = 0; i + 1 < loop.Count; i++)
                a += loop[i].X * loop[i + 1].Y - loop[i + 1].X * loop[i].Y;
            return a / 2;
        }

        private static bool Inside(System.Collections.Generic.IList<Point2D> loop, Point2D p)
        {
            bool inside = false;
            for (int i = 0, j = loop.Count - 1; i < loop.Count; j = i++)
            {
                if ((loop[i].Y > p.Y) != (loop[j].Y > p.Y) && p.X < (loop[j].X - loop[i].X) * (p.Y - loop[i].Y) / (loop[j].Y - loop[i].Y) + loop[i].X)
                    inside = !inside;
            }
            return inside;
        }
    }
}
