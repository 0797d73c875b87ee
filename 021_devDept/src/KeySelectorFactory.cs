using System;
using System.Collections.Generic;
using System.Linq;

internal static class KeySelectorFactory
{
    /// <summary>
    /// Compares objects of type TSource by a key extracted with keySelector.
    /// </summary>
    /// <typeparam name="TSource">The type of elements in the source collection.</typeparam>
    /// <typeparam name="TKey">Type of the key extracted with keySelector.</typeparam>
    /// <param name="keySelector">Function that extracts the key from an object of type TSource.</param>
    /// <returns>An object implementing IComparer</returns>
    public static ProjectedComparer<TSource, TKey> CreateKeySelector<TSource, TKey>(Func<TSource, TKey> keySelector)
    {
        ProjectedComparer<TSource, TKey> comparer = new ProjectedComparer<TSource, TKey>(keySelector);
        return comparer;
    }

    /// <summary>
    /// Compares objects of type TSource by a key extracted with keySelector.
    /// </summary>
    /// <typeparam name="TSource">The type of elements in the source collection.</typeparam>
    /// <typeparam name="TKey">Type of the key extracted with keySelector.</typeparam>
    /// <param name="keySelector">Function that extracts the key from an object of type TSource.</param>
    /// <returns>An object implementing IComparer</returns>
    public static ProjectedComparer<TSource, TKey> CreateKeySelector<TSource, TKey>(TSource source, Func<TSource, TKey> keySelector)
    {
        ProjectedComparer<TSource, TKey> comparer = new ProjectedComparer<TSource, TKey>(keySelector);
        return comparer;
    }
}
