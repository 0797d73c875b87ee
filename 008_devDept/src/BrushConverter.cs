/*
 * Converts WPF brushes into GDI+ brushes for a given bounding rectangle. The first ToDrawingBrush
 * overload dispatches on the concrete brush type. Solid and zero- or one-stop gradient brushes
 * become solid GDI+ brushes, while gradient and image brushes are rebuilt in bounds coordinates
 * with the combined brush matrix appended. Drawing and visual brushes degrade to fully
 * transparent. BrushTransform composes the relative and absolute transforms once per brush; when
 * that matrix has no inverse, it renders the brush to one pixel and supplies a solid fallback that
 * every complex overload returns instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

internal static class BrushConverter
{
    #region Brush
    /// <summary>
    /// The type tests run in a fixed order and each one forwards to the more specific overload. A
    /// brush type not listed here throws, with the runtime type name passed as the exception
    /// message.
    /// </summary>
    internal static System.Drawing.Brush ToDrawingBrush(this System.Windows.Media.Brush brush, System.Windows.Rect bounds)
    {
        if (brush is SolidColorBrush solidColorBrush)
            return ToDrawingBrush(solidColorBrush, bounds);
        if (brush is System.Windows.Media.LinearGradientBrush linearGradientBrush)
            return ToDrawingBrush(linearGradientBrush, bounds);
        if (brush is RadialGradientBrush radialGradientBrush)
            return ToDrawingBrush(radialGradientBrush, bounds);
        if (brush is ImageBrush imageBrush)
            return ToDrawingBrush(imageBrush, bounds);
        if (brush is DrawingBrush drawingBrush)
            return ToDrawingBrush(drawingBrush, bounds);
        if (brush is VisualBrush visualBrush)
            return ToDrawingBrush(visualBrush, bounds);
        throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984663592), brush.GetType().ToString());
    }

    /// <summary>
    /// Holds the matrices shared by the gradient and image conversions, computed from one brush and
    /// one bounds rectangle.
    /// </summary>
    private sealed class BrushTransform
    {
        internal readonly System.Windows.Media.Matrix BoundsMatrix = System.Windows.Media.Matrix.Identity;

        /// <summary>
        /// The product of the inverse bounds matrix, the brush's RelativeTransform, the bounds
        /// matrix and the brush's Transform, in that order. Callers append it to the finished GDI+
        /// brush.
        /// </summary>
        internal readonly System.Windows.Media.Matrix BrushMatrix;

        /// <summary>
        /// Non-null only when BrushMatrix is singular, for example when a transform scales one axis
        /// to zero; in that case callers return it at once.
        /// </summary>
        internal readonly System.Drawing.Brush SolidFallback;

        internal BrushTransform(System.Windows.Media.Brush brush, System.Windows.Rect bounds)
        {
            BoundsMatrix.Scale(bounds.Width, bounds.Height);
            BoundsMatrix.Translate(bounds.X, bounds.Y);

            // Inverting a copy keeps BoundsMatrix untouched. When no inverse exists, the copy
            // stays un-inverted.
            var inverseBounds = this.BoundsMatrix;
            if (inverseBounds.HasInverse)
                inverseBounds.Invert();

            BrushMatrix = inverseBounds * brush.RelativeTransform.Value * this.BoundsMatrix * brush.Transform.Value;

            if (!BrushMatrix.HasInverse)
            {
                // Renders the brush into a single pixel and uses the color of that pixel.
                {
                    var drawingVisual = new DrawingVisual();
                    using (var drawingContext = drawingVisual.RenderOpen())
                    {
                        drawingContext.DrawRectangle(brush, null, new System.Windows.Rect(0, 0, 1, 1));
                    }

                    // A 1×1 Pbgra32 target is enough because only the color of the single rendered
                    // pixel is needed.
                    var bitmap = new RenderTargetBitmap(1, 1, 0, 0, PixelFormats.Pbgra32);
                    bitmap.Render(drawingVisual);
                    {
                        var pixel = new byte[4];
                        bitmap.CopyPixels(pixel, 4, 0);
                        // Pbgra32 stores each pixel as blue, green, red, alpha, so the bytes are
                        // reordered into FromArgb(alpha, red, green, blue).
                        SolidFallback = new SolidBrush(System.Drawing.Color.FromArgb(pixel[3], pixel[2], pixel[1], pixel[0]));
                    }
                }
            }
        }
    }

    /// <summary>
    /// The bounds are ignored; only the color and the brush opacity matter.
    /// </summary>
    internal static System.Drawing.Brush ToDrawingBrush(this SolidColorBrush brush, System.Windows.Rect bounds)
    {
        return new SolidBrush(ToDrawingColor(brush.Color, brush.Opacity));
    }

    /// <summary>
    /// Handles the degenerate gradients. It returns null for two or more stops, which tells callers
    /// to build a real gradient; ToColorBlend relies on that, because it indexes the first stop.
    /// </summary>
    private static System.Drawing.Brush ToSimpleBrush(GradientBrush brush)
    {
        switch (brush.GradientStops.Count)
        {
            case 0:
                // With no stops the result is fully transparent white.
                return new SolidBrush(System.Drawing.Color.FromArgb(0, 255, 255, 255));

            case 1:
                return new SolidBrush(ToDrawingColor(brush.GradientStops[0].Color, brush.Opacity));
        }

        return null;
    }

    /// <summary>
    /// Sorts a cloned copy of the stops and pads them to span 0 to 1. Offsets outside that range
    /// are shifted and scaled into it. For example, stops at -0.5 and 1.5 are shifted by 0.5 to 0
    /// and 2, then divided by 2 to give 0 and 1.
    /// </summary>
    private static ColorBlend ToColorBlend(GradientBrush brush)
    {
        // Cloning matters because the loops below rewrite Offset on the stop objects, and the
        // brush's own stops must stay unchanged.
        var gradientStopCollection = new List<GradientStop>(brush.GradientStops.Clone());
        gradientStopCollection.Sort(((first, second) => first.Offset.CompareTo(second.Offset)));

        // Repeats the end colors at 0 and 1 so that the blend always begins at 0 and ends at 1, as
        // GDI+ requires.
        if (gradientStopCollection[0].Offset > 0d)
            gradientStopCollection.Insert(0, new GradientStop(gradientStopCollection[0].Color, 0d));

        if (gradientStopCollection[gradientStopCollection.Count - 1].Offset < 1d)
            gradientStopCollection.Add(new GradientStop(gradientStopCollection[gradientStopCollection.Count - 1].Color, 1d));

        var first = gradientStopCollection[0].Offset;

        if (first < 0d)
        {
            foreach (var offset in gradientStopCollection)
            {
                offset.Offset = offset.Offset - first;
            }
        }

        var last = gradientStopCollection[gradientStopCollection.Count - 1].Offset;

        // This divides by the last offset and does not subtract the first, which is correct only
        // because the first offset is already 0 at this point.
        if (last > 1)
        {
            foreach (var item in gradientStopCollection)
            {
                item.Offset = item.Offset / last;
            }
        }

        var colorBlend = new ColorBlend(gradientStopCollection.Count);

        // GDI+ path gradient positions run from the boundary (0) to the center (1), the opposite
        // of WPF radial offsets. Each position is mirrored, then both arrays are reversed to keep
        // positions ascending. For example, offsets 0, 0.3, 1 become 1, 0.7, 0, and after reversal
        // 0, 0.7, 1 with the colors in reverse order.
        bool reverseColors = brush is RadialGradientBrush;

        for (int i = 0; i < gradientStopCollection.Count; i++)
        {
            colorBlend.Positions[i] = reverseColors ? 1f - (float)gradientStopCollection[i].Offset : (float)gradientStopCollection[i].Offset;
            colorBlend.Colors[i] = ToDrawingColor(gradientStopCollection[i].Color, brush.Opacity);
        }

        if (reverseColors)
        {
            Array.Reverse(colorBlend.Positions);
            Array.Reverse(colorBlend.Colors);
        }

        return colorBlend;
    }

    internal static System.Drawing.Brush ToDrawingBrush(this System.Windows.Media.LinearGradientBrush brush, System.Windows.Rect bounds)
    {
        var result = ToSimpleBrush(brush);

        if (result != null)
            return result;

        // This is built only for real gradients, so single-color brushes skip the one-pixel
        // render.
        var transform = new BrushTransform(brush, bounds);
        if (transform.SolidFallback != null)
            return transform.SolidFallback;

        var startPoint = brush.StartPoint;
        var endPoint = brush.EndPoint;

        // Relative start and end points are mapped through BoundsMatrix; absolute ones are used as
        // given.
        if (brush.MappingMode == BrushMappingMode.RelativeToBoundingBox)
        {
            startPoint = transform.BoundsMatrix.Transform(startPoint);
            endPoint = transform.BoundsMatrix.Transform(endPoint);
        }

        var wrapMode = brush.SpreadMethod.ToWrapMode();

        // Workaround for GDI+ clamp bug.
        if (wrapMode == WrapMode.Clamp)
        {
            wrapMode = WrapMode.TileFlipX;

            // Computes how many gradient lengths, after transformation, fit into the bounds
            // diagonal. For example, a diagonal of 100 and a transformed gradient vector of length
            // 50 give 2. The span is then stretched by 2 vectors on each side, so TileFlipX never
            // repeats inside the bounds.
            double extension = (bounds.BottomRight - bounds.TopLeft).Length / transform.BrushMatrix.Transform(endPoint - startPoint).Length;

            var shift = extension * (endPoint - startPoint);

            startPoint = startPoint - shift;
            endPoint = endPoint + shift;

            #region BrushManipulation

            // REMARK We can't do it without cloning the brush.
            {
                // Inserts stops at -extension and 1 + extension that carry the end colors.
                // ToColorBlend later normalises them. With extension 2, the stops -2, 0, 1, 3
                // become 0, 0.4, 0.6, 1, which gives the padded look over the stretched span.
                brush = brush.Clone();
                var gradientStops = brush.GradientStops;

                gradientStops.Insert(0, new GradientStop(gradientStops[0].Color, -extension));
                gradientStops.Add(new GradientStop(gradientStops[gradientStops.Count - 1].Color, extension + 1));
            }

            #endregion
        }

        // Black and White are placeholders; the InterpolationColors set next replace them.
        var drawingBrush = new System.Drawing.Drawing2D.LinearGradientBrush(PointConverter.ToDrawing(startPoint), PointConverter.ToDrawing(endPoint), System.Drawing.Color.Black, System.Drawing.Color.White);

        {
            drawingBrush.InterpolationColors = ToColorBlend(brush);
            drawingBrush.WrapMode = wrapMode;
            // Append applies BrushMatrix after the brush's own point mapping, so the brush's
            // transforms affect the gradient last.
            drawingBrush.MultiplyTransform(PointConverter.ToDrawing(transform.BrushMatrix), System.Drawing.Drawing2D.MatrixOrder.Append);
        }

        return drawingBrush;
    }

    internal static System.Drawing.Brush ToDrawingBrush(this RadialGradientBrush brush, System.Windows.Rect bounds)
    {
        var result = ToSimpleBrush(brush);

        if (result != null)
            return result;

        var transform = new BrushTransform(brush, bounds);

        if (transform.SolidFallback != null)
            return transform.SolidFallback;

        var center = brush.Center;
        var origin = brush.GradientOrigin;
        var radius = new Vector(brush.RadiusX, brush.RadiusY);

        if (brush.MappingMode == BrushMappingMode.RelativeToBoundingBox)
        {
            center = transform.BoundsMatrix.Transform(center);
            origin = transform.BoundsMatrix.Transform(origin);
            radius = transform.BoundsMatrix.Transform(radius);
        }

        // The brush matrix can shrink or grow the radius, so the ring count is based on the
        // transformed radius and not the untransformed one.
        var transformedRadius = transform.BrushMatrix.Transform(radius);

        // Chooses enough rings that the enlarged ellipse covers the bounds four diagonals over.
        // For example, a diagonal of 100 and a smallest transformed radius of 50 give ceil(8) = 8.
        int repeatCount = (int)Math.Ceiling(4 * (bounds.BottomRight - bounds.TopLeft).Length / Math.Min(Math.Abs(transformedRadius.X), Math.Abs(transformedRadius.Y)));
        radius = radius * repeatCount;
        // The radius grows by repeatCount, and the center moves away from the gradient origin by
        // (repeatCount - 1) times their offset. The origin stays where it was while the ellipse
        // encloses many copies of the gradient.
        center = center + (repeatCount - 1) * (center - origin);

        #region BrushManipulation

        // REMARK We can't do it without cloning the brush.
        {
            // The original stops are extended up to offset repeatCount. ToColorBlend then divides
            // them back into 0 to 1, so each original cycle takes 1/repeatCount of the enlarged
            // radius.
            brush = brush.Clone();
            var gradientStops = brush.GradientStops;

            #region GetInfiniteColorBlend

            int lastIndex = gradientStops.Count - 1;

            // Adding this factor instead of exactly 1 places each copied stop just past the
            // previous cycle's last stop, so colors change sharply at cycle boundaries.
            double epsilon = 1.00000001;

            switch (brush.SpreadMethod)
            {
                case GradientSpreadMethod.Pad:
                    // Pad only repeats the last color out to the far edge.
                    gradientStops.Add(new GradientStop(gradientStops[lastIndex].Color, repeatCount));
                    break;

                case GradientSpreadMethod.Repeat:
                    {
                        for (int i = 0; i < repeatCount - 1; i++)
                        {
                            for (int j = 0; j <= lastIndex; j++)
                            {
                                // Indices 0 to lastIndex still refer to the original stops,
                                // because new stops are appended after them. Cycle i is copied
                                // from offset i + 1 upward.
                                gradientStops.Add(new GradientStop(gradientStops[j].Color, i + gradientStops[j].Offset + (j == lastIndex ? 1d : epsilon)));
                            }
                        }
                    }
                    break;

                case GradientSpreadMethod.Reflect:
                    {
                        for (int i = 0; i < repeatCount - 1; i++)
                        {
                            // Even cycles add the stops mirrored through 1 - offset, and odd
                            // cycles add them forward, so consecutive rings alternate direction.
                            if (i % 2 == 0)
                            {
                                for (int j = 0; j <= lastIndex; j++)
                                {
                                    gradientStops.Add(new GradientStop(gradientStops[j].Color, i + (1 - gradientStops[j].Offset) + (j == 0 ? 1d : epsilon)));
                                }
                            }
                            else
                            {
                                for (int j = 0; j <= lastIndex; j++)
                                {
                                    gradientStops.Add(new GradientStop(gradientStops[j].Color, i + gradientStops[j].Offset + (j == lastIndex ? 1d : epsilon)));
                                }
                            }
                        }
                    }
                    break;
            }

            #endregion
        }

        #endregion

        // The ellipse path defines the gradient's boundary. CenterPoint sets the focal point to
        // the gradient origin.
        var drawingBrush = new PathGradientBrush(GeometryConverter.ToGraphicsPath(new EllipseGeometry(center, radius.X, radius.Y)));

        {
            drawingBrush.CenterPoint = PointConverter.ToDrawing(origin);
            drawingBrush.InterpolationColors = ToColorBlend(brush);
            // Because the stops were already expanded into the enlarged ellipse, this wrap mode
            // only affects areas outside it.
            drawingBrush.WrapMode = brush.SpreadMethod.ToWrapMode();
            drawingBrush.MultiplyTransform(PointConverter.ToDrawing(transform.BrushMatrix), System.Drawing.Drawing2D.MatrixOrder.Append);
        }

        return drawingBrush;
    }

    internal static System.Drawing.Brush ToDrawingBrush(this ImageBrush brush, System.Windows.Rect bounds)
    {
        var imageSource = brush.ImageSource;
        // The image has no single-color shortcut, so the fallback check is the first test.
        var transform = new BrushTransform(brush, bounds);

        if (transform.SolidFallback != null)
            return transform.SolidFallback;

        var viewbox = brush.Viewbox;

        // A relative viewbox is scaled by the image's size, so (0,0,1,1) selects the whole image.
        if (brush.ViewboxUnits == BrushMappingMode.RelativeToBoundingBox)
        {
            viewbox.Scale(imageSource.Width, imageSource.Height);
        }

        var viewport = brush.Viewport;

        // A relative viewport is mapped through BoundsMatrix, just as relative gradient points
        // are.
        if (brush.ViewportUnits == BrushMappingMode.RelativeToBoundingBox)
        {
            viewport.Transform(transform.BoundsMatrix);
        }

        var attributes = new ImageAttributes();
        // ColorMatrix starts as identity, so only the alpha channel is scaled by the brush
        // opacity.
        attributes.SetColorMatrix(new ColorMatrix { Matrix33 = (float)brush.Opacity });

        // If the image cannot be loaded, the result is a fully transparent brush and no texture.
        var drawingImage = imageSource.ToDrawingImage();
        if (drawingImage == null)
            return new SolidBrush(System.Drawing.Color.FromArgb(0, 255, 255, 255));

        TextureBrush textureBrush;
        {
            // The viewbox rectangle crops the source image, so only that region is tiled.
            textureBrush = new TextureBrush(drawingImage, PointConverter.ToDrawing(viewbox), attributes);
            textureBrush.WrapMode = brush.TileMode.ToWrapMode();
            // With GDI+'s default prepend order, the scale is applied before the translation. The
            // viewbox is resized to the viewport first, then moved to the viewport's origin.
            textureBrush.TranslateTransform((float)viewport.X, (float)viewport.Y);
            textureBrush.ScaleTransform((float)(viewport.Width / viewbox.Width), (float)(viewport.Height / viewbox.Height));
        }

        textureBrush.MultiplyTransform(PointConverter.ToDrawing(transform.BrushMatrix), System.Drawing.Drawing2D.MatrixOrder.Append);

        return textureBrush;
    }

    internal static System.Drawing.Brush ToDrawingBrush(this DrawingBrush brush, System.Windows.Rect bounds)
    {
        // These brush types are not converted; a debug message is logged and the result is fully
        // transparent.
        Logger.Debug(ResourceStrings.GetString(984663773), new object[] { brush.GetType(), bounds });
        return new SolidBrush(System.Drawing.Color.FromArgb(0, 255, 255, 255));
    }

    internal static System.Drawing.Brush ToDrawingBrush(this VisualBrush brush, System.Windows.Rect bounds)
    {
        Logger.Debug(ResourceStrings.GetString(984663773), new object[] { brush.GetType(), bounds });
        return new SolidBrush(System.Drawing.Color.FromArgb(0, 255, 255, 255));
    }
    #endregion
    #region Color

    /// <summary>
    /// The alpha channel is multiplied by opacity and rounded. For example, alpha 255 at opacity
    /// 0.5 gives 127.5, which rounds to the even value 128.
    /// </summary>
    internal static System.Drawing.Color ToDrawingColor(this System.Windows.Media.Color color, double opacity)
    {
        return System.Drawing.Color.FromArgb((int)Math.Round(opacity * color.A), color.R, color.G, color.B);
    }
    #endregion
    #region WrapMode

    /// <summary>
    /// Pad maps to Clamp. The linear gradient conversion replaces Clamp with TileFlipX plus extra
    /// stops.
    /// </summary>
    internal static System.Drawing.Drawing2D.WrapMode ToWrapMode(this GradientSpreadMethod spreadMethod)
    {
        switch (spreadMethod)
        {
            case GradientSpreadMethod.Reflect:
                return WrapMode.TileFlipXY;

            case GradientSpreadMethod.Repeat:
                return WrapMode.Tile;

            default: // GradientSpreadMethod.Pad
                return WrapMode.Clamp;
        }
    }

    /// <summary>
    /// TileMode.None and any unlisted value fall through to Clamp.
    /// </summary>
    internal static System.Drawing.Drawing2D.WrapMode ToWrapMode(this TileMode tileMode)
    {
        switch (tileMode)
        {
            case TileMode.Tile:
                return WrapMode.Tile;

            case TileMode.FlipX:
                return WrapMode.TileFlipX;

            case TileMode.FlipY:
                return WrapMode.TileFlipY;

            case TileMode.FlipXY:
                return WrapMode.TileFlipXY;

            default: // TileMode.None
                return WrapMode.Clamp;
        }
    }
    #endregion
    #region ImageSource

    /// <summary>
    /// Uses the source's string form as an absolute URI and loads it with GDI+ only when it names a
    /// local file. Every other case logs and returns null.
    /// </summary>
    internal static System.Drawing.Image ToDrawingImage(this ImageSource imageSource)
    {
        if (Uri.TryCreate(imageSource.ToString(), UriKind.Absolute, out var uri))
        {
            if (uri.IsFile)
            {
                try
                {
                    // GDI+ reports unreadable image formats as OutOfMemoryException, which is why
                    // that exception is caught next to a missing file. Other exceptions propagate.
                    return System.Drawing.Image.FromFile(uri.LocalPath);
                }
                catch (OutOfMemoryException ex)
                {
                    Logger.Debug(ResourceStrings.GetString(984663751), new object[] { ex.Message });
                }
                catch (FileNotFoundException ex)
                {
                    Logger.Debug(ResourceStrings.GetString(984663779), new object[] { ex.Message });
                }
            }
            else
            {
                Logger.Debug(ResourceStrings.GetString(984663683), new object[] { uri });
            }
        }
        else
        {
            Logger.Debug(ResourceStrings.GetString(984663901), new object[] { imageSource });
        }

        return null;
    }
    #endregion
}
