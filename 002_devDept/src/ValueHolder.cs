using System.Collections.Concurrent;
using System.Windows.Forms;

/// <summary>
/// Wraps one PdfRectangle. ToString forwards to the wrapped glyph.
/// </summary>
internal sealed class ValueHolder {
    private readonly PdfRectangle value;

    public ValueHolder(PdfRectangle glyph) {
        value = glyph;
    }

    public PdfRectangle GetValue() {
        return value;
    }

    public override string ToString() {
        return GetValue().ToString();
    }
}
