/*
 * Collects StreamCursor entries and resolves a chain of them from a start id into one cen result.
 * Resolve starts with the entry whose offset equals the id and the entries whose deadline equals
 * it. It then follows each entry's offset value, matching either that value or that value plus
 * gap. The chain is reversed and applied in order, so the start entry's properties and weights
 * win.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class RouteResolver
{
    private readonly List<StreamCursor> entries = new List<StreamCursor>();

    public RouteResolver()
    {
    }

    public IReadOnlyList<StreamCursor> GetEntries()
    {
        return entries;
    }

    public void AddEntry(StreamCursor entry)
    {
        if (entry == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984729234));
        }
        entries.Add(entry);
    }

    public cen Resolve(long startId, long gap, ILogSink log)
    {
        var current = entries.FirstOrDefault(item => item.GetOffset() == startId);
        var source = default(brq);
        var weights = new Dictionary<NodeKey, long>();
        var chain = new List<long>();
        var properties = new ValueDictionary(new Dictionary<ComponentTypes, Expression2>());
        // Without a start entry, every offset is used in ascending order, and source stays at its
        // default.
        if (current == null)
        {
            log.Warning(string.Format(ResourceStrings.GetString(984729223), startId));
            chain.AddRange(entries.Select(item => item.GetOffset()));
            chain.Sort();
        }
        else
        {
            source = current.GetSource();
            var node = current;
            chain.Add(startId);
            foreach (var child in entries.Where(item => item.GetDeadline() == node.GetOffset()))
            {
                chain.Add(child.GetOffset());
            }

            while (current.GetProperties() != null)
            {
                var off = current.GetOffsetValue();
                // An offset value of -1 marks the end of the chain.
                if (off == -1L)
                {
                    break;
                }

                current = entries.FirstOrDefault(item => item.GetOffset() == off || item.GetOffset() == (off + gap));
                if (current == null)
                {
                    log.Warning(ResourceStrings.GetString(984729465) + off.ToString());
                    break;
                }

                chain.Add(off);
                // A chain that loops back on itself stops once it holds as many ids as there are
                // entries.
                if (chain.Count >= entries.Count)
                {
                    break;
                }
            }

            chain.Reverse();
        }

        foreach (var id in chain)
        {
            var currentId = id;
            // Every id in the chain came from an existing entry, either directly or through the
            // same off or off + gap match, so First finds a match.
            var entry = entries.First(item => item.GetOffset() == currentId || item.GetOffset() == (currentId + gap));
            if (entry.GetProperties() != null)
            {
                foreach (var property in entry.GetProperties().GetValue())
                {
                    // A property with this key is skipped only when the ComponentTypes.tkc key has
                    // already been set; every other property is written, with later entries
                    // overriding earlier ones.
                    if (!property.Key.Equals(ResourceStrings.GetString(984729399), StringComparison.OrdinalIgnoreCase) || !properties.HasKey(ComponentTypes.tkc))
                    {
                        properties = properties.WithEntry(property.Key, property.Value);
                    }
                }
            }

            foreach (var weight in entry.GetWeights())
            {
                // Weights from later entries in the chain overwrite earlier ones with the same
                // key.
                weights[weight.Key] = weight.Value;
            }
        }

        // The result lists every entry, not just the chained ones, and a negative offset value
        // becomes null.
        return new cen(source, weights, new HeaderInfo(properties), entries.Select(item => new cen.ceo(item.GetOffset(), item.GetOffsetValue() >= 0L ? (long?)item.GetOffsetValue() : default(long?))).ToList());
    }
}
