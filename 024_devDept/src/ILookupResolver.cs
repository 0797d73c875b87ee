/*
 * Index-based lookups that return rectangles, numbers and path lists, plus a count and a kind;
 * several overloads also take a delegate that maps an index to an optional index.
 */
using System;
using System.Collections.Generic;

internal interface ILookupResolver
{
    FormatSpec GetKind();

    bool TryResolve(int index, out RotatedRectangle result);

    bool TryResolveWithFallback(int index, Func<int, int?> fallback, out RotatedRectangle result);

    bool TryResolveNumber(int index, Func<int, int?> fallback, out double result);

    bool TryResolveDouble(int index, out double result);

    bool TryResolveList(int index, out IReadOnlyList<VectorPath> result);

    bool TryResolveListWithFallback(int index, Func<int, int?> fallback, out IReadOnlyList<VectorPath> result);

    int GetCount();
}
