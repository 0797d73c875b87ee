using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	/// <summary>
	/// A hidden-lines view printed on a page: once computed, its lines are drawn with the pens of
	/// the settings, fitted into <see cref="PrintRect"/>.
	/// </summary>
	public class HiddenLinesViewOnPaper : HiddenLinesView
	{
		public HiddenLinesViewOnPaper(HiddenLinesViewSettings settings) : base(settings)
		{
		}

		/// <summary>
		/// Gets or sets the area of the page, in page units, the view is fitted into.
		/// </summary>
		public RectangleF PrintRect { get; set; }

		/// <summary>
		/// Draws the computed lines on the page: the hidden parts first, then the visible wires,
		/// edges and silhouettes, scaled uniformly and centered in <see cref="PrintRect"/>, with
		/// the view's up direction toward the top of the page.
		/// </summary>
		public void Print(PrintPageEventArgs e)
		{
			HiddenLinesViewSettings settings = HdlViewSettings;
			var layers = new List<KeyValuePair<HdlCurve[], Pen>>
			{
				new KeyValuePair<HdlCurve[], Pen>(HiddenWires, settings.PenHiddenWire),
				new KeyValuePair<HdlCurve[], Pen>(HiddenEdges, settings.PenHiddenEdge),
				new KeyValuePair<HdlCurve[], Pen>(HiddenSilhouettes, settings.PenHiddenSilhouette),
				new KeyValuePair<HdlCurve[], Pen>(Wires, settings.PenWire),
				new KeyValuePair<HdlCurve[], Pen>(Edges, settings.PenEdge),
				new KeyValuePair<HdlCurve[], Pen>(Silhouettes, settings.PenSilhouette)
			};

			double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
			foreach (KeyValuePair<HdlCurve[], Pen> layer in layers)
			{
				foreach (HdlCurve curve in layer.Key)
				{
					if (curve is HdlLinearPath path)
					{
						foreach (Point2D p in path.Vertices)
						{
							if (p.X < minX) minX = p.X;
							if (p.X > maxX) maxX = p.X;
							if (p.Y < minY) minY = p.Y;
							if (p.Y > maxY) maxY = p.Y;
						}
					}
				}
			}

			// Nothing computed, nothing to print.
			if (minX > maxX)
				return;

			RectangleF area = PrintRect;
			double width = maxX - minX, height = maxY - minY;
			double scale;
			if (width > 0 && height > 0)
				scale = System.Math.Min(area.Width / width, area.Height / height);
			else if (width > 0)
				scale = area.Width / width;
			else if (height > 0)
				scale = area.Height / height;
			else
				scale = 1;

			double left = area.Left + (area.Width - width * scale) / 2;
			double top = area.Top + (area.Height - height * scale) / 2;

			foreach (KeyValuePair<HdlCurve[], Pen> layer in layers)
			{
				foreach (HdlCurve curve in layer.Key)
				{
					if (!(curve is HdlLinearPath path) || path.Vertices.Length < 2)
						continue;

					PointF[] points = new PointF[path.Vertices.Length];
					for (int i = 0; i < points.Length; i++)
						points[i] = new PointF((float)(left + (path.Vertices[i].X - minX) * scale), (float)(top + (maxY - path.Vertices[i].Y) * scale));

					e.Graphics.DrawLines(layer.Value, points);
				}
			}
		}
	}
}
