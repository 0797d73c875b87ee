using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

internal sealed class EmptyTypeMarker
{
    public EmptyTypeMarker()
    {
    }
}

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

[Guid("54384F1B-5B3E-4BB7-AE01-60BA3097CBB6")]
internal sealed partial class NativeCollection3 : SharpDX.ComObject
{
    public NativeCollection3(IntPtr pointer)
        : base(pointer)
    {
    }

    public static explicit operator NativeCollection3(IntPtr pointer)
    {
        // A null native pointer maps to a null wrapper instead of an object around IntPtr.Zero.
        if (pointer != IntPtr.Zero)
        {
            return new NativeCollection3(pointer);
        }

        return null;
    }

    public CollectionDescriptor GetDescriptor()
    {
        CollectionDescriptor descriptor;
        ReadDescriptor(out descriptor);
        return descriptor;
    }

    public NativeItem[] GetItems()
    {
        // The descriptor's count is read once, so the array size is fixed before any item is
        // fetched.
        NativeItem[] items = new NativeItem[GetDescriptor().Count];

        for (int i = 0; i < items.Length; i++)
        {
            items[i] = GetItemAt(i);
        }

        return items;
    }
}

/// <summary>
/// Wraps an optional symbol. With no symbol, text lookups report false.
/// </summary>
internal sealed class TextCache
{
    [DisplayAttribute]
    private readonly Symbol symbol;

    private readonly bool hasPrefix;

    public TextCache([DisplayAttribute] Symbol symbol)
    {
        this.symbol = symbol;

        // The prefix check runs once, ignores case, and uses the invariant culture. A symbol with
        // a null name counts as having no prefix.
        if (HasSource())
        {
            hasPrefix = symbol.GetName()?.StartsWith(ResourceStrings.GetString(984648366), StringComparison.InvariantCultureIgnoreCase) ?? false;
        }
    }

    public bool HasSource()
    {
        return symbol != null;
    }

    public bool HasPrefix()
    {
        return hasPrefix;
    }

    public bool TryGetText(int code, out string text)
    {
        text = null;

        if (!HasSource())
        {
            return false;
        }

        return symbol.TryMapCode(code, out text);
    }

    public int GetEntryFor(ByteReader reader)
    {
        return symbol.GetCode(reader);
    }
}

internal static class TableReader2
{
    /// <summary>
    /// The reads below must stay in this order, because each one starts where the previous one
    /// stopped.
    /// </summary>
    public static FontTileCollection ReadTable(ITokenSource source)
    {
        string signature = ReadSignature(source);

        if (signature == ResourceStrings.GetString(984679239))
        {
            throw new NotSupportedException(ResourceStrings.GetString(984679270));
        }

        if (signature == ResourceStrings.GetString(984679288))
        {
            throw new NotSupportedException(ResourceStrings.GetString(984679216));
        }

        if (signature == ResourceStrings.GetString(984679277))
        {
            throw new NotSupportedException(ResourceStrings.GetString(984679414));
        }

        // The signature check consumed four bytes, and the header begins at offset 0, so the
        // source is rewound first.
        source.SkipTo(0);

        TableHeader header = ReadHeader(source);
        string[] names = ReadStrings(source);
        NodeItem topEntries = IndexReader.ReadIndex(source);
        string[] strings = ReadStrings(source);
        NodeItem globalEntries = IndexReader.ReadIndex(source);
        var sections = new Dictionary<string, TileQuery>();
        var reader = new SectionReader(new DictionaryParser(), new TokenBuilder());

        // Section i uses topEntries[i], so the top index needs at least as many entries as there
        // are names.
        for (int i = 0; i < names.Length; i++)
        {
            string name = names[i];
            sections[name] = reader.ReadSection(source, name, topEntries[i], strings, globalEntries);
        }

        return new FontTileCollection(header, sections);
    }

    private static string ReadSignature(ITokenSource source)
    {
        return source.ReadString(4, System.Text.Encoding.ASCII);
    }

    private static TableHeader ReadHeader(ITokenSource source)
    {
        byte major = source.ReadByte();
        byte minor = source.ReadByte();
        byte size = source.ReadByte();
        byte offsetSize = source.ReadUnsignedByte();
        return new TableHeader(major, minor, size, offsetSize);
    }

    /// <summary>
    /// An index of n strings stores n+1 offsets, and each length is the gap between neighbours.
    /// Offsets {1, 4, 6} give strings of 3 and 2 bytes. No offsets means an empty list.
    /// </summary>
    private static string[] ReadStrings(ITokenSource source)
    {
        int[] offsets = IndexReader.ReadOffsets(source);

        if (offsets.Length == 0)
        {
            return EmptyCollections<string>.GetEmpty();
        }

        int count = offsets.Length - 1;
        string[] strings = new string[count];

        for (int i = 0; i < count; i++)
        {
            int length = offsets[i + 1] - offsets[i];

            // Offsets that go backwards are rejected before any read with a negative length.
            if (length < 0)
            {
                throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984678745), length, i, source.GetPosition()));
            }

            strings[i] = source.ReadString(length, System.Text.Encoding.ASCII);
        }

        return strings;
    }
}

internal static class PathOperators
{
    public static readonly byte DefaultDepth = 30;

    public static readonly byte? DefaultLimit = null;

    private static readonly bool hasFirstFlag = true;

    private static readonly bool hasSecondFlag = true;

    private static readonly NamedHandler handler = new NamedHandler(ResourceStrings.GetString(984688466), HandleCurve);

    public static bool GetHasFirstFlag()
    {
        return hasFirstFlag;
    }

    public static bool GetHasSecondFlag()
    {
        return hasSecondFlag;
    }

    public static NamedHandler GetHandler()
    {
        return handler;
    }

    /// <summary>
    /// This curve starts vertically and ends horizontally. The first control point sits straight
    /// above or below the current point, and the end point shares the second control point's y.
    /// From (10, 20) with operands 5, 3, 4, 6 the points are (10, 25), (13, 29) and (19, 29).
    /// </summary>
    public static void HandleCurve(ItemIndex context)
    {
        double dy1 = context.GetPrimaryBuffer().Shift();
        double dx2 = context.GetPrimaryBuffer().Shift();
        double dy2 = context.GetPrimaryBuffer().Shift();
        double dx3 = context.GetPrimaryBuffer().Shift();

        double x1 = context.GetCurrentItem().GetX();
        double y1 = context.GetCurrentItem().GetY() + dy1;
        double x2 = x1 + dx2;
        double y2 = y1 + dy2;
        double x3 = x2 + dx3;
        double y3 = y2;

        // The curve is added to the last path, so at least one path must already exist.
        context.GetItems()[context.GetItems().Count - 1].CurveTo(x1, y1, x2, y2, x3, y3);
        context.SetCurrentItem(new Point2D2(x3, y3));
        // The operands are consumed, so the buffer is emptied for the next operator.
        context.GetPrimaryBuffer().Clear();
    }
}
