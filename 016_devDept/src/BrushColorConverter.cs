using System;
using System.Drawing;
using devDept;
using ThemeColor = System.Windows.Media.Color;

internal sealed class BrushColorConverter
{
	/// <summary>
	/// A null brush gives Color.Empty instead of throwing; the WPF ARGB bytes are copied to the
	/// System.Drawing color unchanged.
	/// </summary>
	internal static Color ConvertSolidBrush(System.Windows.Media.SolidColorBrush solidColorBrush)
	{
		if (solidColorBrush == null) return Color.Empty;

		ThemeColor color = solidColorBrush.Color;
		int alpha = (int)color.A;
		int red = (int)color.R;
		int green = (int)color.G;
		int blue = (int)color.B;
		return Color.FromArgb(alpha, red, green, blue);
	}

	internal static Color ConvertBrush(System.Windows.Media.Brush brush)
	{
		// Only solid brushes can be reduced to one color; any other non-null brush type throws.
		if (brush is System.Windows.Media.SolidColorBrush)
			return ConvertSolidBrush((System.Windows.Media.SolidColorBrush)brush);

		// Reached only for null or non-solid brushes, since a solid brush has already returned.
		if (brush == null) return Color.Empty;
		throw new GraphicsException(ResourceStrings.GetString(-536001));
	}
}
