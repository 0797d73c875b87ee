/*
 * Converts a read-only list of Annotation2 values into a sequence of SourceRow.
 */
#pragma warning disable 114
#pragma warning disable 108

internal interface IRowConverter {
    global::System.Collections.Generic.IEnumerable<SourceRow> ConvertRows(global::System.Collections.Generic.IReadOnlyList<Annotation2> annotations);
}
