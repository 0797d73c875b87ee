/*
 * Reads a price from a token source, with a raw byte scan as the second route. ReadPriceFromStream
 * pulls expressions until one is an Identifier2, giving up after 30 tries or once the source
 * reports failure, and then scans the byte reader in 64-byte windows through TryScanHeader. A
 * token without either expected prefix, or whose numeric part does not parse, goes to
 * CreateFallback, which logs and returns a default Allowance when lenient and throws otherwise.
 */
using System;
using System.Globalization;

internal static class CurrencyReader
{
    [Preserve]
    public static Allowance ReadPriceFromStream([Preserve] IClockSource source, ByteReader reader, bool lenient, ILogSink log)
    {
        if (source == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984660457));
        }

        // The start position is kept so the byte scan can begin there and the source can be
        // rewound to it.
        long initialPosition = source.GetTicks();

        int countAttempts = 0;

        Allowance result;
        Identifier2 token;
        do
        {
            // The count is checked before each read, so at most 30 expressions are tried before
            // the byte scan takes over.
            if (countAttempts == 30 || !source.IsSuccess())
            {
                if (!TryScanHeader(initialPosition, reader, out result))
                {
                    throw new ReaderException(ResourceStrings.GetString(984660450));
                }

                // The source is rewound to where reading began before the scanned result is
                // returned.
                source.SetTicks(initialPosition);
                return result;
            }

            token = source.GetExpression() as Identifier2;
            countAttempts++;
        }
        while (token == null);

        return ParseToken(token, source, lenient, log);
    }

    private static Allowance ParseToken(Identifier2 token, IClockSource source, bool lenient, ILogSink log)
    {
        // IndexOf must return 0, so a prefix only counts at the very start of the token, compared
        // without case.
        if (token.GetValue().IndexOf(ResourceStrings.GetString(984660560), StringComparison.OrdinalIgnoreCase) != 0 &&
            token.GetValue().IndexOf(ResourceStrings.GetString(984660551), StringComparison.OrdinalIgnoreCase) != 0)
        {
            return CreateFallback(token, lenient, log);
        }

        decimal value;
        // Only the text after the first four characters is parsed, using invariant culture so the
        // result does not depend on the user's locale.
        if (!decimal.TryParse(
                token.GetValue().Substring(4),
                NumberStyles.Number,
                CultureInfo.InvariantCulture,
                out value))
        {
            return CreateFallback(token, lenient, log);
        }

        // One or two line-ending characters are assumed, depending on whether the current position
        // equals the offset ticks. Example: at 120 ticks with a 10-character token and two
        // line-ending characters, the token starts at 108.
        int lineEndLength = source.GetTicks() == source.GetOffsetTicks() ? 1 : 2;
        long position = source.GetTicks() - token.GetValue().Length - lineEndLength;
        // After a successful parse the source is reset to position zero.
        source.SetTicks(0L);
        return new Allowance(value, token.GetValue(), position);
    }

    private static bool TryScanHeader(long initialPosition, ByteReader reader, out Allowance result)
    {
        result = null;
        reader.Seek(initialPosition);

        // A 64-byte window is read repeatedly; each window is decoded to text and searched for
        // either marker, the first marker winning when both appear.
        byte[] header = new byte[64];
        long position = initialPosition;
        int bytesRead;

        do
        {
            bytesRead = reader.ReadInto(header, 64);

            string headerString = ByteEncoder.GetString(header);

            int idxFirst = headerString.IndexOf(ResourceStrings.GetString(984660602), StringComparison.OrdinalIgnoreCase);
            int idxSecond = headerString.IndexOf(ResourceStrings.GetString(984660590), StringComparison.OrdinalIgnoreCase);
            int idx = idxFirst >= 0 ? idxFirst : idxSecond;

            decimal value;

            // A match needs at least 8 characters from the marker onward; the three characters at
            // offsets 5 to 7 are parsed as the number. Example: a marker at index 10 parses
            // characters 15 to 17.
            if ((idx >= 0) &&
                (headerString.Length - idx >= 8) &&
                decimal.TryParse(
                    headerString.Substring(idx + 5, 3),
                    NumberStyles.Number,
                    CultureInfo.InvariantCulture,
                    out value))
            {
                // Found!
                int startPos = idx + 1;
                // The label is the seven characters from offset 1, and the position is the window
                // start plus the marker's index in the decoded text.
                result = new Allowance(
                    value,
                    headerString.Substring(startPos, 7),
                    position + idx);

                // The reader is returned to the start position on success as well.
                reader.Seek(initialPosition);
                return true;
            }

            // Step back 8 bytes so that a partially read match is not missed
            position += bytesRead - 8;
            reader.Seek(position);
        }
        while (bytesRead == 64);

        // A window shorter than 64 bytes ends the loop without a match.
        return false;
    }

    private static Allowance CreateFallback(Identifier2 token, bool lenient, ILogSink log)
    {
        if (lenient)
        {
            log.Warning(ResourceStrings.GetString(984660578) + token.GetValue() + ResourceStrings.GetString(984722594));

            // Lenient mode substitutes a fixed value of 1.4 with a label from resources and
            // position zero.
            return new Allowance(1.4m, ResourceStrings.GetString(984660725), 0L);
        }

        // Strict mode turns an unrecognised token into a ReaderException.
        throw new ReaderException(ResourceStrings.GetString(984660715) + token.GetValue() + ResourceStrings.GetString(984722594));
    }
}
