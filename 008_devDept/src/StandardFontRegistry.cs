/*
 * Loads the standard fonts once, in the static constructor, from embedded resources and keeps four
 * tables: known names, name to canonical name, font kind to canonical name, and name to parsed
 * font record. The first fourteen Register calls register a name as its own canonical name with a
 * kind. The rest register names with no kind that point at one of those first canonical names. The
 * tables are written only during static construction, which the runtime runs once before first
 * use. A load failure escapes the static constructor, so every later use of the type throws
 * TypeInitializationException.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal static class StandardFontRegistry
{
    /// <summary>
    /// Uses the default string comparer, so IsKnown is case-sensitive and ordinal.
    /// </summary>
    private static readonly HashSet<string> KnownNames;
    private static readonly Dictionary<string, string> CanonicalNames;
    private static readonly Dictionary<StandardFontKind, string> NamesByKind;
    private static readonly Dictionary<string, ItemRecord> Fonts;

    static StandardFontRegistry()
    {
        KnownNames = new HashSet<string>();
        // The capacities are only initial sizes; more than 34 names are registered below, and the
        // dictionaries grow.
        CanonicalNames = new Dictionary<string, string>(34);
        NamesByKind = new Dictionary<StandardFontKind, string>(14);
        Fonts = new Dictionary<string, ItemRecord>(34);

        Register(ResourceStrings.GetString(984705381), StandardFontKind.CourierBold);
        Register(ResourceStrings.GetString(984705302), StandardFontKind.CourierBoldOblique);
        Register(ResourceStrings.GetString(984705336), StandardFontKind.Courier);
        Register(ResourceStrings.GetString(984705326), StandardFontKind.CourierOblique);
        Register(ResourceStrings.GetString(984705492), StandardFontKind.Helvetica);
        Register(ResourceStrings.GetString(984705476), StandardFontKind.HelveticaBold);
        Register(ResourceStrings.GetString(984705523), StandardFontKind.HelveticaBoldOblique);
        Register(ResourceStrings.GetString(984705431), StandardFontKind.HelveticaOblique);
        Register(ResourceStrings.GetString(984705471), StandardFontKind.Symbol);
        Register(ResourceStrings.GetString(984705458), StandardFontKind.TimesBold);
        Register(ResourceStrings.GetString(984705629), StandardFontKind.TimesBoldItalic);
        Register(ResourceStrings.GetString(984705610), StandardFontKind.TimesItalic);
        Register(ResourceStrings.GetString(984705655), StandardFontKind.TimesRoman);
        Register(ResourceStrings.GetString(984705633), StandardFontKind.ZapfDingbats);
        Register(ResourceStrings.GetString(984705554), ResourceStrings.GetString(984705336), null);
        Register(ResourceStrings.GetString(984705594), ResourceStrings.GetString(984705336), null);
        Register(ResourceStrings.GetString(984705573), ResourceStrings.GetString(984705326), null);
        Register(ResourceStrings.GetString(984705741), ResourceStrings.GetString(984705381), null);
        Register(ResourceStrings.GetString(984705787), ResourceStrings.GetString(984705302), null);
        Register(ResourceStrings.GetString(984705695), ResourceStrings.GetString(984705492), null);
        Register(ResourceStrings.GetString(984705683), ResourceStrings.GetString(984705431), null);
        Register(ResourceStrings.GetString(984705724), ResourceStrings.GetString(984705476), null);
        Register(ResourceStrings.GetString(984705711), ResourceStrings.GetString(984705523), null);
        Register(ResourceStrings.GetString(984705876), ResourceStrings.GetString(984705655), null);
        Register(ResourceStrings.GetString(984705856), ResourceStrings.GetString(984705610), null);
        Register(ResourceStrings.GetString(984705893), ResourceStrings.GetString(984705458), null);
        Register(ResourceStrings.GetString(984705804), ResourceStrings.GetString(984705629), null);
        Register(ResourceStrings.GetString(984705837), ResourceStrings.GetString(984705471), null);
        Register(ResourceStrings.GetString(984706009), ResourceStrings.GetString(984705471), null);
        Register(ResourceStrings.GetString(984705995), ResourceStrings.GetString(984705471), null);
        Register(ResourceStrings.GetString(984706035), ResourceStrings.GetString(984705655), null);
        Register(ResourceStrings.GetString(984706023), ResourceStrings.GetString(984705610), null);
        Register(ResourceStrings.GetString(984705936), ResourceStrings.GetString(984705458), null);
        Register(ResourceStrings.GetString(984705923), ResourceStrings.GetString(984705629), null);
        Register(ResourceStrings.GetString(984735531), ResourceStrings.GetString(984705492), null);
        Register(ResourceStrings.GetString(984705960), ResourceStrings.GetString(984705431), null);
        Register(ResourceStrings.GetString(984706135), ResourceStrings.GetString(984705476), null);
        Register(ResourceStrings.GetString(984706112), ResourceStrings.GetString(984705476), null);
        Register(ResourceStrings.GetString(984706152), ResourceStrings.GetString(984705523), null);
    }

    private static void Register(string name, StandardFontKind? kind)
    {
        Register(name, name, kind);
    }

    private static void Register(string name, string canonicalName, StandardFontKind? kind)
    {
        KnownNames.Add(name);
        // Add throws ArgumentException for a name registered twice. This happens before the try
        // block, so that error is not wrapped. KnownNames ignores duplicates, and NamesByKind
        // keeps the last value.
        CanonicalNames.Add(name, canonicalName);
        if (kind.HasValue)
        {
            NamesByKind[kind.Value] = canonicalName;
        }

        ItemRecord existing;
        if (Fonts.TryGetValue(canonicalName, out existing))
        {
            Fonts[name] = existing;
        }

        try
        {
            var assembly = typeof(StandardFontRegistry).Assembly;
            // The resource name is a prefix, the canonical name and a suffix, so every alias reads
            // the resource of its canonical font.
            var resourceName = ResourceStrings.GetString(984706067) + canonicalName + ResourceStrings.GetString(984706256);
            ByteReader bytes;
            using (var memory = new MemoryStream())
            {
                using (var stream = assembly.GetManifestResourceStream(resourceName))
                {
                    // GetManifestResourceStream returns null for a missing resource; the exception
                    // thrown here is caught below and wrapped again with the font name.
                    if (stream == null)
                    {
                        throw new InvalidOperationException(ResourceStrings.GetString(984706245) + resourceName + ResourceStrings.GetString(984722594));
                    }

                    // The whole resource is copied into memory, and its byte array feeds the
                    // ByteSequenceReader given to the parser.
                    stream.CopyTo(memory);
                    bytes = new ByteSequenceReader(memory.ToArray());
                }
            }

            // The parsed record is stored under the registered name and replaces any earlier entry
            // for that name.
            Fonts[name] = PathStreamParser.ReadPath(bytes, true);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException(ResourceStrings.GetString(984706203) + name + ResourceStrings.GetString(984706177), ex);
        }
    }

    public static ItemRecord GetFont(string name)
    {
        ItemRecord result;
        // Returns null for an unknown name instead of throwing.
        Fonts.TryGetValue(name, out result);
        return result;
    }

    public static ItemRecord GetFont(StandardFontKind kind)
    {
        // Both indexers throw KeyNotFoundException for a kind that was not registered.
        return Fonts[NamesByKind[kind]];
    }

    public static bool IsKnown(string name)
    {
        return KnownNames.Contains(name);
    }

    public static HashSet<string> GetKnownNames()
    {
        // Returns a copy, so changes made by the caller do not reach the registry.
        return new HashSet<string>(KnownNames);
    }

    public static string GetCanonicalName(string name)
    {
        string result;
        // Returns null for an unregistered name; a canonical name maps to itself.
        CanonicalNames.TryGetValue(name, out result);
        return result;
    }
}
