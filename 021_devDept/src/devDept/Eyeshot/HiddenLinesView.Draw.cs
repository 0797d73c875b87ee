using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	public partial class HiddenLinesView
	{
		/// <summary>
		/// Gets the box of the computed lines in view coordinates; false when there are none.
		/// </summary>
		internal bool GetLinesBounds(out double minX, out double minY, out double maxX, out double maxY)
		{
			minX = minY = double.MaxValue;
			maxX = maxY = double.MinValue;

			foreach (HdlCurve[] curves in new[] { Edges, Silhouettes, Wires, HiddenEdges, HiddenSilhouettes, HiddenWires })
			{
				foreach (HdlCurve curve in curves)
				{
					HdlLinearPath path = curve as HdlLinearPath;
					if (path == null)
						continue;

					foreach (Point2D p in path.Vertices)
					{
						minX = Math.Min(minX, p.X); maxX = Math.Max(maxX, p.X);
						minY = Math.Min(minY, p.Y); maxY = Math.Max(maxY, p.Y);
					}
				}
			}

			return minX <= maxX;
		}

		/// <summary>
		/// Draws the computed lines with the pens of <paramref name="settings"/>, <paramref name="scale"/>
		/// graphics units for each view unit, with the center of the lines' box at the center of
		/// <paramref name="target"/> (y grows downward on the graphics). The hidden lines are drawn
		/// first, when the settings keep them, so that the visible ones lie on top.
		/// </summary>
		internal void DrawLines(System.Drawing.Graphics graphics, HiddenLinesViewSettings settings, RectangleF target, float scale)
		{
			if (!GetLinesBounds(out double minX, out double minY, out double maxX, out double maxY))
				return;

			double cx = (minX + maxX) / 2, cy = (minY + maxY) / 2;
			float ox = target.X + target.Width / 2, oy = target.Y + target.Height / 2;

			if (settings.KeepHiddenSegments)
			{
				DrawCurves(graphics, settings.PenHiddenSilhouette, HiddenSilhouettes, cx, cy, ox, oy, scale);
				DrawCurves(graphics, settings.PenHiddenEdge, HiddenEdges, cx, cy, ox, oy, scale);
				DrawCurves(graphics, settings.PenHiddenWire, HiddenWires, cx, cy, ox, oy, scale);
			}

			DrawCurves(graphics, settings.PenSilhouette, Silhouettes, cx, cy, ox, oy, scale);
			DrawCurves(graphics, settings.PenEdge, Edges, cx, cy, ox, oy, scale);
			DrawCurves(graphics, settings.PenWire, Wires, cx, cy, ox, oy, scale);
		}

		private static void DrawCurves(System.Drawing.Graphics graphics, Pen pen, IList<HdlCurve> curves, double cx, double cy, float ox, float oy, float scale)
		{
			foreach (HdlCurve curve in curves)
			{
				HdlLinearPath path = curve as HdlLinearPath;
				if (path == null || path.Vertices.Length < 2)
					continue;

				PointF[] points = new PointF[path.Vertices.Length];
				for (int i = 0; i < points.Length; i++)
					points[i] = new PointF(ox + (float)((path.Vertices[i].X - cx) * scale), oy - (float)((path.Vertices[i].Y - cy) * scale));

				graphics.DrawLines(pen, points);
			}
		}
	}
}
