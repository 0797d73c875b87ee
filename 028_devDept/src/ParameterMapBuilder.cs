/*
 * Builds a map from names to cfq destinations, and parses single destination arrays and link
 * actions. ReadDestinations first looks for a record under Binding.uaa on the source's aqtu chain
 * and reads each entry through TryReadDestination; if that record is absent it tries uho and then
 * uaa, and passes the record to adj.khb with ParameterReadContext.ReadParameter as the reader.
 * TryReadDestination accepts either an aht array or a record that holds one under tzj. Both end in
 * TryParseDestination, which turns element 0 into a page number and element 1 into a bpi kind with
 * coordinates.
 */
using System;
using System.Collections.Generic;

internal sealed class ParameterMapBuilder
{
    private readonly ILogSink logSink;

    private readonly IPageWriter pageWriter;

    public ParameterMapBuilder(ILogSink logSink, IPageWriter pageWriter)
    {
        this.logSink = logSink;
        this.pageWriter = pageWriter;
    }

    private static IReadOnlyDictionary<string, cfq> ReadDestinations(ciy source, IPageWriter resolver, ILogSink log)
    {
        // The context bundles the three inputs so that ReadParameter can be passed as a Func<IKey,
        // cfq> delegate.
        ParameterReadContext context = new ParameterReadContext();
        context.Source = source;
        context.Resolver = resolver;
        context.Context = log;
        // Entries that fail to parse are skipped, and a repeated key overwrites the earlier value.
        // If neither lookup succeeds, the empty dictionary is returned.
        Dictionary<string, cfq> destinations = new Dictionary<string, cfq>();
        LinkRecord record;
        bool flag = ByteChainExtensions.TryResolve<LinkRecord>(context.Source.aqtu, Binding.uaa, context.Resolver, out record);
        if (flag)
        {
            foreach (KeyValuePair<string, IKey> keyValuePair in record.GetValue())
            {
                cfq destination;
                bool flag2 = ParameterMapBuilder.TryReadDestination(keyValuePair.Value, context.Source, context.Resolver, context.Context, out destination);
                if (flag2)
                {
                    destinations[keyValuePair.Key] = destination;
                }
            }
        }
        else
        {
            LinkRecord names;
            // The fallback needs both steps to resolve, and record is filled only by the second
            // TryResolve.
            bool flag3 = ByteChainExtensions.TryResolve<LinkRecord>(context.Source.aqtu, Binding.uho, context.Resolver, out names) && ByteChainExtensions.TryResolve<LinkRecord>(names, Binding.uaa, context.Resolver, out record);
            if (flag3)
            {
                adj.khb<cfq>(record, context.Resolver, new Func<IKey, cfq>(context.ReadParameter), destinations);
            }
        }
        return destinations;
    }

    private static bool TryReadDestination(IKey value, ciy source, IPageWriter resolver, ILogSink log, out cfq destination)
    {
        destination = null;
        aht entry;
        // The value is first tried directly as an aht array. If that fails, or the array does not
        // parse, it is tried as a record that holds the array under Binding.tzj, and destination
        // stays null when both attempts fail.
        bool flag = cld.aavf<aht>(value, resolver, out entry) && ParameterMapBuilder.TryParseDestination(entry, source, log, out destination);
        if (flag)
        {
            return true;
        }
        LinkRecord record;
        bool flag2 = cld.aavf<LinkRecord>(value, resolver, out record) && ByteChainExtensions.TryResolve<aht>(record, Binding.tzj, resolver, out entry) && ParameterMapBuilder.TryParseDestination(entry, source, log, out destination);
        if (flag2)
        {
            return true;
        }
        return false;
    }

