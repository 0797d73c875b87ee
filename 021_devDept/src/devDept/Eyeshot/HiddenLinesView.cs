using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using MediaColor = System.Windows.Media.Color;
using MediaPen = System.Windows.Media.Pen;
using MediaDrawingContext = System.Windows.Media.DrawingContext;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Class that renders Hidden Lines View and stores the result in clipboard as a metafile <see cref="System.Drawing.Imaging.Metafile"/>.
	/// </summary>
	public class HiddenLinesViewOnClipboard : HiddenLinesView
	{
		/// <summary>
		/// The filename.
		/// </summary>
		/// <remarks>Filename of the EMF file that will be created along with the clipboard. Only set or get it from the main thread.</remarks>
		public string FileName;

		/// <summary>
		/// The scale of the drawing
		/// </summary>
		public float Scale;

		/// <summary>
		/// Exports a Windows Enhanced Metafile to a file.
		/// </summary>
		/// <param name="hemf">emf field</param>
		/// <param name="cbBuffer">size of buffer (0 to get size)</param>
		/// <param name="lpbBuffer">buffer</param>
		/// <returns>actual bytes copied</returns>
		[DllImport("gdi32", EntryPoint = "GetEnhMetaFileBits")]
		public static extern int GetEnhMetaFileBits(int hemf, int cbBuffer, byte[] lpbBuffer);

		/// <summary>
		/// Deletes an enhanced metafile or an enhanced-metafile handle.
		/// </summary>
		/// <param name="hemfbitHandle">emf</param>
		/// <returns>True if the metafile was deleted.</returns>
		[DllImport("gdi32", EntryPoint = "DeleteEnhMetaFile")]
		public static extern bool DeleteEnhMetaFile(int hemfbitHandle);

		public HiddenLinesViewOnClipboard(HiddenLinesViewSettings viewSettings)
			: this(viewSettings, 1.0)
		{
		}

		public HiddenLinesViewOnClipboard(HiddenLinesViewSettings viewSettings, double scale)
			: this(viewSettings, null, scale)
		{

		}

		protected HiddenLinesViewOnClipboard(HiddenLinesViewSettings viewSettings, string filename, double scale)
			: base(viewSettings, true)
		{
			this.Scale = (float)scale;
			FileName = filename;
		}

		protected internal override void WorkCompleted(Environment environment)
		{
			// This runs when the work completes and writes the metafile to FileName, or to the
			// clipboard when FileName is null or empty.
			SaveFile(environment, FileName);
		}

		/// <summary>
		/// Creates a hidden line file.
		/// </summary>
		/// <param name="environment">The graphics render environment.</param>
		/// <param name="filename">File name with or without path. If only a name is given, the file will be stored in the current working folder.</param>
		protected internal void SaveFile(Environment environment, string filename)
		{
			float scaleAdjusted = Scale;

			// The scale is adjusted in case the visible plane resolution is limiting the desired one. 
			if (HdlViewSettings.fitMode == HdlFitMode.FitViewBox)
			{
				float vbWidth = (float)(HdlViewSettings.ViewBoxMax.X - HdlViewSettings.ViewBoxMin.X);
				float vbHeight = (float)(HdlViewSettings.ViewBoxMax.Y - HdlViewSettings.ViewBoxMin.Y);

				// The scale first fits the view box height into the control, then is clamped so
				// the width also fits. With a control of 800x600, a box of 400x300 and Scale 1,
				// the factor is 600/300 = 2 and 2*400 = 800 still fits. With a box 500 wide, 2*500
				// > 800, so the scale becomes 800/500 = 1.6.
				scaleAdjusted *= (float)(HdlViewSettings.ControlSize.Height / vbHeight);
				if (scaleAdjusted * vbWidth > HdlViewSettings.ControlSize.Width)
					scaleAdjusted = HdlViewSettings.ControlSize.Width / vbWidth;
			}

			// Pen widths are divided by the adjusted scale so they keep their weight once the
			// drawing is scaled up. With scaleAdjusted = 2, a width of 1 becomes 0.5.
			float scaleDefault = (float)(1d / scaleAdjusted);

			// Changes lineweights
			float lwS = HdlViewSettings.PenSilhouette.Width;
			float lwE = HdlViewSettings.PenEdge.Width;
			float lwW = HdlViewSettings.PenWire.Width;
			// These widths are changed on the shared settings pens and written back after the
			// metafile is built, so later renders start from the original widths.
			HdlViewSettings.PenSilhouette.Width *= scaleDefault;
			HdlViewSettings.PenEdge.Width *= scaleDefault;
			HdlViewSettings.PenWire.Width *= scaleDefault;
			HdlViewSettings.PenSilhouette.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
			HdlViewSettings.PenEdge.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
			HdlViewSettings.PenWire.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);

			Metafile mf = GetMetafile(filename, environment, scaleAdjusted, scaleDefault);

			// Restores lineweights
			HdlViewSettings.PenSilhouette.Width = lwS;
			HdlViewSettings.PenEdge.Width = lwE;
			HdlViewSettings.PenWire.Width = lwW;

			// GetMetafile returns null when nothing is plotted and when a file name was given,
			// because the metafile is then saved and disposed. So the clipboard only gets the
			// drawing when there is no file name.
			if (mf != null)
				DrawingExport.PutEnhMetafileOnClipboard(IntPtr.Zero, mf);
		}

		/// <summary>
		/// Saves the specified EMF file
		/// </summary>
		/// <param name="me">The metafile to save.</param>
		/// <param name="fileName">The name of the file to create.</param>
		public static void SaveAsEmf(Metafile me, string fileName)
		{
			// Get a handle to this metafile and convert to an IntPtr.
			IntPtr IntPtrMetafile = me.GetHenhmetafile();
			// Convert the IntPtr to an integer.
			int hemf = IntPtrMetafile.ToInt32();
			// Determine the size of metafile data.
			int intSize = GetEnhMetaFileBits(hemf, 0, null);
			// Create a byte array to cantain the metafile data.
			byte[] data = new Byte[intSize];
			// Copy the metafile data into the byte array.
			int intNewSize = GetEnhMetaFileBits(hemf, intSize, data);

			if (intNewSize <= 0)
				throw (new SystemException("Memory error in GetEnhMetaFileBits."));

			// Setup a file stream.
			FileStream fs = File.Open(fileName, FileMode.Create);
			// write the data to the file.
			fs.Write(data, 0, intSize);
			// Clean up.
			fs.Close();
			fs.Dispose();
			// Free memory associated with this metafile.
			if (!DeleteEnhMetaFile(hemf))
				throw (new SystemException("Error in DeleteEnhMetaFile."));
		}

		private Metafile GetMetafile(string filename, Environment environment, double scale, float scaleDefault)
		{
			HdlCurve[] silhouettes, edges, wires, hiddenSilhouettes, hiddenEdges, hiddenWires;
			HdlPicture[] pictures;
			HdlText[] texts;

			// Both values start at MaxValue and only shrink while curve and triangle vertices are
			// scanned. sY tracks the smallest negated Y, which is the largest Y.
			double sX = double.MaxValue, sY = double.MaxValue;
			float W = HdlViewSettings.ViewBounds[2];
			float H = HdlViewSettings.ViewBounds[3];

			// Gets the computed curves and pictures
			GetComputedLines(out silhouettes, out edges, out wires, out hiddenSilhouettes, out hiddenEdges, out hiddenWires, out pictures, out texts);

			// Get a copy of the computed triangles.
			HdlMesh[] mshCmp = GetTriangles();

			List<Tuple<System.Drawing.Pen, HdlCurve[]>> rawPens = new List<Tuple<System.Drawing.Pen, HdlCurve[]>>();
			// The order sets the paint order on the canvas: edges, wires, silhouettes, then the
			// hidden kinds. Later children draw above earlier ones.
			for (int i = 0; i < 6; i++)
			{
				switch (i)
				{
					case 0: // Edge
						if (edges == null)
							continue;
						rawPens.Add(new Tuple<System.Drawing.Pen, HdlCurve[]>(HdlViewSettings.PenEdge, edges));
						break;

					case 1: // Wire
						if (wires == null)
							continue;
						rawPens.Add(new Tuple<System.Drawing.Pen, HdlCurve[]>(HdlViewSettings.PenWire, wires));
						break;

					case 2: // Silhouette
						if (silhouettes == null)
							continue;
						rawPens.Add(new Tuple<System.Drawing.Pen, HdlCurve[]>(HdlViewSettings.PenSilhouette, silhouettes));
						break;

					case 3: // HiddenEdge
						// Hidden curves are plotted only when KeepHiddenSegments is set, even if
						// they were computed.
						if (!HdlViewSettings.KeepHiddenSegments || hiddenEdges == null)
							continue;
						rawPens.Add(new Tuple<System.Drawing.Pen, HdlCurve[]>(HdlViewSettings.PenHiddenEdge, hiddenEdges));
						break;

					case 4: // HiddenWire
						if (!HdlViewSettings.KeepHiddenSegments || hiddenWires == null)
							continue;
						rawPens.Add(new Tuple<System.Drawing.Pen, HdlCurve[]>(HdlViewSettings.PenHiddenWire, hiddenWires));
						break;

					default: //5 // HiddenSilhouette
						if (!HdlViewSettings.KeepHiddenSegments || hiddenSilhouettes == null)
							continue;
						rawPens.Add(new Tuple<System.Drawing.Pen, HdlCurve[]>(HdlViewSettings.PenHiddenSilhouette, hiddenSilhouettes));
						break;
				}
			}

			//Return null in case there is not anything to plot
			if (rawPens.Count == 0)
				return null;

			// Declares everything for the for loop below
			double minY, maxY, maxYY, minX;
			minY = minX = double.MaxValue;
			maxY = maxYY = double.MinValue;

			// Searches the minimum coordinate hereby defined as sX
			foreach (Tuple<System.Drawing.Pen, HdlCurve[]> tStyledCrvs in rawPens)
				foreach (HdlCurve curve in tStyledCrvs.Item2)
					GetZeros(curve, ref sX, ref sY);

			// The Wireframe triangles are also plotted in the preview.
			foreach (HdlMesh computedTriangle in mshCmp)
				foreach (Point3D pt in computedTriangle.Mesh.Vertices)
				{
					if (pt.X < sX)
						sX = pt.X;
					if (pt.X < sX)
						sX = pt.X;
					if (-pt.Y < sY)
						sY = -pt.Y;
					if (-pt.Y < sY)
						sY = -pt.Y;
				}

			// From here on, we will start populating a WPF Canvas.

		
			// Uses the canvas of the System.Windows.Controls namespace.
			Canvas myWpfCanvas = new Canvas();
			myWpfCanvas.RenderTransform = new ScaleTransform(scale, scale);

			// Updates W and H in case the file has to be cropped according to the current view size.
			if (HdlViewSettings.fitMode == HdlFitMode.FitViewBox)
			{
				// In FitViewBox mode the content is shifted by (sX, sY) so its smallest
				// coordinates land at zero. W and H are reset here and taken from the content
				// bounds further down. In the other modes nothing is shifted and the page keeps
				// the view bounds size.
				W = H = 0;
			}
			else
				sX = sY = 0;

			foreach (Tuple<System.Drawing.Pen, HdlCurve[]> tStyledCrvs in rawPens)
			{
				System.Drawing.Pen pen = tStyledCrvs.Item1;
				foreach (HdlCurve curve in tStyledCrvs.Item2)
				{
					System.Drawing.Color c = pen.Color;
					float lineWeight = pen.Width;
					if (HdlViewSettings.KeepEntityColor)
						c = curve.Attributes.GetColor();
					if (HdlViewSettings.KeepEntityLineWeight)
						lineWeight = curve.Attributes.LineWeight;

					HdlLinearPath path = curve as HdlLinearPath;
					if (path != null)
					{
						ConvertToWpfType(myWpfCanvas, path, H, sX, sY, c, lineWeight, ref maxYY, ref minX, ref maxY, ref minY);
						continue;
					}

					HdlArc arc = curve as HdlArc;
					if (arc != null)
						ConvertToWpfType(myWpfCanvas, arc, H, sX, sY, c, lineWeight, ref maxYY, ref minX, ref maxY, ref minY);
				}
			}


			// TRIANGLES, such as a shaded image, will be filled in as polygons.
			foreach (HdlMesh mS in mshCmp)
			{
				devDept.Eyeshot.Entities.Mesh m = mS.Mesh;

				// Default brush of the triangles.
				System.Windows.Media.Brush b = RenderContextUtility.ConvertColor(HdlViewSettings.BrushTriangle.Color);

				foreach (IndexTriangle id in m.Triangles)
				{
					// With KeepEntityColor, every triangle takes the mesh's own color instead of
					// the default triangle brush.
					System.Windows.Media.Brush trB = b;
					if (HdlViewSettings.KeepEntityColor)
						trB = RenderContextUtility.ConvertColor(m.Color);

					Point3D p1 = m.Vertices[id.V1];
					Point3D p2 = m.Vertices[id.V2];
					Point3D p3 = m.Vertices[id.V3];

					double x1 = p1.X - sX;
					// Y is flipped because WPF's Y axis points down. In FitViewBox mode H is 0, so
					// y = -Y - sY. Since sY is the smallest -Y, every y is at least 0.
					double y1 = H - p1.Y - sY;

					double x2 = p2.X - sX;
					double y2 = H - p2.Y - sY;

					double x3 = p3.X - sX;
					double y3 = H - p3.Y - sY;

					// Triangles are added after all curves, so they draw above the lines.
					System.Windows.Shapes.Polygon poly = new System.Windows.Shapes.Polygon
					{
						Fill = trB,
						Points = new PointCollection {
					new System.Windows.Point (x1, y1),
					new System.Windows.Point (x2, y2),
					new System.Windows.Point (x3, y3)
				},
						FillRule = System.Windows.Media.FillRule.EvenOdd
					};

					// maxYY holds the largest X, and minX the smallest X, of everything drawn.
					if (x1 > maxYY) maxYY = x1;
					if (x1 < minX) minX = x1;

					if (x2 > maxYY) maxYY = x2;
					if (x2 < minX) minX = x2;

					if (x3 > maxYY) maxYY = x3;
					if (x3 < minX) minX = x3;

					if (y1 > maxY) maxY = y1;
					if (y1 < minY) minY = y1;
					if (y2 > maxY) maxY = y2;
					if (y2 < minY) minY = y2;
					if (y3 > maxY) maxY = y3;
					if (y3 < minY) minY = y3;
					myWpfCanvas.Children.Add(poly);
				}
			}

			// Fits the page to the drawn content.
			if (HdlViewSettings.fitMode == HdlFitMode.FitViewBox)
			{
				// The page is sized to the drawn content: height from the Y range, width from the
				// X range.
				H = (float)(maxY - minY);
				W = (float)(maxYY - minX);
			}

			// Declares the page that contains the canvas.
			FixedPage wPage = new FixedPage()
			{
				Width = W * scale,
				Height = H * scale
			};
			wPage.Children.Add(myWpfCanvas);

			// Sets the format of the saved page.
			XmlWriterSettings settings = new XmlWriterSettings
			{
				Indent = true,
				NewLineOnAttributes = true
			};

			MemoryStream ms1 = new MemoryStream();

			// Returns a serialized XAML representation of the specified Hidden Lines View.
			XamlDesignerSerializationManager dsm = new XamlDesignerSerializationManager(XmlWriter.Create(ms1, settings))
			{
				XamlWriterMode = XamlWriterMode.Expression,
			};
			// This assignment replaces the Expression mode set in the initializer, so Value mode
			// is the one used.
			dsm.XamlWriterMode = XamlWriterMode.Value;

			// Serializes the page to XAML.
			XamlWriter.Save(wPage, dsm);

			// The stream is rewound so the XAML just written can be loaded back from its start.
			ms1.Position = 0;

			// Creates a vectorial representation from the serialized page.
			System.Windows.Media.Drawing drawing = DrawingExport.ToDrawing(DrawingExport.LoadXaml(ms1));

			System.Windows.Rect toPrintArea = drawing.Bounds;

			MemoryStream ms = new MemoryStream();
			// Creates a graphics surface that records an enhanced metafile (a vectorial format that can be resized without loss of quality).
			System.Drawing.Graphics gPdf = DrawingExport.CreateMetafileGraphics(ms, toPrintArea);
			try
			{
				DrawingExport.Render(drawing, gPdf);
			}
			finally
			{
				// The metafile graphics are disposed before the stream is read, so the recording
				// is finished when the Metafile is built from it.
				if (gPdf != null)
					((IDisposable)gPdf).Dispose();
			}
			// The stream is rewound so the Metafile reads the recording from its start.
			ms.Position = 0;

			Metafile metafile = new Metafile(ms);

			if (!string.IsNullOrEmpty(filename))
			{
				// Adds the .emf extension when missing.
				string fileExtension = System.IO.Path.GetExtension(filename);
				string fileName;
				// The comparison is lowercased, so "plan.EMF" is kept as it is, while "plan" and
				// "plan.txt" become "plan.emf" and "plan.txt.emf".
				if (string.IsNullOrEmpty(fileExtension) || fileExtension.ToLower() != ".emf")
					fileName = filename + ".emf";
				else
					fileName = filename;

				SaveAsEmf(metafile, fileName);

				// After saving, the metafile is disposed and null is returned, so nothing is put
				// on the clipboard.
				metafile.Dispose();
				metafile = null;
			}

			return metafile;
		}

		/// <summary>
		/// Adds the segments of a linear path to the canvas as lines and updates the bounds of the drawing.
		/// </summary>
		/// <param name="myWpfCanvas">The canvas to add the lines to.</param>
		/// <param name="curve">The linear path to be converted.</param>
		/// <param name="H">The defined viewport Height</param>
		/// <param name="sX">The initial X position</param>
		/// <param name="sY">The initial Y position</param>
		/// <param name="c">The color</param>
		/// <param name="d">The lineweight</param>
		/// <param name="mY">The largest X coordinate.</param>
		/// <param name="m">The smallest X coordinate.</param>
		/// <param name="lY">The largest Y coordinate.</param>
		/// <param name="l">The smallest Y coordinate.</param>
		private static void ConvertToWpfType(Canvas myWpfCanvas, HdlLinearPath curve, float H, double sX, double sY, System.Drawing.Color c, float d /*lineweight*/, ref double mY, ref double m, ref double lY, ref double l)
		{
			// Each pair of consecutive vertices becomes one line. A path with fewer than two
			// vertices adds nothing.
			for (int i = 0; i < curve.Vertices.Length - 1; i++)
			{
				// Set the first point
				Point2D p1 = curve.Vertices[i];

				// Set the second point    
				Point2D p2 = curve.Vertices[i + 1];

				System.Windows.Shapes.Line newLine = new System.Windows.Shapes.Line
				{
					// The first point is now read along the X-Coordinate (of the 2D (X,Y) coordinate system):
					X1 = p1.X - sX,


					// The first point is now read along the Y-Coordinate (of the 2D (X,Y) coordinate system):
					// The line points are first defined.
					// Will be adjusted to range between 0 and H at the very end.
					Y1 = H - p1.Y - sY,

					// Now, define the whole line by calling the second point created with the new Line () function.
					X2 = p2.X - sX,
					Y2 = H - p2.Y - sY,

					// Sets the color.
					Stroke = RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, c)),
					// Sets the line weight.
					StrokeThickness = d

				};

				// Updates the bounds.
				if (newLine.X1 > mY)
					mY = newLine.X1;
				if (newLine.X1 < m)
					m = newLine.X1;
				if (newLine.X2 > mY)
					mY = newLine.X2;
				if (newLine.X2 < m)
					m = newLine.X2;
				if (newLine.Y1 > lY)
					lY = newLine.Y1;
				if (newLine.Y1 < l)
					l = newLine.Y1;
				if (newLine.Y2 > lY)
					lY = newLine.Y2;
				if (newLine.Y2 < l)
					l = newLine.Y2;

				myWpfCanvas.Children.Add(newLine);
			}

		}

		private static void ConvertToWpfType(Canvas myWpfCanvas, HdlArc curve, float H, double sX, double sY, System.Drawing.Color c, float d, ref double mY, ref double m, ref double lY, ref double l)
		{
			Point2D centerOnWpf;
			double r = curve.Radius;
			centerOnWpf = new Point2D(
				curve.Center.X - sX,
				H - curve.Center.Y - sY);

			double angLow = curve.Angle.Low,
				angHigh = curve.Angle.High;

			// Both angles are mapped into [0, 2π), including negative ones. For example, -π/2
			// becomes 3π/2. Ends that match after mapping, such as 0 and 2π, are drawn as a full
			// circle.
			double angLow2 = (angLow % (Math.PI * 2) + (Math.PI * 2)) % (Math.PI * 2);
			double angHigh2 = (angHigh % (Math.PI * 2) + (Math.PI * 2)) % (Math.PI * 2);

			if (angLow2 == angHigh2)
			{
				CreateFullEllipse(myWpfCanvas, centerOnWpf.X, centerOnWpf.Y, r, c, d);
			}
			else
				CreateCurve(myWpfCanvas, curve, H, sX, sY, c, d);

			// The bounds use the full circle's square even for a partial arc, so the page can be
			// larger than the visible arc.
			double x1 = centerOnWpf.X - r;
			double y1 = centerOnWpf.Y - r;

			double x2 = centerOnWpf.X + r;
			double y2 = centerOnWpf.Y + r;

			if (x1 > mY) mY = x1;
			if (x1 < m) m = x1;

			if (x2 > mY) mY = x2;
			if (x2 < m) m = x2;

			if (y1 > lY) lY = y1;
			if (y1 < l) l = y1;
			if (y2 > lY) lY = y2;
			if (y2 < l) l = y2;
		}

		/// <summary>
		/// Adds an arc to the canvas as a sequence of lines.
		/// </summary>
		/// <param name="myWpfCanvas">The canvas to print the path onto.</param>
		/// <param name="curve">The curve.</param>
		/// <param name="H">The height (of the viewport).</param>
		/// <param name="sX">Along the x-direction, where to start printing on the viewport.</param>
		/// <param name="sY">Along the y-direction, where to start printing on the viewport.</param>
		/// <param name="c">The color.</param>
		/// <param name="d">The lineweight</param>
		private static void CreateCurve(Canvas myWpfCanvas, HdlArc curve, float H, double sX, double sY, System.Drawing.Color c, float d)
		{
			int i;
			Arc curve3d = new Arc(Plane.XY, curve.Center, curve.Radius, curve.Angle.Low, curve.Angle.High);

			// Regenerates the arc as a polyline.
			curve3d.Regen(0.1);
			Point2D pd, pd2;
			for (i = 0; i < curve3d.Vertices.Length - 1; i++)
			{
				pd = curve3d.Vertices[i];
				pd2 = curve3d.Vertices[i + 1];
				System.Windows.Shapes.Line l = new System.Windows.Shapes.Line
				{
					// The first point is now read along the X-Coordinate (of the 2D (X,Y) coordinate system):
					X1 = pd.X - sX,

					// The first point is now read along the Y-Coordinate (of the 2D (X,Y) coordinate system):
					// The line points are first defined. Will be adjusted to range between 0 and H at the very end.
					Y1 = H - pd.Y - sY,

					// Now, define the whole line by calling the second point created with the new Line() function.
					X2 = pd2.X - sX,
					Y2 = H - pd2.Y - sY,
					// Sets the color.
					Stroke = RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, c)),
					// Sets the line weight.
					StrokeThickness = d
				};

				myWpfCanvas.Children.Add(l);
			}
		}

		/// <summary>
		/// Creates a circle if the angle encloses the 360 degrees typical of a WPF `Path`.
		/// </summary>
		/// <param name="myWpfCanvas">The canvas.</param>
		/// <param name="thX">Along the x-direction, where to start printing on the viewport.</param>
		/// <param name="thY">Along the y-direction, where to start printing on the viewport.</param>
		/// <param name="r">The radius of the circle.</param>
		/// <param name="c">The oclor.</param>
		/// <param name="d">The lineweight</param>
		private static void CreateFullEllipse(Canvas myWpfCanvas, double thX, double thY, double r, System.Drawing.Color c, float d)
		{
			System.Windows.Shapes.Ellipse e = new System.Windows.Shapes.Ellipse
			{
				// Sets the size.
				Width = 2.0 * r,
				Height = 2.0 * r,

				// Finally, set the color and settings.
				Stroke = RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, c)),
				// Sets the line weight.
				StrokeThickness = d,
			};
			myWpfCanvas.Children.Add(e);

			// The ellipse is placed through Canvas attached properties at the top-left corner of
			// its bounding square, which is the center minus the radius.
			e.SetValue(Canvas.LeftProperty, thX - r);
			e.SetValue(Canvas.TopProperty, thY - r);
		}

		/// <summary>
		/// Updates the smallest X and the smallest negated Y coordinates with the ones of the curve.
		/// </summary>
		/// <param name="curve">The curve.</param>
		/// <param name="sX">The smallest X coordinate.</param>
		/// <param name="sY">The smallest negated Y coordinate.</param>
		private static void GetZeros(HdlCurve curve, ref double sX, ref double sY)
		{
			// Checks whether the curve is a linear path.
			HdlLinearPath path = curve as HdlLinearPath;
			if (path != null)
			{
				GetZeroLinearPath(path, ref sX, ref sY);
				return;
			}

			// Checks whether the curve is an arc.
			HdlArc arc = curve as HdlArc;
			if (arc != null)
				GetZeroArc(arc, ref sX, ref sY);
		}

		private static void GetZeroArc(HdlArc arc, ref double sX, ref double sY)
		{
			// The smallest x and negated y values of the arc's Cartesian bounding box are stored. 
			double sArcX = arc.Center.X - arc.Radius;
			// The smallest negated Y of the arc comes from its top, Center.Y + Radius. The box of
			// the full circle is used regardless of the arc's angles.
			double sArcY = -(arc.Center.Y + arc.Radius);

			// These are the tested values (for resetting the overall bounding box) rather than permanent declarations.
			if (sArcX < sX)
				sX = sArcX;
			if (sArcY < sY)
				sY = sArcY;
		}

		private static void GetZeroLinearPath(HdlLinearPath linearPath, ref double sX, ref double sY)
		{
			// After going through every (x,y) coordinate pair in LinearPath,
			foreach (Point2D p in linearPath.Vertices)
			{
				if (p.X < sX)
					sX = p.X;
				// Y is negated to match the flipped axis used when the lines are placed.
				if (-p.Y < sY)
					sY = -p.Y;
			}
		}
	}


	/// <summary>
	/// Class that renders Hidden Lines View and stores the result in a file as a metafile <see cref="System.Drawing.Imaging.Metafile"/>.
	/// </summary>
	public class HiddenLinesViewOnFile : HiddenLinesViewOnClipboard
	{
		public HiddenLinesViewOnFile(HiddenLinesViewSettings viewSettings, string filename)
			: this(viewSettings, filename, 1.0)
		{
		}

		public HiddenLinesViewOnFile(HiddenLinesViewSettings viewSettings, string filename, double scale)
			: base(viewSettings, filename, scale)
		{
		}

	}
}
