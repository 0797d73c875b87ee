using System;
/// <summary>
/// Lets a caller pass an optional filter without branching around it.
/// </summary>
internal static class ConditionalFilterExtensions
{
    /// <summary>
    /// Filters the source sequence with the predicate when a predicate is given.
    /// </summary>
    /// <typeparam name="TSource">Data type of the source.</typeparam>
    /// <param name="source">Source to process.</param>
    /// <param name="predicate">Predicate to use, or null to keep all items.</param>
    /// <returns>The filtered sequence, or the source itself when the predicate is null.</returns>
    public static System.Linq.ParallelQuery<TSource> WhereIfNotNull<TSource>(this System.Linq.ParallelQuery<TSource> source, System.Func<TSource, bool> predicate) {
        // With a null predicate the same query object is returned, with no Where step added.
        return (predicate != null) ? System.Linq.ParallelEnumerable.Where<TSource>(source, predicate) : source;
    }

    /// <summary>
    /// Filters the source sequence with the predicate when a predicate is given.
    /// </summary>
    /// <typeparam name="TSource">Data type of the source.</typeparam>
    /// <param name="source">Source to process.</param>
    /// <param name="predicate">Predicate to use, or null to keep all items.</param>
    /// <returns>The filtered sequence, or the source itself when the predicate is null.</returns>
    public static System.Collections.Generic.IEnumerable<TSource> WhereIfNotNull<TSource>(this System.Collections.Generic.IEnumerable<TSource> source, System.Func<TSource, bool> predicate) {
        // Same as the parallel form, for plain sequences.
        return (predicate != null) ? System.Linq.Enumerable.Where<TSource>(source, predicate) : source;
    }
}
