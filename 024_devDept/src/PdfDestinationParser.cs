/*
 * Gathers a document's named destinations into a ResourceResolver and parses explicit destination
 * arrays into a Destination made of a one-based page number, a FitMode and DestinationArgs.
 * BuildDestinations prefers the Dests dictionary of the root and falls back to the Dests name tree
 * under Names. It hands each value to TryGetDestination, which accepts either a bare array or a
 * dictionary whose D entry is the array. Anything that cannot be parsed is dropped, with messages
 * written to the optional log for some failures.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Reads the destinations of a document and parses explicit destination arrays.
/// </summary>
internal static class PdfDestinationParser
{
    /// <summary>
    /// Collects the named destinations of a document, either from its destination dictionary or
    /// from its name tree.
    /// </summary>
    internal static ResourceResolver BuildDestinations(PropertyMap root, IBlobCompiler catalog, IDestinationResolver resolver, ILogWriter log)
    {
        var destinations = new Dictionary<string, Destination>();
        PropertyMap dests;
        // When the root has its own Dests dictionary, the Names tree is never consulted.
        if (ByteSequenceMerger.TryGet<PropertyMap>(root, InternedString.Dests, catalog, out dests))
        {
            foreach (KeyValuePair<string, Expression2> entry in dests.GetValue())
            {
                Destination destination;
                if (TryGetDestination(entry.Value, catalog, resolver, log, false, out destination))
                {
                    // Indexer assignment lets a repeated name replace the earlier destination
                    // instead of throwing.
                    destinations[entry.Key] = destination;
                }
            }
        }
        else
        {
            PropertyMap names;
            // If either the Names dictionary or its Dests entry is missing, the resolver is built
            // over an empty map.
            if (ByteSequenceMerger.TryGet<PropertyMap>(root, InternedString.Names, catalog, out names)
                && ByteSequenceMerger.TryGet<PropertyMap>(names, InternedString.Dests, catalog, out dests))
            {
                ResolverHelpers.ReadNameTree<Destination>(
                    dests,
                    catalog,
                    value =>
                    {
                        Destination destination;
                        // A null result marks a value that did not parse.
                        return TryGetDestination(value, catalog, resolver, log, false, out destination) ? destination : null;
                    },
                    destinations);
            }
        }

        return new ResourceResolver(destinations, resolver);
    }

    private static bool TryGetDestination(Expression2 value, IBlobCompiler catalog, IDestinationResolver resolver, ILogWriter log, bool rejectNamed, out Destination destination)
    {
        destination = null;
        ReadOnlyCommandList array;
        // Arrays are tried before dictionaries; a value whose array form fails still gets the
        // D-entry attempt.
        if (Finder.TryResolve<ReadOnlyCommandList>(value, catalog, out array) && TryParseDestination(array, resolver, log, rejectNamed, out destination))
        {
            return true;
        }

        PropertyMap map;
        if (Finder.TryResolve<PropertyMap>(value, catalog, out map)
            && ByteSequenceMerger.TryGet<ReadOnlyCommandList>(map, InternedString.D, catalog, out array)
            && TryParseDestination(array, resolver, log, rejectNamed, out destination))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Parses an explicit destination array into a page number, a fit mode and its arguments.
    /// </summary>
    internal static bool TryParseDestination(ReadOnlyCommandList array, IDestinationResolver resolver, ILogWriter log, bool rejectNamed, out Destination destination)
    {
        destination = null;
        // An absent or empty array gives false and writes nothing to the log.
        if (array == null || array.Count() == 0)
        {
            return false;
        }

        int pageNumber;
        Expression2 first = array[0];
        var key = first as KeyWrapper;
        if (key != null)
        {
            // With rejectNamed set, only numeric page indexes are allowed; BuildDestinations
            // always passes false.
            if (rejectNamed)
            {
                var message = "A page reference is not allowed in this destination.";
                log?.Write(message);
                return false;
            }

            // The reference is resolved through the resolver; an unknown page, or one without a
            // number, fails without a message.
            NodeGraph page = resolver.FindPage(key.GetValue());
            if (page == null || !page.GetPageNumber().HasValue)
            {
                return false;
            }

            pageNumber = page.GetPageNumber().Value;
        }
        else
        {
            var number = first as NumericObject;
            if (number != null)
            {
                // The number is a zero-based page index turned into a page number, so 4 gives page
                // 5.
                pageNumber = number.ToInt() + 1;
            }
            else
            {
                var message = string.Format("Invalid {0} in destination {1}.", "page", array);
                log?.Write(message);
                return false;
            }
        }

        InternedString kind = null;
        if (array.Count() > 1)
        {
            // A second element that is not an InternedString leaves kind null, the same as a
            // missing one.
            kind = array[1] as InternedString;
        }

        if (kind is null)
        {
            var message = string.Format("Destination {0} has no fit type.", array);
            log?.Write(message);
            // A destination with no fit type is still accepted and falls back to FitPage with
            // empty arguments.
            destination = new Destination(pageNumber, FitMode.FitPage, DestinationArgs.Empty());
            return true;
        }

        if (kind.Is(InternedString.Xyz))
        {
            // Only indexes 2 and 3 are read for XYZ; any later elements are ignored.
            var left = GetNumber(2);
            var top = GetNumber(3);
            destination = new Destination(pageNumber, FitMode.XyzCoordinates, new DestinationArgs(left, top));
            return true;
        }

        if (kind.Is(InternedString.Fit))
        {
            destination = new Destination(pageNumber, FitMode.FitPage, DestinationArgs.Empty());
            return true;
        }

        if (kind.Is(InternedString.FitH))
        {
            var top = GetNumber(2);
            // FitH carries only a top value, so left is passed as null explicitly.
            destination = new Destination(pageNumber, FitMode.FitHorizontally, new DestinationArgs(null, top));
            return true;
        }

        if (kind.Is(InternedString.FitV))
        {
            var left = GetNumber(2);
            destination = new Destination(pageNumber, FitMode.FitVertically, new DestinationArgs(left));
            return true;
        }

        if (kind.Is(InternedString.FitR))
        {
            var left = GetNumber(2);
            var bottom = GetNumber(3);
            var right = GetNumber(4);
            var top = GetNumber(5);
            // Array order is left, bottom, right, top, but the constructor wants left, top, right,
            // bottom, so [1, FitR, 0, 0, 612, 792] gives left 0, top 792, right 612, bottom 0.
            destination = new Destination(pageNumber, FitMode.FitRectangle, new DestinationArgs(left, top, right, bottom));
            return true;
        }

        if (kind.Is(InternedString.FitB))
        {
            destination = new Destination(pageNumber, FitMode.FitBoundingBox, DestinationArgs.Empty());
            return true;
        }

        if (kind.Is(InternedString.FitBH))
        {
            var top = GetNumber(2);
            destination = new Destination(pageNumber, FitMode.FitBoundingBoxHorizontally, new DestinationArgs(null, top));
            return true;
        }

        if (kind.Is(InternedString.FitBV))
        {
            var left = GetNumber(2);
            destination = new Destination(pageNumber, FitMode.FitBoundingBoxVertically, new DestinationArgs(left));
            return true;
        }

        // Any other fit name is rejected without a log message.
        return false;

        // Returns null both for a position beyond the array and for an element that is not a
        // NumericObject, so short arrays never throw.
        decimal? GetNumber(int index)
        {
            if (index >= array.Count())
            {
                return null;
            }

            var value = array[index] as NumericObject;
            if (value != null)
            {
                return value.GetValue();
            }

            return null;
        }
    }
}
