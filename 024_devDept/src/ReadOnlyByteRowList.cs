/*
 * Read-only list of byte rows that wraps a jagged byte array, with one shared empty instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ReadOnlyByteRowList : IReadOnlyList<IReadOnlyList<byte>>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly IReadOnlyList<IReadOnlyList<byte>> rows;

    public ReadOnlyByteRowList(byte[][] rows)
    {
        // Array covariance views the byte[][] as IReadOnlyList<byte>[] without copying it, so
        // later writes to the caller's rows show through this list.
        IReadOnlyList<byte>[] converted = rows;
        // A null argument gives an empty list, so Count returns 0 instead of throwing.
        this.rows = converted ?? EmptyArray<IReadOnlyList<byte>>.Get();
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly ReadOnlyByteRowList empty = new ReadOnlyByteRowList(new byte[0][]);

    public int Count
    {
        get { return rows.Count; }
    }

    public IReadOnlyList<byte> this[int index]
    {
        get { return rows[index]; }
    }

    public static ReadOnlyByteRowList Empty()
    {
        return empty;
    }

    public IEnumerator<IReadOnlyList<byte>> GetEnumerator()
    {
        return rows.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
