using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
internal static class ResolverHelpers
    {
    public static IReadOnlyDictionary<string, TResult> BuildDictionary<TResult>(PropertyMap node, IBlobCompiler compiler, Func<Expression2, TResult> selector) where TResult : class
        {
        Dictionary<string, TResult> result = new Dictionary<string, TResult>();
        FillDictionary<TResult>(node, compiler, selector, result);
        return result;
        }

    /// <summary>
    /// Names is read as key/value pairs. A key that does not hold a string is skipped along with
    /// its value, and a null from the selector drops the entry. A repeated key keeps the last value
    /// seen. Kids are walked depth first after this node's own Names.
    /// </summary>
    public static void FillDictionary<TResult>(PropertyMap node, IBlobCompiler compiler, Func<Expression2, TResult> selector, Dictionary<string, TResult> result) where TResult : class
        {
        if (ByteSequenceMerger.TryGetAs<ReadOnlyCommandList>(node, InternedString.Names, compiler, out ReadOnlyCommandList names))
            {
            // Example: [(a) 1 (b) 2] yields a -> 1 and b -> 2.
            for (int i = 0; i < names.Count(); i += 2)
                {
                IValueProvider<string> key = names[i] as IValueProvider<string>;
                if (key != null)
                    {
                    Expression2 value = names[i + 1];
                    TResult item = selector(value);
                    if (item != null)
                        {
                        result[key.GetValue()] = item;
                        }
                    }
                }
            }

        if (ByteSequenceMerger.TryGetAs<ReadOnlyCommandList>(node, InternedString.Kids, compiler, out ReadOnlyCommandList kids))
            {
            foreach (Expression2 kid in kids.GetValue())
                {
                // Kids that do not resolve to a dictionary are ignored.
                if (Finder.TryResolve<PropertyMap>(kid, compiler, out PropertyMap child))
                    {
                    FillDictionary<TResult>(child, compiler, selector, result);
                    }
                }
            }
        }
    }
