/*
 * Turns the curves and meshes computed by the hidden-lines view into an Enhanced Metafile. The
 * metafile goes to the clipboard when no file name is set, or to an .emf file otherwise. When the
 * work completes, SaveFile picks a drawing scale, shrinks the shared pens by its inverse, calls
 * Save, then restores the widths. Save collects the curve sets with their pens, finds the smallest
 * coordinates, and draws each curve and mesh triangle as WPF shapes on a scaled Canvas inside a
 * FixedPage, shifting points so the geometry starts at the top left with Y pointing down. The page
 * is serialized to XAML, reloaded and replayed into a metafile, and SaveAsEmf copies its bytes out
 * through GDI32.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Runtime.InteropServices;
using devDept.Graphics;
using devDept.Eyeshot;
using System.Windows.Controls;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// Manage streaming of an on-clipboard file obtained used metafile code.
    /// </summary>
    public class HiddenLinesViewOnClipboard : HiddenLinesView
    {
        #region Hidden lines on clipboard

        /// <summary>
        /// Initializes a new instance of HiddenLinesViewOnClipboard.
        /// </summary>
        /// <param name="viewSettings">HiddenLinesViewSettingsEx object</param>
        public HiddenLinesViewOnClipboard(HiddenLinesViewSettingsEx viewSettings) : this(viewSettings, 1.0)
        {
        }

        /// <summary>
        /// Initializes a new instance of HiddenLinesViewOnClipboard.
        /// </summary>
        /// <param name="viewSettings">HiddenLinesViewSettingsEx object</param>
        /// <param name="scale">A value that multiplicates the size of the viewport</param>
        public HiddenLinesViewOnClipboard(HiddenLinesViewSettingsEx viewSettings, double scale) : this(viewSettings, null, scale)
        {
        }

        readonly Workspace workspace;

        /// <summary>
        /// Initialize a new instance of HiddenLinesViewOnClipboard.
        /// </summary>
        protected HiddenLinesViewOnClipboard(HiddenLinesViewSettingsEx viewSettings, string filename, double scale) : base(viewSettings, true)
        {
            // Stored as float; SaveFile folds it into the drawing factor, so 1.0 keeps the
            // viewport size in non-orthographic modes.
            Scale = (float)scale;
            // A null or empty FileName makes Save return the metafile for the clipboard instead of
            // writing a file; the public constructors of this class pass null.
            FileName = filename;
        }

        /// <summary>
        /// Save to clipboard the drawing created by the HiddenLinesView.
        /// </summary>
        public override void WorkCompleted(object sender)
        {
            // The workspace comes from the document held by the view settings, and FileName
            // decides inside Save between clipboard and file output.
            Workspace documentWorkspace = (Workspace)HdlViewSettings.document.workspace;
            SaveFile(documentWorkspace, FileName);
        }

        /// <summary>
        /// Draws the computed lines at the current scale and puts the resulting metafile on the clipboard.
        /// </summary>
        protected internal void SaveFile(Workspace workspace, string filename)
        {
            HiddenLinesViewSettingsEx viewSettings = (HiddenLinesViewSettingsEx)HdlViewSettings;
            float scaleValue = Scale;

            // In orthographic mode the factor fits the settings box into the viewport: height sets
            // it first, then width caps it. Example: a 200×100 box, an 800×600 viewport and Scale
            // 1 give 1×600/100 = 6; 6×200 = 1200 exceeds 800, so the factor becomes 800/200 = 4
            // and Scale no longer takes part.
            if (viewSettings.hdlViewMode == hiddenLinesViewType.Orthographic)
            {
                float width = (float)(viewSettings.boxMax.X - viewSettings.boxMin.X);
                float height = (float)(viewSettings.boxMax.Y - viewSettings.boxMin.Y);

                // A zero box height makes this float division infinite, so the width test below
                // then replaces the factor.
                scaleValue *= (float)(viewSettings.ViewportSize.Height / height);

                if (scaleValue * width > viewSettings.ViewportSize.Width)
                    scaleValue = (float)viewSettings.ViewportSize.Width / width;
            }

            // Pens are shrunk by this inverse because the canvas is later enlarged by scaleValue;
            // with factor 4, a 2-unit pen becomes 0.5 and comes out at 2 again.
            float invertedScale = (float)(1.0f / scaleValue);

            // Store the original pen widths
            float oldPenSilhouetteWidth = viewSettings.PenSilhouette.Width;
            float oldPenEdgeWidth = viewSettings.PenEdge.Width;
            float oldPenWireWidth = viewSettings.PenWire.Width;

            // Change drawing scale
            viewSettings.PenSilhouette.Width *= invertedScale;
            viewSettings.PenEdge.Width *= invertedScale;
            viewSettings.PenWire.Width *= invertedScale;
            // Round line and dash caps are set on the same shared pens and stay set after Save
            // returns.
            viewSettings.PenSilhouette.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
            viewSettings.PenEdge.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
            viewSettings.PenWire.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);

            // Save reads these same pen objects through HdlViewSettings, so the scaled widths must
            // be in place before this call; if Save throws, the restore below does not run and the
            // scaled widths remain.
            Metafile m = Save(filename, workspace, scaleValue, invertedScale);

            // Restore the original pen widths
            viewSettings.PenSilhouette.Width = oldPenSilhouetteWidth;
            viewSettings.PenEdge.Width = oldPenEdgeWidth;
            viewSettings.PenWire.Width = oldPenWireWidth;

            // Save returns null when no curve set was collected and also after writing a file, so
            // only clipboard output reaches this call.
            if (m != null)
                Logger.PutEnhMetafileOnClipboard(IntPtr.Zero, m);
        }

        /// <summary>
        /// Save the information of the metafile as an .emf file.
        /// </summary>
        /// <param name="me">Information of the metafile.</param>
        /// <param name="fileName">Path of the destination file.</param>
        public static void SaveAsEmf(Metafile me, string fileName)
        {
            //get metafile handle
            IntPtr metafileHandle = me.GetHenhmetafile();
            // GetHenhmetafile hands the handle to the caller and leaves the Metafile unusable,
            // which is why this method deletes the handle at the end; the handle is narrowed to
            // int to match the GDI32 imports.
            int hemf = metafileHandle.ToInt32();

            //call GetEnhMetaFileBits with second 
            //parameter set to zero to gets number of bytes
            int size = GetEnhMetaFileBits(hemf, 0, null);

            // The first call, with zero size and a null buffer, returned the byte count; this
            // array holds exactly that many bytes for the copying call.
            byte[] bits = new byte[size];

            //copy enhanced meta file in byte array
            if (GetEnhMetaFileBits(hemf, size, bits) <= 0)
                throw new SystemException("Error occured while copying metafile bits");

            // create an emf file and save to it
            System.IO.FileStream fs = System.IO.File.Open(fileName, System.IO.FileMode.Create);
            // All size bytes are written in one call; FileMode.Create truncates a file that
            // already exists.
            fs.Write(bits, 0, size);
            fs.Close();
            fs.Dispose();

            //delete enhanced meta file
            if (!DeleteEnhMetaFile(hemf))
                throw new SystemException("Error occured while deleting metafile");
        }

        /// <summary>
        /// Creates the metafile of the hidden lines drawing and, when a file name is given, saves it as an .emf file.
        /// </summary>
        /// <param name="filename">Path of the destination file</param>
        Metafile Save(string filename, Workspace workspace, double scale, float scaleInvert)
        {
            // In non-orthographic modes these view-bounds sizes become the page size, and height
            // flips Y; in orthographic mode both are set to zero and later replaced by the drawn
            // extents.
            float width = HdlViewSettings.ViewBounds[2];
            float height = HdlViewSettings.ViewBounds[3];
            double minX, minY;
            List<Tuple<System.Drawing.Pen, HdlCurve[]>> curves;

            // Any of the six curve arrays may be null; each null set is skipped when the pen list
            // is built.
            GetComputedLines(out HdlCurve[] silhouettes, out HdlCurve[] edges, out HdlCurve[] wires, out HdlCurve[] hideSilhouettes, out HdlCurve[] hideEdges, out HdlCurve[] hideWires, out HdlPicture[] pictures, out HdlText[] texts);

            HdlMesh[] meshes = Meshes;

            // Update curves containers
            curves = new List<Tuple<System.Drawing.Pen, HdlCurve[]>>();

            // Save curves
            for (int i = 0; i < 6; ++i)
            {
                var settings = (HiddenLinesViewSettingsEx)HdlViewSettings;

                // The fixed order edges, wires, silhouettes, then hidden edges, wires and
                // silhouettes sets the stacking, since canvas children added later paint over
                // earlier ones; the hidden sets join only when KeepHiddenSegments is on.
                switch (i)
                {
                    case 0:
                        if (edges != null)
                            curves.Add(new Tuple<System.Drawing.Pen, HdlCurve[]>(settings.PenEdge, edges));
                        break;

                    case 1:
                        if (wires != null)
                            curves.Add(new Tuple<System.Drawing.Pen, HdlCurve[]>(settings.PenWire, wires));
                        break;

                    case 2:
                        if (silhouettes != null)
                            curves.Add(new Tuple<System.Drawing.Pen, HdlCurve[]>(settings.PenSilhouette, silhouettes));
                        break;

                    case 3:
                        if (settings.KeepHiddenSegments && hideEdges != null)
                            curves.Add(new Tuple<System.Drawing.Pen, HdlCurve[]>(settings.PenHiddenEdge, hideEdges));
                        break;

                    case 4:
                        if (settings.KeepHiddenSegments && hideWires != null)
                            curves.Add(new Tuple<System.Drawing.Pen, HdlCurve[]>(settings.PenHiddenWire, hideWires));
                        break;

                    case 5:
                        if (settings.KeepHiddenSegments && hideSilhouettes != null)
                            curves.Add(new Tuple<System.Drawing.Pen, HdlCurve[]>(settings.PenHiddenSilhouette, hideSilhouettes));
                        break;
                }
            }

            // No viewSettings has been added
            if (curves.Count == 0)
                return null;

            // Calculate bounding box
            minX = minY = double.MaxValue;

            // These extents grow as shapes are added and give the orthographic page size; starting
            // them at opposite extremes lets the first point set both ends.
            double xMin = double.MaxValue;
            double yMin = double.MaxValue;
            double xMax = double.MinValue;
            double yMax = double.MinValue;

            // Calculate geometry width and height
            foreach (var dec in curves)
                foreach (HdlCurve hdlCurve in dec.Item2)
                    AdaptToZero(hdlCurve, ref minY, ref minX);

            // Mesh vertices extend the same minimums as the curves: minY collects the smallest X
            // and minX the smallest negated Y, as AdaptToZero does.
            foreach (HdlMesh hdlMesh in meshes)
                foreach (devDept.Geometry.Point3D vertex in hdlMesh.Mesh.Vertices)
                {
                    if (vertex.X < minY) minY = vertex.X;
                    if (vertex.X < minY) minY = vertex.X;
                    if (-vertex.Y < minX) minX = -vertex.Y;
                    if (-vertex.Y < minX) minX = -vertex.Y;
                }

            // Create canvas
            System.Windows.Controls.Canvas canvas = new System.Windows.Controls.Canvas();
            // The whole canvas is enlarged by scale, which is why SaveFile shrank the pens by its
            // inverse; the page size below is multiplied by the same value.
            canvas.RenderTransform = new ScaleTransform(scale, scale);

            HiddenLinesViewSettingsEx settings1 = (HiddenLinesViewSettingsEx)HdlViewSettings;

            // Orthographic mode keeps the minimums and a zero height, so a point maps to (X −
            // minY, −Y − minX): Y values from 10 to 50 give minX −50, putting Y 50 at 0 and Y 10
            // at 40. Other modes zero the shifts and map to (X, height − Y).
            if (settings1.hdlViewMode == hiddenLinesViewType.Orthographic)
                height = width = 0;
            else
                minX = minY = 0;

            // Draw curves
            foreach (var dec in curves)
            {
                System.Drawing.Pen pen = dec.Item1;

                foreach (HdlCurve hdlCurve in dec.Item2)
                {
                    System.Drawing.Color col = pen.Color;
                    float thickness = pen.Width;

                    // With KeepEntityColor or KeepEntityLineWeight the curve's own attributes
                    // replace the pen color or width; an attribute line weight is not divided by
                    // the drawing scale the way pen widths were.
                    if (HdlViewSettings.KeepEntityColor)
                    {
                        col = hdlCurve.Attributes.GetColor();
                    }

                    if (HdlViewSettings.KeepEntityLineWeight)
                    {
                        thickness = hdlCurve.Attributes.LineWeight;
                    }

                    // Curves that are neither HdlLinearPath nor HdlArc are not drawn; both helpers
                    // widen the extents through their ref arguments.
                    if (hdlCurve is HdlLinearPath)
                        DrawPath(canvas, (HdlLinearPath)hdlCurve, height, minY, minX, col, thickness, ref xMax, ref yMin, ref yMax, ref xMin);

                    else if (hdlCurve is HdlArc)
                        DrawArc(canvas, (HdlArc)hdlCurve, height, minY, minX, col, thickness, ref xMax, ref yMin, ref yMax, ref xMin);
                }
            }

            // Draw meshes
            foreach (HdlMesh hdlMesh in meshes)
            {
                devDept.Eyeshot.Entities.Mesh mesh = hdlMesh.Mesh;
                var settings = (HiddenLinesViewSettingsEx)HdlViewSettings;

                // The default fill comes from BrushTriangle; with KeepEntityColor every triangle
                // of a mesh takes the mesh color instead.
                System.Windows.Media.Brush brush = RenderContextUtility.ConvertColor(settings.BrushTriangle.Color);

                foreach (devDept.Geometry.IndexTriangle triangle in mesh.Triangles)
                {
                    System.Windows.Media.Brush b = brush;
                    if (HdlViewSettings.KeepEntityColor)
                        b = RenderContextUtility.ConvertColor(hdlMesh.Mesh.Color);

                    devDept.Geometry.Point3D v1 = mesh.Vertices[triangle.V1];
                    devDept.Geometry.Point3D v2 = mesh.Vertices[triangle.V2];
                    devDept.Geometry.Point3D v3 = mesh.Vertices[triangle.V3];

                    // Triangle corners get the same shift and flip as curve points, so meshes line
                    // up with the lines drawn above.
                    double atx = v1.X - minY;
                    double aty = height - v1.Y - minX;

                    double btx = v2.X - minY;
                    double bty = height - v2.Y - minX;

                    double ctx = v3.X - minY;
                    double cty = height - v3.Y - minX;

                    var p = new System.Windows.Shapes.Polygon
                    {
                        Fill = b,
                        Points = new System.Windows.Media.PointCollection() { new System.Windows.Point(atx, aty), new System.Windows.Point(btx, bty), new System.Windows.Point(ctx, cty) },
                        FillRule = FillRule.EvenOdd
                    };

                    // Each corner widens the extents, as DrawPath does for line ends.
                    if (atx > xMax)
                        xMax = atx;

                    if (atx < xMin)
                        xMin = atx;

                    if (btx > xMax)
                        xMax = btx;

                    if (btx < xMin)
                        xMin = btx;

                    if (ctx > xMax)
                        xMax = ctx;

                    if (ctx < xMin)
                        xMin = ctx;

                    if (aty > yMax)
                        yMax = aty;

                    if (aty < yMin)
                        yMin = aty;

                    if (bty > yMax)
                        yMax = bty;

                    if (bty < yMin)
                        yMin = bty;

                    if (cty > yMax)
                        yMax = cty;

                    if (cty < yMin)
                        yMin = cty;

                    canvas.Children.Add(p);
                }
            }

            // Only orthographic pages are sized from the drawn extents; other modes keep the
            // ViewBounds size.
            if (settings1.hdlViewMode == hiddenLinesViewType.Orthographic)
            {
                height = (float)(yMax - yMin);
                width = (float)(xMax - xMin);
            }

            // The page size is multiplied by scale to match the canvas RenderTransform, so the
            // enlarged drawing fits the page.
            var p1 = new System.Windows.Documents.FixedPage();
            p1.Width = width * scale;
            p1.Height = height * scale;
            p1.Children.Add(canvas);

            // Create a stream
            System.Xml.XmlWriterSettings writerSetting = new System.Xml.XmlWriterSettings();
            writerSetting.Indent = true;
            writerSetting.NewLineOnAttributes = true;

            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            // The page is serialized to XAML in memory with indented, attribute-per-line output,
            // then read back below.
            System.Windows.Markup.XamlDesignerSerializationManager manager = new System.Windows.Markup.XamlDesignerSerializationManager(System.Xml.XmlWriter.Create(stream, writerSetting));
            manager.XamlWriterMode = System.Windows.Markup.XamlWriterMode.Expression;
            manager.XamlWriterMode = System.Windows.Markup.XamlWriterMode.Value;

            System.Windows.Markup.XamlWriter.Save(p1, manager);
            // Writing left the position at the end, so the stream is rewound before LoadXaml reads
            // it.
            stream.Position = 0;

            var drawing = Logger.ConvertToDrawing(Logger.LoadXaml(stream));
            // The bounds of the reloaded drawing size the metafile graphics created below.
            var bounds = drawing.Bounds;

            // Creates an emf format file with Metafile
            var ms = new System.IO.MemoryStream();
            var g = Logger.CreateEmfGraphics(ms, bounds);

            try
            {
                // Draw drawing to the graphic
                Logger.DrawToGraphics(drawing, g);
            }
            finally
            {
                // Disposing the Graphics in finally ends drawing even when DrawToGraphics throws,
                // and it happens before the stream is rewound and read into a Metafile.
                if (g != null)
                    g.Dispose();
            }

            ms.Position = 0;
            Metafile m = new Metafile(ms);

            // Saves metafile
            if (!string.IsNullOrEmpty(filename))
            {
                // Names without .emf get it appended: "plan" becomes "plan.emf", "plan.EMF" is
                // kept because the test lower-cases it, and "plan.png" becomes "plan.png.emf".
                var extension = System.IO.Path.GetExtension(filename);

                string longFilename;
                if (string.IsNullOrEmpty(extension) || extension.ToLower() != ".emf")
                    longFilename = filename + ".emf";
                else
                    longFilename = filename;

                // SaveAsEmf takes the handle from this Metafile and deletes it; the object is then
                // disposed and null is returned, so a saved file puts nothing on the clipboard.
                SaveAsEmf(m, longFilename);
                m.Dispose();

                m = null;
            }

            return m;
        }

        /// <summary>
        /// Draws a polyline as one Line per consecutive vertex pair, so n vertices give n − 1
        /// shapes and fewer than two give none. Each point is shifted by minY on X and flipped as
        /// height − Y − minX, and every line end widens the ref extents.
        /// </summary>
        private static void DrawPath(Canvas canvas, HdlLinearPath hdlCurve, float height, double minY, double minX, System.Drawing.Color color, float thickness, ref double xMax, ref double yMin, ref double yMax, ref double xMin)
        {
            for (int i = 0; i < (hdlCurve.Vertices.Length - 1); i++)
            {
                Point2D a = hdlCurve.Vertices[i];
                Point2D b = hdlCurve.Vertices[i + 1];

                var line = new System.Windows.Shapes.Line();

                line.X1 = a.X - minY;
                line.Y1 = height - a.Y - minX;

                line.X2 = b.X - minY;
                line.Y2 = height - b.Y - minX;

                // FromArgb(255, color) forces full opacity, so a transparent entity color still
                // draws solid.
                line.Stroke = RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, color));
                line.StrokeThickness = thickness;

                if (line.X1 > xMax)
                    xMax = line.X1;

                if (line.X1 < xMin)
                    xMin = line.X1;

                if (line.X2 > xMax)
                    xMax = line.X2;

                if (line.X2 < xMin)
                    xMin = line.X2;

                if (line.Y1 > yMax)
                    yMax = line.Y1;

                if (line.Y1 < yMin)
                    yMin = line.Y1;

                if (line.Y2 > yMax)
                    yMax = line.Y2;

                if (line.Y2 < yMin)
                    yMin = line.Y2;

                canvas.Children.Add(line);
            }
        }

        /// <summary>
        /// Shifts the center the same way as line ends, draws either a full circle or a tessellated
        /// arc, and widens the extents with the whole circle box.
        /// </summary>
        private static void DrawArc(Canvas canvas, HdlArc hdlCurve, float height, double minY, double minX, System.Drawing.Color color, float thickness, ref double xMax, ref double yMin, ref double yMax, ref double xMin)
        {
            Point2D center;

            double radius = hdlCurve.Radius;
            center = new Point2D(hdlCurve.Center.X - minY, height - hdlCurve.Center.Y - minX);

            double startAngle = hdlCurve.Angle.Low;
            double endAngle = hdlCurve.Angle.High;

            // Angles can be negative
            double startAngleNormalized = ((hdlCurve.Angle.Low % (2.0 * Math.PI)) + (2.0 * Math.PI)) % (2.0 * Math.PI);
            double endAngleNormalized = ((hdlCurve.Angle.High % (2.0 * Math.PI)) + (2.0 * Math.PI)) % (2.0 * Math.PI);

            // Equal normalized ends mean a closed circle, drawn as an Ellipse. For example, Low 0
            // and High 2π both become 0, and −π/2 becomes 3π/2 after adding 2π to the remainder.
            // Any other pair goes through the tessellating overload.
            if (startAngleNormalized == endAngleNormalized)
            {
                DrawCircle(canvas, center.X, center.Y, radius, color, thickness);
            }
            else
            {
                DrawArc(canvas, hdlCurve, height, minY, minX, color, thickness);
            }

            // Returned bounding box does not take into account the radius of the pen
            double maxX = center.X - radius;
            double maxY = center.Y - radius;
            double minXPathBox = center.X + radius;
            double minYPathBox = center.Y + radius;

            // Both sides of the circle box, center ± radius, go through each min and max test, so
            // the extents cover the full circle even for a partial arc.
            if (maxX > xMax)
                xMax = maxX;

            if (maxX < xMin)
                xMin = maxX;

            if (minXPathBox > xMax)
                xMax = minXPathBox;

            if (minXPathBox < xMin)
                xMin = minXPathBox;

            if (maxY > yMax)
                yMax = maxY;

            if (maxY < yMin)
                yMin = maxY;

            if (minYPathBox > yMax)
                yMax = minYPathBox;

            if (minYPathBox < yMin)
                yMin = minYPathBox;
        }

        /// <summary>
        /// Builds an arc entity on the XY plane from the untranslated center and angles,
        /// regenerates it with 0.1 into a vertex list, and draws consecutive vertices as lines with
        /// the same shift and flip as DrawPath. It does not change the extents.
        /// </summary>
        private static void DrawArc(Canvas canvas, HdlArc hdlCurve, float height, double minY, double minX, System.Drawing.Color color, float thickness)
        {
            var arc = new devDept.Eyeshot.Entities.Arc(Plane.XY, hdlCurve.Center, hdlCurve.Radius, hdlCurve.Angle.Low, hdlCurve.Angle.High);
            arc.Regen(0.1);

            for (int i = 0; i < (arc.Vertices.Length - 1); i++)
            {
                var a = arc.Vertices[i];
                var b = arc.Vertices[i + 1];

                var line = new System.Windows.Shapes.Line();

                line.X1 = a.X - minY;
                line.Y1 = height - a.Y - minX;

                line.X2 = b.X - minY;
                line.Y2 = height - b.Y - minX;

                line.Stroke = RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, color));
                line.StrokeThickness = thickness;

                canvas.Children.Add(line);
            }
        }

        /// <summary>
        /// Builds a single ArcSegment path centered at (x, y); Y uses minus sine because canvas Y
        /// grows downward.
        /// </summary>
        private static void DrawArcOrig(Canvas canvas, double x, double y, double startAngle, double endAngle, double radius, System.Drawing.Color color, float thickness)
        {
            var path = new System.Windows.Shapes.Path();
            path.Stroke = RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, color));
            path.StrokeThickness = thickness;

            Canvas.SetLeft(path, 0);
            Canvas.SetTop(path, 0);

            // Make sure startAngle is not greater than endAngle
            if (endAngle < startAngle)
            {
                double aux = endAngle;
                endAngle = startAngle;
                startAngle = aux;
            }

            var arc = new ArcSegment();

            // The smallest arc is used unless the angle is greater than 180
            double gap = endAngle - startAngle;
            // IsLargeArc follows the angular gap: from 0 to 3π/2 the gap is at least π, so the
            // long way round is taken.
            arc.IsLargeArc = gap >= Math.PI;

            var pathGeometry = new PathGeometry();
            var pathFigure = new PathFigure();

            var startPoint = new System.Windows.Point(x + radius * Math.Cos(startAngle), y - radius * Math.Sin(startAngle));
            var endPoint = new System.Windows.Point(x + radius * Math.Cos(endAngle), y - radius * Math.Sin(endAngle));

            // Create an arc.
            pathFigure.StartPoint = startPoint;

            arc.Point = endPoint;
            // Equal width and height make the segment circular with the given radius.
            arc.Size = new System.Windows.Size(radius, radius);
            arc.SweepDirection = SweepDirection.Counterclockwise;

            // Add the arc to the path
            pathFigure.Segments.Add(arc);
            pathGeometry.Figures.Add(pathFigure);

            path.Data = pathGeometry;
            canvas.Children.Add(path);
        }

        /// <summary>
        /// Places an Ellipse by its top-left corner: center (50, 40) with radius 10 gives Left 40,
        /// Top 30 and a 20 × 20 size.
        /// </summary>
        private static void DrawCircle(Canvas canvas, double x, double y, double radius, System.Drawing.Color color, float thickness)
        {
            var c = new System.Windows.Shapes.Ellipse();
            c.Width = 2 * radius;
            c.Height = 2 * radius;
            c.Stroke = RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, color));
            c.StrokeThickness = thickness;
            canvas.Children.Add(c);

            c.SetValue(Canvas.LeftProperty, x - radius);
            c.SetValue(Canvas.TopProperty, y - radius);
        }

        /// <summary>
        /// Routes each curve to the overload for its type; other curve types leave the minimums as
        /// they are.
        /// </summary>
        private static void AdaptToZero(HdlCurve at, ref double outMinY, ref double outMinX)
        {
            if (at is HdlLinearPath)
                AdaptToZero((HdlLinearPath)at, ref outMinY, ref outMinX);
            else if (at is HdlArc)
                AdaptToZero((HdlArc)at, ref outMinY, ref outMinX);
        }

        private static void AdaptToZero(HdlArc hdlCurve, ref double outMinY, ref double outMinX)
        {
            // The arc's box corner is center - radius on X and -(center + radius) on the negated Y.
            double minXWithPenRadius = hdlCurve.Center.X - hdlCurve.Radius;
            double minNegYWithPenRadius = -(hdlCurve.Center.Y + hdlCurve.Radius);

            // The full circle box is used, so a partial arc can move the minimums past its drawn
            // ends.
            if (minXWithPenRadius < outMinY)
                outMinY = minXWithPenRadius;

            if (minNegYWithPenRadius < outMinX)
                outMinX = minNegYWithPenRadius;
        }

        private static void AdaptToZero(HdlLinearPath hdlCurve, ref double outMinY, ref double outMinX)
        {
            // Generates curves adapted to the left top corner by substracting the smallest value of the geometry.
            // Geometry is on the top right part of the canvas.
            foreach (Point2D vertex in hdlCurve.Vertices)
            {
                // outMinY takes the smallest X and outMinX the smallest negated Y; Save subtracts
                // them so X starts at 0 and the highest Y lands at the top.
                if (vertex.X < outMinY)
                    outMinY = vertex.X;

                if (-vertex.Y < outMinX)
                    outMinX = -vertex.Y;
            }
        }

        /// <summary>
        /// SaveAsEmf calls this twice: first with zero size and a null buffer to get the needed
        /// byte count, then to copy that many bytes.
        /// </summary>
        [DllImport("GDI32")]
        public static extern int GetEnhMetaFileBits(int hemf, int cbBuffer, byte[] lpbBuffer);

        /// <summary>
        /// Frees an enhanced-metafile handle; SaveAsEmf calls it once the bytes are written and
        /// throws if it returns false.
        /// </summary>
        [DllImport("GDI32")]
        public static extern bool DeleteEnhMetaFile(int hemfbitHandle);

        public string FileName;

        /// <summary>
        /// SaveFile multiplies this into the drawing factor; in orthographic mode the width limit
        /// can replace the product entirely.
        /// </summary>
        public float Scale;
        #endregion
    }
}
