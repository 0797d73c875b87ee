/*
 * Maps between glyph names and Unicode text. A fixed name-to-text map is given at construction,
 * and a reversed text-to-name map is built from it. Three lazily created shared instances are
 * loaded through lx.geo. ToCharacter tries the fixed map and then a cache, and after that parses
 * suffixed or hex-coded names and caches what it finds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal sealed class StringProvider
{
    readonly IReadOnlyDictionary<string, string> fixedMap;
    readonly IReadOnlyDictionary<string, string> reversedMap;
    readonly Dictionary<string, string> cache = new Dictionary<string, string>();

    internal StringProvider(IReadOnlyDictionary<string, string> shapeFileMap)
    {
        fixedMap = shapeFileMap;

        var reversed = new Dictionary<string, string>();
        foreach (var item in shapeFileMap)
        {
            // A key counts as known when any of five tables contains it.
            bool isKnown = StatusCodeMap.GetInstance().tzk(item.Key)
                || ErrorCodeTable2.GetInstance().tzk(item.Key)
                || ErrorCodeTable.GetInstance().tzk(item.Key)
                || chu.zvl().tzk(item.Key)
                || bqp.vjp().tzk(item.Key);
            // When several keys share a value, the first key wins unless a later one is known, in
            // which case the later one replaces it, so the last known key is kept.
            if (!reversed.ContainsKey(item.Value) || isKnown)
                reversed[item.Value] = item.Key;
        }

        reversedMap = reversed;
    }

    static readonly Lazy<StringProvider> standard = new Lazy<StringProvider>(() => lx.geo(StringTable.plg(-908889697)));
    static readonly Lazy<StringProvider> extended = new Lazy<StringProvider>(() => lx.geo(StringTable.plg(-908889713)));
    static readonly Lazy<StringProvider> custom = new Lazy<StringProvider>(() => lx.geo(StringTable.plg(-908889608)));

    public static StringProvider GetStandard()
    {
        return standard.Value;
    }

    public static StringProvider GetExtended()
    {
        return extended.Value;
    }

    public static StringProvider GetCustom()
    {
        return custom.Value;
    }

    public string ToName(int code)
    {
        // char.ConvertFromUtf32 throws ArgumentOutOfRangeException for surrogate values and for
        // values above 0x10FFFF. A code point that is not in the map returns a fixed fallback
        // name.
        string unicodeString = char.ConvertFromUtf32(code);

        string name;
        if (reversedMap.TryGetValue(unicodeString, out name))
            return name;

        return StringTable.plg(-908918652);
    }

    public string ToCharacter(string name)
    {
        if (name == null)
            return null;

        string unicodeText;

        if (fixedMap.TryGetValue(name, out unicodeText))
            return unicodeText;

        string s;
        if (cache.TryGetValue(name, out s))
            return s;

        // The dot branch applies only when the dot is past the first character, and it resolves
        // the part before the first dot, so "a.sc" resolves as "a". A null result here is cached
        // as well.
        if (name.IndexOf('.') > 0)
        {
            unicodeText = ToCharacter(name.Substring(0, name.IndexOf('.')));
        }
        else if (name.StartsWith(StringTable.plg(-908889621)) && name.Length == 7)
        {
            var hexBuilder = new StringBuilder();
            bool valid = true;
            int len = name.Length;
            // With length 7, this loop handles exactly one four-digit group starting at offset 3.
            // For example, a last four of "0041" yields "A".
            for (int i = 3; i + 4 <= len; i += 4)
            {
                int val;
                if (!int.TryParse(name.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out val))
                {
                    valid = false;
                    break;
                }

                // Values from 0xD800 to 0xDFFF are surrogates and throw a DecodeException.
                if (val > 0xD7FF && val < 0xE000)
                    throw new DecodeException(StringTable.plg(-908889635) + name);
                hexBuilder.Append((char)val);
            }

            // A group that is not valid hex returns null, and that result is not cached.
            if (!valid)
                return null;
            unicodeText = hexBuilder.ToString();
        }
        else if (name.StartsWith(StringTable.plg(-908969067)) && name.Length == 5)
        {
            // int.Parse throws FormatException when the four characters after the first are not
            // hex.
            int val = int.Parse(name.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (val > 0xD7FF && val < 0xE000)
                throw new DecodeException(StringTable.plg(-908889635) + name);
            unicodeText = char.ConvertFromUtf32(val);
        }
        else
        {
            return null;
        }

        cache[name] = unicodeText;
        return unicodeText;
    }
}