    private static bool TryParseDestination(aht entry, ciy source, ILogSink log, out cfq destination)
    {
        destination = null;
        // A null or zero-length array gives false before any element is read.
        bool flag = entry == null || entry.llk() == 0;
        if (flag)
        {
            return false;
        }
        int pageNumber;
        IKey first = entry[0];
        // A page given as an Expression is looked up through source.aaef and uses that page's jku
        // value, failing when the page or the value is missing. An aue is taken as a zero-based
        // index, so 0 becomes page 1. Any other type is logged at debug level and fails.
        Expression expression = first as Expression;
        if (expression != null)
        {
            zx page = source.aaef(expression.GetValue());
            bool flag2 = page == null || !page.jku().HasValue;
            if (flag2)
            {
                return false;
            }
            pageNumber = page.jku().Value;
        }
        else
        {
            aue pageIndex = first as aue;
            if (pageIndex == null)
            {
                string message = string.Format(StringResolver.GetString(-436631426), StringResolver.GetString(-436631503), entry);
                log.LogDebug(message);
                return false;
            }
            pageNumber = pageIndex.omi() + 1;
        }

        // A missing or non-Binding kind is logged but still accepted as a Fit destination on the
        // resolved page, with rl.hgm() as its parameters.
        Binding kind = entry[1] as Binding;
        if (kind == null)
        {
            string message2 = string.Format(StringResolver.GetString(-436629551), entry);
            log.LogDebug(message2);
            destination = new cfq(pageNumber, bpi.Fit, rl.hgm());
            return true;
        }
        // Each recognised kind reads its numbers from the elements that follow it, and a missing
        // or non-aue element becomes null instead of causing a failure.
        if (kind.upr(Binding.upm))
        {
            aue left = entry[2] as aue;
            aue top = entry[3] as aue;
            destination = new cfq(pageNumber, bpi.Xyz, new rl(left?.GetValue(), top?.GetValue()));
            return true;
        }
        if (kind.upr(Binding.ucp))
        {
            destination = new cfq(pageNumber, bpi.Fit, rl.hgm());
            return true;
        }
        if (kind.upr(Binding.uct))
        {
            aue top = entry[2] as aue;
            destination = new cfq(pageNumber, bpi.FitH, new rl(default(decimal?), top?.GetValue()));
            return true;
        }
        if (kind.upr(Binding.ucv))
        {
            aue left = entry[2] as aue;
            destination = new cfq(pageNumber, bpi.FitV, new rl(left?.GetValue()));
            return true;
        }
        if (kind.upr(Binding.ucu))
        {
            // Elements 2 to 5 are read as left, bottom, right, top, but rl receives them in left,
            // top, right, bottom order.
            aue left = entry[2] as aue;
            aue bottom = entry[3] as aue;
            aue right = entry[4] as aue;
            aue top = entry[5] as aue;
            destination = new cfq(pageNumber, bpi.FitR, new rl(left?.GetValue(), top?.GetValue(), right?.GetValue(), bottom?.GetValue()));
            return true;
        }
        if (kind.upr(Binding.ucq))
        {
            destination = new cfq(pageNumber, bpi.FitB, rl.hgm());
            return true;
        }
        if (kind.upr(Binding.ucr))
        {
            destination = new cfq(pageNumber, bpi.FitBH, new rl(default(decimal?), (entry[2] as aue)?.GetValue()));
            return true;
        }
        if (kind.upr(Binding.ucs))
        {
            destination = new cfq(pageNumber, bpi.FitBV, new rl((entry[2] as aue)?.GetValue()));
            return true;
        }
        // An unrecognised kind gives false and leaves destination null.
        return false;
    }

    private static bool TryReadLinkTarget(LinkRecord action, ciy source, IPageWriter resolver, IReadOnlyDictionary<string, cfq> namedDestinations, ILogSink log, out ValueTuple<bool, string, cfq> target)
    {
        // The tuple's first flag is true only in the Binding.udx case. An action with no Binding
        // type under Binding.ule throws qr. A Binding.udw action yields either a parsed
        // destination or a string name looked up in namedDestinations. A Binding.udx action always
        // succeeds, carrying its URI from ckq.aasy or an empty string. Anything else returns
        // false.
        target = new ValueTuple<bool, string, cfq>(false, null, null);
        Binding type;
        bool flag = !ByteChainExtensions.TryResolve<Binding>(action, Binding.ule, resolver, out type);
        if (flag)
        {
            throw new qr(string.Format(StringResolver.GetString(-436629605), action));
        }
        bool flag2 = type.upr(Binding.udw);
        if (flag2)
        {
            aht entry;
            cfq destination = null;
            bool flag3 = ByteChainExtensions.TryResolve<aht>(action, Binding.tzj, resolver, out entry) && ParameterMapBuilder.TryParseDestination(entry, source, log, out destination);
            if (flag3)
            {
                target = new ValueTuple<bool, string, cfq>(false, null, destination);
                return true;
            }
            IKeyedValue<string> name;
            // Names must match a key in the map built by ReadDestinations exactly, and an unknown
            // name falls through to return false.
            bool flag4 = ByteChainExtensions.TryResolve<IKeyedValue<string>>(action, Binding.tzj, resolver, out name) && namedDestinations.TryGetValue(name.GetValue(), out destination);
            if (flag4)
            {
                target = new ValueTuple<bool, string, cfq>(false, null, destination);
                return true;
            }
        }
        else
        {
            bool flag5 = type.upr(Binding.udx);
            if (flag5)
            {
                string uri;
                bool flag6 = ckq.aasy(action, Binding.ucd, resolver, out uri);
                if (flag6)
                {
                    target = new ValueTuple<bool, string, cfq>(true, uri, null);
                    return true;
                }
                target = new ValueTuple<bool, string, cfq>(true, string.Empty, null);
                return true;
            }
        }
        return false;
    }

    private sealed class ParameterReadContext
    {
        public ciy Source;
        public IPageWriter Resolver;
        public ILogSink Context;

        /// <summary>
        /// A failed read comes back as null.
        /// </summary>
        internal cfq ReadParameter(IKey key)
        {
            cfq result;
            bool flag = ParameterMapBuilder.TryReadDestination(key, this.Source, this.Resolver, this.Context, out result);
            if (flag)
            {
                return result;
            }
            return null;
        }
    }
}
