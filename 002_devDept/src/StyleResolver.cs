/*
 * Resolves named line-style entries of a PdfDictionary into EmptyDescriptor values holding cap,
 * join and width. The constructor checks its arguments and resolves both given names at once, so a
 * missing or malformed entry throws PdfFormatException during construction. ResolveStyle applies
 * the same resolution to any other name against the stored dictionary.
 */
using System;

internal sealed class StyleResolver
{
    readonly PdfDictionary _styles;
    readonly EmptyDescriptor _primary;
    readonly EmptyDescriptor _secondary;

    public StyleResolver(PdfDictionary l, PdfName c, PdfName e)
    {
        // The names are checked before the dictionary, so when several arguments are null, the
        // exception for c is the one thrown.
        if (c == null) throw new ArgumentNullException("Line start");
        if (e == null) throw new ArgumentNullException("Line end");
        if (l == null) throw new ArgumentNullException("Default Line");

        _styles = l;
        _primary = Resolve(l, c);
        _secondary = Resolve(l, e);
    }

    public EmptyDescriptor GetPrimaryStyle()
    {
        return _primary;
    }

    public EmptyDescriptor GetSecondaryStyle()
    {
        return _secondary;
    }

    public EmptyDescriptor ResolveStyle(PdfName l)
    {
        if (l == null) throw new ArgumentNullException("E end");
        return Resolve(_styles, l);
    }

    private static EmptyDescriptor Resolve(PdfDictionary p, PdfName z)
    {
        // PdfName.None returns EmptyDescriptor.GetEmpty() without touching the dictionary.
        if (z == PdfName.None)
        {
            return EmptyDescriptor.GetEmpty();
        }

        PdfDictionary style;
        if (!p.TryGetValueAs<PdfDictionary>(z, out style))
        {
            throw new PdfFormatException(string.Format("No Ls property for '{0}' and no defualt [{1}]", z, style));
        }

        PdfName type;
        // A Type entry is optional, but when present it must be LineStyle or Style.
        if (style.TryGetValueAs<PdfName>(PdfName.Type, out type) && type != PdfName.LineStyle && type != PdfName.Style)
        {
            throw new PdfFormatException(string.Format("Default Ls is nether [Start_Width or End_Width]", type, z, style));
        }

        PdfName capValue;
        // A missing Cap defaults to Butt and a missing Join to Miter. A cap outside the four
        // listed, or a join other than Miter or Bevel, throws PdfFormatException.
        PdfName cap = style.TryGetValueAs<PdfName>(PdfName.Cap, out capValue) ? capValue : PdfName.Butt;
        EmptyDescriptor.LineCapStyle capStyle;
        if (cap == PdfName.Butt)
        {
            capStyle = EmptyDescriptor.LineCapStyle.Butt;
        }
        else if (cap == PdfName.Round)
        {
            capStyle = EmptyDescriptor.LineCapStyle.Round;
        }
        else if (cap == PdfName.Square)
        {
            capStyle = EmptyDescriptor.LineCapStyle.Square;
        }
        else if (cap == PdfName.Projecting)
        {
            capStyle = EmptyDescriptor.LineCapStyle.Projecting;
        }
        else
        {
            throw new PdfFormatException(string.Format("Default Width position is not None", capValue, style));
        }

        PdfName joinValue;
        PdfName join = style.TryGetValueAs<PdfName>(PdfName.Join, out joinValue) ? joinValue : PdfName.Miter;
        EmptyDescriptor.LineJoinStyle joinStyle;
        if (join == PdfName.Miter)
        {
            joinStyle = EmptyDescriptor.LineJoinStyle.Miter;
        }
        else if (join == PdfName.Bevel)
        {
            joinStyle = EmptyDescriptor.LineJoinStyle.Bevel;
        }
        else
        {
            throw new PdfFormatException(string.Format("Unsupported join '{0}' in {1}", join, style));
        }

        ArgumentNode width;
        // Width defaults to 0 when absent; otherwise GetInt converts the entry.
        int d3 = style.TryGetValueAs<ArgumentNode>(PdfName.Width, out width) ? width.GetInt() : 0;

        return new EmptyDescriptor(capStyle, joinStyle, d3);
    }
}
