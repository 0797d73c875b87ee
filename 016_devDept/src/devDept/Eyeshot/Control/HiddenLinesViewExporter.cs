/*
 * Turns a finished hidden-line computation into an enhanced metafile, which goes either to the
 * clipboard or to an EMF file. WorkCompleted calls SaveFile. SaveFile works out a drawing scale
 * and temporarily divides the shared settings pens' widths by it. It then calls WriteMetaFileXaml,
 * which maps every curve, hatch and mesh triangle into WPF shapes on a scaled Canvas. The Canvas
 * goes onto a FixedPage, which is round-tripped through XAML into a Drawing and rendered into an
 * EMF stream. With a file path the metafile is written out through GDI calls and disposed;
 * otherwise SaveFile places it on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Drawing.Drawing2D;
using System.Xml;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using Curve = devDept.Eyeshot.Entities.Curve;
using Path = System.IO.Path;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Represents a 2d view based on silhouettes, intersections and feature lines, that can be copied to the clipboard.
	/// </summary>
	public class HiddenLinesViewOnClipboard : HiddenLinesView
	{

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Workspace workspace;

		/// <summary>
		/// Path to save file
		/// </summary>
		// ReSharper disable once MemberCanBeProtected.Global
		public string FilePath;

		/// <summary>
		/// Scale
		/// </summary>
		public float Scale;
		/// <summary>
		///  The GetEnhMetaFileBits function retrieves the contents of an enhanced-metafile and copies them into a buffer.
		/// </summary>
		[DllImport("GDI32")]
		public static extern int GetEnhMetaFileBits(int hemf, int cbBuffer, byte[] lpbBuffer);

		/// <summary>
		///  The DeleteEnhMetaFile function deletes an enhanced-format metafile.
		/// </summary>
		[DllImport("GDI32")]
		public static extern bool DeleteEnhMetaFile(int hemfbitHandle);

		/// <summary>
		/// Creates an instance of HiddenLinesViewOnClipboard.
		/// </summary>
		public HiddenLinesViewOnClipboard(HiddenLinesViewSettingsEx viewSettings) : this(viewSettings, 1)
		{
			
		}

		/// <summary>
		/// Creates an instance of HiddenLinesViewOnClipboard.
		/// </summary>
		public HiddenLinesViewOnClipboard(HiddenLinesViewSettingsEx viewSettings,double scale) : this(viewSettings,null,scale)
		{

		}

		/// <summary>
		/// Creates an instance of a new wireframe view based on silhouettes, intersections and feature lines.
		/// </summary>
		protected HiddenLinesViewOnClipboard( HiddenLinesViewSettingsEx viewSettings, string filePath, double scale) : base(viewSettings, true)
		{
			// Scale multiplies the fitted scale in SaveFile; the public constructors pass a null
			// path, so their output goes to the clipboard.
			Scale = (float)scale;
			FilePath = filePath;
		}

		/// <summary>
		/// Takes the workspace from the settings' document and exports to FilePath; a null or empty
		/// path means clipboard output.
		/// </summary>
		public override void WorkCompleted(object sender)
		{
			var helper = (Workspace)HdlViewSettings.document.workspace;

			SaveFile(helper, FilePath);
		}

		/// <summary>
		/// In 2D screen mode the scale fits the model box height to the viewport, then falls back
		/// to fitting width. Example: Scale 1, viewport 800x600, box 300x200 gives 600/200 = 3, but
		/// 3*300 = 900 &gt; 800, so the scale becomes 800/300 ≈ 2.67. That fallback replaces the
		/// whole value, dropping the Scale factor.
		/// </summary>
		protected internal void SaveFile(Workspace workspace, string filePath)
		{
			var newScale = Scale;

			var settingsEx = (HiddenLinesViewSettingsEx)HdlViewSettings;
			if (settingsEx.hdlViewMode == hiddenLinesViewType.HiddenLinesViewMode_2DScreen)
			{
				var widthModel = (float)(settingsEx.boxMax.X - settingsEx.boxMin.X);
				var heightModel = (float)(settingsEx.boxMax.Y - settingsEx.boxMin.Y);

				newScale *= (float)(settingsEx.ViewportSize.Height / heightModel);

				//check if width is bigger than viewportsize width
				if (newScale * widthModel > settingsEx.ViewportSize.Width)
				{
					newScale = settingsEx.ViewportSize.Width / widthModel;
				}
			}


			// The Canvas is later scaled by newScale, so dividing pen widths by it keeps strokes
			// at their nominal width: scale 4 and width 2 give 0.5, drawn back at 2.
			var reverseScale = (float)(1.0 / newScale);

			//Fix line width
			var penSilhouetteWidth = settingsEx.PenSilhouette.Width;
			// The original widths are saved because the pens belong to the shared settings object
			// and are restored right after export.
			var penEdge = settingsEx.PenEdge.Width;
			var penWireWidth = settingsEx.PenWire.Width;

			settingsEx.PenSilhouette.Width *= reverseScale;
			settingsEx.PenEdge.Width *= reverseScale;
			settingsEx.PenWire.Width *= reverseScale;
			settingsEx.PenSilhouette.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
			settingsEx.PenEdge.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
			settingsEx.PenWire.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);

			var metafile = WriteMetaFileXaml(filePath, workspace, newScale, reverseScale);

			// The pens are put back to their saved widths so later users of the settings see them
			// unchanged.
			settingsEx.PenSilhouette.Width = penSilhouetteWidth;
			settingsEx.PenEdge.Width = penEdge;
			settingsEx.PenWire.Width = penWireWidth;

			// The result is null when there was nothing to draw, or when it was already written to
			// a file and disposed, so the clipboard is skipped in both cases.
			if (metafile != null)
			{
				DrawingHelper.PutEnhMetafileOnClipboard(IntPtr.Zero, metafile);
			}

		}


		/// <summary>
		/// Uses the usual two-call GDI pattern: a null buffer first returns the needed size, then a
		/// second call fills an array of that size. GetHenhmetafile hands the handle over, which is
		/// why DeleteEnhMetaFile frees it here after the bytes are written. Both failure checks
		/// throw with resource-string messages.
		/// </summary>
		public static void SaveAsEmf(Metafile metafile, string filePath)
		{
			var henh = metafile.GetHenhmetafile();
			var temEMFhandle = henh.ToInt32();
			int iBytes = GetEnhMetaFileBits(temEMFhandle, 0, null);
			byte[] arrData = new byte[iBytes];
			int bytesOk = GetEnhMetaFileBits(temEMFhandle, iBytes, arrData);


			if (bytesOk <= 0)
			{
				throw new SystemException(ResourceStrings.GetString(-557487));
			}

			var fileStream = File.Open(filePath, FileMode.Create);
			fileStream.Write(arrData, 0, iBytes);

			fileStream.Close();
			fileStream.Dispose();

			var success = DeleteEnhMetaFile(temEMFhandle);

			if (!success)
			{
				throw new SystemException(ResourceStrings.GetString(-557490));
			}
		}

	   

        private Metafile WriteMetaFileXaml(string filePath, Workspace workspace, double scale, float reverseScale)
		{
            // All the computed output of the hidden-line pass arrives through out arrays, and any
            // of them may be null.
            GetComputedLines(out HdlCurve[] silhouettes, out HdlCurve[] visibleFeatureLines, out HdlCurve[] intersections, out HdlCurve[] hiddenSilhouettes, out HdlCurve[] hiddenFeatureLines, out HdlCurve[] hiddenIntersections, out HdlPicture[] picturesPath, out HdlText[] textsPath, out HdlSection[] hatches);
			var meshes = this.Meshes;

			// Each entry pairs a pen with the results drawn in it. Canvas children render in
			// insertion order, so later lists paint over earlier ones.
			var lists = new List<Tuple<Pen, HdlResult[]>>();

			var settingsEx = (HiddenLinesViewSettingsEx)HdlViewSettings;
			if( visibleFeatureLines != null) lists.Add(new Tuple<Pen, HdlResult[]>(settingsEx.PenEdge, visibleFeatureLines));
			if (intersections != null) lists.Add(new Tuple<Pen, HdlResult[]>(settingsEx.PenWire, intersections));
			if (silhouettes != null) lists.Add(new Tuple<Pen, HdlResult[]>(settingsEx.PenSilhouette, silhouettes));


			// Hidden segments are exported only when the settings ask to keep them, each with its
			// own hidden pen.
			if (settingsEx.KeepHiddenSegments)
			{
				if (hiddenFeatureLines != null) lists.Add(new Tuple<Pen, HdlResult[]>(settingsEx.PenHiddenEdge, hiddenFeatureLines));
				if (hiddenIntersections != null) lists.Add(new Tuple<Pen, HdlResult[]>(settingsEx.PenHiddenWire, hiddenIntersections));
				if (hiddenSilhouettes != null) lists.Add(new Tuple<Pen, HdlResult[]>(settingsEx.PenHiddenSilhouette, hiddenSilhouettes));
			}

			// Hatch sections use the edge pen and are drawn last among the curves.
			if (hatches != null) lists.Add(new Tuple<Pen, HdlResult[]>(settingsEx.PenEdge, hatches));

			// When no curve array is present the method returns null before meshes are considered.
			if (lists.Count == 0)
			{
				return null;
			}

			// In 2D screen mode height is 0, so y' = boxMax.Y - y and x' = x - boxMin.X, putting
			// the box's top-left corner at the origin. Example: box (10,20)-(110,220) maps point
			// (60,220) to (50,0).
			var minXModel = HdlViewSettings.boxMin.X;
			var minYModel = -HdlViewSettings.boxMax.Y;

			var element = new Canvas();
			element.RenderTransform = new System.Windows.Media.ScaleTransform(scale, scale);

			
			float width = HdlViewSettings.ViewBounds[2];
			float height = HdlViewSettings.ViewBounds[3];
			if(settingsEx.hdlViewMode == hiddenLinesViewType.HiddenLinesViewMode_2DScreen)
			{
				width = height = 0;
			}
			else
			{
				// Outside 2D screen mode no offset applies, and y is flipped inside the
				// view-bounds height instead.
				minXModel = minYModel = 0;
			}

			// The tolerance, derived from the box diagonal, drives tessellation of arcs, splines
			// and hatches.
			var tol = Geometry.Utility.ComputeTolerance(new Size2D(HdlViewSettings.boxMin, HdlViewSettings.boxMax).Diagonal);
			// A throwaway document with the default hatch pattern gives hatch regeneration a
			// pattern to resolve.
			var defaultPatternDoc = new DesignDocument();
			defaultPatternDoc.HatchPatterns.AddDefaultPattern();

			var regenParams = new RegenParams(tol, defaultPatternDoc);

			// The hatch pattern scale is a tenth of the box diagonal; a diagonal of 500 gives 50.
			var previewHatchScale = (float)(new Size2D(HdlViewSettings.boxMin, HdlViewSettings.boxMax).Diagonal * .1);

			
			foreach (Tuple<Pen, HdlResult[]> penAndResults in lists)
			{
				var pen = penAndResults.Item1;
				
				
				foreach (HdlResult result in penAndResults.Item2)
				{
					
					var penColor = pen.Color;
					var penWidth = pen.Width;

					// Per-entity color and line weight, when enabled, override the pen's values
					// for that result only.
					if (HdlViewSettings.KeepEntityColor)
					{
						penColor = result.Attributes.GetColor();
					} 
					if (HdlViewSettings.KeepEntityLineWeight)
					{
						penWidth = result.Attributes.LineWeight;
					}

					switch (result)
					{
						case HdlArc hdlArc:
							Draw(element, hdlArc, hdlArc.Center, hdlArc.Angle, hdlArc.Radius, hdlArc.Radius, Vector2D.AxisX, height, minXModel, minYModel, penColor, penWidth, tol);
							break;
						case HdlEllipticalArc hdlEllipticalArc:
							Draw(element, hdlEllipticalArc, hdlEllipticalArc.Plane.Origin, hdlEllipticalArc.Angle, hdlEllipticalArc.RadiusX, hdlEllipticalArc.RadiusY, hdlEllipticalArc.Plane.AxisX, height, minXModel, minYModel, penColor, penWidth, tol);
							break;
						case HdlLinearPath hdlLinearPath:
							Draw(element, hdlLinearPath, height, minXModel, minYModel, penColor, penWidth);
							break;
						case HdlPoint hdlPoint:
							// Points become full circles whose radius is the pen width, but at
							// least 2.
							var h = pen.Width > 2 ? pen.Width : 2;

							Draw(element, hdlPoint, hdlPoint.Vertex, new Interval(0d, 2 * Math.PI), h, h, Vector2D.AxisX, height, minXModel, minYModel, penColor, penWidth, tol);
							break;
						case HdlSpline hdlSpline:
							Draw(element, hdlSpline, height, minXModel, minYModel, penColor, penWidth,tol);
							break;
						case HdlSection hdlSection:
							Draw(element, hdlSection, previewHatchScale, regenParams, height, minXModel, minYModel, penColor, penWidth, pen);
							break;
						default:
							// Any result type not listed here aborts the whole export.
							throw new ArgumentOutOfRangeException(ResourceStrings.GetString(-557442));
					}

				}


			}
			
			//draw meshes;
			
			foreach (var mesh in meshes)
			{
				// Each mesh triangle becomes an unstroked filled polygon. Because meshes are added
				// after all curves, they paint over them.
				var m3D = mesh.Mesh;
				var backBrush = RenderContextUtility.ConvertColor(settingsEx.BrushTriangle.Color);

				foreach (IndexTriangle triangle in m3D.Triangles)
				{
				
					var brush = backBrush;
					if (HdlViewSettings.KeepEntityColor)
					{
						brush = RenderContextUtility.ConvertColor(m3D.Color);
					}
					
					var p2d1 = m3D.Vertices[triangle.V1];
					var p2d2 = m3D.Vertices[triangle.V2];
					var p2d3 = m3D.Vertices[triangle.V3];

					// Vertices use the same offset-and-flip mapping as the curves.
					double x1 = p2d1.X - minXModel;
					double y1 = height - p2d1.Y - minYModel;
					
					double x2 = p2d2.X - minXModel;
					double y2 = height - p2d2.Y - minYModel;

					double x3 = p2d3.X - minXModel;
					double y3 = height - p2d3.Y - minYModel;

					var polygon = new System.Windows.Shapes.Polygon { Fill = brush };

					var pointCollection = new System.Windows.Media.PointCollection();
					pointCollection.Add(new System.Windows.Point(x1, y1));
					pointCollection.Add(new System.Windows.Point(x2, y2));
					pointCollection.Add(new System.Windows.Point(x3, y3));
					polygon.Points = pointCollection;
					polygon.FillRule = System.Windows.Media.FillRule.EvenOdd;
					
					element.Children.Add(polygon);


				}

			}

			// In 2D screen mode the page takes the model box size, because width and height were
			// zeroed for the coordinate mapping.
			if (settingsEx.hdlViewMode == hiddenLinesViewType.HiddenLinesViewMode_2DScreen)
			{
				height = (float)(settingsEx.boxMax.Y - settingsEx.boxMin.Y);
				width = (float)(settingsEx.boxMax.X - settingsEx.boxMin.X);
			}


			// The page is sized in scaled units so it matches the Canvas ScaleTransform.
			var fixedPage = new FixedPage { Width = width * scale, Height = height * scale };
			fixedPage.Children.Add(element);


			var xws = new XmlWriterSettings();
			xws.Indent = true;
			xws.NewLineOnAttributes = true;

			System.Windows.Media.Drawing drawing;
			using (var mem = new MemoryStream())
			{
				var sw = new XamlDesignerSerializationManager(XmlWriter.Create(mem, xws)) { XamlWriterMode = XamlWriterMode.Value };
				// The second assignment wins, so the serializer runs in Expression mode.
				sw.XamlWriterMode = XamlWriterMode.Expression;
				// The page goes through XAML so DrawingHelper can rebuild it as a Drawing, whose
				// Bounds then size the metafile.
				XamlWriter.Save(fixedPage, sw);

				mem.Position = 0;
				drawing = DrawingHelper.ToDrawing(DrawingHelper.LoadXaml(mem));
			}

			var bounds = drawing.Bounds;

			var mem2 = new MemoryStream();
			using (var drawingDestination = DrawingHelper.DrawingImageToDestinationImage(mem2, bounds))
			{
				DrawingHelper.DrawDrawingImages(drawing, drawingDestination);
			}

           
            // The stream is rewound so the Metafile reads from its start.
            mem2.Position = 0;
            var metafile = new Metafile(mem2);

            if (!string.IsNullOrEmpty(filePath))
			{
				var extension = Path.GetExtension(filePath);
				string path;
				// The resource-string extension is appended unless the path already ends in it,
				// ignoring case. So "plan" and "plan.txt" both get it added.
				if (string.IsNullOrEmpty(extension) || extension.ToLower() != ResourceStrings.GetString(-557451))
				{
					path = filePath + ResourceStrings.GetString(-557451);
				}
				else
				{
					path = filePath;
				}
				// The file is written and the metafile disposed, and null is returned so SaveFile
				// skips the clipboard.
				SaveAsEmf(metafile, path);
				metafile.Dispose();
				metafile = null;
			}

			return metafile;
        }
        
        private static void Draw(Canvas element, HdlLinearPath hdlLinearPath, float height, double deltaMinX, double deltaMinY, System.Drawing.Color color, float width)
		{
			DrawLines(element, hdlLinearPath.Vertices, height, deltaMinX, deltaMinY, color, width);
		}
        
        /// <summary>
        /// Hatches are regenerated at the preview scale and exploded. Lines become segments. The
        /// first entity that is not a Line is cast to a Point, drawn as a small circle, and ends
        /// the method, so no entities after it are drawn.
        /// </summary>
        private static void Draw( Canvas element, HdlSection hdlSection, float previewHatchScale, RegenParams regenParams, float height, double deltaMinX, double deltaMinY, System.Drawing.Color color, float width, Pen pen)
		{
			hdlSection.Hatch.PatternScale = previewHatchScale;
			hdlSection.Hatch.Regen(regenParams);

			foreach (var entity in hdlSection.Hatch.Explode())
			{
				if (entity is Line line)
				{
					DrawLines(element, line.Vertices, height, deltaMinX, deltaMinY, color, width);
				}
				else
				{
					var p = (Entities.Point)entity;
					var thickness = pen.Width > 2 ? pen.Width : 2;
					// A null curve works here because the full 0..2π interval always takes the
					// DrawCircle branch.
					Draw(element, null, p.Position, new Interval(0,2*Math.PI), thickness, thickness, Vector2D.AxisX, height, deltaMinX, deltaMinY, color, width, regenParams.Deviation);
					return;
				}
			}
			

		}

        /// <summary>
        /// Draws n points as n-1 separate segments, so zero or one point draws nothing. The color's
        /// alpha is forced to 255.
        /// </summary>
        private static void DrawLines(Canvas element, IReadOnlyList<Point2D> pnts, float height, double deltaMinX, double deltaMinY, System.Drawing.Color color, float width)
        {
            for (int i = 0; i < pnts.Count - 1; i++)
            {

                Point2D p1 = pnts[i];
                Point2D p2 = pnts[i + 1];


                System.Windows.Shapes.Line myLine = new System.Windows.Shapes.Line()
                {
                    X1 = p1.X - deltaMinX,
                    Y1 = height - p1.Y - deltaMinY,
                    X2 = p2.X - deltaMinX,
                    Y2 = height - p2.Y - deltaMinY
                };

                myLine.Stroke = RenderContextUtility.ConvertColor(Color.FromArgb(255, color));

                myLine.StrokeThickness = width;


                element.Children.Add(myLine);

            }
        }

        /// <summary>
        /// Both angle ends are normalized into [0, 2π) with a double modulo that also handles
        /// negatives, for example -π/2 becomes 3π/2. Equal ends, such as 0 and 2π, mean a closed
        /// shape drawn as an ellipse. Anything else is tessellated by the overload below.
        /// </summary>
        private static void Draw(Canvas element, HdlCurve hdlEntity, Point2D center, Interval angle, double rx, double ry, Vector2D rotation, float height, double minX, double minY, System.Drawing.Color color, float width, double regenToleranceAbs)
		{
			center = new Point2D(center.X - minX, height - center.Y - minY);

			var t0 = angle.Low;
			var t1 = angle.High;

			var tt0 = (t0 % (2 * Math.PI) + (2 * Math.PI)) % (2 * Math.PI);
			t1 = (t1 % (2 * Math.PI) + (2 * Math.PI)) % (2 * Math.PI);

			if (tt0 == t1)
			{
				DrawCircle(element, center.X, center.Y, rx, ry, rotation, color, width);
				return;
			}

			Draw(element, hdlEntity, height, minX, minY, color, width, regenToleranceAbs);
		}

        /// <summary>
        /// Each curve is rebuilt as an entity, regenerated at the tolerance and drawn as a polyline
        /// of its vertices. Types not matched here draw nothing.
        /// </summary>
        private static void Draw(Canvas element, HdlCurve hdlEntity, float height, double minX, double minY, System.Drawing.Color color, float width, double regenToleranceAbs)
        {
            switch (hdlEntity)
			{
				case HdlArc arc:
					// Arcs are rebuilt on the XY plane from the result's center, radius and angle
					// range.
					var updatedArc = new Entities.Arc(Plane.XY, arc.Center, arc.Radius, arc.Angle.Low, arc.Angle.High);
					updatedArc.Regen(regenToleranceAbs);
					DrawLines(element, updatedArc.Vertices, height, minX, minY, color, width);
					break;
				case HdlEllipticalArc hdlEllipticalArc:
					var updatedEllipticalArc = new Entities.EllipticalArc(hdlEllipticalArc.Plane, hdlEllipticalArc.RadiusX, hdlEllipticalArc.RadiusY, hdlEllipticalArc.Angle.t0, hdlEllipticalArc.Angle.t1);
					updatedEllipticalArc.Regen(regenToleranceAbs);
					DrawLines(element, updatedEllipticalArc.Vertices, height, minX, minY, color, width);
					break;
				case HdlSpline hdlSpline:
					var updatedSpline = new Curve(hdlSpline.Degree, hdlSpline.KnotVector, hdlSpline.ControlPoints, false);
					updatedSpline.Regen(regenToleranceAbs);
					DrawLines(element, updatedSpline.Vertices, height, minX, minY, color, width);
					break;
			}
			

		}

	   

        private static void DrawArc(Canvas cv, double a0, double a1, double x, double y, double width, double height, System.Drawing.Color color, float thickness)
	    {
		    var path = new System.Windows.Shapes.Path();

		    path.Stroke = RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, color));

		    path.StrokeThickness = thickness;

		    Canvas.SetLeft(path, 0);
		    Canvas.SetTop(path, 0);


		    if (a1 < a0)
			{
				var t = a1;
				a1 = a0;
				a0 = t;
			}
		    var swap = a1 - a0;

			

			var arcSegment = new System.Windows.Media.ArcSegment();

		    var figure = new System.Windows.Media.PathFigure();
		    var group = new System.Windows.Media.PathGeometry();

		    bool largeArc;
		    if(swap >= Math.PI)
		    {
				largeArc = true;
			}
		    else
		    {
				largeArc = false;
			}
            
		    arcSegment.IsLargeArc = largeArc;

		    var startPoint = new System.Windows.Point(x + width * Math.Cos(a0), y - width * Math.Sin(a0));
		    var endPoint = new System.Windows.Point(x + width * Math.Cos(a1), y - width * Math.Sin(a1));

			figure.StartPoint = startPoint;
			arcSegment.Point = endPoint;
			arcSegment.Size = new System.Windows.Size(width, width);
			arcSegment.SweepDirection = System.Windows.Media.SweepDirection.Counterclockwise;
			figure.Segments.Add(arcSegment);
			group.Figures.Add(figure);
			path.Data = group;
		    cv.Children.Add(path);

	    }

		/// <summary>
		/// The ellipse is positioned by its bounding box, so its top-left is the center minus the
		/// radii.
		/// </summary>
		private static void DrawCircle(Canvas element,  double x, double y, double rx,double ry, Vector2D rotation, System.Drawing.Color color, float width)
		{
			var ellipse = new System.Windows.Shapes.Ellipse
			{
				Width = 2*rx,
				Height = 2*ry,
			};

			ellipse.Stroke = RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, color));
			ellipse.StrokeThickness = width;


			element.Children.Add(ellipse);

			ellipse.SetValue(Canvas.LeftProperty, x - rx);
			ellipse.SetValue(Canvas.TopProperty, y - ry);


			// The value is in degrees: the signed angle from the rotation vector to the X axis,
			// converted from radians. The rotation pivots on (rx, ry), the ellipse's own center.
			// Callers passing AxisX give 0, which skips the transform.
			var angleInRadians = Geometry.Utility.RadToDeg(Vector2D.SignedAngleBetween(rotation, Vector2D.AxisX));
			if (angleInRadians != 0)
			{
				var transform = new System.Windows.Media.RotateTransform(angleInRadians, rx, ry);
				ellipse.RenderTransform = transform;
			}

		}

	}

	/// <summary>
	/// Represents a 2d view based on silhouettes, intersections and feature lines, that will be exported to an EMF file.
	/// </summary>
	public class HiddenLinesViewOnFile : HiddenLinesViewOnClipboard
	{
		/// <summary>
		/// Creates an instance of HiddenLinesViewOnFile.
		/// </summary>
		public HiddenLinesViewOnFile(HiddenLinesViewSettingsEx viewSettings,string filePath) : this(viewSettings, filePath, 1)
		{
		}

		/// <summary>
		/// Creates an instance of HiddenLinesViewOnFile.
		/// </summary>
		public HiddenLinesViewOnFile(HiddenLinesViewSettingsEx viewSettings, string filePath, double scale) : base(viewSettings,filePath,scale)
		{
		}
	}
}
