/*
 * Finds the decode-parameter dictionary that belongs to one filter of a PDF stream dictionary,
 * reading each entry under either its full or its abbreviated key. SelectItem pairs a single
 * filter name with a single parameter dictionary, or a filter array with the element of the
 * parameter array at the given index. In every other case it returns a new empty dictionary.
 */
using System;

internal static class DecodeFactory
{
    public static PdfDictionary? SelectItem(PdfDictionary? dictionary, int index)
    {
        if (dictionary == null)
        {
            throw new System.ArgumentNullException(StringTable.plg(-908916439));
        }

        if (index < 0)
        {
            throw new System.ArgumentOutOfRangeException(StringTable.plg(-908916452), StringTable.plg(-908916457));
        }

        // FindEither checks the full key before the abbreviation, so when both are present the
        // full key wins.
        Expression2? filter = FindEither(dictionary, PdfName.Filter, PdfName.FilterAbbreviation);
        Expression2? parameters = FindEither(dictionary, PdfName.DecodeParms, PdfName.DecodeParmsAbbreviation);
        // With a single filter name the index is not used, so any non-negative index gives the
        // same dictionary.
        if ((object?)filter is PdfName)
        {
            PdfDictionary? single = (object?)parameters as PdfDictionary;
            if (single != null)
            {
                return single;
            }
        }
        else
        {
            ExpressionList? filters = (object?)filter as ExpressionList;
            if (filters != null)
            {
                ExpressionList? list = (object?)parameters as ExpressionList;
                // An index past the end of the parameter array, or an element that is not a
                // dictionary, falls through to the empty result instead of throwing.
                if (list != null && index < list.GetItem().Count)
                {
                    PdfDictionary? item = list.GetItem()[index] as PdfDictionary;
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
        }

        return new PdfDictionary(new System.Collections.Generic.Dictionary<PdfName, Expression2>());
    }

    private static Expression2? FindEither(PdfDictionary dictionary, PdfName first, PdfName second)
    {
        Expression2 found;
        if (dictionary.TryGetValue3(first, out found))
        {
            return found;
        }

        if (dictionary.TryGetValue3(second, out found))
        {
            return found;
        }

        return null;
    }
}
