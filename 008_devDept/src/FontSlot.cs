/*
 * Binds one fixed index to an AutomationHost and passes that index to the host for each request.
 * Glyphs, metrics and the handle are fetched from the host on every call, while the layout is
 * fetched once in the constructor and kept.
 */
using System;

internal sealed class FontSlot
{
    private readonly AutomationHost host;
    private int index;
    private PackageInfo layout;

    internal FontSlot(AutomationHost host, int index)
    {
        this.host = host;
        SetIndex(index);
        // The layout is cached here, so later Layout() calls do not query the host again.
        SetLayout(host.gct(index, 0));
    }

    public GlyphHandle CreateGlyph(ContextHandle2 context)
    {
        return host.gdf(Index(), context);
    }

    public GlyphCursor CreateCursor(Brush2 brush)
    {
        return new GlyphCursor(host, Index(), brush);
    }

    public int Index()
    {
        return index;
    }

    private void SetIndex(int value)
    {
        index = value;
    }

    public GlyphMetrics GetMetrics()
    {
        return host.gcz(Index());
    }

    public PackageInfo Layout()
    {
        return layout;
    }

    private void SetLayout(PackageInfo value)
    {
        layout = value;
    }

    public IntPtr GetHandle()
    {
        return host.gdg(Index());
    }
}
