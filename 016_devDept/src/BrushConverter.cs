/*
 * Converts WPF brushes into GDI+ brushes that paint a given target rectangle. The untyped overload
 * dispatches on the runtime brush type, and solid brushes map directly. Gradient and image brushes
 * first build a BrushMatrixState, which maps relative coordinates into the target and combines the
 * brush's relative and absolute transforms; when that combined matrix cannot be inverted, it
 * supplies a solid brush sampled from one rendered pixel instead. Gradient stops are normalized
 * into a GDI+ ColorBlend, with extra stops emulating spread behaviour that GDI+ lacks. Drawing and
 * visual brushes, and images that fail to load, become fully transparent brushes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

#region WPF2WinForm Brush Converter

internal static class BrushConverter
{
	/// <summary>
	/// Each branch casts and calls the typed overload. Any other Brush subtype raises
	/// ArgumentOutOfRangeException carrying the runtime type name, so a new brush kind needs both
	/// an overload and a branch here.
	/// </summary>
	internal static System.Drawing.Brush ToDrawingBrush(this System.Windows.Media.Brush wpfBrush, System.Windows.Rect targetShapeSize)
	{
		{
			if (wpfBrush is System.Windows.Media.SolidColorBrush)
			{
				return (wpfBrush as System.Windows.Media.SolidColorBrush).ToDrawingBrush(targetShapeSize);
			}
			else
			{
				if (wpfBrush is System.Windows.Media.LinearGradientBrush)
				{
					return (wpfBrush as System.Windows.Media.LinearGradientBrush).ToDrawingBrush(targetShapeSize);
				}
				else
				{
					if (wpfBrush is System.Windows.Media.RadialGradientBrush)
					{
						return (wpfBrush as System.Windows.Media.RadialGradientBrush).ToDrawingBrush(targetShapeSize);
					}
					else
					{
						if (wpfBrush is System.Windows.Media.ImageBrush)
						{
							return (wpfBrush as System.Windows.Media.ImageBrush).ToDrawingBrush(targetShapeSize);
						}
						else
						{
							if (wpfBrush is System.Windows.Media.DrawingBrush)
							{
								return (wpfBrush as System.Windows.Media.DrawingBrush).ToDrawingBrush(targetShapeSize);
							}
							else
							{
								if (wpfBrush is System.Windows.Media.VisualBrush)
								{
									return (wpfBrush as System.Windows.Media.VisualBrush).ToDrawingBrush(targetShapeSize);
								}
								else
								{
									{
										throw new ArgumentOutOfRangeException(ResourceStrings.GetString(-564516), wpfBrush.GetType().ToString());
									}
								}
							}
						}
					}
				}
			}
		}
	}

	internal static System.Drawing.Brush ToDrawingBrush(this System.Windows.Media.SolidColorBrush wpfBrush, System.Windows.Rect targetShapeSize)
	{
		// Brush opacity is folded into the color's alpha, since System.Drawing brushes carry no
		// separate opacity.
		return new System.Drawing.SolidBrush(wpfBrush.Color.ToDrawingColor(wpfBrush.Opacity));
	}

	internal static System.Drawing.Brush ToDrawingBrush(this System.Windows.Media.DrawingBrush wpfBrush, System.Windows.Rect targetShapeSize)
	{
		// These brush kinds are not converted: a trace is written and an alpha-zero brush is
		// returned, so filling with it leaves the target unchanged.
		DrawingHelper.WriteTrace(ResourceStrings.GetString(-564535), wpfBrush.GetType(), targetShapeSize);
		return new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(0, 255, 255, 255));
	}

	internal static System.Drawing.Brush ToDrawingBrush(this System.Windows.Media.VisualBrush wpfBrush, System.Windows.Rect targetShapeSize)
	{
		DrawingHelper.WriteTrace(ResourceStrings.GetString(-564535), wpfBrush.GetType(), targetShapeSize);
		return new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(0, 255, 255, 255));
	}

	#region "ToDrawingColor"

	internal static System.Drawing.Color ToDrawingColor(this System.Windows.Media.Color wpfColor, double alphaMultiplier)
	{
		// Example: A = 200 with opacity 0.5 gives alpha 100. FromArgb rejects alpha outside
		// 0..255, so the multiplier is expected to lie in 0..1.
		return System.Drawing.Color.FromArgb((int)Math.Round(alphaMultiplier * wpfColor.A), wpfColor.R, wpfColor.G, wpfColor.B);
	}

	#endregion

	#region "ToWrapMode"

	internal static System.Drawing.Drawing2D.WrapMode ToWrapMode(this System.Windows.Media.GradientSpreadMethod wpfSpreadMethod)
{
// GDI+ has no pad mode, so Pad and any other value map to Clamp; the linear gradient overload then
// replaces Clamp with its own emulation.
switch (wpfSpreadMethod)
{case System.Windows.Media.GradientSpreadMethod.Repeat:return System.Drawing.Drawing2D.WrapMode.Tile;
case System.Windows.Media.GradientSpreadMethod.Reflect:return System.Drawing.Drawing2D.WrapMode.TileFlipXY;
default:								return System.Drawing.Drawing2D.WrapMode.Clamp;
}
	}

	internal static System.Drawing.Drawing2D.WrapMode ToWrapMode(this System.Windows.Media.TileMode wpfTileMode)
	{
		// TileMode.None falls through to Clamp, so the image is not tiled.
		switch (wpfTileMode)
		{
			case System.Windows.Media.TileMode.Tile:
				return System.Drawing.Drawing2D.WrapMode.Tile;

			case System.Windows.Media.TileMode.FlipX:
				return System.Drawing.Drawing2D.WrapMode.TileFlipX;

			case System.Windows.Media.TileMode.FlipY:
				return System.Drawing.Drawing2D.WrapMode.TileFlipY;

			case System.Windows.Media.TileMode.FlipXY:
				return System.Drawing.Drawing2D.WrapMode.TileFlipXY;

			default:
				return System.Drawing.Drawing2D.WrapMode.Clamp;
		}
	}

	#endregion

	internal static System.Drawing.Image ToDrawingImage(this System.Windows.Media.ImageSource wpfImage)
	{
		System.Uri uri;
		// The image source's string form must parse as an absolute URI, and only file URIs are
		// read from disk. A bad image format, which GDI+ reports as OutOfMemoryException, and a
		// missing file are both traced. Every failure path ends at the null return, which the
		// ImageBrush overload turns into a transparent brush.
		if (System.Uri.TryCreate(wpfImage.ToString(), System.UriKind.Absolute, out uri))
		{
			if (uri.IsFile)
			{
				try
				{
					return System.Drawing.Image.FromFile(uri.LocalPath);
				}
				catch (System.OutOfMemoryException e)
				{
					DrawingHelper.WriteTrace(ResourceStrings.GetString(-564489), e.Message);
				}
				catch (System.IO.FileNotFoundException e)
				{
					DrawingHelper.WriteTrace(ResourceStrings.GetString(-564981), e.Message);
				}
			}
			else
			{
				DrawingHelper.WriteTrace(ResourceStrings.GetString(-564949), uri);
			}
		}
		else
		{
			DrawingHelper.WriteTrace(ResourceStrings.GetString(-564919), wpfImage);
		}
		return null;
	}

	#region "GetDegenerateBrush" 

	/// <summary>
	/// Zero stops give a transparent brush and one stop gives a solid brush of that color. Null
	/// means there are at least two stops, so the caller must build a real gradient.
	/// </summary>
	private static System.Drawing.Brush GetDegenerateBrush(System.Windows.Media.GradientBrush wpfBrush)
	{
		switch (wpfBrush.GradientStops.Count)
		{
			case 0:
				return new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(0, 255, 255, 255));

			case 1:
				return new System.Drawing.SolidBrush(wpfBrush.GradientStops[0].Color.ToDrawingColor(wpfBrush.Opacity));

			default:
				return null;
		}
	}

	#endregion

	#region "ToColorBlend"

	/// <summary>
	/// GDI+ needs blend positions that ascend from exactly 0 to exactly 1. To get them, the stops
	/// are sorted, padded at both ends with copies of the end colors, then shifted and rescaled.
	/// Example: offsets -0.5, 0.5, 1.5 need no padding; shifting by 0.5 gives 0, 1, 2, and dividing
	/// by 2 gives 0, 0.5, 1.
	/// </summary>
	private static System.Drawing.Drawing2D.ColorBlend ToColorBlend(System.Windows.Media.GradientBrush wpfBrush)
	{
		// Cloning the collection gives independent stop objects, so the Offset edits below leave
		// the caller's brush untouched.
		var stops = new List<System.Windows.Media.GradientStop>(wpfBrush.GradientStops.Clone());
		stops.Sort((a, b) => a.Offset.CompareTo(b.Offset));

		if (stops[0].Offset > 0)
		{
			stops.Insert(0, new System.Windows.Media.GradientStop(stops[0].Color, 0.0));
		}

		if (stops[stops.Count - 1].Offset < 1)
		{
			stops.Add(new System.Windows.Media.GradientStop(stops[stops.Count - 1].Color, 1.0));
		}

		// The shift runs before the scale, so maxOffset is read after shifting: a range of -1..3
		// becomes 0..4 and then 0..1.
		var minOffset = stops[0].Offset;
		if (minOffset < 0)
		{
			foreach (var stop in stops)
			{
				stop.Offset -= minOffset;
			}
		}

		var maxOffset = stops[stops.Count - 1].Offset;
		if (maxOffset > 1)
		{
			foreach (var stop in stops)
			{
				stop.Offset /= maxOffset;
			}
		}

		var colorBlend = new System.Drawing.Drawing2D.ColorBlend(stops.Count);
		var isRadialGradient = wpfBrush is System.Windows.Media.RadialGradientBrush;
		for (int i = 0; i < stops.Count; i++)
		{
			// A path gradient's position 0 is its outer boundary and 1 its center, the reverse of
			// WPF radial offsets. Radial offsets are therefore mirrored, and the arrays are
			// reversed to keep positions ascending.
			colorBlend.Positions[i] = (float)(isRadialGradient ? 1.0 - stops[i].Offset : stops[i].Offset);
			colorBlend.Colors[i] = stops[i].Color.ToDrawingColor(wpfBrush.Opacity);
		}

		if (isRadialGradient)
		{
			Array.Reverse(colorBlend.Positions);
			Array.Reverse(colorBlend.Colors);
		}

		return colorBlend;
	}

	#endregion

	#region "ToDrawingBrush"

	internal static System.Drawing.Brush ToDrawingBrush(this System.Windows.Media.LinearGradientBrush wpfBrush, System.Windows.Rect targetShapeSize)
	{
		var degenerateBrush = GetDegenerateBrush(wpfBrush);
		if (degenerateBrush != null)
		{
			return degenerateBrush;
		}

		var matrices = new BrushMatrixState(wpfBrush, targetShapeSize);
		if (matrices.fallbackBrush != null)
		{
			return matrices.fallbackBrush;
		}

		var startPoint = wpfBrush.StartPoint;
		var endPoint = wpfBrush.EndPoint;
		// Relative coordinates are fractions of the target rectangle. For a rectangle at (10,20)
		// sized 100x50, the point (1,0.5) becomes (110,45).
		if (wpfBrush.MappingMode == System.Windows.Media.BrushMappingMode.RelativeToBoundingBox)
		{
			startPoint = matrices.boundsMatrix.Transform(startPoint);
			endPoint = matrices.boundsMatrix.Transform(endPoint);
		}

		var wrapMode = wpfBrush.SpreadMethod.ToWrapMode();
		// GDI+ linear gradients reject Clamp, so padding is emulated instead. The gradient line is
		// lengthened on both sides by factor times its own length, and end-colored stops are added
		// at -factor and 1+factor. Example: a 200-unit target diagonal and a transformed length of
		// 50 give factor 4. The stops then span -4..5, and ToColorBlend maps the original 0 and 1
		// to 4/9 and 5/9 of the line, which is now nine times longer.
		if (wrapMode == System.Drawing.Drawing2D.WrapMode.Clamp)
		{
			wrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipX;
			var refSize = (targetShapeSize.BottomRight - targetShapeSize.TopLeft).Length;
			var transformedSize = matrices.brushMatrix.Transform(endPoint) - matrices.brushMatrix.Transform(startPoint);
			var factor = refSize / transformedSize.Length;
			var offset = factor * (endPoint - startPoint);
			startPoint -= offset;
			endPoint += offset;

			// The brush is cloned before stops are inserted, so the caller's brush keeps its
			// original stops.
			wpfBrush = wpfBrush.Clone();
			var gradientStops = wpfBrush.GradientStops;
			gradientStops.Insert(0, new System.Windows.Media.GradientStop(gradientStops[0].Color, -factor));
			gradientStops.Add(new System.Windows.Media.GradientStop(gradientStops[gradientStops.Count - 1].Color, factor + 1.0));
		}

		// The black and white endpoint colors are placeholders that InterpolationColors replaces
		// on the next line.
		var winFormsBrush = new System.Drawing.Drawing2D.LinearGradientBrush(startPoint.ToPointF(), endPoint.ToPointF(), System.Drawing.Color.Black, System.Drawing.Color.White);
		winFormsBrush.InterpolationColors = ToColorBlend(wpfBrush);
		winFormsBrush.WrapMode = wrapMode;
		// Appending applies the relative and absolute brush transforms after the gradient's own
		// geometry.
		winFormsBrush.MultiplyTransform(matrices.brushMatrix.ToGdiMatrix(), System.Drawing.Drawing2D.MatrixOrder.Append);

		return winFormsBrush;
	}

	internal static System.Drawing.Brush ToDrawingBrush(this System.Windows.Media.RadialGradientBrush wpfBrush, System.Windows.Rect targetShapeSize)
	{
		var degenerateBrush = GetDegenerateBrush(wpfBrush);
		if (degenerateBrush != null)
		{
			return degenerateBrush;
		}

		var matrices = new BrushMatrixState(wpfBrush, targetShapeSize);
		if (matrices.fallbackBrush != null)
		{
			return matrices.fallbackBrush;
		}

		var center = wpfBrush.Center;
		var gradientOrigin = wpfBrush.GradientOrigin;
		var radii = new System.Windows.Vector(wpfBrush.RadiusX, wpfBrush.RadiusY);
		if (wpfBrush.MappingMode == System.Windows.Media.BrushMappingMode.RelativeToBoundingBox)
		{
			center = matrices.boundsMatrix.Transform(center);
			gradientOrigin = matrices.boundsMatrix.Transform(gradientOrigin);
			radii = matrices.boundsMatrix.Transform(radii);
		}

		var transformedRadii = matrices.brushMatrix.Transform(radii);
		// A path gradient paints only inside its ellipse, so the ellipse is enlarged until its
		// smaller transformed radius is at least four target diagonals. Example: a diagonal of 100
		// and transformed radii (50, 25) give ceil(400/25) = 16.
		var multiplier = (int)Math.Ceiling(4 * (targetShapeSize.BottomRight - targetShapeSize.TopLeft).Length / Math.Min(Math.Abs(transformedRadii.X), Math.Abs(transformedRadii.Y)));
		radii *= multiplier;
		// This equals origin + multiplier × (center − origin), so the ellipse is scaled about the
		// gradient origin. The original gradient then fills the inner 1/multiplier of it.
		center += (multiplier - 1) * (center - gradientOrigin);

		wpfBrush = wpfBrush.Clone();
		var gradientStops = wpfBrush.GradientStops;
		var lastPosition = gradientStops.Count - 1;
		// Copied stops start just past each ring's end, so a ring's last color and the next ring's
		// first color meet as a sharp edge rather than a blend.
		var discontinuity = 1.00000001;
		switch (wpfBrush.SpreadMethod)
		{
			case System.Windows.Media.GradientSpreadMethod.Pad:
			{
				// Pad adds one stop of the last color at offset multiplier. This holds that color
				// from the original radius out to the enlarged rim.
				gradientStops.Add(new System.Windows.Media.GradientStop(gradientStops[lastPosition].Color, multiplier));
				break;
			}
			case System.Windows.Media.GradientSpreadMethod.Repeat:
			{
				// Repeat places a copy of stop i for each extra ring m at m + offset + 1.00000001;
				// the last stop instead lands exactly on the ring end. Indices 0..lastPosition
				// always read the original stops, because copies are appended after them. Example:
				// stops at 0 and 1 gain 1.00000001 and 2 in ring 0.
				for (int m = 0; m < multiplier - 1; m++)
				{
					for (int i = 0; i <= lastPosition; i++)
					{
						gradientStops.Add(new System.Windows.Media.GradientStop(gradientStops[i].Color,
							m + gradientStops[i].Offset + (i == lastPosition ? 1 : discontinuity)));
					}
				}
				break;
			}
			case System.Windows.Media.GradientSpreadMethod.Reflect:
			{
				for (int m = 0; m < multiplier - 1; m++)
				{
					// Reflect runs the stops in mirrored order (1 − offset) on even rings, placing
					// the first stop, now at the ring end, exactly. Odd rings run forward, as in
					// Repeat.
					if (m % 2 == 0)
					{
						for (int i = 0; i <= lastPosition; i++)
						{
							gradientStops.Add(new System.Windows.Media.GradientStop(gradientStops[i].Color,
								m + (1 - gradientStops[i].Offset) + (i == 0 ? 1 : discontinuity)));
						}
					}
					else
					{
						for (int i = 0; i <= lastPosition; i++)
						{
							gradientStops.Add(new System.Windows.Media.GradientStop(gradientStops[i].Color,
								m + gradientStops[i].Offset + (i == lastPosition ? 1 : discontinuity)));
						}
					}
				}
				break;
			}
		}

		var ellipse = (new System.Windows.Media.EllipseGeometry(center, radii.X, radii.Y)).ToGraphicsPath();
		var winFormsBrush = new System.Drawing.Drawing2D.PathGradientBrush(ellipse);
		winFormsBrush.CenterPoint = gradientOrigin.ToPointF();
		winFormsBrush.InterpolationColors = ToColorBlend(wpfBrush);
		// Pad maps to Clamp here, because the stops added above already provide the padding.
		winFormsBrush.WrapMode = wpfBrush.SpreadMethod.ToWrapMode();
		winFormsBrush.MultiplyTransform(matrices.brushMatrix.ToGdiMatrix(), System.Drawing.Drawing2D.MatrixOrder.Append);

		return winFormsBrush;
	}

	internal static System.Drawing.Brush ToDrawingBrush(this System.Windows.Media.ImageBrush wpfBrush, System.Windows.Rect targetShapeSize)
	{
		var brushImageSource = wpfBrush.ImageSource;
		var matrices = new BrushMatrixState(wpfBrush, targetShapeSize);
		if (matrices.fallbackBrush != null)
		{
			return matrices.fallbackBrush;
		}

		var relativeOrAbsoluteViewbox = wpfBrush.Viewbox;
		// A relative viewbox is scaled by the image source's width and height to give image units.
		if (wpfBrush.ViewboxUnits == System.Windows.Media.BrushMappingMode.RelativeToBoundingBox)
		{
			relativeOrAbsoluteViewbox.Scale(brushImageSource.Width, brushImageSource.Height);
		}

		var relativeOrAbsoluteViewport = wpfBrush.Viewport;
		if (wpfBrush.ViewportUnits == System.Windows.Media.BrushMappingMode.RelativeToBoundingBox)
		{
			// A relative viewport is mapped into the target rectangle, changing only this local
			// copy.
			relativeOrAbsoluteViewport.Transform(matrices.boundsMatrix);
		}

		var imageAttributes = new System.Drawing.Imaging.ImageAttributes();
		// Matrix33 of a ColorMatrix scales alpha, and the rest stays identity, so only brush
		// opacity is applied.
		imageAttributes.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix { Matrix33 = (float)wpfBrush.Opacity });
		var drawingImage = brushImageSource.ToDrawingImage();
		if (drawingImage == null)
		{
			return new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(0, 255, 255, 255));
		}
		var winFormsBrush = new System.Drawing.TextureBrush(drawingImage, relativeOrAbsoluteViewbox.ToRectangleF(), imageAttributes);
		winFormsBrush.WrapMode = wpfBrush.TileMode.ToWrapMode();
		winFormsBrush.TranslateTransform((float)relativeOrAbsoluteViewport.X, (float)relativeOrAbsoluteViewport.Y);
		// GDI+ prepends these transforms by default, so the scale from viewbox size to viewport
		// size acts before the translation to the viewport origin. Example: a 50-wide viewbox in a
		// 200-wide viewport scales by 4.
		winFormsBrush.ScaleTransform((float)(relativeOrAbsoluteViewport.Width / relativeOrAbsoluteViewbox.Width), (float)(relativeOrAbsoluteViewport.Height / relativeOrAbsoluteViewbox.Height));
		winFormsBrush.MultiplyTransform(matrices.brushMatrix.ToGdiMatrix(), System.Drawing.Drawing2D.MatrixOrder.Append);

		return winFormsBrush;
	}

	#endregion

	/// <summary>
	/// Holds the matrices shared by gradient and image conversion. boundsMatrix maps the unit
	/// square onto the target rectangle. brushMatrix, in WPF row-vector order, maps into unit
	/// space, applies RelativeTransform there, maps back, and then applies the absolute Transform.
	/// </summary>
	private sealed class BrushMatrixState
	{
		internal readonly System.Windows.Media.Matrix boundsMatrix;
		internal readonly System.Windows.Media.Matrix brushMatrix;
		internal readonly System.Drawing.Brush fallbackBrush;


		internal BrushMatrixState(System.Windows.Media.Brush wpfBrush, System.Windows.Rect targetShapeSize)
		{
			boundsMatrix = System.Windows.Media.Matrix.Identity;
			boundsMatrix.Scale(targetShapeSize.Width, targetShapeSize.Height);
			boundsMatrix.Translate(targetShapeSize.X, targetShapeSize.Y);

			var finalTransform = boundsMatrix;
			// A zero-width or zero-height target has no inverse, and the bounds matrix is then
			// used uninverted.
			if (finalTransform.HasInverse)
			{
				finalTransform.Invert();
			}
			brushMatrix = (finalTransform * wpfBrush.RelativeTransform.Value * boundsMatrix * wpfBrush.Transform.Value);

			// GDI+ brushes need an invertible transform. A singular brush matrix, such as one with
			// a zero scale, is therefore replaced by a solid color read from the brush rendered
			// into a 1×1 bitmap.
			if (!brushMatrix.HasInverse)
			{
				var drawingVisual = new System.Windows.Media.DrawingVisual();
				using (var drawingContext = drawingVisual.RenderOpen())
				{
					drawingContext.DrawRectangle(wpfBrush, null, new System.Windows.Rect(0, 0, 1, 1));
				}
				var renderTargetBitmap = new System.Windows.Media.Imaging.RenderTargetBitmap(1, 1, 0, 0, System.Windows.Media.PixelFormats.Pbgra32);
				renderTargetBitmap.Render(drawingVisual);
				var color = new byte[4];
				renderTargetBitmap.CopyPixels(color, 4, 0);
				// Pbgra32 stores bytes as blue, green, red, alpha, hence the reversed indices.
				fallbackBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(color[3], color[2], color[1], color[0]));
			};
		}
	}
}

#endregion
