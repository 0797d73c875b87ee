/*
 * Reads a whitespace-separated text record from a ByteReader and builds an ItemRecord through
 * PageBuilder. ReadPath checks a header token and reads one decimal for the builder's constructor.
 * It then dispatches keyword tokens to the matching value reader until the end token or the end of
 * input, and one keyword introduces a counted block of bindings. Each binding is a single string
 * of semicolon-separated entries with space-separated fields, assembled by FrameBuilder. One
 * StringBuilder is reused by every read within a call, and binding names are interned in a static
 * dictionary that all calls share under a lock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal static class PathStreamParser
{
    /// <summary>
    /// Guards internedNames, because Dictionary is not safe for concurrent use and the static table
    /// is shared by every caller.
    /// </summary>
    private static readonly object internLock = new object();
    /// <summary>
    /// Entries are never removed, so the table keeps every distinct name seen by any call for the
    /// life of the process, and equal names from later bindings reuse the first instance.
    /// </summary>
    private static readonly Dictionary<string, string> internedNames = new Dictionary<string, string>();
    private static readonly char[] entrySeparators = new char[] { ';' };
    private static readonly char[] fieldSeparators = new char[] { ' ' };

    public static ItemRecord ReadPath(ByteReader reader, bool flag)
    {
        StringBuilder buffer = new StringBuilder();
        string token = ReadToken(reader, buffer);
        // Only this header comparison ignores case; the keyword and boolean tokens below are
        // matched exactly.
        if (!string.Equals(ResourceStrings.GetString(984686757), token, StringComparison.OrdinalIgnoreCase))
        {
            throw new DateRangeException(ResourceStrings.GetString(984686930));
        }
        PageBuilder builder = new PageBuilder(ReadDecimal(reader, buffer));
        // ReadToken returns this same end string when the reader is exhausted, so the loop stops
        // both on an explicit end token and at the end of input.
        while ((token = ReadToken(reader, buffer)) != ResourceStrings.GetString(984687608))
        {
            if (token == null)
            {
                continue;
            }
            // A token that matches no keyword falls through every branch and is skipped, so an
            // unknown key is dropped and its value is then read as a token of its own.
            if (token == ResourceStrings.GetString(984686852))
            {
                builder.GetNames().Add(ReadString(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687042))
            {
                builder.SetTitle(ReadString(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687072))
            {
                builder.SetAuthor(ReadString(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687031))
            {
                builder.SetSubject(ReadString(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687168))
            {
                builder.SetKeywords(ReadString(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687210))
            {
                builder.SetScale(ReadDecimal(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687124))
            {
                builder.SetLocked(ReadBoolean(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687091))
            {
                // C# evaluates arguments left to right, so the four numbers are consumed in stream
                // order.
                builder.SetMediaBox(ReadDouble(reader, buffer), ReadDouble(reader, buffer), ReadDouble(reader, buffer), ReadDouble(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687154))
            {
                builder.SetOffsetX(ReadDecimal(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687322))
            {
                builder.SetOffsetY(ReadDecimal(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984686906))
            {
                builder.SetCreator(ReadString(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687223))
            {
                builder.SetProducer(ReadString(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687357))
            {
                builder.SetLanguage(ReadString(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687336))
            {
                // Integer fields are parsed as decimal and then cast, which truncates, so 2.7
                // becomes 2.
                builder.SetPageCount((int)ReadDecimal(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687105))
            {
                builder.SetVersion(ReadString(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984686888))
            {
                builder.SetRotation((int)ReadDecimal(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687014))
            {
                builder.SetFirstPage((int)ReadDecimal(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687185))
            {
                builder.SetEnabled(ReadBoolean(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687232))
            {
                builder.SetBleedLeft(ReadDecimal(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687070))
            {
                builder.SetBleedTop(ReadDecimal(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984686993))
            {
                builder.SetBleedRight(ReadDecimal(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687280))
            {
                builder.SetBleedBottom(ReadDecimal(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687440))
            {
                builder.SetTrimWidth(ReadDecimal(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687428))
            {
                builder.SetTrimHeight(ReadDecimal(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687264))
            {
                builder.SetPageSize(ReadDouble(reader, buffer), ReadDouble(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687052))
            {
                builder.SetOrigin(ReadDouble(reader, buffer), ReadDouble(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984686982))
            {
                builder.SetEncrypted(ReadBoolean(reader, buffer));
            }
            else if (token == ResourceStrings.GetString(984687480))
            {
                // The count is read first; a count of zero or less reads no bindings, but the
                // closing token is still required.
                int count = (int)ReadDecimal(reader, buffer);
                for (int i = 0; i < count; i++)
                {
                    Binding item = ReadBinding(reader, buffer);
                    builder.GetItems().Add(item);
                }
                string end = ReadToken(reader, buffer);
                // Anything other than the closing token throws, and the token actually found is
                // placed in the message.
                if (end != ResourceStrings.GetString(984687457))
                {
                    throw new DateRangeException(ResourceStrings.GetString(984687372) + end + ResourceStrings.GetString(984722594));
                }
            }
        }
        return builder.Build();
    }

    private static decimal ReadDecimal(ByteReader reader, StringBuilder buffer)
    {
        // Invariant culture fixes '.' as the separator; the default style of decimal.Parse allows
        // a sign, thousands separators and a decimal point but no exponent, so 1e5 throws
        // FormatException.
        return decimal.Parse(ReadToken(reader, buffer), CultureInfo.InvariantCulture);
    }

    private static double ReadDouble(ByteReader reader, StringBuilder buffer)
    {
        // Goes through decimal, so doubles accept only decimal syntax and range, with no exponent
        // or infinity forms.
        return (double)ReadDecimal(reader, buffer);
    }

    private static bool ReadBoolean(ByteReader reader, StringBuilder buffer)
    {
        string token = ReadToken(reader, buffer);
        // Only the two exact tokens are accepted; any other text, including a different letter
        // case, throws with the token in the message.
        if (token == ResourceStrings.GetString(984687591))
        {
            return true;
        }
        if (token == ResourceStrings.GetString(984687512))
        {
            return false;
        }
        throw new DateRangeException(ResourceStrings.GetString(984687500) + token + ResourceStrings.GetString(984722594));
    }

    private static string ReadToken(ByteReader reader, StringBuilder buffer)
    {
        buffer.Clear();
        if (reader.IsAtEnd())
        {
            // This check comes before the whitespace skip, so a call at the end of input never
            // reads the current byte.
            return ResourceStrings.GetString(984687608);
        }
        // Skips whitespace; if the input ends inside a whitespace run, the loop stops on that last
        // byte, which then becomes the token.
        while (TokenReader.IsWhitespace(reader.GetCurrentByte()) && reader.Advance())
        {
        }
        // Each byte becomes one char of the same value, so bytes above 127 map to U+0080–U+00FF
        // and are not decoded as UTF-8.
        buffer.Append((char)reader.GetCurrentByte());
        while (reader.Advance() && !TokenReader.IsWhitespace(reader.GetCurrentByte()))
        {
            buffer.Append((char)reader.GetCurrentByte());
        }
        return buffer.ToString();
    }

    private static string ReadString(ByteReader reader, StringBuilder buffer)
    {
        buffer.Clear();
        while (TokenReader.IsWhitespace(reader.GetCurrentByte()) && reader.Advance())
        {
        }
        buffer.Append((char)reader.GetCurrentByte());
        // Scans like ReadToken but ends at a byte that TokenReader.IsTerminator accepts instead of
        // at whitespace, and it does not check for end of input first.
        while (reader.Advance() && !TokenReader.IsTerminator(reader.GetCurrentByte()))
        {
            buffer.Append((char)reader.GetCurrentByte());
        }
        return buffer.ToString();
    }

    private static Binding ReadBinding(ByteReader reader, StringBuilder buffer)
    {
        // Empty pieces are dropped, so doubled or trailing semicolons are ignored.
        string[] entries = ReadString(reader, buffer).Split(entrySeparators, StringSplitOptions.RemoveEmptyEntries);
        FrameBuilder builder = new FrameBuilder();
        foreach (string entry in entries)
        {
            string[] fields = entry.Split(fieldSeparators, StringSplitOptions.RemoveEmptyEntries);
            // An entry made only of spaces leaves fields empty, so fields[0] throws
            // IndexOutOfRangeException; the same happens for any key given fewer values than its
            // branch reads.
            string key = fields[0];
            if (key == "C")
            {
                // Decimal integer index, so "C 42" gives 42.
                int value = int.Parse(fields[1], CultureInfo.InvariantCulture);
                builder.SetIndex(value);
            }
            else if (key == ResourceStrings.GetString(984687690))
            {
                // The same index written in hexadecimal without a prefix, so 1F gives 31.
                int value = int.Parse(fields[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                builder.SetIndex(value);
            }
            else if (key == ResourceStrings.GetString(984687741))
            {
                builder.SetFirstX(double.Parse(fields[1], CultureInfo.InvariantCulture));
            }
            else if (key == ResourceStrings.GetString(984687632))
            {
                builder.SetSecondX(double.Parse(fields[1], CultureInfo.InvariantCulture));
            }
            else if (key == ResourceStrings.GetString(984687676))
            {
                builder.SetThirdX(double.Parse(fields[1], CultureInfo.InvariantCulture));
            }
            else if (key == ResourceStrings.GetString(984687732))
            {
                builder.SetFirstY(double.Parse(fields[1], CultureInfo.InvariantCulture));
            }
            else if (key == ResourceStrings.GetString(984687626))
            {
                builder.SetSecondY(double.Parse(fields[1], CultureInfo.InvariantCulture));
            }
            else if (key == ResourceStrings.GetString(984687670))
            {
                builder.SetThirdY(double.Parse(fields[1], CultureInfo.InvariantCulture));
            }
            else if (key == "W")
            {
                // W sets the first X and Y together from two fields, as in "W 1.5 2".
                builder.SetFirstX(double.Parse(fields[1], CultureInfo.InvariantCulture));
                builder.SetFirstY(double.Parse(fields[2], CultureInfo.InvariantCulture));
            }
            else if (key == ResourceStrings.GetString(984687727))
            {
                builder.SetSecondX(double.Parse(fields[1], CultureInfo.InvariantCulture));
                builder.SetSecondY(double.Parse(fields[2], CultureInfo.InvariantCulture));
            }
            else if (key == ResourceStrings.GetString(984687718))
            {
                builder.SetThirdX(double.Parse(fields[1], CultureInfo.InvariantCulture));
                builder.SetThirdY(double.Parse(fields[2], CultureInfo.InvariantCulture));
            }
            else if (key == ResourceStrings.GetString(984687641))
            {
                builder.SetFourth(new ViewBounds2(double.Parse(fields[1], CultureInfo.InvariantCulture), double.Parse(fields[2], CultureInfo.InvariantCulture)));
            }
            else if (key == "N")
            {
                // The lookup and the insert happen under one lock, so two threads with the same
                // new name cannot both add it.
                lock (internLock)
                {
                    string name = fields[1];
                    string interned;
                    if (!internedNames.TryGetValue(name, out interned))
                    {
                        interned = name;
                        internedNames[name] = interned;
                    }
                    builder.SetName(interned);
                }
            }
            else if (key == "B")
            {
                // The four numbers are passed to the PdfRectangle constructor in the order they
                // appear.
                builder.SetOwner(new PdfRectangle(double.Parse(fields[1], CultureInfo.InvariantCulture), double.Parse(fields[2], CultureInfo.InvariantCulture), double.Parse(fields[3], CultureInfo.InvariantCulture), double.Parse(fields[4], CultureInfo.InvariantCulture)));
            }
            else if (key == "L")
            {
                builder.SetContext(new QualifiedName(fields[1], fields[2]));
            }
            else
            {
                // Any unrecognised key throws here, unlike unknown keywords in ReadPath, which are
                // skipped.
                throw new DateRangeException(ResourceStrings.GetString(984687656) + fields[0] + ResourceStrings.GetString(984687812));
            }
        }
        return builder.Build();
    }
}
