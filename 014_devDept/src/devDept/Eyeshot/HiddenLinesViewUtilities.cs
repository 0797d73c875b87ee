/*
 * Exports a computed hidden-line view as a Windows enhanced metafile, which goes either onto the
 * clipboard or into an .emf file, and also shows the view in a print preview dialog. When the base
 * class finishes its work it calls WorkCompleted, which calls SaveFile. SaveFile shrinks the three
 * visible pens by the inverse of the drawing scale, lets GetMetafile build the picture, and then
 * puts the widths back. GetMetafile draws the lines and mesh triangles as WPF shapes on a Canvas,
 * round-trips them through XAML into a Drawing, and replays that into a GDI+ metafile. The file
 * subclass only supplies a file name, while the preview subclass hands itself to the environment
 * and opens a modal dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Converters;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using System.Windows.Shapes;
using System.Xml;
using System.Windows.Forms;

using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Properties;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

using PolyLine = devDept.Eyeshot.Entities.PolyLine;

namespace devDept.Eyeshot
{
	#region HiddenLinesViewOnClipboard

	/// <summary>
	/// A null or empty FileName puts the result on the clipboard; any other name writes it to disk
	/// instead.
	/// </summary>
	public class HiddenLinesViewOnClipboard : HiddenLinesView
	{
		public string FileName;
		/// <summary>
		/// Drawing scale; in orthographic mode SaveFile multiplies it by a fit factor before use.
		/// </summary>
		public float Scale;

		/// <summary>
		/// Uses scale 1 and no file name, so the result goes to the clipboard.
		/// </summary>
		public HiddenLinesViewOnClipboard(HiddenLinesViewSettings viewSettings)
			: this(viewSettings, 1)
		{}

		public HiddenLinesViewOnClipboard(HiddenLinesViewSettings viewSettings, double scale)
			: this(viewSettings, null, scale)
		{}

		/// <summary>
		/// Protected, so only subclasses such as the file variant can pass a file name.
		/// </summary>
		protected HiddenLinesViewOnClipboard(HiddenLinesViewSettings viewSettings, string filename, double scale)
			: base(viewSettings)
		{
			this.Scale = (float)scale;
			this.FileName = filename;
		}

		protected internal override void WorkCompleted(Environment environment)
		{
			this.SaveFile(environment, this.FileName);
		}

		/// <summary>
		/// Called twice by SaveAsEmf: first with a zero size and null buffer to learn the byte
		/// count, then to fill the buffer.
		/// </summary>
		[DllImport("gdi32")]
		public static extern int GetEnhMetaFileBits(int hemf, int cbBuffer, byte[] lpbBuffer);

		[DllImport("gdi32")]
		public static extern bool DeleteEnhMetaFile(int hemfbitHandle);

		protected internal void SaveFile(Environment environment, string filename)
		{
			float tempscale = Scale;
			// Fits the drawing to the control: first by height, then capped by width. Example:
			// bounds 200x50, control 800x600, Scale 1 gives sfy = 12 and tempscale = 12; 12*200 =
			// 2400 exceeds 800, so tempscale becomes 800/200 = 4.
			if (HdlViewSettings.ViewingMode == HiddenLinesViewSettings.ViewMode.Orthographic)
			{
				// We have the document size in pixel we have to find a scale value that doesn't expand the drawing more than the control size
				var boundsX = (float)(HdlViewSettings.bbMax.X - HdlViewSettings.bbMin.X);
				var boundsY = (float)(HdlViewSettings.bbMax.Y - HdlViewSettings.bbMin.Y);
				var sfy = (float)(HdlViewSettings.ControlSize.Height / boundsY);

				tempscale *= sfy;

				if (tempscale * boundsX > HdlViewSettings.ControlSize.Width)
					tempscale = (float)(HdlViewSettings.ControlSize.Width / boundsX);
			}

			// The canvas is later scaled up by tempscale, so the pen widths are divided by it
			// first to keep their on-page thickness. Example: tempscale 4 and width 2 give 0.5,
			// which is drawn back at 2.
			float worldToScreen = (float)(1 / tempscale);
			// The pens belong to the shared settings object, so their widths are saved and
			// restored after GetMetafile. Without this, each export would shrink them again. The
			// hidden-line pens are not rescaled.
			float tempwidth = HdlViewSettings.PenSilhouette.Width;
			float tempedgewidth = HdlViewSettings.PenEdge.Width;
			float tempwirewidth = HdlViewSettings.PenWire.Width;

			HdlViewSettings.PenSilhouette.Width *= worldToScreen;
			HdlViewSettings.PenEdge.Width *= worldToScreen;
			HdlViewSettings.PenWire.Width *= worldToScreen;

			HdlViewSettings.PenSilhouette.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
			HdlViewSettings.PenEdge.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
			HdlViewSettings.PenWire.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
			
			Metafile metafile = GetMetafile(HdlViewSettings, filename, environment, tempscale, worldToScreen); //call the GetMetafile method that creates the metafile
			
			HdlViewSettings.PenSilhouette.Width = tempwidth;
			HdlViewSettings.PenEdge.Width = tempedgewidth;
			HdlViewSettings.PenWire.Width = tempwirewidth;
			
			// Null means nothing was drawn, or the metafile was already written to a file and
			// disposed, so the clipboard is left untouched.
			if (metafile != null)
				MetafileHelper.PutOnClipboard(System.IntPtr.Zero, metafile);
		}

		/// <summary>
		/// Copies the enhanced-metafile bytes out through the GDI handle, writes them to the file,
		/// then frees the handle. The caller must not use the metafile afterwards; GetMetafile
		/// disposes it right away.
		/// </summary>
		public static void SaveAsEmf(Metafile me, string fileName)
		{
			IntPtr hemf;
			Int32 temp;
			Int32 bufferSize;
			byte[] buffer;

			hemf = me.GetHenhmetafile();
			temp = hemf.ToInt32();
			bufferSize = GetEnhMetaFileBits(temp, 0, null);
			buffer = new byte[bufferSize];

			// A non-positive result means the copy failed; nothing has been written to disk yet.
			if (GetEnhMetaFileBits(temp, bufferSize, buffer) <= 0)
				throw new SystemException("Error in getting win32 meta file bytes");

			// FileMode.Create overwrites an existing file of the same name.
			FileStream fs = File.Open(fileName, FileMode.Create);
			fs.Write(buffer, 0, bufferSize);
			fs.Close();
			fs.Dispose();

			// The file is already written when this check runs, so a failure here throws after the
			// output exists.
			if (!DeleteEnhMetaFile(temp))
				throw new SystemException("Error in clearing win32 metafile");
		}
		
		/// <summary>
		/// The value argument is the canvas ScaleTransform and page multiplier. Returns null when
		/// the settings are null or no line group is present.
		/// </summary>
		private Metafile GetMetafile(HiddenLinesViewSettings source, string filename, Environment environment, double value, float scale)
		{
			if (source == null)
				return null;

			// Minimums start at MaxValue so the first coordinate replaces them. minX and minY are
			// offsets taken from the source coordinates, with Y negated. drawnMin and max track
			// the shifted coordinates and are used to size the page.
			double minX = double.MaxValue;
			double minY = minX;
			double drawnMinX = minX;
			double drawnMinY = minX;
			double maxX = double.MinValue;
			double maxY = maxX;

			//initialize the whole size as the view bounds
			float wholeHeight = HdlViewSettings.ViewBounds[3];
			float wholeWidth = HdlViewSettings.ViewBounds[2];

			//Canvas containing the drawings
			var canvas = new Canvas();
			canvas.RenderTransform = new ScaleTransform(value, value);

			List<Tuple<System.Drawing.Pen, List<ScreenLine>>> screenLines = new List<Tuple<System.Drawing.Pen, List<ScreenLine>>>(6);

			List<ScreenLine>
				silhouettes, edges, wires, hiddensilhouettes, hiddenedges, hiddenwires;
			List<ScreenPicture> pictures;

			HdlViewSettings.GetComputedLines(out silhouettes, out edges, out wires, out hiddensilhouettes, out hiddenedges, out hiddenwires, out pictures);

			Mesh[] dataTriangles = HdlViewSettings.CloneList<SilhoWireAndTriangleData>(wireAndTriangleDatas);

            // Groups are added in a fixed order: edges, wires, silhouettes, then the three hidden
            // groups, which need KeepHiddenSegments. Canvas children added later paint on top, so
            // this order is also the drawing order.
            for (int i = 0; i < 6; i++)
            {
                switch (i)
                {
                    case 0:
                        if (HdlViewSettings.edges2D != null)
                        {
                            screenLines.Add(new Tuple<System.Drawing.Pen, List<ScreenLine>>(HdlViewSettings.PenEdge, edges));
                        }
                        break;
                    case 1:
                        if (HdlViewSettings.wires2D != null)
                        {
                            screenLines.Add(new Tuple<System.Drawing.Pen, List<ScreenLine>>(HdlViewSettings.PenWire, wires));
                        }
                        break;
                    case 2:
                        if (HdlViewSettings.silhouettes2D != null)
                        {
                            screenLines.Add(new Tuple<System.Drawing.Pen, List<ScreenLine>>(HdlViewSettings.PenSilhouette, silhouettes));
                        }
                        break;
                    case 3:
                        if (HdlViewSettings.KeepHiddenSegments && HdlViewSettings.hiddenEdges2D != null)
                        {
                            screenLines.Add(new Tuple<System.Drawing.Pen, List<ScreenLine>>(HdlViewSettings.PenHiddenEdge, hiddenedges));
                        }                        
                        break;
                    case 4:
                        if (HdlViewSettings.KeepHiddenSegments && HdlViewSettings.hiddenWires2D != null)
                        {
                            screenLines.Add(new Tuple<System.Drawing.Pen, List<ScreenLine>>(HdlViewSettings.PenHiddenWire, hiddenwires));
                        }                        
                        break;
                    case 5:
                        if (HdlViewSettings.KeepHiddenSegments && HdlViewSettings.hiddenSilhouettes2D != null)
                        {
                            screenLines.Add(new Tuple<System.Drawing.Pen, List<ScreenLine>>(HdlViewSettings.PenHiddenSilhouette, hiddensilhouettes));
                        }
                        break;
                    default:
                        break;
                }
            }

            // Meshes alone are not enough; without at least one line group no metafile is
            // produced.
            if (screenLines.Count == 0)
				return null;

			//Find the minimum coordinates of the lines to offset the drawings on the Metafile
			foreach (Tuple<System.Drawing.Pen, List<ScreenLine>> item in screenLines)
			{
				foreach (ScreenLine line in item.Item2)
				{
					if (line.X1 < minX)
						minX = line.X1;
					if (line.X2 < minX)
						minX = line.X2;

					// Y is negated because the page Y axis points down, so minY ends up as minus
					// the largest Y.
					if (-line.Y1 < minY)
						minY = -line.Y1;
					if (-line.Y2 < minY)
						minY = -line.Y2;
				}
			}

            // Mesh vertices also widen the offset, so triangles outside the lines still land on
            // the page.
            foreach (var entity in dataTriangles)
				foreach (Point3D vertex in entity.Vertices)
				{
					if (vertex.X < minX)
						minX = vertex.X;
					if (vertex.X < minX)
						minX = vertex.X;
					if (-vertex.Y < minY)
						minY = -vertex.Y;
					if (-vertex.Y < minY)
						minY = -vertex.Y;
				}

			// Orthographic mode keeps the offsets and drops the view size. Example: Y from 10 to
			// 50 gives minY = -50, so Y=50 maps to 0 and Y=10 maps to 40. Perspective mode drops
			// the offsets and flips within the view height, so with height 600, Y=100 maps to 500.
			if (HdlViewSettings.ViewingMode == HiddenLinesViewSettings.ViewMode.Orthographic)
			{
				wholeWidth = wholeHeight = 0;
			}
			else
			{
				minX = minY = 0;
			}

			foreach (Tuple<System.Drawing.Pen, List<ScreenLine>> item in screenLines)
			{
				foreach (ScreenLine line in item.Item2)
				{
					//Create the metafileLine respecting sizes and positions
					System.Windows.Shapes.Line metafileLine = new System.Windows.Shapes.Line();

					System.Drawing.Color color = item.Item1.Color;
					float width = item.Item1.Width;
					
					// Per-entity colour and line weight override the group pen when these flags
					// are set.
					if (HdlViewSettings.KeepEntityColor)
						color = line.Attributes.GetColor();

					if (HdlViewSettings.KeepEntityLineWeight)
						width = line.Attributes.LineWeight;

					metafileLine.X1 = line.X1 - minX;
					metafileLine.Y1 = wholeHeight - line.Y1 - minY;
					
					metafileLine.X2 = line.X2 - minX;
					metafileLine.Y2 = wholeHeight - line.Y2 - minY;

					// Alpha is forced to 255, so every stroke is opaque whatever the source
					// colour.
					metafileLine.Stroke = RenderContextUtility.ConvertColor(System.Drawing.Color.FromArgb(255, color));
					metafileLine.StrokeThickness = width;
					
					//find the minx maxx and miny maxy to size the view or the external canvas and be sure all the
					//lines are compresed on the Metafile
					if (metafileLine.X1 > maxX)
						maxX = metafileLine.X1;
					if (metafileLine.X1 < drawnMinX)
						drawnMinX = metafileLine.X1;

					if (metafileLine.X2 > maxX)
						maxX = metafileLine.X2;
					if (metafileLine.X2 < drawnMinX)
						drawnMinX = metafileLine.X2;

					if (metafileLine.Y1 > maxY)
						maxY = metafileLine.Y1;
					if (metafileLine.Y1 < drawnMinY)
						drawnMinY = metafileLine.Y1;

					if (metafileLine.Y2 > maxY)
						maxY = metafileLine.Y2;
					if (metafileLine.Y2 < drawnMinY)
						drawnMinY = metafileLine.Y2;
					
					canvas.Children.Add(metafileLine);
				}
			}

			// Triangles are added after all lines, so they paint over any lines they overlap.
			foreach (Mesh entity in dataTriangles)
            {
                // The default fill is converted once per mesh; KeepEntityColor swaps it for the
                // mesh colour.
                System.Windows.Media.Brush brushTriangle = RenderContextUtility.ConvertColor(HdlViewSettings.BrushTriangle.Color);

                foreach (IndexTriangle t in entity.Triangles)
				{
					System.Windows.Media.Brush brush = brushTriangle;

					if (HdlViewSettings.KeepEntityColor)
                        brush = RenderContextUtility.ConvertColor(entity.Color);

					Point3D v0 = entity.Vertices[t.V1];
					Point3D v1 = entity.Vertices[t.V2];
					Point3D v2 = entity.Vertices[t.V3];

					//create the points using minX e minY e the vector positions
					double x1 = v0.X - minX;
					double y1 = wholeHeight - v0.Y - minY;

					double x2 = v1.X - minX;
					double y2 = wholeHeight - v1.Y - minY;

					double x3 = v2.X - minX;
					double y3 = wholeHeight - v2.Y - minY;

					// Each index triangle becomes a three-point polygon using the same shift and
					// flip as the lines.
					System.Windows.Shapes.Polygon poly = new System.Windows.Shapes.Polygon
					{
						Fill = brush,
						Points =
							new PointCollection
							{
								new System.Windows.Point(x1, y1),
								new System.Windows.Point(x2, y2),
								new System.Windows.Point(x3, y3)
							},
						FillRule = FillRule.EvenOdd
					};
					
					if (x1 > maxX)
						maxX = x1;
					if (x1 < drawnMinX)
						drawnMinX = x1;

					if (x2 > maxX)
						maxX = x2;
					if (x2 < drawnMinX)
						drawnMinX = x2;
					
					if (x3 > maxX)
						maxX = x3;
					if (x3 < drawnMinX)
						drawnMinX = x3;

					if (y1 > maxY)
						maxY = y1;
					if (y1 < drawnMinY)
						drawnMinY = y1;

					if (y2 > maxY)
						maxY = y2;
					if (y2 < drawnMinY)
						drawnMinY = y2;

					if (y3 > maxY)
						maxY = y3;
					if (y3 < drawnMinY)
						drawnMinY = y3;
					
					canvas.Children.Add(poly);
				}
			}
		
			// in orthographic mode the page is sized on the drawn extents
			if (HdlViewSettings.ViewingMode == HiddenLinesViewSettings.ViewMode.Orthographic)
			{
				// Example: drawn X from 0 to 300 and Y from 0 to 120 give a 300x120 page before
				// scaling.
				wholeHeight = (float)(maxY - drawnMinY);
				wholeWidth = (float)(maxX - drawnMinX);					
			}
            
            // Multiplying by value matches the canvas ScaleTransform, so the scaled drawing fits
            // the page.
            FixedPage page = new FixedPage() { Width = wholeWidth * value, Height = wholeHeight * value };

            page.Children.Add(canvas);

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineOnAttributes = true;

            using (MemoryStream stream = new MemoryStream())
            {
                // create XamlConveter
                XamlDesignerSerializationManager dsm =
                    new XamlDesignerSerializationManager(XmlWriter.Create(stream, settings));

                dsm.XamlWriterMode = XamlWriterMode.Expression;
                dsm.XamlWriterMode = XamlWriterMode.Value;

                // serialize and save to memory stream
                XamlWriter.Save(page, dsm);
                stream.Position = 0;

                // The reloaded page is turned into a Drawing, whose Bounds set the metafile frame.
                Drawing canvasDrawing = MetafileHelper.ToDrawing(MetafileHelper.LoadXaml(stream));

                Rect canvasBounds = canvasDrawing.Bounds;

                // the metafile keeps reading from this stream, so it is not disposed here
                MemoryStream metaStream = new MemoryStream();

                using (System.Drawing.Graphics g = MetafileHelper.CreateMetafileGraphics(metaStream, canvasBounds))
                    MetafileHelper.Draw(canvasDrawing, g);

                metaStream.Position = 0;
                // The stream is rewound so the Metafile reads the recording from its start.
                Metafile metafile = new Metafile(metaStream);

                if (!string.IsNullOrEmpty(filename))
                {
                    var extension = System.IO.Path.GetExtension(filename);
                    string filenameEmf;
                    
                    // The extension check ignores case. Example: "plan" becomes "plan.emf",
                    // "plan.EMF" is kept, and "plan.wmf" becomes "plan.wmf.emf".
                    if (string.IsNullOrEmpty(extension) || extension.ToLower() != ".emf")
                        filenameEmf = filename + ".emf";
                    else
                        filenameEmf = filename;

                    SaveAsEmf(metafile, filenameEmf);
                    // The metafile is disposed and nulled after writing, so SaveFile skips the
                    // clipboard.
                    metafile.Dispose();

                    metafile = null;
                }

                return metafile;
            }
		}
	}
	#endregion

	#region HiddenLinesViewOnFile
	/// <summary>
	/// Same export path as the clipboard class, but always with a file name, so the result goes to
	/// disk.
	/// </summary>
	public class HiddenLinesViewOnFile : HiddenLinesViewOnClipboard
	{

		public HiddenLinesViewOnFile(HiddenLinesViewSettings viewSettings, string filename)
			: this(viewSettings, filename, 1)
		{
		}

		public HiddenLinesViewOnFile(HiddenLinesViewSettings viewSettings, string filename, double scale)
			: base(viewSettings, filename, scale)
		{
		}
	}
	#endregion

	#region HiddenLinesViewOnPaperPreview
	public class HiddenLinesViewOnPaperPreview : HiddenLinesViewOnPaper
	{
		public System.Drawing.Size PrintPreviewDlgClientSize;

		/// <summary>
		/// Defaults to an orthographic scale of 0 and an empty print rectangle, both passed on to
		/// the paper base class.
		/// </summary>
		public HiddenLinesViewOnPaperPreview(HiddenLinesViewSettings viewSettings, System.Drawing.Size printPreviewDlgClientSize)
			: this(viewSettings, printPreviewDlgClientSize, 0)
		{ }

		public HiddenLinesViewOnPaperPreview(HiddenLinesViewSettings viewSettings, System.Drawing.Size printPreviewDlgClientSize, double orthographicScale)
			: this(viewSettings, printPreviewDlgClientSize, orthographicScale, new RectangleF())
		{
			this.PrintPreviewDlgClientSize = printPreviewDlgClientSize;
		}

		public HiddenLinesViewOnPaperPreview(HiddenLinesViewSettings viewSettings, System.Drawing.Size printPreviewDlgClientSize, double orthographicScale, RectangleF printRect)
			: base(viewSettings, orthographicScale, printRect)
		{
            this.PrintPreviewDlgClientSize = printPreviewDlgClientSize;
		}

		/// <summary>
		/// Stores itself on the environment before the dialog previews environment.PrintDoc.
		/// </summary>
		protected internal override void WorkCompleted(Environment environment)
		{
			environment.HiddenLinesOnPaper = this;

			System.Windows.Forms.PrintPreviewDialog preDlg = new System.Windows.Forms.PrintPreviewDialog();

			// The dialog size is applied only when settings exist; otherwise the dialog keeps its
			// default size.
			if (this.HdlViewSettings != null)	// it should change dimensions in runtime Size
				preDlg.ClientSize = this.PrintPreviewDlgClientSize;

			preDlg.Document = environment.PrintDoc;

            // redraw the client area or the PrintPreviewDialog will be unable to acquire the view image 
            environment.PaintBackBuffer();
            environment.SwapBuffers();

            // ShowDialog is modal, so this returns only after the preview closes. Any exception is
            // shown in a message box and not passed on.
            try
            {
                preDlg.ShowDialog();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
			
		}
    }
    #endregion
}
