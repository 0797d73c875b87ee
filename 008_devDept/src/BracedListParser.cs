/*
 * Reads a brace-delimited list from a byte reader and turns it into a ReadOnlyCommandList of
 * numbers, component types, strings and identifiers. TryResolve gathers bytes up to the closing
 * brace and splits them on a separator string from the resource table. It then classifies each
 * token by its first character.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal sealed class BracedListParser : IEntryLookup
{
    private readonly bool Parameters;

    public BracedListParser()
    {
    }

    public bool Advance()
    {
        return this.Parameters;
    }

    public bool TryResolve(byte read, ByteReader reader, out Expression2 value)
    {
        value = null;
        // 123 and 125 are the ASCII codes of '{' and '}'. Any other lead byte leaves value null
        // and returns false.
        if (read != 123)
        {
            return false;
        }

        var stringBuilder = new StringBuilder();
        // Each byte is cast straight to char. If the reader runs out before '}', the text gathered
        // so far is still parsed.
        while (reader.Advance())
        {
            if (reader.GetCurrentByte() == 125)
            {
                break;
            }

            stringBuilder.Append((char)reader.GetCurrentByte());
        }

        // RemoveEmptyEntries drops empty pieces, so token[0] below always exists.
        var split = stringBuilder.ToString().Split(
            new[] { ResourceStrings.GetString(984740881) }, StringSplitOptions.RemoveEmptyEntries);
        var list = new List<Expression2>();
        foreach (var token in split)
        {
            if (char.IsNumber(token[0]) || token[0] == '-')
            {
                // A token that does not parse as a number, such as a lone "-", becomes
                // an identifier.
                if (decimal.TryParse(token, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var @decimal))
                {
                    list.Add(new NumericObject(@decimal));
                }
                else
                {
                    list.Add(Identifier2.Intern(token));
                }
            }
            else if (token[0] == '/')
            {
                // The leading slash is stripped, so "/Name" becomes
                // ComponentTypes.FromString("Name").
                list.Add(ComponentTypes.FromString(token.Substring(1)));
            }
            else if (token[0] == '(' && token[token.Length - 1] == ')')
            {
                list.Add(new StringItem(token, StringItem.EncodingHint.Default));
            }
            else
            {
                list.Add(Identifier2.Intern(token));
            }
        }

        value = new ReadOnlyCommandList(list);
        return true;
    }
}
