/*
 * Builds a CharacterMap from lines of the form key;hex codes, read either from an embedded
 * assembly resource or from a caller's stream. Both paths go through Parse, which fills a
 * dictionary and hands it to the CharacterMap constructor. LoadResource adds only the resource
 * lookup and a capacity hint.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

internal sealed class CharacterMapLoader
{
    public static CharacterMap LoadResource(string name)
    {
        using (Stream stream = typeof(CharacterMapLoader).Assembly.GetManifestResourceStream(StringTable.lha(873866359) + name))
        {
            if (stream == null)
            {
                throw new ArgumentException(StringTable.lha(873866319) + name + StringTable.lha(873896049));
            }
            int? capacity = null;
            // One resource name, compared case-insensitively, gets a dictionary pre-sized to 4300
            // entries.
            if (string.Equals(StringTable.lha(873867260), name, StringComparison.OrdinalIgnoreCase))
            {
                capacity = 4300;
            }
            return Parse(stream, capacity);
        }
    }

    public static CharacterMap Load(Stream stream)
    {
        // Passing 0 instead of null still takes the capacity constructor, with zero initial
        // capacity. The StreamReader in Parse closes the caller's stream when it is done.
        return Parse(stream, 0);
    }

    private static CharacterMap Parse(Stream stream, int? capacity)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(StringTable.lha(873866382));
        }
        var map = capacity.HasValue ? new Dictionary<string, string>(capacity.Value) : new Dictionary<string, string>();
        using (var reader = new StreamReader(stream))
        {
            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                if (!string.IsNullOrWhiteSpace(line) && line[0] != '#') // # begins comments
                {
                    // Empty pieces are dropped, so 'k;;0041' passes while 'k;' throws. A line with
                    // leading spaces before '#' is parsed as data.
                    var parts = line.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length != 2)
                    {
                        throw new InvalidOperationException(StringTable.lha(873866485) + line);
                    }
                    var key = parts[0];
                    // Empty pieces are kept here, so two adjacent spaces make int.Parse throw.
                    // '0041 030A' yields 'A' then U+030A, and a later duplicate key overwrites the
                    // earlier one.
                    var codes = parts[1].Split(new char[] {' '});
                    var text = string.Empty;
                    foreach (var code in codes)
                    {
                        var codePoint = int.Parse(code, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        text += char.ConvertFromUtf32(codePoint);
                    }
                    map[key] = text;
                }
            }
        }
        return new CharacterMap(map);
    }
}
