/*
 * Resolves source rows to a read-only list of CompositeBounds; one overload also takes an
 * IndexedItem.
 */
#pragma warning disable 114
#pragma warning disable 108

internal interface IRecordResolver {
    global::System.Collections.Generic.IReadOnlyList<CompositeBounds> Resolve(global::System.Collections.Generic.IEnumerable<SourceRow> rows);
    global::System.Collections.Generic.IReadOnlyList<CompositeBounds> Resolve(global::System.Collections.Generic.IEnumerable<SourceRow> rows, IndexedItem item);
}
