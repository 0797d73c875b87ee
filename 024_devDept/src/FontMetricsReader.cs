/*
 * Answers per-character questions for a font described by FontMetrics: which code a char maps to,
 * and that code's box, width or byte. GetCharacterCode is the shared first step. Two specific font
 * names, compared case-insensitively, get their own rules, and every other font gets a fixed remap
 * table followed by a name-based encoding lookup. Each metrics lookup scans all character entries
 * in order and takes the first one whose code matches. ResolveReference builds a Type1 font
 * dictionary for the font and adds it to the given buffer.
 */
using System.Linq;

sealed class FontMetricsReader : ITextScanner
{
    private readonly FontMetrics metrics;
    private readonly bool hasMore;

    public FontMetricsReader(FontMetrics variableMetrics)
    {
        this.metrics = variableMetrics;
    }

    public bool HasMore()
    {
        return this.hasMore;
    }

    public string ReadToken()
    {
        return this.metrics.GetFontName();
    }

    public bool TryReadPosition(char c, out RotatedRectangle boundingBox)
    {
        boundingBox = default(RotatedRectangle);
        // A code of -1 means no mapping. A code with no matching metrics entry also returns false,
        // leaving the box at its default.
        int charCode = this.GetCharacterCode(c);
        if (charCode == -1)
        {
            return false;
        }

        var cid = this.metrics.GetCharacterMetrics().Where(kvp => kvp.Value.GetCode() == charCode).Select(kvp => kvp.Value).FirstOrDefault();
        if (cid == null)
        {
            return false;
        }

        // The right edge is MinX plus the advance width, not MaxX. For MinX 50 and an advance of
        // 600, the box spans x from 50 to 650.
        boundingBox = new RotatedRectangle(cid.GetBounds().MinX(), cid.GetBounds().MaxY(), cid.GetBounds().MinX() + cid.GetAdvance().GetWidth(), cid.GetBounds().MinY());
        return true;
    }

    public bool TryReadNumber(char c, out double width)
    {
        width = 0;
        if (!this.TryReadPosition(c, out var boundingBox))
        {
            return false;
        }

        // The width comes from the box above, so it reflects the advance-based right edge.
        width = boundingBox.Width();
        return true;
    }

    public TransformMatrix ReadStyle()
    {
        // A uniform scale of 1/1000 with no shear or offset, so a width of 600 units becomes 0.6.
        return TransformMatrix.Create(1.0 / 1000.0, 0, 0, 1.0 / 1000.0, 0, 0);
    }

    public KeyWrapper ResolveReference(IDataBuffer output, KeyWrapper metadata = null)
    {
        // StandardEncoding is the default. The two special font names get a different named
        // encoding instead.
        InternedString fontName = InternedString.StandardEncoding;
        if (string.Equals(this.metrics.GetFontName(), StringTable.GetString(873866738), System.StringComparison.OrdinalIgnoreCase) || 
        string.Equals(this.metrics.GetFontName(), StringTable.GetString(873880104), System.StringComparison.OrdinalIgnoreCase))
        {
            fontName = InternedString.Create(StringTable.GetString(873972498));
        }

        var fontMatch = new PropertyMap(new System.Collections.Generic.Dictionary<InternedString, Expression2>{{InternedString.Type, InternedString.Font},
        {InternedString.Subtype, InternedString.Type1},
        {InternedString.BaseFont, InternedString.Create(this.metrics.GetFontName())},
        {InternedString.Encoding, fontName}});
        // The overload that takes metadata is used only when metadata is supplied.
        if (metadata != null)
        {
            return output.Add(fontMatch, metadata);
        }
        return output.Add(fontMatch);
    }

