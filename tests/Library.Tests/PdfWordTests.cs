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

    // A mapper that passes the tint through and an inner space that spreads it over three channels.
    sealed class IdentityMapper : Brush3
    {
        public override double[] multVectByMat(double[] input) => input;
    }

    sealed class GrayToRgb : BindingResult
    {
        public GrayToRgb() : base(ColorSpaceKind.Separation) { }
        public override int ChannelCount() => 3;
        internal override int Precision() => 3;
        public override IPointSource ToPointSource(params double[] components) => null;
        internal override double[] ApplyCurve(params double[] components) => new[] { components[0], components[0], components[0] };
        public override IPointSource CreateState() => null;
        internal override System.Collections.Generic.IReadOnlyList<byte> TransformBytes(System.Collections.Generic.IReadOnlyList<byte> bytes) => bytes;
    }

    [Fact]
    public void SeparationImageBytesConvertEveryPixelInOrder()
    {
        var space = new CachedRampConverter(null, new GrayToRgb(), new IdentityMapper());

        // One tint byte per pixel, as an Indexed space hands them over after expanding its indices.
        byte[] converted = space.TransformBytes(new byte[] { 10, 20, 30, 40 }).ToArray();

        Assert.Equal(new byte[] { 10, 10, 10, 20, 20, 20, 30, 30, 30, 40, 40, 40 }, converted);
    }

    [Fact]
    public void LabImageBytesSpanTheFullLightnessAndAbRanges()
    {
        // D65 white; bytes 255, 128, 128 are L = 100 with a and b near 0 in the default -100..100 ranges.
        var space = new LabColorSpace(new[] { 0.9505, 1.0, 1.089 }, null, null);

        byte[] converted = space.TransformBytes(new byte[] { 255, 128, 128 }).ToArray();

        Assert.Equal(3, converted.Length);
        Assert.All(converted, channel => Assert.InRange(channel, (byte)250, (byte)255));
    }
}
