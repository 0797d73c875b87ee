using System.Collections.Generic;

/// <summary>
/// Yields items, either with default options or with the given scale options.
/// </summary>
internal interface IEnumerableSource<T>
{
    IEnumerable<T> GetItems();
    IEnumerable<T> GetItems(ScaleOptions options);
}
