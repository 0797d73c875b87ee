/// <summary>
/// Turns WPF brushes into System.Drawing colors: null gives Color.Empty, a solid brush copies its
/// alpha, red, green and blue unchanged, and any other brush type throws GraphicsException.
/// </summary>
internal sealed class BrushColorConverter
{
    // Brushes utilities
    internal static System.Drawing.Color ToDrawingColor(System.Windows.Media.SolidColorBrush a)
    {
        if ((object)a == null) return System.Drawing.Color.Empty;
        System.Windows.Media.Color b = a.Color;
        return System.Drawing.Color.FromArgb((int)b.A, (int)b.R, (int)b.G, (int)b.B);
    }

    internal static System.Drawing.Color ConvertBrush(System.Windows.Media.Brush a)
    {
        // A null brush fails this type test and falls through to the null check below.
        if ((object)a is System.Windows.Media.SolidColorBrush) return ToDrawingColor((System.Windows.Media.SolidColorBrush)(object)a);
        if ((object)a == null) return System.Drawing.Color.Empty;
        throw new devDept.GraphicsException(ResourceStrings.GetString(984957489));
    }
}
