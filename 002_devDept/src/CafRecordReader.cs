/*
 * Parses one fixed-layout record from a BitReader. The tag's second value goes to b.htq, then hti
 * and hth values are read in a fixed order, and fourteen of them become a RecordEntry together
 * with the tag.
 */
using System;

internal sealed class CafRecordReader : IResultFactory<RecordEntry>
{
    public CafRecordReader() { }
    public RecordEntry __nadd827942c71f5675d061b4d(FourCcTag a, BitReader b, Serialization2.ReadOptions c)
    {
        b.htq(a.GetSecondValue());
        var a1 = b.hti();
        var a2 = b.hti();
        var a3 = b.hth();
        var a4 = b.hth();
        var a5 = b.hth();
        var a6 = b.hti();
        var a7 = b.hth();
        var a8 = b.hth();
        var a9 = b.hth();
        var a10 = b.hth();
        var a11 = b.hth();
        var a12 = b.hth();
        // These four values are read only to advance past them.
        b.hth();
        b.hth();
        b.hth();
        b.hth();
        var a14 = b.hth();
        // Only a zero value is accepted; anything else aborts the read.
        if (a14 != 0)
            throw new NotSupportedException("OpCode " + a14.ToString() + ", sample unknown");
        var a17 = b.hti();
        return new RecordEntry(a, a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11, a12, a14, a17);
    }
}
