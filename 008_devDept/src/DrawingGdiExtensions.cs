/*
 * Draws a WPF Drawing tree onto a GDI+ Graphics surface. The public RenderDrawing picks the
 * private overload matching the runtime type, and groups recurse back into it for each child,
 * passing down the product of the opacities seen so far. Geometry and glyph runs become GDI+ paths
 * filled or stroked with converted brushes and pens, images go through a color matrix that scales
 * alpha, and video, opacity masks, bitmap effects and guideline sets are not drawn but only
 * reported through trace messages.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows.Media;

internal static class DrawingGdiExtensions {
	// Used this because the method doesn't dive into VisualTreeHelper.GetDrawing() results.
	// Can't be used with FormattedText because of AntiAliasing issue http://social.msdn.microsoft.com/Forums/en-US/bde8d97d-f854-412f-87b5-a78e095fbaf8/formattedtext-gdi-antialiasing?forum=wpf
	internal static void RenderDrawing(this Drawing drawing, System.Drawing.Graphics graphics, double opacity) {
		GeometryDrawing geometryDrawing;
		if ((geometryDrawing = drawing as GeometryDrawing) != null) {
			RenderDrawing(geometryDrawing, graphics, opacity);
			return;
		}

		GlyphRunDrawing glyphRunDrawing;
		if ((glyphRunDrawing = drawing as GlyphRunDrawing) != null) {
			RenderDrawing(glyphRunDrawing, graphics, opacity);
			return;
		}

		ImageDrawing imageDrawing;
		if ((imageDrawing = drawing as ImageDrawing) != null) {
			RenderDrawing(imageDrawing, graphics, opacity);
			return;
		}

		DrawingGroup drawingGroup;
		if ((drawingGroup = drawing as DrawingGroup) != null) {
			RenderDrawing(drawingGroup, graphics, opacity);
			return;
		}

		VideoDrawing videoDrawing;
		if ((videoDrawing = drawing as VideoDrawing) != null) {
			RenderDrawing(videoDrawing, graphics, opacity);
			return;
		}

		// Any other Drawing subtype ends the walk with an exception naming its type.
		throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984663934), drawing.GetType().ToString());
	}

	/// <summary>
	/// All changes to transform and clip happen inside a GDI+ container, so EndContainer restores
	/// the caller's state before sibling drawings are rendered.
	/// </summary>
	private static void RenderDrawing(this DrawingGroup group, System.Drawing.Graphics graphics, double opacity) {
		int index, first, second, count;
		bool overlaps = false;

		// push
		System.Drawing.Drawing2D.GraphicsContainer container = graphics.BeginContainer();

		// reset
		DrawingHelper.ConfigureHighQualityGraphics(graphics);

		// transform
		if (group.Transform != null) {
			if (!group.Transform.Value.IsIdentity) {
				// Prepend applies the group transform to child coordinates before whatever
				// transform is already active.
				graphics.MultiplyTransform(PointConverter.ToGdiMatrix(group.Transform.Value), System.Drawing.Drawing2D.MatrixOrder.Prepend);
			}
		}

		// clipping
		if (group.ClipGeometry != null) {
			graphics.Clip = new System.Drawing.Region(GeometryPathConverter.ToGraphicsPath(group.ClipGeometry));
		}

		// opacity
		if (!DrawingHelper.IsNearZero(group.Opacity - 1.0d) && group.Children.Count > 1) {
			// Overlapping children under a group opacity other than 1 are only reported by a
			// trace; each child is still drawn on its own with the multiplied opacity, so overlap
			// areas are composited twice rather than blended as one layer.
			count = group.Children.Count;
			System.Windows.Rect[] bounds = new System.Windows.Rect[count];
			for (index = 0; index < count; index++) {
				bounds[index] = group.Children[index].Bounds;
			}

			for (first = 0; first < count; first++) {
				for (second = 0; second < count; second++) {
					if (first != second) {
						if (System.Windows.Rect.Intersect(bounds[first], bounds[second]) != System.Windows.Rect.Empty) {
							overlaps = true;
							break;
						}
					}
				}

				if (overlaps) {
					break;
				}
			}

			if (overlaps) {
				DrawingHelper.WriteTrace(ResourceStrings.GetString(984663923));
			}
		}

		foreach (Drawing child in group.Children) {
			// Opacity compounds down the tree: 0.8 passed in and a group opacity of 0.5 give each
			// child 0.4.
			RenderDrawing(child, graphics, opacity * group.Opacity);
		}

		// pop
		graphics.EndContainer(container);

		// OpacityMask
		if (group.OpacityMask != null) {
			// Opacity mask, bitmap effect and guideline set are checked after the children and
			// only traced, never applied.
			DrawingHelper.WriteTrace(ResourceStrings.GetString(984663846));
		}

		// BitmapEffect
		if (group.BitmapEffect != null) {
			DrawingHelper.WriteTrace(ResourceStrings.GetString(984664062));
		}

		// GuidelineSet
		if (group.GuidelineSet != null) {
			DrawingHelper.WriteTrace(ResourceStrings.GetString(984663953));
		}
	}

	private static void RenderDrawing(this GeometryDrawing drawing, System.Drawing.Graphics graphics, double opacity) {
		if (drawing.Geometry == null || drawing.Geometry.IsEmpty()) {
			return;
		}

		System.Drawing.Drawing2D.GraphicsPath path = GeometryPathConverter.ToGraphicsPath(drawing.Geometry);
		Brush brush = drawing.Brush;
		if (brush != null) {
			if (!DrawingHelper.IsNearZero(opacity - 1.0d)) {
				// The brush is cloned before its opacity is scaled so the drawing's own brush is
				// left unchanged; at opacity 1 no copy is made.
				brush = brush.Clone();
				brush.Opacity *= opacity;
			}

			graphics.FillPath(BrushConverter.ToDrawingBrush(brush, drawing.Geometry.Bounds), path);
		}

		Pen pen = drawing.Pen;
		if (pen != null) {
			if (!DrawingHelper.IsNearZero(opacity - 1.0d)) {
				pen = pen.Clone();
				pen.Brush.Opacity *= opacity;
			}

			// renderBounds prevent array out of bounds exceptions thrown for very narrow lines with startLineCap Square and endLineCap Square.
			graphics.DrawPath(PenExtensions.ToDrawingPen(pen, drawing.Geometry.GetRenderBounds(pen)), path);
		}
	}

	private static void RenderDrawing(this GlyphRunDrawing drawing, System.Drawing.Graphics graphics, double opacity) {
		Geometry geometry = drawing.GlyphRun.BuildGeometry();

		Brush brush = drawing.ForegroundBrush;
		if (geometry != null && brush != null) {
			if (!DrawingHelper.IsNearZero(opacity - 1.0d)) {
				brush = brush.Clone();
				brush.Opacity *= opacity;
			}

			graphics.FillPath(BrushConverter.ToDrawingBrush(brush, geometry.Bounds), GeometryPathConverter.ToGraphicsPath(geometry));
		}
	}

	private static void RenderDrawing(this ImageDrawing drawing, System.Drawing.Graphics graphics, double opacity) {
		System.Drawing.Image image = BrushConverter.ToDrawingImage(drawing.ImageSource);
		if (image != null) {
			System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
			// Matrix33 scales the alpha channel, so opacity 0.5 draws the image half transparent.
			System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix() {
				Matrix33 = (float)opacity
			};
			attributes.SetColorMatrix(matrix);

			System.Windows.Rect rect = drawing.Rect;
			// GDI+ takes the top-left, top-right and bottom-left corners of the destination and
			// infers the fourth corner from them.
			System.Drawing.PointF[] points = new System.Drawing.PointF[] {
				PointConverter.ToPointF(rect.TopLeft),
				PointConverter.ToPointF(rect.TopRight),
				PointConverter.ToPointF(rect.BottomLeft),
			};
			graphics.DrawImage(image, points, new System.Drawing.RectangleF(0, 0, image.Width, image.Height), System.Drawing.GraphicsUnit.Pixel, attributes);
		}
	}

	private static void RenderDrawing(this VideoDrawing drawing, System.Drawing.Graphics graphics, double opacity) {
		// Video is not drawn; only its bounds go to the trace.
		DrawingHelper.WriteTrace(ResourceStrings.GetString(984663976), drawing.Bounds);
	}
}
