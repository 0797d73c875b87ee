/*
 * Finds the first string token in a binary store and reads a decimal header from it. If the token
 * fails to match, it falls back to a fixed default or throws, depending on allowUnknown. A match
 * means the text starts with either of two prefixes, ignoring case, and the text from index 4 on
 * parses as an invariant-culture decimal. Every return path rewinds the store to position 0.
 */
using System;
using System.Globalization;

internal static class DimensionTextReader
{
    [NonLocalized]
    public static FileHeader Read([NonLocalized] IBinaryStore store, bool allowUnknown, ILogger logger)
    {
        if (store == null)
            throw new ArgumentNullException(StringTable.GetString(-909078686));
        if (!store.IsValid())
            throw new ItemException(string.Format(StringTable.GetString(-909078699), store.GetPosition()));

        StringToken token = store.GetHolder() as StringToken;
        int num = 0;
        // At most 26 holders are fetched: the one above, then up to 25 more before the counter
        // check throws.
        while (token == null)
        {
            if (num == 25)
                throw new ItemException(StringTable.GetString(-909078637));
            if (!store.IsValid())
                throw new ItemException(StringTable.GetString(-909078637));
            token = store.GetHolder() as StringToken;
            num++;
        }

        if (token.GetItem().IndexOf(StringTable.GetString(-909078591), StringComparison.OrdinalIgnoreCase) == 0 || token.GetItem().IndexOf(StringTable.GetString(-909078986), StringComparison.OrdinalIgnoreCase) == 0)
        {
            if (!decimal.TryParse(token.GetItem().Substring(4), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal d))
            {
                store.SetPosition(0L);
                return CreateDefaultHeader(token, allowUnknown, logger);
            }
            // The start offset backs over the token text plus one trailing character at end of
            // store, or two otherwise. For example, position 12 with an 8-character token not at
            // the end gives 12 - 8 - 2 = 2.
            int num2 = (store.GetPosition() == store.GetLength()) ? 1 : 2;
            long num3 = store.GetPosition() - token.GetItem().Length - num2;
            store.SetPosition(0L);
            return new FileHeader(d, token.GetItem(), num3);
        }

        store.SetPosition(0L);
        return CreateDefaultHeader(token, allowUnknown, logger);
    }

    private static FileHeader CreateDefaultHeader(StringToken token, bool allowUnknown, ILogger logger)
    {
        if (allowUnknown)
        {
            logger.LogDebug(StringTable.GetString(-909078997) + token.GetItem() + StringTable.GetString(-908939513));
            // The default header uses decimal 14 with scale 1, which is 1.4, and offset 0.
            return new FileHeader(new decimal(14, 0, 0, false, 1), StringTable.GetString(-909078852), 0L);
        }
        throw new ItemException(StringTable.GetString(-909078862) + token.GetItem() + StringTable.GetString(-908939513));
    }
}
