using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A word: placed glyphs that belong together, with their joined text and the box around them.
/// The box is taken in the frame of the first glyph's box, so a rotated word gets a rotated box.
/// </summary>
internal sealed class DataItem
{
    private readonly IReadOnlyList<LineAnnotation> letters;
    private readonly string text;
    private readonly RotatedRectangle bounds;

    public DataItem(IReadOnlyList<LineAnnotation> letters)
    {
        if (letters == null)
        {
            throw new ArgumentNullException(nameof(letters));
        }
        if (letters.Count == 0)
        {
            throw new ArgumentException("A word needs at least one letter.", nameof(letters));
        }
        this.letters = letters;
        text = string.Concat(letters.Select(letter => letter.GetLabel()));
        bounds = ComputeBounds(letters);
    }

    public string GetText() => text;

    public RotatedRectangle GetBounds() => bounds;

    public IReadOnlyList<LineAnnotation> GetLetters() => letters;

    private static RotatedRectangle ComputeBounds(IReadOnlyList<LineAnnotation> letters)
    {
        double angle = letters[0].GetColor().Angle() * Math.PI / 180.0;
        double cos = Math.Cos(angle);
        double sin = Math.Sin(angle);
        double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
        foreach (LineAnnotation letter in letters)
        {
            RotatedRectangle box = letter.GetColor();
            foreach (DoublePoint corner in new[] { box.FirstCorner(), box.SecondCorner(), box.ThirdCorner(), box.FourthCorner() })
            {
                // Into the first box's frame: rotate by -angle.
                double x = corner.GetX() * cos + corner.GetY() * sin;
                double y = -corner.GetX() * sin + corner.GetY() * cos;
                minX = Math.Min(minX, x);
                minY = Math.Min(minY, y);
                maxX = Math.Max(maxX, x);
                maxY = Math.Max(maxY, y);
            }
        }
        return new RotatedRectangle(Back(minX, maxY, cos, sin), Back(maxX, maxY, cos, sin), Back(minX, minY, cos, sin), Back(maxX, minY, cos, sin));
    }

    private static DoublePoint Back(double x, double y, double cos, double sin)
    {
        return new DoublePoint(x * cos - y * sin, x * sin + y * cos);
    }

    public override string ToString()
    {
        return text + " " + bounds;
    }
}
