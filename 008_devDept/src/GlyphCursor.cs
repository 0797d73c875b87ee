using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// The glyph list is filled once at construction. Later changes in the host are not reflected.
/// </summary>
[DefaultMember("Item")]
internal sealed class GlyphCursor : ReadOnlyCollection<GlyphMetrics>
{
    internal GlyphCursor(AutomationHost host, int index, Brush2 brush)
        : base(new List<GlyphMetrics>())
    {
        // The count is read once before the loop starts.
        for (int count = host.GetGlyphCount(index, brush), i = 0; i < count; i++)
        {
            Items.Add(host.GetGlyph(index, brush, i));
        }
    }
}