    /// <summary>
    /// Throws NotSupportedException when no metrics entry has the mapped code, which includes the
    /// -1 case.
    /// </summary>
    public byte GetByteValue(char c)
    {
        int adjustedCharCode = GetCharacterCode(c);
        var cid = this.metrics.GetCharacterMetrics()
        .Where(kvp => kvp.Value.GetCode() == adjustedCharCode)
        .Select(kvp => kvp.Value)
        .FirstOrDefault();
        if (cid == null)
        {
            throw new System.NotSupportedException(string.Format(StringTable.GetString(873972481), this.metrics.GetFontName(), c, (int)c));
        }

        var unicodeValue = cid.GetCode();
        return (byte)unicodeValue;
    }

    /// <summary>
    /// Each name helper returns -1 when the character maps to one particular placeholder name.
    /// Otherwise it returns the id the chosen table gives for that name.
    /// </summary>
    private int GetSymbolCode(char character)
    {
        string name = CharacterMap.GetPrimary().GetName(character);
        if (string.Equals(name, StringTable.GetString(873862266), System.StringComparison.OrdinalIgnoreCase))
            return -1;
        return VirtualKeyNames.GetInstance().GetId(name);
    }

    private int GetTableCode(char character)
    {
        string name = CharacterMap.GetSecondary().GetName(character);
        if (string.Equals(name, StringTable.GetString(873862266), System.StringComparison.OrdinalIgnoreCase))
            return -1;
        return CharCodeNameTable.GetInstance().GetId(name);
    }

    private int GetEncodingCode(char character)
    {
        string name = CharacterMap.GetPrimary().GetName(character);
        if (string.Equals(name, StringTable.GetString(873862266), System.StringComparison.OrdinalIgnoreCase))
            return -1;
        var dict = EncodingRegistry.GetInstance();

        // On a miss, the lookup is retried with the case of the first letter flipped, so "Alpha"
        // becomes "alpha" and "beta" becomes "Beta".
        int encodingPosition = dict.GetId(name);
        if (encodingPosition == -1)
        {
            string otherCaseName = char.IsUpper(name[0]) ? char.ToLower(name[0]).ToString() + name.Substring(1) : char.ToUpper(name[0]).ToString() + name.Substring(1);
            encodingPosition = dict.GetId(otherCaseName);
        }

        return encodingPosition;
    }

    private int GetCharacterCode(char character)
    {
        int c = character;
        int charCode;
        // For the first special font, codes below 255 are used directly, and higher ones go
        // through the secondary character map.
        if (string.Equals(metrics.GetFontName(), StringTable.GetString(873880104), System.StringComparison.OrdinalIgnoreCase))
        {
            charCode = (c < 255) ? c : GetTableCode(character);
        }
        else if (string.Equals(metrics.GetFontName(), StringTable.GetString(873866738), System.StringComparison.OrdinalIgnoreCase))
        {
            // The second special font remaps a few code points directly; for example, 247 becomes
            // 184. Other codes below 255 pass through unchanged.
            if (c == 172)
                return 216;
            if (c == 247)
                return 184;
            if (c == 181)
                return 0x6D;
            if (c == 215)
                return 0xB4;
            charCode = (c < 255) ? c : GetSymbolCode(character);
        }
        else
        {
            // All other fonts first apply a fixed remap that returns at once; for example, 39
            // becomes 169 and 96 becomes 193.
            if (c == 198)
                return 225;
            if (c == 180)
                return 194;
            if (c == 183)
                return 180;
            if (c == 184)
                return 203;
            if (c == 164)
                return 168;
            if (c == 168)
                return 200;
            if (c == 96)
                return 193;
            if (c == 175)
                return 197;
            if (c == 170)
                return 227;
            if (c == 186)
                return 235;
            if (c == 248)
                return 249;
            if (c == 39)
                return 169;

            // A code is kept only if some metrics entry already uses it. Otherwise the character's
            // name is looked up in the encoding registry.
            charCode = metrics.GetCharacterMetrics().Any(d => d.Value.GetCode() == c) ? c : GetEncodingCode(character);
        }

        return charCode;
    }
}
