/// <summary>
/// Maps between glyph names and the strings they stand for, in both directions. The constructor
/// keeps the given name-to-string table and builds a reverse table for code point lookups.
/// ResolveGlyph checks the table first, then a cache, and then derives a string from dotted names
/// or hex-coded names, caching most of what it derives. Three shared instances are built lazily,
/// each from its own map resource, through FactoryHolder.
/// </summary>
internal sealed class GlyphResolver
{
    private readonly System.Collections.Generic.IReadOnlyDictionary<string, string> glyphsByName;
    private readonly System.Collections.Generic.IReadOnlyDictionary<string, string> namesByGlyph;
    /// <summary>
    /// Holds strings that ResolveGlyph derived for names missing from glyphsByName, including null
    /// results from the dotted form; failed hex parses are not stored here.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<string, string> resolvedCache = new System.Collections.Generic.Dictionary<string, string>();

    internal GlyphResolver(System.Collections.Generic.IReadOnlyDictionary<string, string> names)
    {
        glyphsByName = names;
        System.Collections.Generic.Dictionary<string, string> reversed = new System.Collections.Generic.Dictionary<string, string>(names.Count);
        foreach (System.Collections.Generic.KeyValuePair<string, string> entry in names)
        {
            // A name counts as preferred when any of the five name maps contains it.
            bool preferred = StandardNameMap.Instance().Contains(entry.Key) || ExtendedNameMap.Instance().Contains(entry.Key) || SymbolNameMap.Instance().Contains(entry.Key) || KeyCodeNameMap.Instance().Contains(entry.Key) || AliasNameMap.Instance().Contains(entry.Key);
            // The first name seen for a string is kept unless a later name is preferred, which
            // always overwrites, so the last preferred name in enumeration order wins; for
            // example, a->X then preferred b->X gives X->b, while two unpreferred names keep a.
            if (!reversed.ContainsKey(entry.Value) | preferred)
            {
                reversed[entry.Value] = entry.Key;
            }
        }

        namesByGlyph = reversed;
    }

    /// <summary>
    /// Each shared resolver is built once, on first access, using Lazy's default thread-safe mode.
    /// </summary>
    private static readonly System.Lazy<GlyphResolver> standardResolver = new System.Lazy<GlyphResolver>(new System.Func<GlyphResolver>(GlyphResolver.FactoryHolder.Instance.CreateStandard));
    private static readonly System.Lazy<GlyphResolver> extendedResolver = new System.Lazy<GlyphResolver>(new System.Func<GlyphResolver>(GlyphResolver.FactoryHolder.Instance.CreateExtended));
    private static readonly System.Lazy<GlyphResolver> legacyResolver = new System.Lazy<GlyphResolver>(new System.Func<GlyphResolver>(GlyphResolver.FactoryHolder.Instance.CreateLegacy));

    public static GlyphResolver Standard()
    {
        return standardResolver.Value;
    }

    public static GlyphResolver Extended()
    {
        return extendedResolver.Value;
    }

    public static GlyphResolver Legacy()
    {
        return legacyResolver.Value;
    }

    public string LookupName(int codePoint)
    {
        // ConvertFromUtf32 throws ArgumentOutOfRangeException for surrogate code points and for
        // values above 0x10FFFF, so those never reach the lookup.
        string glyph = char.ConvertFromUtf32(codePoint);
        string name;
        if (namesByGlyph.TryGetValue(glyph, out name))
        {
            return name;
        }

        // A code point with no reverse entry gets a fixed resource string rather than null.
        return ResourceStrings.GetString(984692743);
    }

    public string ResolveGlyph(string name)
    {
        if (name == null)
        {
            return null;
        }

        string result;
        int position, code;
        System.Text.StringBuilder builder;
        bool parsed;
        int value, length;
        string known;
        if (glyphsByName.TryGetValue(name, out known))
        {
            return known;
        }

        string cached;
        if (resolvedCache.TryGetValue(name, out cached))
        {
            return cached;
        }

        // A dot after the first character resolves only the text before the first dot, and that
        // result, null included, is cached under the full name.
        if (name.IndexOf('.') > 0)
        {
            result = ResolveGlyph(name.Substring(0, name.IndexOf('.')));
        }
        else if (name.StartsWith(ResourceStrings.GetString(984705145)) && name.Length == 7)
        {
            length = name.Length;
            builder = new System.Text.StringBuilder();
            parsed = true;
            // Reads hex digits four at a time from index 3; because the length is fixed at 7, the
            // loop runs once, so for example digits 0041 give the value 65 and the string "A".
            for (position = 3; position + 4 <= length; position += 4)
            {
                if (!int.TryParse(name.Substring(position, 4), System.Globalization.NumberStyles.HexNumber, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture, out value))
                {
                    parsed = false;
                    break;
                }

                // Values 55296 through 57343 are UTF-16 surrogates, which can't stand alone as a
                // character, so they raise an exception instead of being appended.
                if (value > 55295 && value < 57344)
                {
                    throw new DateRangeException(ResourceStrings.GetString(984705139) + name);
                }

                builder.Append((char)value);
            }

            // Non-hex digits return null without caching, so a later call parses the name again.
            if (!parsed)
            {
                return null;
            }

            result = builder.ToString();
        }
        else if (name.StartsWith(ResourceStrings.GetString(984692519)) && name.Length == 5)
        {
            // The four characters after the first are parsed as hex, so 00E9 gives 233 and the
            // string "é"; int.Parse throws FormatException on non-hex text instead of returning
            // null.
            code = int.Parse(name.Substring(1), System.Globalization.NumberStyles.HexNumber, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
            if (code > 55295 && code < 57344)
            {
                throw new DateRangeException(ResourceStrings.GetString(984705139) + name);
            }

            result = char.ConvertFromUtf32(code);
        }
        else
        {
            return null;
        }

        resolvedCache[name] = result;
        return result;
    }

    [System.Serializable]
    private sealed class FactoryHolder
    {
        public static readonly GlyphResolver.FactoryHolder Instance = new GlyphResolver.FactoryHolder();

        public FactoryHolder()
        {
        }

        /// <summary>
        /// Each factory method loads a resolver through MapLoader from its own named map resource.
        /// </summary>
        internal GlyphResolver CreateStandard()
        {
            return MapLoader.Load(ResourceStrings.GetString(984684461));
        }

        internal GlyphResolver CreateExtended()
        {
            return MapLoader.Load(ResourceStrings.GetString(984705117));
        }

        internal GlyphResolver CreateLegacy()
        {
            return MapLoader.Load(ResourceStrings.GetString(984705100));
        }
    }
}
