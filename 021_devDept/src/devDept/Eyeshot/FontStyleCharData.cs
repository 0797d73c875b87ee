namespace devDept.Eyeshot
{
    using devDept.Eyeshot.Entities;
    using devDept.Geometry;
    using devDept.Graphics;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Geometry and metrics of one cached character: its entities, advance width, descend and
    /// bounding box.
    /// </summary>
    [Serializable]
    public class FontStyleCharData : IDisposable
    {
        internal double Width, Descend;
        private IList<Entity> entities;

        internal Point3D boxMin, boxMax;

        public const int TA_NOUPDATECP = 0;
        public const int TA_UPDATECP = 1;

        public const int TA_LEFT = 0;
        public const int TA_RIGHT = 2;
        public const int TA_CENTER = 6;

        public const int TA_TOP = 0;
        public const int TA_BOTTOM = 8;
        public const int TA_BASELINE = 24;

        public const int TA_RTLREADING = 256;
        /// <summary>
        /// Sum of the alignment flags that SetTextAlign accepts.
        /// </summary>
        public const int TA_MASK = (TA_BASELINE+TA_CENTER+TA_UPDATECP+TA_RTLREADING); 

        public const int VTA_BASELINE = TA_BASELINE;
        public const int VTA_LEFT = TA_BOTTOM;
        public const int VTA_RIGHT = TA_TOP;
        public const int VTA_CENTER = TA_CENTER;
        public const int VTA_BOTTOM = TA_RIGHT;
        public const int VTA_TOP = TA_LEFT;

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);

        [DllImport("gdi32.dll")]
        public static extern IntPtr DeleteObject(IntPtr bmp);

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        };
        public struct TTPOLYGONHEADER
        {
            public Int32 cb;

            public Int32 dwType;

            [MarshalAs(UnmanagedType.Struct)]
            public FontStyleCharData.POINTFX pfxStart;
        }
        public struct TTPOLYCURVEHEADER
        {
            public Int16 wType;
            public Int16 cpfx;
        }
        public struct GLYPHMETRICS
        {
            public int gmBlackBoxX;
            public int gmBlackBoxY;

            [MarshalAs(UnmanagedType.Struct)]
            public FontStyleCharData.POINTFX gmptGlyphOrigin;

            public Int16 gmCellIncX;
            public Int16 gmCellIncY;
        }
        public struct FIXED
        {
            public Int16 fract;
            public Int16 value;

            public double realNumber
            {
                get
                {
                    // Fract holds the unsigned low 16 bits of a 16.16 fixed value in a signed
                    // short, so a negative fract stands for a fraction of 0.5 or more; adding 1
                    // corrects it. For example, value 2 and fract -16384 give 2 - 0.25 + 1 = 2.75.
                    double result = value + fract / 65536.0;
                    if (fract < 0) result++;
                    return result;
                }
            }
        }
        public struct POINTFX
        {
            [MarshalAs(UnmanagedType.Struct)]
            public FontStyleCharData.FIXED x;
            [MarshalAs(UnmanagedType.Struct)]
            public FontStyleCharData.FIXED y;
        }
        public struct MAT2
        {
            [MarshalAs(UnmanagedType.Struct)]
            public FontStyleCharData.FIXED eM11, eM12, eM21, eM22;
        }

        [DllImport("gdi32.dll")]
        internal static extern uint GetGlyphOutline(
                IntPtr hdc,
                uint uChar,
                uint uFormat,
                [Out] out GLYPHMETRICS lpgm,
                uint cbBuffer,
                IntPtr lpBuffer,
                ref MAT2 lpmat2);


        [DllImport("gdi32.dll")]
        private static extern uint GetGlyphIndicesW([In] IntPtr hdc, [In][MarshalAs(UnmanagedType.LPTStr)]string lpstr, int c, [Out] UInt16[] pgi, uint fl);

        [DllImport("gdi32.dll")]
        internal static extern bool BeginPath(IntPtr hdc);

        [DllImport("gdi32.dll")]
        internal static extern bool EndPath(IntPtr hdc);

        [DllImport("gdi32.dll")]
        internal static extern bool FlattenPath(IntPtr hdc);

        [DllImport("gdi32.dll")]
        internal static extern int GetPath(IntPtr hdc, [Out] POINT[] lpPoints, [Out] byte[] lpTypes, int nSize);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        internal static extern bool TextOut(IntPtr hdc, int x, int y, string lpString, int nCount);

        [DllImport("gdi32.dll")]
        private static extern uint SetTextAlign(IntPtr hdc, uint fMode);


        internal FontStyleCharData(string Text, RenderContextBase renderContext, string fontName, FontStyle fontStyle, double scaleToUnitSize)
            : this(Text, renderContext, fontName, fontStyle, scaleToUnitSize, 0.0)
        { }

        internal FontStyleCharData(string Text, RenderContextBase renderContext, string fontName, FontStyle fontStyle, double scaleToUnitSize, double height)
        {
            this.entities = FontStyleData_GenerateFontStyleCharData(Text, renderContext, fontName, fontStyle, scaleToUnitSize, height, out this.Width, out this.Descend);

            this.SetBoundaries();
        }
        internal FontStyleCharData(string character, RenderContextBase renderContext, TextStyle textStyle, double scaleToUnitSize)
        {
            double x = 0;
            double y = 0;

            ShapeSymbol shape;
            // Only the first character is used. Characters missing from the shape file fall back
            // to '?', which the file must then contain.
            if (textStyle.shapeFile.Shapes.ContainsKey(character[0]))
                shape = textStyle.shapeFile.Shapes[character[0]];
            else
                shape = textStyle.shapeFile.Shapes['?'];


            IEnumerable<Entity> entities;
            Point2D currPos, lastPos;

            SymbolGeometryBuilder.BuildGeometry(shape, new Point3D(x, y, 0), 1, out entities, out x, out y, out currPos, out lastPos);
            this.entities = new List<Entity>(entities);

            RegenParams regenParams = new RegenParams(0.01, null);
            CompileParams compileParams = new CompileParams(renderContext, 0);

            Scaling scaling = new Scaling(scaleToUnitSize, scaleToUnitSize, scaleToUnitSize);

            foreach (var entity in this.entities)
            {
                // Scaling is applied before Regen so the tessellation is computed on the final
                // size.
                entity.TransformBy(scaling);

                entity.Regen(regenParams);
                entity.Compile(compileParams);
            }

            //the boundaries are not necessarily coincident with the shape extents -> at least one shape VISUALLY occupies more space than its bounding box would suggest
            this.SetBoundaries();

            // boxMax is null only when the shape produced no entities, for example a blank glyph.
            // In that case the advance comes from the pen movement.
            if (boxMax != null)
            {
                this.Width = boxMax.X - boxMin.X;
                // A third of a unit is added after the box as spacing. A box 0.5 wide gives an
                // advance of 0.8333.
                this.Width += 0.3333333333333333;
            }
            else
            {
                this.Width = (lastPos.X - currPos.X) * scaleToUnitSize;
            }
        }

        public FontStyleCharData(IList<Entity> entities)
        {
            this.entities = entities;
        }

        internal Entity[] CloneEntities(bool clone, bool textureCoordinatesOnly)
        {
            Entity[] result;
            // When clone is false the cached entities themselves are returned, so the caller must
            // not dispose them.
            if (clone)
            {
                result = new Entity[this.entities.Count];
                for (int i = 0; i < this.entities.Count; i++)
                {
                    // In this mode only meshes are rebuilt, from copied vertices and triangles.
                    // Entries for other entity types stay null.
                    if (textureCoordinatesOnly)
                    {
                        if (this.entities[i] is Mesh)
                        {
                            var tmp_mesh = (Mesh)this.entities[i];

                            var vertices = new Point3D[tmp_mesh._vertices.Length];
                            for (int j = 0; j < tmp_mesh._vertices.Length; j++)
                            {
                                vertices[j] = (Point3D)tmp_mesh._vertices[j].Clone();
                            }

                            var triangles = new IndexTriangle[tmp_mesh._triangles.Length];
                            for (int j = 0; j < tmp_mesh._triangles.Length; j++)
                            {
                                triangles[j] = (IndexTriangle)tmp_mesh._triangles[j].Clone();
                            }

                            result[i] = new Mesh(vertices, triangles);
                        }
                    }
                    else
                    {
                        result[i] = (Entity)this.entities[i].Clone();
                    }
                }

            }
            else
            {
                result = this.entities.ToArray();
            }

            return result;

        }

        private void ExtractMeshData(ref Transformation transformation, out Point3D[][] vertices, out int[][] triangles)
        {
            ExtractMeshData(this.entities, ref transformation, out vertices, out triangles);
        }

        internal void ExtractMeshData(string Text, RenderContextBase renderContext, string fontName, FontStyle fontStyle, double height, double scaleToUnitSize, ref Transformation transformation, out Point3D[][] vertices, out int[][] triangles)
        {
            // Height 0 reuses the cached meshes. Any other height regenerates them with that
            // tolerance, and the temporary meshes are disposed after extraction.
            if (height == 0)
            {
                ExtractMeshData(this.entities, ref transformation, out vertices, out triangles);
                return;
            }

            double width, descend;
            IList<Entity> entities = FontStyleData_GenerateFontStyleCharData(Text, renderContext, fontName, fontStyle, scaleToUnitSize, height, out width, out descend);
            ExtractMeshData(entities, ref transformation, out vertices, out triangles);

            foreach (var entity in entities)
            {
                entity.Dispose();
            }
        }

        private void ExtractMeshData(IList<Entity> entities, ref Transformation transformation, out Point3D[][] vertices, out int[][] triangles)
        {
            vertices = new Point3D[entities.Count][];
            triangles = new int[entities.Count][];

            for (int i = 0; i < entities.Count; i++)
            {
                // Every entity must be a Mesh, so characters built from shape-file curves cannot
                // go through this path.
                var tmp_mesh = (Mesh)entities[i];

                vertices[i] = new List<Point3D>(tmp_mesh.Vertices).ToArray();
                for (int j = 0; j < vertices[i].Length; j++)
                {
                    vertices[i][j] = transformation * vertices[i][j];
                }

                triangles[i] = new int[tmp_mesh.Triangles.Length * 3];
                int k = 0;
                for (int j = 0; j < tmp_mesh.Triangles.Length; j++)
                {
                    IndexTriangle triangle = tmp_mesh.Triangles[j];
                    triangles[i][k++] = triangle.V1;
                    triangles[i][k++] = triangle.V2;
                    triangles[i][k++] = triangle.V3;
                }
            }

            // Advances the shared transformation by this character's width so the next character
            // starts after it. this.Width is used even when the meshes were regenerated.
            transformation *= new Translation(this.Width, 0, 0);
        }

        private static IList<Entity> FontStyleData_GenerateFontStyleCharData(string Text, RenderContextBase renderContext, string fontName, FontStyle fontStyle, double scaleToUnitSize, double height, out double Width, out double Descend)
        {
            int i;
            Mesh mesh;

            // The 2048-point size keeps the integer path coordinates fine-grained. scaleToUnitSize
            // scales the result back down.
            Font font = new Font(fontName, 2048, fontStyle, GraphicsUnit.Point);
            IntPtr fHandle = font.ToHfont();

            List<Entity> result = new List<Entity>();

            IntPtr ft = SelectObject(renderContext.DeviceContext(), fHandle);

            Graphics g = Graphics.FromHwnd(IntPtr.Zero);
            Size tmpNeededSize;
            try
            {
                Size proposedSize = new Size(int.MaxValue, int.MaxValue);
                // NoPadding makes the measured width the text extent alone. It is converted to
                // model units at the end.
                tmpNeededSize = TextRenderer.MeasureText(g, Text, font, proposedSize, TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
            }
            finally
            {
                if (g != null)
                    g.Dispose();
            }

            Point2D[][] boundaries;
            Point2D[][][] subBoundaries;
            GetGlyphLoops(Text, font, renderContext.DeviceContext(), height, false, out boundaries, out subBoundaries, out Descend, scaleToUnitSize);

            CompileParams compileParams = new CompileParams(renderContext, 0);

            for (i = 0; i < boundaries.Length; ++i)
            {
                // Each outer loop becomes one planar mesh on XY, with its holes cut out.
                mesh = Entities.Mesh.CreatePlanar(Plane.XY, boundaries[i], subBoundaries[i], Mesh.natureType.Smooth);

                mesh.LightWeight = true;
                // Meshes are tessellated with a chord tolerance of 0.1 and compiled once, then
                // cached.
                mesh.Regen(0.1);
                mesh.Compile(compileParams);

                result.Add(mesh);
            }

            // The previous font is selected back before the handle is deleted, because GDI objects
            // should not be deleted while selected into a DC.
            SelectObject(renderContext.DeviceContext(), ft);
            DeleteObject(fHandle);

            Width = tmpNeededSize.Width * scaleToUnitSize;

            return result;
        }

        private void SetBoundaries()
        {
            List<Point3D> vertices = new List<Point3D>();

            foreach (var entity in this.entities)
            {
                vertices.Add(entity.BoxMin);
                vertices.Add(entity.BoxMax);
            }

            if (vertices.Count > 0)
            {
                // Starting from the extreme values lets UpdateMinMax replace both corners on the
                // first point.
                this.boxMin = Point3D.MaxValue;
                this.boxMax = Point3D.MinValue;

                Utility.UpdateMinMax(null, vertices, vertices.Count, this.boxMin, this.boxMax);
            }
            else
            {
                // A null box marks a character without geometry; the shape-file constructor relies
                // on this.
                this.boxMin = this.boxMax = null;
            }
        }

        public void Dispose()
        {
            if (entities != null)
            {
                foreach (Entity ent in entities)
                {
                    ent.Dispose();
                }

                entities = null;
            }
        }

        private static Point2D[][] FontStyleData_GenerateCharacterOutlines(IntPtr hdc, string theString, double unitSize, double height, bool linearized, out double Descend)
        {
            BeginPath(hdc);
            // Baseline alignment puts the text baseline at y = 0 in the recorded path.
            SetTextAlign(hdc, TA_BASELINE);
            TextOut(hdc, 0, 0, theString, theString.Length);

            EndPath(hdc);

            List<Point2D[]> result = new List<Point2D[]>();
            List<Point2D> currentBoundary = null;
            POINT[] pathPoint;

            // height 0 without linearization uses the path flattened by GDI. Otherwise the Bezier
            // segments are subdivided here, with height as tolerance, or kept raw when linearized.
            if (height == 0 && !linearized)
            {
                pathPoint = FontStyleData_GetPathHDC(hdc, unitSize, result, ref currentBoundary);
            }
            else
            {
                pathPoint = FontStyleData_GetBezierPoints(hdc, unitSize, result, height, currentBoundary, linearized);
            }

            if (currentBoundary != null)
            {
                result.Add(currentBoundary.ToArray());
            }

            // Descend comes from the third path point, which lies in the figure the loops skip.
            // With fewer than four points it is 0.
            if (pathPoint.Length > 3)
            {
                Descend = pathPoint[2].y * unitSize;
            }
            else
            {
                Descend = 0;
            }

            return result.ToArray();
        }

        /// <summary>
        /// currentBoundary is passed by value here, so the caller's copy stays null and this method
        /// adds the last loop itself.
        /// </summary>
        private static POINT[] FontStyleData_GetBezierPoints(IntPtr hdc, double unitSize, List<Point2D[]> result, double height, List<Point2D> currentBoundary, bool linearized)
        {
            int num = GetPath(hdc, null, null, 0);
            if (num <= 0)
                return new POINT[0];

            POINT[] pathPoint = new POINT[num];
            byte[] pathType = new byte[num];
            GetPath(hdc, pathPoint, pathType, num);

            if (num == 0) return pathPoint;
            if (num < 0)
            {
                throw new EyeshotException(StringResolver.Lookup(965886014));
            }

            int i = 0;

            // Skips every point up to and including the first one flagged PT_CLOSEFIGURE. The path
            // must contain such a point, otherwise the index runs past the array.
            do
            {
                i++;
            }
            while ((pathType[i] & 1) != 1);

            i++;

            var curvePoints = new Point2D[4];
            int cp = 0;

            Point2D moveToPoint = null;

            for (int j = i; j < pathPoint.Length; j++)
            {
                byte type = pathType[j];

                // GDI device y grows downward, so y is negated to point up in model space.
                // unitSize maps the 2048-point font units back to model units.
                Point2D pointXY = new Point2D(pathPoint[j].x * unitSize, -(pathPoint[j].y) * unitSize);

                bool newBoundary = false;
                // (type & 6) == 6 is PT_MOVETO and starts a new loop. PT_BEZIERTO (4) also matches
                // the bit-4 test, hence the !newBoundary checks below.
                if ((type & 6) == 6)
                {//boundary
                    newBoundary = true;

                    if (currentBoundary != null && currentBoundary.Count > 0)
                        result.Add(currentBoundary.ToArray());

                    moveToPoint = pointXY;

                    cp = 0;
                    currentBoundary = new List<Point2D>();
                }

                if (!linearized && !newBoundary && (type & 4) == 4)
                {
                    // A cubic segment starts at the last point already in the boundary, and GDI
                    // supplies the other three points. Once cp reaches 4 the segment is complete.
                    if (cp == 0)
                    {
                        curvePoints[cp++] = currentBoundary[currentBoundary.Count - 1];
                    }
                    curvePoints[cp++] = pointXY;

                    if (cp == 4)
                    {
                        // height is used as the chord tolerance for the subdivision.
                        currentBoundary.AddRange(FontStyleData_GetBezierPoints(height, curvePoints[0], curvePoints[1], curvePoints[2], curvePoints[3]));

                        cp = 0;
                    }
                }
                else if (linearized && !newBoundary && (type & 4) == 4)
                {
                    if (cp == 0)
                    {
                        curvePoints[cp++] = currentBoundary[currentBoundary.Count - 1];
                    }
                    curvePoints[cp++] = pointXY;

                    if (cp == 4)
                    {
                        foreach (var item in curvePoints)
                        {
                            currentBoundary.Add(new Point3D(item.X, item.Y, 1));
                        }

                        cp = 0;
                    }
                }
                else
                {
                    currentBoundary.Add(pointXY);
                }

                if ((type & 1) == 1)
                {//closed figure
                    currentBoundary.Add((Point2D)moveToPoint.Clone()); // line from the last point to the first point on the curve

                    if (Point2D.DistanceSquared(pointXY, moveToPoint) > height * height)
                    {
                        currentBoundary.Add((Point2D)moveToPoint.Clone());
                    }
                }

            }

            if (currentBoundary != null && currentBoundary.Count > 0)
                result.Add(currentBoundary.ToArray());

            return pathPoint;
        }

        private static List<Point2D> FontStyleData_GetBezierPoints(double width, Point2D p1, Point2D p2, Point2D p3, Point2D p4)
        {
            return FontStyleData_GetBezierPoints(p1, p2, p3, p4, width);
        }

        private static List<Point2D> FontStyleData_GetBezierPoints(Point2D p1, Point2D p2, Point2D p3, Point2D p4, double width)
        {
            List<Point2D> result = new List<Point2D>() { p1 };

            result.AddRange(FontStyleData_GetBezierPoints(p1, p2, p3, p4, width, 0, 1, p1, p4));
            result.Add(p4);

            return result;
        }

        /// <summary>
        /// Adaptive subdivision: evaluates the curve at the middle of [t1, t2] and splits again
        /// while that point is more than width away from the chord midpoint. Only interior points
        /// are returned, and the caller adds p1 and p4. With width 0 nothing is returned, so the
        /// curve collapses to its chord.
        /// </summary>
        private static IList<Point2D> FontStyleData_GetBezierPoints(Point2D p1, Point2D p2, Point2D p3, Point2D p4, double width, double t1, double t2, Point2D s1, Point2D s4)
        {
            if (width == 0)
                return new List<Point2D>();

            Point2D sm;
            IList<Point2D> before = new List<Point2D>();
            IList<Point2D> after = new List<Point2D>();

            double t = (t1 + t2) / 2;
            sm = FontStyleData_GetBezierPoint(p1, p2, p3, p4, t);

            Point2D sm2 = Point2D.MidPoint(s1, s4);

            List<Point2D> result = new List<Point2D>();

            // For p1=(0,0), p2=(0,1), p3=(1,1), p4=(1,0) the curve point at t=0.5 is (0.5,0.75)
            // and the chord midpoint is (0.5,0). The distance is 0.75, so with width 0.1 the span
            // is split.
            if (Point2D.Distance(sm, sm2) > width)
            {
                before = FontStyleData_GetBezierPoints(p1, p2, p3, p4, width, t1, t, s1, sm);
                after = FontStyleData_GetBezierPoints(p1, p2, p3, p4, width, t, t2, sm, s4);

                result.AddRange(before);
                result.Add(sm);
                result.AddRange(after);
            }

            return result;
        }

        private static Point2D FontStyleData_GetBezierPoint(Point2D p1, Point2D p2, Point2D p3, Point2D p4, double t)
        {
            double u = 1 - t;
            double u2 = u * u;
            double u3 = u2 * u;
            double t2 = t * t;
            double t3 = t2 * t;

            double x = (u3 * p1.X) + (3 * u2 * t * p2.X) + (3 * u * t2 * p3.X) + (t3 * p4.X);
            double y = (u3 * p1.Y) + (3 * u2 * t * p2.Y) + (3 * u * t2 * p3.Y) + (t3 * p4.Y);

            return new Point2D(x, y);
        }

        private static POINT[] FontStyleData_GetPathHDC(IntPtr hdc, double unitSize, List<Point2D[]> result, ref List<Point2D> currentBoundary)
        {
            FlattenPath(hdc);

            int num = GetPath(hdc, null, null, 0);
            if (num == 0)
                return new POINT[0];

            if (num < 0)
            {
                throw new EyeshotException(StringResolver.Lookup(965886014));
            }

            POINT[] pathPoint = new POINT[num];
            byte[] pathType = new byte[num];
            GetPath(hdc, pathPoint, pathType, num);

            int i = 0;

            do
            {
                i++;
            }
            while ((pathType[i] & 1) != 1);

            i++;

            for (int j = i; j < pathPoint.Length; j++)
            {
                byte type = pathType[j];

                Point2D pointXY = new Point2D(pathPoint[j].x * unitSize, -(pathPoint[j].y) * unitSize);

                if ((type & 6) == 6)
                {//boundary
                    // Each new PT_MOVETO closes the previous loop. The last loop stays in the ref
                    // parameter and is added by the caller.
                    if (currentBoundary != null)
                        result.Add(currentBoundary.ToArray());

                    currentBoundary = new List<Point2D>();
                }

                currentBoundary.Add(pointXY);

                if ((type & 1) == 1)
                {//closed figure
                    // Repeats the loop's first point to close it.
                    currentBoundary.Add((Point2D)currentBoundary[0].Clone()); // line from the last point to the first point on the curve
                }

            }

            return pathPoint;
        }

        internal static double ComputeDescendRatio(RenderContextBase renderContext, string name, FontStyle fontStyle)
        {
            Font font = new Font(name, 2048, fontStyle, GraphicsUnit.Point);
            IntPtr htmpfont = font.ToHfont();

            // The device context of the render context is used below, so it must be current.
            if (!Environment.IsRenderContextCurrent(renderContext))
            {
                string errorMessage = StringResolver.Lookup(965885983);
                Diagnostic.Logger.Instance.Error(errorMessage);
                throw new EyeshotException(errorMessage);
            }

            IntPtr hdc = renderContext.DeviceContext();
            IntPtr ft = SelectObject(hdc, htmpfont);

            BeginPath(hdc);
            SetTextAlign(hdc, TA_BASELINE);
            TextOut(hdc, 0, 0, StringResolver.Lookup(965886922), 1);

            EndPath(hdc);

            FlattenPath(hdc);

            int num = GetPath(hdc, null, null, 0);
            if (num < 0)
            {
                string errorMessage = StringResolver.Lookup(965886014);
                Diagnostic.Logger.Instance.Error(errorMessage);
                throw new EyeshotException(errorMessage);
            }

            POINT[] pathPoint = new POINT[num];
            byte[] pathType = new byte[num];
            GetPath(hdc, pathPoint, pathType, num);

            if (num == 0) return 0;

            SelectObject(hdc, ft);
            DeleteObject(htmpfont);

            int i = 0;

            do
            {
                i++;
            }
            while ((pathType[i] & 1) != 1);

            i++;

            double minY = double.MaxValue;

            for (int j = i; j < pathPoint.Length; j++)
            {
                if (pathPoint[j].y < minY)
                    minY = pathPoint[j].y;
            }

            // Only points after the first closed figure are scanned. With y pointing down from the
            // baseline, minY is the highest point, so for example minY = -1400 gives 1/1400.
            return -1.0 / minY;
        }

        internal static double ComputeHeightScale(RenderContextBase renderContext, TextStyle textStyle)
        {
            Point3D min = Point3D.MaxValue;
            Point3D max = Point3D.MinValue;

            // 'Q' is the reference glyph for height, and a shape file without it is rejected.
            if (!textStyle.shapeFile.Shapes.ContainsKey('Q'))
                throw new EyeshotException(StringResolver.Lookup(965886914) + textStyle.FileName);

            UpdateCharacterHeight(textStyle.shapeFile.Shapes['Q'], min, max);

            // The reciprocal of the top of 'Q' maps that height to 1. A top of 0.8 gives 1.25.
            return 1 / max.Y;
        }

        private static void UpdateCharacterHeight(ShapeSymbol shape, Point3D min, Point3D max)
        {
            double x = 0;
            double y = 0;

            IEnumerable<Entity> entities;
            Point2D currPos, lastPos;
            SymbolGeometryBuilder.BuildGeometry(shape, new Point3D(x, y, 0), 1, out entities, out x, out y, out currPos, out lastPos);
            RegenParams regenParams = new RegenParams(0.1, null);
            foreach (var entity in entities)
            {
                entity.Regen(regenParams);
            }

            foreach (Entity entity in entities)
            {
                Utility.UpdateMinMax(null, new Point3D[] { entity.BoxMin, entity.BoxMax }, 2, min, max);
            }
        }

        internal void DrawGlyph(DrawParams drawParams, bool batched)
        {
            string previousLineType = null;
            Environment.GfxAttributes currentAttributes = drawParams.Attributes;
            // When batched, the line type is cleared while the glyph is drawn and restored
            // afterwards.
            if (batched && currentAttributes != null)
            {
                previousLineType = currentAttributes.LineTypeName;
                currentAttributes.LineTypeName = null;
            }

            foreach (var entity in this.entities)
            {
                entity.Draw(drawParams);
            }

            if (batched)
            {
                // Buffered lines are flushed before the model-view is translated, so they are
                // emitted with this glyph's matrix rather than the next one's.
                drawParams.RenderContext.EndDrawBufferedLines();

                drawParams.RenderContext.TranslateMatrixModelView(this.Width, 0, 0);

                if (currentAttributes != null)
                {
                    currentAttributes.LineTypeName = previousLineType;
                }
            }
            else
            {
                drawParams.RenderContext.TranslateMatrixModelView(this.Width, 0, 0);
            }
        }

        internal static void GetGlyphLoops(string Text, IntPtr deviceContext, double height, bool linearized, out Point2D[][] boundaries, out double Descend, double scaleToUnitSize)
        {
            Point2D[][] outlines = FontStyleData_GenerateCharacterOutlines(deviceContext, Text, scaleToUnitSize, height, linearized, out Descend);

            if (linearized)
            {
                boundaries = outlines;
                return;
            }

            boundaries = new Point2D[outlines.Length][];
            for (int i = 0; i < boundaries.Length; i++)
            {
                // Duplicates are removed only for subdivided outlines. Linearized loops keep every
                // control point.
                boundaries[i] = Utility.RemoveDuplicates(outlines[i]);
            }
        }

        internal static void GetGlyphLoops(string Text, Font font, IntPtr deviceContext, double height, bool linearized, out Point2D[][] boundaries, out Point2D[][][] subBoundaries, out double Descend, double scaleToUnitSize)
        {

            Point2D[][] boundaries1;

            FontStyleCharData.GetGlyphLoops(Text, deviceContext, height, linearized, out boundaries1, out Descend, scaleToUnitSize);

            // FindLoops groups each outer loop with its holes. subBoundaries[j] is null when a
            // loop has no holes.
            Utility.FindLoops(boundaries1, out boundaries, out subBoundaries);

            // Outer loops are made counterclockwise and holes clockwise before being passed on.
            for (int i = boundaries.Length, j = 0; j < i; j++)
            {
                //for some reason the upper outline comes out counterclockwise while the holes comes out clockwise
                if (Utility.IsOrientedClockwise(boundaries[j]))
                    Array.Reverse(boundaries[j]);

                if (subBoundaries[j] != null)
                {
                    for (int k = 0; k < subBoundaries[j].Length; k++)
                    {
                        if (!Utility.IsOrientedClockwise(subBoundaries[j][k]))
                            Array.Reverse(subBoundaries[j][k]);
                    }
                }
            }
        }
    }
}
