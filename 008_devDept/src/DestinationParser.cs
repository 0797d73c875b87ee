/*
 * Builds a lookup from destination names to parsed LayerOptions for a catalog, and turns single
 * destination values into a page number, a DestinationKind and optional coordinates. A value may
 * be a command list or a dictionary holding one under the D key. ParseDestinations reads the
 * direct Dests table if there is one, otherwise the Dests tree under Names, and sends each value
 * through TryParseDestination to TryParseExplicitDestination. Values that fail to parse are left
 * out of the lookup rather than stopping the whole read, and warnings go to the optional logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RawGeometry;

internal static class DestinationParser
{
    internal static ScopedLookup ParseDestinations(ValueDictionary catalog, ComponentKind kind, SymbolTable symbols, ILogSink logger)
    {
        // Entries are stored by indexer rather than Add, so a later entry with the same key
        // overwrites an earlier one.
        var destinations = new Dictionary<string, LayerOptions>();
        ValueDictionary dests;

        // The direct Dests table wins: when it is present, the Names tree is not read at all, even
        // if it also holds destinations.
        if (LookupExtensions.TryGetTable<ValueDictionary>(catalog, ComponentTypes.Dests, kind, out dests))
        {
            foreach (KeyValuePair<string, Expression2> entry in dests.GetValue())
            {
                LayerOptions destination;

                // isRemote is passed as false here, so page references are accepted; a value that
                // fails to parse is skipped and no entry is made for its key.
                if (TryParseDestination(entry.Value, kind, symbols, logger, false, out destination))
                {
                    destinations[entry.Key] = destination;
                }
            }
        }
        else
        {
            ValueDictionary names;

            // Both lookups must succeed; if either table is absent the result is an empty lookup,
            // not an error.
            if (LookupExtensions.TryGetTable<ValueDictionary>(catalog, ComponentTypes.Names, kind, out names) &&
                LookupExtensions.TryGetTable<ValueDictionary>(names, ComponentTypes.Dests, kind, out dests))
            {
                NameTreeReader.ReadInto<LayerOptions>(dests, kind, value =>
                {
                    LayerOptions destination;
                    // A failed parse yields null rather than a LayerOptions, which is how the
                    // callback reports an unusable value to the tree reader.
                    return TryParseDestination(value, kind, symbols, logger, false, out destination) ? destination : null;
                }, destinations);
            }
        }

        // The symbol table is kept alongside the map in the returned lookup.
        return new ScopedLookup(destinations, symbols);
    }

    private static bool TryParseDestination(Expression2 value, ComponentKind kind, SymbolTable symbols, ILogSink logger, bool isRemote, out LayerOptions destination)
    {
        destination = null;
        ReadOnlyCommandList operands;

        // The list form is tried first; if the value is a list but does not parse, the dictionary
        // form with a D entry is still tried before giving up.
        if (TypeCastResolver.TryCast<ReadOnlyCommandList>(value, kind, out operands) &&
            TryParseExplicitDestination(operands, symbols, logger, isRemote, out destination))
        {
            return true;
        }

        ValueDictionary dictionary;

        if (TypeCastResolver.TryCast<ValueDictionary>(value, kind, out dictionary) &&
            LookupExtensions.TryGetTable<ReadOnlyCommandList>(dictionary, ComponentTypes.D, kind, out operands) &&
            TryParseExplicitDestination(operands, symbols, logger, isRemote, out destination))
        {
            return true;
        }

        return false;
    }

    internal static bool TryParseExplicitDestination(ReadOnlyCommandList operands, SymbolTable symbols, ILogSink logger, bool isRemote, out LayerOptions destination)
    {
        destination = null;

        // A null or empty list fails without a warning.
        if (operands == null || operands.GetCount() == 0)
        {
            return false;
        }

        int pageNumber;
        Expression2 pageOperand = operands[0];
        FontCollection pageReference = pageOperand as FontCollection;

        if (pageReference != null)
        {
            // When isRemote is set, a page reference is refused with a warning, so only numeric
            // page indexes are accepted.
            if (isRemote)
            {
                string message = ResourceStrings.GetString(984654389);
                logger?.Warn(message);
                return false;
            }

            PageEntry page = symbols.Find(pageReference.GetValue());

            // An unresolved reference, or a page without a number, fails silently.
            if (page == null || !page.GetPageNumber().HasValue)
            {
                return false;
            }

            pageNumber = page.GetPageNumber().Value;
        }
        else
        {
            NumericObject pageIndex = pageOperand as NumericObject;

            if (pageIndex != null)
            {
                // A numeric operand is a zero-based index; adding one gives the page number, so 0
                // becomes page 1.
                pageNumber = pageIndex.ToInt() + 1;
            }
            else
            {
                string message = string.Format(ResourceStrings.GetString(984654563), ResourceStrings.GetString(984654514), operands);
                logger?.Warn(message);
                return false;
            }
        }

        ComponentTypes fit = null;

        // Checking the count first avoids indexing past a one-element list.
        if (operands.GetCount() > 1)
        {
            fit = operands[1] as ComponentTypes;
        }

        // A missing or non-name second operand is tolerated: it is logged and treated as FitPage
        // with unbounded coordinates, and the parse still succeeds.
        if (fit == null)
        {
            string message = string.Format(ResourceStrings.GetString(984654674), operands);
            logger?.Warn(message);
            destination = new LayerOptions(pageNumber, DestinationKind.FitPage, DecimalBounds.GetUnbounded());
            return true;
        }

        if (fit.Matches(ComponentTypes.XYZ))
        {
            // Coordinates are read by position, and any that are missing or not numeric become
            // null, so [3, XYZ] still parses with both values null.
            decimal? left = ReadNumber(2);
            decimal? top = ReadNumber(3);
            destination = new LayerOptions(pageNumber, DestinationKind.XyzCoordinates, new DecimalBounds(left, top));
            return true;
        }

        if (fit.Matches(ComponentTypes.Fit))
        {
            destination = new LayerOptions(pageNumber, DestinationKind.FitPage, DecimalBounds.GetUnbounded());
            return true;
        }

        if (fit.Matches(ComponentTypes.FitH))
        {
            decimal? top = ReadNumber(2);
            destination = new LayerOptions(pageNumber, DestinationKind.FitHorizontally, new DecimalBounds(default(decimal?), top));
            return true;
        }

        if (fit.Matches(ComponentTypes.FitV))
        {
            decimal? left = ReadNumber(2);
            destination = new LayerOptions(pageNumber, DestinationKind.FitVertically, new DecimalBounds(left));
            return true;
        }

        if (fit.Matches(ComponentTypes.FitR))
        {
            // Operands arrive as left, bottom, right, top, but DecimalBounds takes left, top,
            // right, bottom; for [0, FitR, 10, 20, 300, 400] the bounds get left 10, top 400,
            // right 300, bottom 20.
            decimal? left = ReadNumber(2);
            decimal? bottom = ReadNumber(3);
            decimal? right = ReadNumber(4);
            decimal? top = ReadNumber(5);
            destination = new LayerOptions(pageNumber, DestinationKind.FitRectangle, new DecimalBounds(left, top, right, bottom));
            return true;
        }

        if (fit.Matches(ComponentTypes.FitB))
        {
            destination = new LayerOptions(pageNumber, DestinationKind.FitBoundingBox, DecimalBounds.GetUnbounded());
            return true;
        }

        if (fit.Matches(ComponentTypes.FitBH))
        {
            decimal? top = ReadNumber(2);
            destination = new LayerOptions(pageNumber, DestinationKind.FitBoundingBoxHorizontally, new DecimalBounds(default(decimal?), top));
            return true;
        }

        if (fit.Matches(ComponentTypes.FitBV))
        {
            decimal? left = ReadNumber(2);
            destination = new LayerOptions(pageNumber, DestinationKind.FitBoundingBoxVertically, new DecimalBounds(left));
            return true;
        }

        // An unrecognised fit name fails without a warning, unlike a missing one.
        return false;

        // Shared by all branches; it never throws for a short list, returning null for an index
        // past the end or for a non-numeric operand.
        decimal? ReadNumber(int index)
        {
            if (index >= operands.GetCount())
            {
                return null;
            }

            NumericObject operand = operands[index] as NumericObject;

            if (operand != null)
            {
                return operand.GetValue();
            }

            return null;
        }
    }
}
