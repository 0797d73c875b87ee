/*
 * Turns a line of text into drawable glyph geometry in one of two ways. For a system font, it has
 * GDI record the text as a path at the baseline and reads it back as closed loops. It then fills
 * each outer loop and its holes as a planar mesh, and it also builds a line-segment point cloud
 * for a cheaper draw. For a shape-file style, it renders one symbol with ShapeSymbolRenderer and
 * scales it. Width is the advance that DrawEntities and GetData add after the geometry, so that
 * successive instances line up along X.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using devDept.Diagnostic;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Representation of outlines of a string of characters in a font style and size.
    /// </summary>
    [Serializable()]
    public class FontStyleCharData : IDisposable
    {
        /// <summary>
        /// Horizontal advance after this text. DrawEntities translates the model view by it, and
        /// GetData post-multiplies it into the caller's transformation.
        /// </summary>
        internal double Width;
        /// <summary>
        /// Set by GenerateEntities from the path that ReadGlyphLoops reads. Only the system-font
        /// constructor fills it.
        /// </summary>
        internal double Descend;

        /// <summary>
        /// Owned by this instance: Dispose disposes every entity in it, including a list handed to
        /// the public constructor.
        /// </summary>
        private IList<Entities.Entity> entities;
        /// <summary>
        /// Only the system-font constructor fills this. In every other case it stays null, and
        /// DrawEntities falls back to the entities.
        /// </summary>
        private devDept.Eyeshot.Entities.FastPointCloud simplifiedFpc;
        /// <summary>
        /// Both boxMin and boxMax are null when there are no entities, and the shape-file
        /// constructor tests for that case.
        /// </summary>
        internal Point3D boxMin;
        internal Point3D boxMax;

        /// <summary>
        /// Win32 SetTextAlign flag values. Only VTA_BASELINE is passed in the shown code, which
        /// places the TextOut point (0,0) on the baseline.
        /// </summary>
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
        /// Sum of the flags: 24 + 6 + 1 + 256 = 287.
        /// </summary>
        public const int TA_MASK = (TA_BASELINE + TA_CENTER + TA_UPDATECP + TA_RTLREADING);

        /// <summary>
        /// Vertical-text aliases of the horizontal flags. VTA_BASELINE equals TA_BASELINE, 24.
        /// </summary>
        public const int VTA_BASELINE = TA_BASELINE;
        public const int VTA_LEFT = TA_BOTTOM;
        public const int VTA_RIGHT = TA_TOP;
        public const int VTA_CENTER = TA_CENTER;
        public const int VTA_BOTTOM = TA_RIGHT;
        public const int VTA_TOP = TA_LEFT;

        /// <summary>
        /// Interop mirrors of Win32 structs. The field order and sizes must match the native layout
        /// for marshalling, so fields must not be reordered.
        /// </summary>
        public struct GLYPHMETRICS
        {
	        public int gmBlackBoxX;
            public int gmBlackBoxY;
	        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            public POINTFX gmptGlyphOrigin;
            public Int16 gmCellIncX;
            public Int16 gmCellIncY;
        }

        public struct POINT
        {
            public int x;
            public int y;
        }

        public struct TTPOLYGONHEADER
        {
            public int cb;
            public int dwType;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            public POINTFX pfxStart;
        }

        public struct TTPOLYCURVEHEADER
        {
            public short wType;
            public short cpfx;
        }

        public struct POINTFX
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            public FIXED x;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            public FIXED y;
        }

        /// <summary>
        /// Win32 16.16 fixed-point value. fract comes before value to match the native memory
        /// order.
        /// </summary>
        public struct FIXED
        {
            public double realNumber
            {
                get
                {
	                // fract is declared signed, so a raw fraction of 32768 or more reads as
	                // negative, and adding 1 restores it. For example, raw 0xC000 reads as -16384,
	                // giving -0.25 + 1 = 0.75, which is 49152/65536.
	                double val2 = value + fract / 65536.0;
                    if (fract < 0)
                        val2++;
                    return val2;
                }
            }
            public Int16 fract;
            public Int16 value;
        }

        public struct MAT2
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            public FIXED eM11;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            public FIXED eM12;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            public FIXED eM21;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            public FIXED eM22;
        }
    
        /// <summary>
        /// The caller keeps the handle returned by SelectObject so it can put the previous font
        /// back before deleting its own.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern IntPtr DeleteObject(IntPtr bmp);        

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        internal static extern UInt32 GetGlyphOutline(IntPtr p0, UInt32 p1, UInt32 p2, out GLYPHMETRICS p3, UInt32 p4, IntPtr p5, ref MAT2 p6);

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern uint GetGlyphIndicesW(
            [System.Runtime.InteropServices.In] IntPtr hdc,
            [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string lpstr,
            int c,
            [System.Runtime.InteropServices.Out] ushort[] pgi,
            uint fl);

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        internal static extern bool BeginPath(IntPtr p0);

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        internal static extern bool EndPath(IntPtr p0);

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        internal static extern bool FlattenPath(IntPtr p0);

        /// <summary>
        /// Called once with null buffers to get the number of path points, then again with arrays
        /// of that size to fill points and their type flags.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        internal static extern Int32 GetPath(IntPtr p0, [System.Runtime.InteropServices.Out] POINT[] p1, [System.Runtime.InteropServices.Out] byte[] p2, Int32 p3);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern bool TextOut(IntPtr p0, int p1, int p2, string p3, int p4);

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern uint SetTextAlign(IntPtr p0, uint p1);

        /// <summary>
        /// Delegates with a surfaceFlatnessThreshold of 0.
        /// </summary>
        internal FontStyleCharData(string textLine, RenderContextBase renderContext, string fontName, System.Drawing.FontStyle fontStyle, double maxEdgeLength)
            : this(textLine, renderContext, fontName, fontStyle, maxEdgeLength, 0.0)
        {
        }

        internal FontStyleCharData(string textLine, RenderContextBase renderContext, string fontName, System.Drawing.FontStyle fontStyle, double maxEdgeLength, double surfaceFlatnessThreshold)
        {
            devDept.Eyeshot.Entities.FastPointCloud fastPointCloud;
            // GenerateEntities fills Width and Descend directly through out arguments and returns
            // the mesh list.
            entities = GenerateEntities(textLine, renderContext, fontName, fontStyle, maxEdgeLength, surfaceFlatnessThreshold, out Width, out Descend, out fastPointCloud);
            simplifiedFpc = fastPointCloud;

            // The box is the union of the entity boxes and stays null when the text produced no
            // loops.
            UpdateBoxMinMax();
        }

        /// <summary>
        /// Uses only the first character of textLine. A character missing from the shape file falls
        /// back to the '?' shape, and if '?' is also missing the dictionary lookup throws.
        /// </summary>
        internal FontStyleCharData(string textLine, RenderContextBase renderContext, TextStyle textStyle, double heightRatio)
        {
            double x0 = 0;
            double y0 = 0;

            char c = textLine[0];
            ShapeSymbol shape;
            if (textStyle.shapeFile.Shapes.ContainsKey(c))
                shape = (ShapeSymbol)textStyle.shapeFile.Shapes[c];
            else
                shape = (ShapeSymbol)textStyle.shapeFile.Shapes['?'];

            const double scaleH = 1;
            const double scaleV = 1;

            IEnumerable<Entities.Entity> currentEntities;
            Point2D currentMinBox, currentMaxBox;
            // The symbol is rendered at the origin with unit scale. The renderer's own box is kept
            // for the case where no entities come back.
            ShapeSymbolRenderer.RenderSymbol(shape, new Point3D(x0, y0), scaleH, scaleV, out currentEntities, out x0, out y0, out currentMinBox, out currentMaxBox);

            entities = new List<Entities.Entity>(currentEntities);
            // Each entity is scaled by heightRatio on all three axes, then regenerated with
            // tolerance 0.01, then compiled, in that order.
            var regenParams = new RegenParams(0.01);
            var compileParams = new CompileParams(renderContext);

            // Apply sizing
            Scaling sizing = new Scaling(heightRatio, heightRatio, heightRatio);

            foreach (var entity in entities)
            {
                entity.TransformBy(sizing);
                entity.Regen(regenParams);      // E judecata inainte de a face regen (era judecat dupa): noi genereaza o singura curba, in caz de arc dupa scaling ar trebui denerata din nou.
                entity.Compile(compileParams);
            }            

            UpdateBoxMinMax();

            // This width is measured after scaling, so it already includes heightRatio, but the
            // added 1/3 is not scaled. With heightRatio 2 and a glyph 0.5 wide, Width = 1.0 +
            // 0.333. Whitespace symbols produce no entities, so their width comes from the
            // renderer box times heightRatio.
            if (boxMax != null)
            {
                Width = boxMax.X - boxMin.X;
                Width += 1.0 / 3.0;     // add "space" between words
            }
            else
                Width = (currentMaxBox.X - currentMinBox.X) * heightRatio;   // empty text like " " or "\t"
        }

        /// <summary>
        /// Does not compute the box, Width or the point cloud. Width stays 0, so drawing with this
        /// instance does not advance.
        /// </summary>
        public FontStyleCharData(IList<Entities.Entity> entities)
        {
            this.entities = entities;
        }

        /// <summary>
        /// Without conversion, the result is a new array holding the same entity instances, not
        /// copies. With convertTextToMesh, only Mesh entries are rebuilt from deep copies of their
        /// vertices and triangles, and other entries stay null in the result. Otherwise each entity
        /// is cloned.
        /// </summary>
        internal Entities.Entity[] CloneEntities(bool convertPathEntitiesToMesh, bool convertTextToMesh)
        {
            if (!convertPathEntitiesToMesh)
                return entities.ToArray();

            var clonedEntities = new Entities.Entity[entities.Count];

            for (int i = 0; i < entities.Count; i++)
            {
                if (convertTextToMesh)
                {
                    var mesh = entities[i] as Entities.Mesh;
                    if (mesh != null)
                    {
                        var cloneAdix = new Point3D[mesh.adix.Length];
                        for (int j = 0; j < mesh.adix.Length; j++)
                            cloneAdix[j] = (Point3D)mesh.adix[j].Clone();

                        var cloneTri = new IndexTriangle[mesh._triangles.Length];
                        for (int k = 0; k < mesh._triangles.Length; k++)
                            cloneTri[k] = (IndexTriangle)mesh._triangles[k].Clone();

                        clonedEntities[i] = new Entities.Mesh(cloneAdix, cloneTri);
                    }
                    continue;
                }

                clonedEntities[i] = (Entities.Entity)entities[i].Clone();
            }

            return clonedEntities;
        }

        /// <summary>
        /// Collects each entity's BoxMin and BoxMax and folds them into the fields.
        /// Utility.UpdateMinMax is given the two new Point3D objects, which start at the opposite
        /// extremes.
        /// </summary>
        private void UpdateBoxMinMax()
        {
            List<Point3D> vertices = new List<Point3D>();
            foreach (var entity in entities)
            {
                vertices.Add(entity.BoxMin);
                vertices.Add(entity.BoxMax);
            }

            if (vertices.Count > 0)
            {
                boxMin = Point3D.MaxValue;
                boxMax = Point3D.MinValue;
                Utility.UpdateMinMax(null, vertices, vertices.Count, boxMin, boxMax);
            }
            else
            {
                boxMin = boxMax = null;
            }
        }

        /// <summary>
        /// Uses the stored entities. Each one must be a Mesh, or the cast in GetData throws.
        /// </summary>
        private void UpdateTransform(ref Transformation tras, out Point3D[][] vt, out int[][] f)
        {
            GetData(entities, ref tras, out vt, out f);
        }

        /// <summary>
        /// A maxEdgeLength of zero reuses the stored meshes. Any other value builds a temporary
        /// mesh set through GenerateEntities, extracts it, then disposes it. The discarded outs
        /// mean the stored Width is still the advance that GetData applies.
        /// </summary>
        internal void ExtractTextMeshData(string textLine, RenderContextBase renderContext, string fontName, System.Drawing.FontStyle fontStyle, double maxEdgeLength, double surfaceFlatnessThreshold, ref Transformation tras, out Point3D[][] vt, out int[][] f)
        {
            if (maxEdgeLength == 0)
            {
                UpdateTransform(ref tras, out vt, out f);
                return;
            }

            IList<Entities.Entity> currentEntities = GenerateEntities(
                textLine,
                renderContext,
                fontName,
                fontStyle,
                surfaceFlatnessThreshold,
                maxEdgeLength,
                out _,
                out _,
                out _
            );

            GetData(currentEntities, ref tras, out vt, out f);

            foreach (var entity in currentEntities)
            {
                entity.Dispose();
            }
        }
        /// <summary>
        /// Returns one vertex array and one index array per mesh. Vertices are copied and then
        /// mapped through tras, so the meshes themselves are untouched. Each triangle becomes three
        /// consecutive indices, so two triangles give an array of length 6.
        /// </summary>
        private void GetData(
            IList<Entities.Entity> currentEntities,
            ref Transformation tras,
            out Point3D[][] vt,
            out int[][] f)
        {
            vt = new Point3D[currentEntities.Count][];
            f = new int[currentEntities.Count][];

            for (int i = 0; i < currentEntities.Count; i++)
            {
                // The double cast throws InvalidCastException for any entity that is not a Mesh.
                var mesh = (Entities.Mesh)(Entities.Entity)currentEntities[i];

                vt[i] = new List<Point3D>(mesh.Vertices).ToArray();
                for (int j = 0; j < vt[i].Length; j++)
                {
                    vt[i][j] = tras * vt[i][j];
                }

                f[i] = new int[mesh.Triangles.Length * 3];

                int k = 0;
                for (int j = 0; j < mesh.Triangles.Length; j++)
                {
                    var t = mesh.Triangles[j];

                    f[i][k++] = t.V1;
                    f[i][k++] = t.V2;
                    f[i][k++] = t.V3;
                }
            }
            // Post-multiplying applies the shift in this text's local frame. A following call
            // therefore places its geometry Width units further along X in that frame; with tras
            // at identity, the result is a pure translation by Width.
            tras *= new Translation(Width, 0, 0);
        }

        /// <summary>
        /// Selects a 2048-point font into the render context's device context and measures the text
        /// with TextRenderer. It then reads the glyph loops twice: once with curves subdivided, to
        /// build one planar mesh per outer loop with its holes, and once with Bezier control points
        /// tagged, to build the simplified cloud. Finally it restores the previous font and deletes
        /// the HFONT. The parameter named maxEdgeLength is passed to ReadGlyphLoops as the
        /// coordinate scale and also scales the measured width.
        /// </summary>
        private static IList<Entities.Entity> GenerateEntities(
            string textLine,
            RenderContextBase renderContext,
            string fontName,
            System.Drawing.FontStyle fontStyle,
            double maxEdgeLength,
            double surfaceFlatnessThreshold,
            out double width,
            out double descent,
            out devDept.Eyeshot.Entities.FastPointCloud flatChrs)
        {
            Font fontTextMeasure = new Font(fontName, 2048f, fontStyle, GraphicsUnit.Point);
            IntPtr fontPtrTextMeasure = fontTextMeasure.ToHfont();

            IntPtr refObject1TextMesure = SelectObject(renderContext.DeviceContext(), fontPtrTextMeasure);

            // A screen Graphics is created only for measuring and is disposed even if MeasureText
            // throws. NoPrefix keeps '&' literal, and NoPadding drops the extra margins.
            var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            Size itemSz;
            try
            {
                Size infiniteSize = new Size(int.MaxValue, int.MaxValue);
                itemSz = TextRenderer.MeasureText(graphics, textLine, fontTextMeasure, infiniteSize, TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
            }
            finally
            {
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }

            devDept.Geometry.Point2D[][] chrPolylinesMR;
            devDept.Geometry.Point2D[][][] innerLoopsMR;

            // First read: surfaceFlatnessThreshold becomes the Bezier subdivision tolerance. With
            // 0 and no flattening requested, systemOfChr takes the GDI-flattened path instead.
            ReadGlyphLoops(textLine, renderContext.DeviceContext(), surfaceFlatnessThreshold, false, out chrPolylinesMR, out innerLoopsMR, out descent, maxEdgeLength);

            var entitiesMR = new List<Entities.Entity>();

            var compileParams = new CompileParams(renderContext);

            for (int i = 0; i < chrPolylinesMR.Length; i++)
            {
                // Each outer loop is paired with the hole array of the same index. The loops are
                // already oriented by ReadGlyphLoops.
                var mesh = devDept.Eyeshot.Entities.Mesh.CreatePlanar(
                    Plane.XY,
                    chrPolylinesMR[i],
                    innerLoopsMR[i],
                    devDept.Eyeshot.Entities.Mesh.natureType.Plain
                );

                mesh.LightWeight = true;

                mesh.Regen(0.1);

                mesh.Compile(compileParams);

                entitiesMR.Add(mesh);
            }

            flatChrs = null;
            // Second read with flatten true: curves are not subdivided, their four control points
            // are tagged as Point3D with Z = 1 for TessellateLoop, and duplicate points are kept.
            // The descent from this read overwrites the first.
            ReadGlyphLoops(textLine, renderContext.DeviceContext(), 0.0, true, out chrPolylinesMR, out innerLoopsMR, out descent, maxEdgeLength);

            BuildSimplifiedPointCloud(chrPolylinesMR, innerLoopsMR, renderContext, out flatChrs);

            // The font must be deselected before DeleteObject, because the handle is still
            // selected in the device context until then.
            SelectObject(renderContext.DeviceContext(), refObject1TextMesure);
            DeleteObject(fontPtrTextMeasure);

            // MeasureText returns integer pixels, so the advance is that width times the scale
            // used for the outlines.
            width = itemSz.Width * maxEdgeLength;
            return entitiesMR;
        }

        /// <summary>
        /// Walks a loop written in the tagged format. Two consecutive Point3D entries start a cubic
        /// curve over the four entries from i. Any other non-degenerate step is a straight segment.
        /// Each piece is sampled with GetPointsByLength and its last sample is dropped, because the
        /// next piece starts there.
        /// </summary>
        private static List<Point3D> TessellateLoop(Point2D[] points)
        {
            List<Point3D> lpointcl = new List<Point3D>();

            double chordLengthRatio = 0.02;

            int count = points.Length;
            for (int i = 0; i < count - 1; i++)
            {
                Point2D p0 = points[i];

                if (p0 is Point3D && points[i + 1] is Point3D)
                {
                    // Degree 3 with knots 0,0,0,0,1,1,1,1 and unit weights, so this curve is
                    // exactly the cubic Bezier of the four control points.
                    var nurbs = new NurbsCurve(3
                    , new double[] { 0, 0, 0, 0, 1, 1, 1, 1 }
                    , new Point4D[] {
                        new Point4D(p0.X, p0.Y, 0, 1),
                        new Point4D(points[i + 1].X, points[i + 1].Y, 0, 1),
                        new Point4D(points[i + 2].X, points[i + 2].Y, 0, 1),
                        new Point4D(points[i + 3].X, points[i + 3].Y, 0, 1)
                    }
                    , true
                    );

                    var pts = nurbs.GetPointsByLength(chordLengthRatio);

                    lpointcl.AddRange(pts.ToList().GetRange(0, pts.Length - 1));

                    // If a plain point follows the curve, i ends on the curve's end point, so a
                    // line from it to the plain point is sampled next. Otherwise i moves to the
                    // next curve's first tagged point. In both cases the loop's ++ adds one more.
                    if (i + 4 < count - 1 && !(points[i + 4] is Point3D))
                    {
                        i += 2;
                    }
                    else
                    {
                        i += 3;
                    }
                }
                else if (Point2D.DistanceSquared(p0, points[i + 1]) > 0)
                {
                    // This branch also covers the step from a plain point to the tagged copy of
                    // itself, which has zero length and is skipped by the distance test above.
                    Point3D tmpP1 = new Point3D(p0.X, p0.Y);
                    Point3D tmpP2 = new Point3D(points[i + 1].X, points[i + 1].Y);
                    var lin = new Entities.Line(tmpP1,
                        tmpP2
                        );

                    var pts = lin.GetPointsByLength(chordLengthRatio);

                    // Line samples are taken with the same 0.02 argument used for curves.
                    lpointcl.AddRange(pts.ToList().GetRange(0, pts.Length - 1));

                }
            }

            return lpointcl;
        }

        /// <summary>
        /// Builds the simplified cloud: 6 floats per kept segment, two XYZ points with Z = 0, drawn
        /// in Lines style. Holes are tessellated in place, replacing entries of chrl.
        /// </summary>
        private static void BuildSimplifiedPointCloud(
            Point2D[][] chrlMR, 
            Point2D[][][] chrl, 
            RenderContextBase renderContext, 
            out devDept.Eyeshot.Entities.FastPointCloud flatChrs)
        {
            flatChrs = null;

            List<float> p = new List<float>();

            List<GlyphSample> vf = new List<GlyphSample>();
            for (int i = 0; i < chrlMR.Length; i++)
            {
                // An empty hole array skips hole tessellation, but chrl[i] is still read on the
                // next line.
                if (chrl.Length != 0)
                {
                    for (int j = 0; j < chrl[i].Length; j++)
                    {
                        chrl[i][j] = TessellateLoop(chrl[i][j]).ToArray();
                    }
                }

                // The outer loop is tessellated here and is not stored back.
                vf.AddRange(severalChrHelper1(TessellateLoop(chrlMR[i]).ToArray(), chrl[i]));
            }

            foreach (var singleArrow in vf)
            {
                p.Add((float)singleArrow.gsd);
                p.Add((float)singleArrow.gse);
                p.Add((float)0);

                p.Add((float)singleArrow.gsf);
                p.Add((float)singleArrow.gsg);
                p.Add((float)0);
            }

            flatChrs = new devDept.Eyeshot.Entities.FastPointCloud(p.ToArray());
            flatChrs.DrawingStyle = devDept.Eyeshot.Entities.PointCloud.drawingStyleType.Lines;
            flatChrs.Compile(new CompileParams(renderContext));
        }

        /// <summary>
        /// Merges the points of the outer loop and all its holes into coordinate arrays for
        /// PointSampler.stc. Only the GlyphSample results whose two endpoints both pass
        /// severalChrHelper3 are kept.
        /// </summary>
        private static List<GlyphSample> severalChrHelper1(Point2D[] chrlH1, Point2D[][] chrlH2)
        {
            List<Point2D> pointsCentroid = new List<Point2D>();
            pointsCentroid.AddRange(chrlH1);
            foreach (var chr in chrlH2)
            {
                pointsCentroid.AddRange(chr);
            }

            PointSampler h1 = new PointSampler(0.000000001);

            double[] xCentroid = new double[pointsCentroid.Count];
            double[] yCentroid = new double[pointsCentroid.Count];
            for (int i = 0; i < pointsCentroid.Count; i++)
            {
                xCentroid[i] = pointsCentroid[i].X;
                yCentroid[i] = pointsCentroid[i].Y;
            }

            // The -2 and 2 bounds are passed through unchanged. Results are filtered only by the
            // endpoint test below.
            var finalPoly = h1.stc(xCentroid, yCentroid, -2, 2, -2, 2);
            var finalPolyCross1 = new List<GlyphSample>();

            // Only the outer loop is offset, by -0.01. The holes are tested as they are.
            Point2D[] chrlH1Expanded = severalChrExpand(chrlH1, -0.01);
            foreach (var h2 in finalPoly)
            {
                if (severalChrHelper3(chrlH1Expanded, chrlH2, h2))
                {
                    finalPolyCross1.Add(h2);
                }
            }

            return finalPolyCross1;
        }

        /// <summary>
        /// Closes the loop by repeating its first point, builds a LinearPath, offsets it with
        /// QuickOffset in the XY plane, and concatenates the vertices of every resulting curve in
        /// order. An empty input throws on chrl[0].
        /// </summary>
        private static Point2D[] severalChrExpand(Point2D[] chrl, double offsetDistance)
        {
            Point3D[] points = new Point3D[chrl.Length + 1];
            for (int i = 0; i < chrl.Length; i++)
            {
                points[i] = new Point3D(chrl[i].X, chrl[i].Y, 0);
            }

            points[chrl.Length] = new Point3D(chrl[0].X, chrl[0].Y, 0);
            Entities.LinearPath lpath = new Entities.LinearPath(points);

            Entities.ICurve[] quickOffset = lpath.QuickOffset(offsetDistance, Plane.XY);

            List<Point2D> ptsOut = new List<Point2D>();
            foreach (var itr in quickOffset)
            {
                ptsOut.AddRange(((Entities.Entity)itr).Vertices);
            }

            return ptsOut.ToArray();
        }

        /// <summary>
        /// Applies the single-loop offset to each loop independently with the same distance.
        /// </summary>
        private static Point2D[][] severalChrExpand(Point2D[][] chrl, double offsetDistance)
        {
            Point2D[][] EE = new Point2D[chrl.Length][];
            for (int i = 0; i < chrl.Length; i++)
            {
                EE[i] = severalChrExpand(chrl[i], offsetDistance);
            }

            return EE;
        }

        /// <summary>
        /// Tests both endpoints, (gsd, gse) and (gsf, gsg). Each must lie inside the offset outer
        /// loop and outside every hole. The first failing test returns false.
        /// </summary>
        private static bool severalChrHelper3(Point2D[] chrlSmale, Point2D[][] chrlMain, GlyphSample finalPolyCross1Smale)
        {
            if (!IsPointInsideChar(finalPolyCross1Smale.gsd, finalPolyCross1Smale.gse, chrlSmale))
            {
                return false;
            }

            for (int j = 0; j < chrlMain.Length; j++)
            {
                if (IsPointInsideChar(finalPolyCross1Smale.gsd, finalPolyCross1Smale.gse, chrlMain[j]))
                {
                    return false;
                }
            }

            if (!IsPointInsideChar(finalPolyCross1Smale.gsf, finalPolyCross1Smale.gsg, chrlSmale))
            {
                return false;
            }

            for (int j = 0; j < chrlMain.Length; j++)
            {
                if (IsPointInsideChar(finalPolyCross1Smale.gsf, finalPolyCross1Smale.gsg, chrlMain[j]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Even-odd ray test: counts the edges that cross the horizontal line through y to the left
        /// of x. The last point connects back to the first, so loops need not repeat their start.
        /// Fewer than 3 points always give false.
        /// </summary>
        public static bool IsPointInsideChar(double x, double y, Point2D[] points)
        {
            int nPoints = points.Length;
            if (nPoints < 3)
            {
                return false;
            }
            bool inside = false;
            int sub = 0;
            Point2D sub1 = points[sub];
            for (int i = 0; i < nPoints; i++, sub++)
            {
                var p0 = points[sub];
                var p1 = i == nPoints - 1 ? sub1 : points[sub + 1];

                // The half-open test on Y counts a vertex lying exactly on the line only once. It
                // also guarantees p0.Y differs from p1.Y, so the division below is never by zero.
                if (p0.Y < y && p1.Y >= y || p1.Y < y && p0.Y >= y)
                {
                    // For the square (0,0),(1,0),(1,1),(0,1) and the point (0.5,0.5), only the
                    // edge at x = 0 crosses left of 0.5. There is one toggle, so the point is
                    // inside.
                    if (p0.X + (y - p0.Y) / (p1.Y - p0.Y) * (p1.X - p0.X) < x)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }

        #region IDisposable

        /// <summary>
        /// Nulling the fields makes a second call do nothing. After Dispose, DrawEntities and
        /// CloneEntities would fail on the null list.
        /// </summary>
        public void Dispose()
        {
            if (entities != null)
            {
                foreach (var entitiy in entities)
                {
                    entitiy.Dispose();
                }
                entities = null;
            }

            if (simplifiedFpc != null)
            {
                simplifiedFpc.Dispose();
                simplifiedFpc = null;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Has GDI record TextOut as a path at (0,0) with baseline alignment, then converts it to
        /// loops with Y flipped and multiplied by scaleFactor.
        /// </summary>
        private static Point2D[][] systemOfChr(IntPtr hDC, string testString, double scaleFactor, double maxEdgeLength, bool flatten, out double descend)
        {
            BeginPath(hDC);
            SetTextAlign(hDC, VTA_BASELINE);
            TextOut(hDC, 0, 0, testString, testString.Length);
            EndPath(hDC);

            var poly = new List<Point2D[]>();
            List<Point2D> lp = null;

            POINT[] pts;

            // A zero tolerance without tagging lets GDI flatten the curves. Otherwise curves are
            // handled in code, by subdivision or by tagging.
            if (maxEdgeLength == 0 && !flatten)
                pts = systemOfChrDsnt_0_o_pth(hDC, scaleFactor, poly, ref lp);
            else
                pts = systemOfChrel_0_equal_pth(hDC, scaleFactor, poly, maxEdgeLength, lp, flatten);
            // Only the flattened reader hands its last loop back through lp. The other reader is
            // given lp by value and adds its own last loop.
            if (lp != null)
                poly.Add(lp.ToArray());


            // Uses the raw (unflipped) y of the third path point, where values below the baseline
            // are positive. With three or fewer points, it is 0.
            if (pts.Length > 3)
                descend = pts[2].y * scaleFactor;
            else
                descend = 0;

            return poly.ToArray();
        }

        /// <summary>
        /// Reads the unflattened path. Each MOVETO starts a new loop. LINETO points are copied.
        /// BEZIERTO points are collected in fours, starting with the loop's current last point, and
        /// are then either subdivided with tolerance maxEdgeLength or appended as four Z = 1
        /// Point3D markers when markFlattenedPoints is set.
        /// </summary>
        private static POINT[] systemOfChrel_0_equal_pth(IntPtr hDC, double scaleFactor, List<Point2D[]> poly, double maxEdgeLength, List<Point2D> currentLoop,
            bool markFlattenedPoints)
        {
            // The count is of path points. A zero or negative count returns an empty array, so
            // systemOfChr sets the descent to 0.
            int numBytes = GetPath(hDC, null, null, 0);
            if (numBytes <= 0)
                return new POINT[0];

            var pts = new POINT[numBytes];

            int i;
            var type = new byte[numBytes];       // PT_MOVETO = 6; PT_LINETO = 2; PT_BEZIERTO = 4; PT_CLOSEFIGURE = 1

            GetPath(hDC, pts, type, numBytes);

            // migrate past the MOVETO for the exterior line.
            int first = 0;
            // Skips every point up to and including the first one flagged as closing a figure, so
            // reading starts after it. The scan starts at index 1.
            do
            {
                ++first;
            } while ((type[first] & 1) != 1);
            ++first;

            var i1xy = new Point2D[4];
            int i1Nr = 0;
            Point2D oldPoint = null;
            for (i = first; i < pts.Length; ++i)
            {
                var currentByte = type[i];
                // GDI Y grows downward, so negating it makes glyph outlines point up in model
                // space.
                var newPoint = new Point2D(pts[i].x * scaleFactor, -(pts[i].y * scaleFactor));

                var isAnExterior = false;
                // MOVETO (6) has both bits that LINETO (2) and BEZIERTO (4) have alone, so it must
                // be tested first. The previous non-empty loop is saved, and the start point is
                // kept for closing.
                if ((currentByte & 6) == 6)
                {
                    isAnExterior = true;
                    if (currentLoop != null && currentLoop.Count > 0)
                        poly.Add(currentLoop.ToArray());

                    oldPoint = newPoint;
                    i1Nr = 0;
                    currentLoop = new List<Point2D>();
                }

                // The MOVETO point itself falls to the final else branch and becomes the loop's
                // first point.
                if (!markFlattenedPoints && !isAnExterior && (currentByte & 4) == 4)
                {
                    // Slot 0 gets the curve's start point, which is the last point already in the
                    // loop. The Bezier list begins with that same point, so it appears twice in a
                    // row.
                    if (i1Nr == 0)
                        i1xy[i1Nr++] = currentLoop[currentLoop.Count - 1];

                    i1xy[i1Nr++] = newPoint;
                    if (i1Nr == 4)
                    {
                        currentLoop.AddRange(TessellateBezierCurve(maxEdgeLength, i1xy[0], i1xy[1], i1xy[2], i1xy[3]));
                        i1Nr = 0;
                    }
                }
                else if (markFlattenedPoints && !isAnExterior && (currentByte & 4) == 4)
                {
                    if (i1Nr == 0)
                        i1xy[i1Nr++] = currentLoop[currentLoop.Count - 1];

                    i1xy[i1Nr++] = newPoint;
                    if (i1Nr == 4)
                    {
                        // All four control points, including the repeated start, are tagged.
                        // TessellateLoop relies on this to recognise where a curve begins and
                        // ends.
                        foreach (var hii in i1xy)
                        {
                            currentLoop.Add(new Point3D(hii.X, hii.Y, 1));
                        }
                        i1Nr = 0;
                    }
                }
                else
                {
                    currentLoop.Add(newPoint);
                }

                // On close, the start point is appended. A second copy is added when the last
                // point lies farther than maxEdgeLength from the start; with the tolerance of 0
                // used for tagging, any non-zero gap adds it.
                if ((currentByte & 1) == 1)
                {
                    currentLoop.Add((Point2D)oldPoint.Clone());

                    if (Point2D.DistanceSquared(newPoint, oldPoint) > maxEdgeLength * maxEdgeLength)
                    {
                        currentLoop.Add((Point2D)oldPoint.Clone());
                    }
                }
            }

            // Flushes the final loop, which is not followed by another MOVETO.
            if (currentLoop != null && currentLoop.Count > 0)
                poly.Add(currentLoop.ToArray());
            

            return pts;
        }

        /// <summary>
        /// The value named chordLengthRatio is the maximum midpoint deviation passed to the
        /// subdivision.
        /// </summary>
        internal static List<Point2D> TessellateBezierCurve(double chordLengthRatio, Point2D p0, Point2D p1, Point2D p2, Point2D p3)
        {
            return Bezier(p0, p1, p2, p3, chordLengthRatio);
        }

        /// <summary>
        /// Returns p0, the interior samples in parameter order, then p3.
        /// </summary>
        private static List<Point2D> Bezier(Point2D p0, Point2D p1, Point2D p2, Point2D p3, double res)
        {
            var entire = new List<Point2D>
            {
                p0
            };
            entire.AddRange(SubdivideBezier(p0, p1, p2, p3, res, 0, 1, p0, p3).ToArray());

            entire.Add(p3);
            return entire;
        }

        /// <summary>
        /// Adaptive midpoint subdivision over [t0, t1]: compares the curve point at the middle
        /// parameter with the midpoint of the chord between pm0 and pm1. If the deviation exceeds
        /// res, both halves are refined and this midpoint is placed between their results.
        /// Otherwise nothing is emitted for the span.
        /// </summary>
        private static IList<Point2D> SubdivideBezier(Point2D p0, Point2D p1, Point2D p2, Point2D p3, double res, double t0, double t1, Point2D pm0, Point2D pm1)
        {
            // A zero tolerance returns no interior points, so the curve becomes the straight chord
            // p0 to p3.
            if (res == 0)
            {
                return new List<Point2D>();
            }

            Point2D point;
            IList<Point2D> list = new List<Point2D>();
            IList<Point2D> list2 = new List<Point2D>();
            double t = (t0 + t1) / 2.0;
            point = EvaluateBezier(p0, p1, p2, p3, t);

            var pm = Point2D.MidPoint(pm0, pm1);

            var ret = new List<Point2D>();
            // Example: if the curve midpoint lies 0.3 from the chord midpoint and res is 0.1, the
            // span is split. A deviation of 0.05 would emit nothing, leaving the chord.
            if (Point2D.Distance(point, pm) > res)
            {
                list = SubdivideBezier(p0, p1, p2, p3, res, t0, t, pm0, point);
                list2 = SubdivideBezier(p0, p1, p2, p3, res, t, t1, point, pm1);
                ret.AddRange(list);
                ret.Add(point);
                ret.AddRange(list2);
            }

            return ret;
        }

        /// <summary>
        /// Cubic Bernstein form. At t = 0.5 the weights are 1/8, 3/8, 3/8 and 1/8.
        /// </summary>
        private static Point2D EvaluateBezier(Point2D p0, Point2D p1, Point2D p2, Point2D p3, double t)
        {
            double num = 1.0 - t;
            double num2 = num * num;
            double num3 = num2 * num;
            double num4 = t * t;
            double num5 = num4 * t;
            double x = num3 * p0.X + 3.0 * num2 * t * p1.X + 3.0 * num * num4 * p2.X + num5 * p3.X;
            double y = num3 * p0.Y + 3.0 * num2 * t * p1.Y + 3.0 * num * num4 * p2.Y + num5 * p3.Y;
            return new Point2D(x, y);
        }

        /// <summary>
        /// Reads a GDI-flattened path, which contains only move and line points. The last loop is
        /// left in currentLoop for the caller to add.
        /// </summary>
        private static POINT[] systemOfChrDsnt_0_o_pth(IntPtr hDC, double scaleFactor, List<Point2D[]> poly, ref List<Point2D> currentLoop)
        {
            FlattenPath(hDC);
            int numBytes = GetPath(hDC, null, null, 0);
            if (numBytes == 0)
                return new POINT[0];

            // A negative point count is logged and raised as an EyeshotException, with a stack
            // trace as the inner exception.
            if (numBytes < 0) { var m = "E001214E"; var ex = new Exception(new StackTrace().ToString()); Logger.Instance.Error(m, ex); throw new EyeshotException(m, ex); }


            var pts = new POINT[numBytes];

            var type = new byte[numBytes];
            GetPath(hDC, pts, type, numBytes);

            // migrate past the MOVETO for the exterior line.
            int first = 0;
            // Same first-figure skip as the unflattened reader.
            do
            {
                ++first;
            } while ((type[first] & 1) != 1);
            ++first;

            for (int i = first; i < pts.Length; ++i)
            {
                byte currentByte = type[i];
                Point2D newPoint = new Point2D(pts[i].x * scaleFactor, -(pts[i].y * scaleFactor));
                
                if ((currentByte & 6) == 6)
                {
                    // currentLoop is null only before the first MOVETO, so no empty loop is added
                    // then.
                    if (currentLoop != null)
                        poly.Add(currentLoop.ToArray());

                    currentLoop = new List<Point2D>();
                }

                currentLoop.Add(newPoint);

                // Closing repeats the loop's first point, so each closed loop ends where it
                // starts.
                if ((currentByte & 1) == 1)
                {
                    currentLoop.Add((Point2D)currentLoop[0].Clone());
                }
            }

            return pts;
        }

        /// <summary>
        /// Throws EyeshotException when the render context fails Environment.IsContextValid, and
        /// logs it first.
        /// </summary>
        internal static double MeasureDescend(RenderContextBase renderContext, string fontName, System.Drawing.FontStyle fontStyle)
        {
            if (!Environment.IsContextValid(renderContext))
            {
                var m = "E0011C15";
                var ex = new Exception(new StackTrace().ToString());
                Logger.Instance.Error(m, ex);
                throw new EyeshotException(m, ex);
            }

            return MeasureDescend(renderContext.DeviceContext(), fontName, fontStyle);
        }

        /// <summary>
        /// Records the path of "I" in a 2048-point font at the baseline, flattened, and takes the
        /// smallest raw y after the first figure. The result is -1/minY; for example, a minY of
        /// -1400 gives about 0.000714.
        /// </summary>
        internal static double MeasureDescend(IntPtr dc, string fontName, System.Drawing.FontStyle fontStyle)
        {
            var fontTextMeasure = new Font(fontName, 2048.0f, fontStyle, GraphicsUnit.Point);
            IntPtr fontPtrTextMeasure = fontTextMeasure.ToHfont();

            IntPtr refObject1TextMesure = SelectObject(dc, fontPtrTextMeasure);

            BeginPath(dc);
            SetTextAlign(dc, VTA_BASELINE);
            TextOut(dc, 0, 0, "I", 1);
            EndPath(dc);

            FlattenPath(dc);
            int numBytes = GetPath(dc, null, null, 0);
            if (numBytes < 0) { var m = "E001214E"; var ex = new Exception(new StackTrace().ToString()); Logger.Instance.Error(m, ex); throw new EyeshotException(m, ex); }

            var pts = new POINT[numBytes];

            var type = new byte[numBytes];
            GetPath(dc, pts, type, numBytes);
            // A zero-point path returns 0 here, before the previous font is selected back.
            if (numBytes == 0)
                return 0;

            SelectObject(dc, refObject1TextMesure);
            DeleteObject(fontPtrTextMeasure);

            // migrate past the MOVETO for the exterior line.
            int first = 0;
            do
            {
                ++first;
            } while ((type[first] & 1) != 1);
            ++first;

            // If no point follows the skipped figure, minY stays at double.MaxValue and the result
            // is a tiny negative number.
            double minY = double.MaxValue;
            for (int i = first; i < pts.Length; ++i)
            {
                if (pts[i].y < minY)
                {
                    minY = pts[i].y;
                }
            }

            return -1.0 / minY;
        }

        /// <summary>
        /// Factor to compute raport capHeight/FontHeight
        /// 
        /// desiredHeight = multiplyRatio * CurrentFontHeight
        /// desiredHeight = 1.0 / capH
        /// multiplyRatio * CurrentFontHeight = 1.0 / capH
        /// multiplyRatio = (1.0 / capH) / CurrentFontHeight
        /// </summary>
        internal static double MeasureUnitScale(RenderContextBase renderContext, TextStyle textStyle)
        {
            //get CurrentFontHeight
            var boxMin = Point3D.MaxValue;
            // Seeded at opposite extremes so the first entity box replaces them. pathFont updates
            // both objects in place.
            var boxMax = Point3D.MinValue;

            // Only the 'Q' shape is measured. A style without it throws an EyeshotException that
            // carries the file name.
            if (!textStyle.shapeFile.Shapes.ContainsKey('Q'))
                throw new EyeshotException("Func<StrokTreeCompiler, float, GlyphBuilder> file is missing the [ " + textStyle.FileName);

            pathFont(textStyle.shapeFile.Shapes['Q'], boxMin, boxMax);

            // Uses only the top of the 'Q' box. A top at 0.7 gives a factor of about 1.4286, which
            // scales the glyph to height 1.
            return 1.0 / boxMax.Y;
        }

        /// <summary>
        /// Renders the symbol at the origin with unit scale. Every entity is regenerated with
        /// tolerance 0.1 before any box is read, so the boxes reflect the regenerated geometry.
        /// </summary>
        private static void pathFont(ShapeSymbol shape, Point3D minBox, Point3D maxBox)
        {
            double x0 = 0;
            double y0 = 0;

            const double scaleH = 1;
            const double scaleV = 1;
            IEnumerable<Entities.Entity> currentEntities;
            Point2D currentMinBox, currentMaxBox;
            ShapeSymbolRenderer.RenderSymbol(shape, new Point3D(x0, y0), scaleH, scaleV, out currentEntities, out x0, out y0, out currentMinBox,
                out currentMaxBox);

            var regenParams = new RegenParams(0.1);

            foreach (var entity in currentEntities)
            {
                entity.Regen(regenParams);
            }

            // Each entity contributes its two box corners to the shared minBox and maxBox.
            foreach (var entity in currentEntities)
            {
                Utility.UpdateMinMax(null, new Point3D[] { entity.BoxMin, entity.BoxMax }, 2, minBox, maxBox);
            }
        }

        /// <summary>
        /// Draws this text and then advances the model view by Width. When useFastRenderline is
        /// set, the line type is cleared during the draw so the lines can be buffered, and it is
        /// restored after the buffer is flushed.
        /// </summary>
        internal void DrawEntities(DrawParams drawParams, bool useFastRenderline, bool useSimplifiedFastPointCloud)
        {
            string lineTypeName = null;
            var attributes = drawParams.Attributes;

            // The original line type is saved so the same attributes object is left unchanged
            // after drawing.
            if (useFastRenderline && attributes != null)
            {
                lineTypeName = attributes.LineTypeName;
                attributes.LineTypeName = null;
            }

            // The simplified cloud is used only when requested and built. Shape-file instances and
            // list-built instances always draw their entities.
            if (useSimplifiedFastPointCloud && simplifiedFpc != null)
                simplifiedFpc.Draw(drawParams);
            else
                foreach (var entity in entities)
                {
                    entity.Draw(drawParams);
                }

            // EndDrawBufferedLines is called whenever fast lines were requested, even if the
            // attributes were null.
            if (useFastRenderline)
            {
                drawParams.RenderContext.EndDrawBufferedLines();
                if (attributes != null)
                    attributes.LineTypeName = lineTypeName;

                // Both paths apply the same translation, so consecutive calls place texts one
                // after another along X.
                drawParams.RenderContext.TranslateMatrixModelView(Width, 0, 0);
                return;
            }

            drawParams.RenderContext.TranslateMatrixModelView(Width, 0, 0);
        }


        /// <summary>
        /// With flatten set, the raw outlines are returned, keeping repeated points such as the
        /// tagged control points. Otherwise consecutive duplicates are removed from each outline.
        /// </summary>
        internal static void ReadGlyphOutlines(string testString, IntPtr hDC, double maxEdgeLength, bool flatten, out Point2D[][] chrlMR, out double descend, double scaleFactor)
        {

            Point2D[][] chrl = systemOfChr(hDC, testString, scaleFactor, maxEdgeLength, flatten, out descend);
            if (flatten)
            {
                chrlMR = chrl;
                return;
            }

            chrlMR = new Point2D[chrl.Length][];
            for (int i = 0; i < chrlMR.Length; i++)
            {
                chrlMR[i] = Utility.RemoveDuplicates(chrl[i]);
            }
        }

        /// <summary>
        /// Groups the outlines into outer loops and their holes with Utility.FindLoops, then fixes
        /// the winding. Outer loops end up counterclockwise and holes clockwise.
        /// </summary>
        internal static void ReadGlyphLoops(string testString, IntPtr hDC, double maxEdgeLength, bool flatten, out Point2D[][] chrlMR, out Point2D[][][] chrl, out double descend, double scaleFactor)
        {
            Point2D[][] outlines;
            ReadGlyphOutlines(testString, hDC, maxEdgeLength, flatten, out outlines, out descend, scaleFactor);

            Utility.FindLoops(outlines, out chrlMR, out chrl);
            int count = chrlMR.Length;
            for (int i = 0; i < count; i++)
            {
                if (Utility.IsOrientedClockwise(chrlMR[i]))
                {
                    Array.Reverse(chrlMR[i]);          // So the normal of the face of the given polygon, in the inner region, points towards the viewer.
                }

                if (chrl[i] != null)
                {
                    for (int j = 0; j < chrl[i].Length; j++)
                    {
                        // Holes are reversed when not clockwise, the opposite rule to outer loops.
                        // A null hole array is skipped.
                        if (!Utility.IsOrientedClockwise(chrl[i][j]))
                        {
                            Array.Reverse(chrl[i][j]);
                        }
                    }
                }
            }
        }

        #endregion
    }        
}
