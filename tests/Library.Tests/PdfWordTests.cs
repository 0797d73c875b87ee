using System.Linq;
using Xunit;

public class PdfWordTests
{
    // One glyph on the baseline y, starting at x, with the given advance and a 10-point size.
    static LineAnnotation Glyph(string label, double x, double y, double advance, double size = 10)
        => new LineAnnotation(label, new RotatedRectangle(x, y, x + advance, y + size), new DoublePoint(x, y), new DoublePoint(x + advance, y),
            advance, size, null, PaintMode.Fill, null, null, 1, 0);

    static string[] Words(params LineAnnotation[] glyphs)
        => BlockGrouper.GetInstance().MapRecords(glyphs).Select(word => word.GetText()).ToArray();

    [Fact]
    public void GlyphsGroupIntoWordsAtSpacesAndLineBreaks()
    {
        // Given out of order: the grouper reads top to bottom, then left to right.
        string[] words = Words(Glyph("u", 0, 80, 5), Glyph("y", 11, 100, 5), Glyph("H", 0, 100, 5), Glyph(" ", 8, 100, 3),
            Glyph("i", 5, 100, 3), Glyph("o", 16, 100, 5));

        Assert.Equal(new[] { "Hi", "yo", "u" }, words);
    }

    [Fact]
    public void AWideGapOrASizeChangeEndsAWordWithoutASpace()
    {
        // A gap up to 0.39 of the glyph height keeps the word; 5 on a 10-point line splits it.
        Assert.Equal(new[] { "ab" }, Words(Glyph("a", 0, 100, 5), Glyph("b", 8.5, 100, 5)));
        Assert.Equal(new[] { "a", "b" }, Words(Glyph("a", 0, 100, 5), Glyph("b", 10, 100, 5)));
        Assert.Equal(new[] { "a", "B" }, Words(Glyph("a", 0, 100, 5), Glyph("B", 5, 100, 5, 12)));
    }
}
