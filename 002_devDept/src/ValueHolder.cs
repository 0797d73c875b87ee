using System.Collections.Concurrent;
using System.Windows.Forms;

/// <summary>
/// Wraps one GlyphInfo. ToString forwards to the wrapped glyph.
/// </summary>
internal sealed class ValueHolder {
    private readonly GlyphInfo value;

    public ValueHolder(GlyphInfo glyph) {
        value = glyph;
    }

    public GlyphInfo GetValue() {
        return value;
    }

    public override string ToString() {
        return GetValue().ToString();
    }
}
