using System;
using System.Collections.Generic;
using System.Linq;

static class DictionaryExtensions
{
    /// <summary>
    /// Look for a NimDictionary: create it if it does not exist and replace it with one that
    /// is indexed properly.
    /// </summary>
    public static Dictionary<string, Expression2> GetOrAddSubtable(this Dictionary<InternedString, Expression2> dict, InternedString key)
    {
        Expression2 v;
        // Three cases: an existing mutable table is returned as is, an existing read-only view is
        // copied and replaced, and a missing key gets a new empty table.
        if (dict.TryGetValue(key, out v))
        {
            var map = v as PropertyMap;
            if (map == null)
                throw new ApplicationException("NimDictionary holds an incorrect internal type" + v.GetType());
            // Returning the entries object itself lets callers edit the stored table in place.
            var dd = map.GetValue() as Dictionary<string, Expression2>;
            if (dd != null)
                return dd;

            // The entries are not a Dictionary, so they are copied; storing the copy under the key
            // makes later edits through the returned dictionary land in the stored table.
            dd = map.GetValue().ToDictionary(g => g.Key, g => g.Value);
            dict[key] = (Expression2)PropertyMap.FromDictionary(dd);
            return dd;
        }
        else
        {
            var d = new Dictionary<string, Expression2>();
            dict[key] = (Expression2)PropertyMap.FromDictionary(d);
            return d;
        }
    }

    /// <summary>
    /// Look for a NimDictionary: create it if it does not exist and replace it with one that
    /// is indexed properly.
    /// </summary>
    public static Dictionary<string, Expression2> GetOrAddSubtable(this Dictionary<string, Expression2> dict, string key)
    {
        Expression2 v;
        // Same logic as the overload keyed by InternedString, applied to plain string keys.
        if (dict.TryGetValue(key, out v))
        {
            var map = v as PropertyMap;
            if (map == null)
                throw new ApplicationException("NimDictionary holds an incorrect internal type" + v.GetType());
            var dd = map.GetValue() as Dictionary<string, Expression2>;
            if (dd != null)
                return dd;

            dd = map.GetValue().ToDictionary(g => g.Key, g => g.Value);
            dict[key] = (Expression2)PropertyMap.FromDictionary(dd);
            return dd;
        }
        else
        {
            var d = new Dictionary<string, Expression2>();
            dict[key] = (Expression2)PropertyMap.FromDictionary(d);
            return d;
        }
    }

    /// <summary>
    /// Recursive IEnumerable that yields each terminal node together with the chain of its ancestors.
    /// </summary>
    internal static IEnumerable<(PropertyMap, IReadOnlyList<PropertyMap>)> EnumerateDependents(NodeGraph graph, List<PropertyMap> parents)
    {
        // A null parent list is treated as the root call with no ancestors.
        if (parents == null)
            parents = new List<PropertyMap>();
        // A terminal node is yielded with the current list, which excludes the node itself.
        if (graph.IsTerminal())
        {
            yield return (graph.Source, parents);
            yield break;
        }
        // A fresh copy is made per level so siblings and already-yielded results do not share an
        // ancestor list that later additions would change.
        parents = parents.ToList();
        parents.Add(graph.Source);
        foreach (var child in graph.Children)
            foreach (var x in EnumerateDependents(child, parents))
                yield return x;
    }
}

[AttributeUsage(AttributeTargets.Method)]
internal sealed class MethodMarkerAttribute4 : Attribute
{
    public MethodMarkerAttribute4()
    {
    }
}
