/*
 * Reads font encoding data: ParseDifferences turns a mixed list of numbers and names into (code,
 * name) pairs, and TryGetEncoding chooses a code table either from a render settings flag or from
 * the encoding name.
 */
using System.Collections.Generic;

internal sealed class FontEncodingReader : Canvas2
{
    private readonly IBlobCompiler _compiler;

    public FontEncodingReader(IBlobCompiler compiler)
    {
        _compiler = compiler;
    }

    /// <summary>
    /// A number sets the running code, and each name takes the current code before the code goes up
    /// by one. Example: [32 a b 40 c] yields (32,a), (33,b), (40,c). A name before any number gets
    /// code -1, and an item that is neither a number nor a name throws DataFormatException.
    /// </summary>
    private static IReadOnlyList<(int, string)> ParseDifferences(ReadOnlyCommandList array)
    {
        List<(int, string)> result = new List<(int, string)>();
        if (array.hbe() == 0)
        {
            return result;
        }

        int code = -1;
        foreach (Expression2 item in array.GetValue())
        {
            NumericObject number = item as NumericObject;
            if (number != null)
            {
                code = number.ToInt();
            }
            else
            {
                InternedString name = item as InternedString;
                if ((object)name != null)
                {
                    result.Add((code, name.GetValue()));
                    code++;
                }
                else
                {
                    throw new DataFormatException(string.Format(StringTable.lha(873971266), array));
                }
            }
        }
        return result;
    }

    /// <summary>
    /// When flag 4 is set, this returns true with the registry instance whatever the name is;
    /// otherwise the result and the table come from CodeTableBase.TryCreate.
    /// </summary>
    private static bool TryGetEncoding(RenderSettings settings, InternedString name, out CodeTableBase table)
    {
        table = null;
        // Flag 4 picks the registry instance.
        if (settings != null && (settings.GetFlags() & (NodeFlags)4) == (NodeFlags)4)
        {
            table = EncodingRegistry.GetInstance();
            return true;
        }
        if (!CodeTableBase.TryCreate(name, out table))
        {
            return false;
        }
        return true;
    }
}
