/*
 * Exposes a DataTable through ILookupResolver. The constructor derives one FormatSpec from the
 * header style bits, and every lookup forwards to the table.
 */
using System;
using System.Collections.Generic;

internal sealed class RecordReader : ILookupResolver
{
    private readonly DataTable table;
    public RecordReader(DataTable source)
    {
        // A null source throws before any header is read.
        table = source ?? throw new ArgumentNullException(nameof(source));

        var header = source.aahm().jub();
        // Bold maps to weight 700 and anything else to 400; italic is tested on the same style
        // bits separately.
        var bold = (header.GetMacStyle() & FontHeaderRecord2.ReaderFlag.Bold) == FontHeaderRecord2.ReaderFlag.Bold;
        // For example, with both the bold and italic bits set, this gives bold true, weight 700
        // and italic true; with neither set, it gives false, 400 and false.
        formatSpec = new FormatSpec(source.aahn(), bold, bold ? 700 : 400, (header.GetMacStyle() & FontHeaderRecord2.ReaderFlag.Italic) == FontHeaderRecord2.ReaderFlag.Italic);
    }

    #region Private fields

    private readonly FormatSpec formatSpec;

    #endregion

    #region Methods

    public FormatSpec GetKind() => formatSpec;

    /// <summary>
    /// Overloads without a fallback pass null through to the fallback variant.
    /// </summary>
    public bool TryResolve(int index, out RotatedRectangle result) => TryResolveWithFallback(index, null, out result);

    public bool TryResolveWithFallback(int index, Func<int, int?> fallback, out RotatedRectangle result) => table.aahs(index, fallback, out result);

    public bool TryResolveDouble(int index, out double value) => TryResolveNumber(index, null, out value);

    public bool TryResolveNumber(int index, Func<int, int?> fallback, out double value) => table.aahu(index, fallback, out value);

    public int GetCount() => table.aahv();

    /// <summary>
    /// This calls the aaht overload that takes no fallback argument, rather than passing null.
    /// </summary>
    public bool TryResolveList(int index, out IReadOnlyList<VectorPath> paths) => table.aaht(index, out paths);

    public bool TryResolveListWithFallback(int index, Func<int, int?> fallback, out IReadOnlyList<VectorPath> paths) => table.aaht(index, fallback, out paths);

    #endregion
}
