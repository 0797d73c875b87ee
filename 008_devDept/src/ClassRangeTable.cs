/// <summary>
/// Maps an integer code to a 16-bit value through a table of contiguous ranges read from a
/// big-endian stream. Read parses the header, four parallel per-range arrays and a trailing array
/// of values, then zips the arrays into ClassRange entries. GetCode searches those entries in
/// order. It resolves a hit either by adding the range's delta or by indexing the trailing values
/// with the range's offset. A code outside every range, or an offset that lands outside the values,
/// yields 0.
/// </summary>
internal sealed class ClassRangeTable : IRecordSource
{
    readonly EncodingFormat source;
    readonly ushort flags;
    readonly ushort glyphCount;
    readonly System.Collections.Generic.IReadOnlyList<ClassRange> ranges;
    readonly System.Collections.Generic.IReadOnlyList<ushort> values;

    public ClassRangeTable(EncodingFormat a, ushort b, ushort c, System.Collections.Generic.IReadOnlyList<ClassRange> d, System.Collections.Generic.IReadOnlyList<ushort> e)
    {
        source = a;
        flags = b;
        glyphCount = c;
        ranges = d ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984709589));
        values = e ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984709582));
    }

    [System.Runtime.CompilerServices.SpecialName]
    public EncodingFormat GetSource()
    {
        return source;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public ushort GetFlags()
    {
        return flags;
    }

    public ushort GetGlyphCount()
    {
        return glyphCount;
    }

    public System.Collections.Generic.IReadOnlyList<ClassRange> GetRanges()
    {
        return ranges;
    }

    public System.Collections.Generic.IReadOnlyList<ushort> GetValues()
    {
        return values;
    }

    /// <summary>
    /// The scan is linear, so the first range containing a wins. An offset of 0 means delta
    /// arithmetic masked to 16 bits: start 10, delta 5 and a=12 give 17, while delta -5 with a=3
    /// gives -2 &amp; 65535 = 65534.
    /// </summary>
    public int GetCode(int a)
    {
        for (int b = 0; b < GetRanges().Count; b++)
        {
            ClassRange c = GetRanges()[b];
            if (c.End() >= a && c.Start() <= a)
            {
                if (c.ValueOffset() == 0)
                {
                    return (a + c.Delta()) & 65535;
                }

                // The offset counts bytes from this range's own slot in the offset array, so it is
                // halved and then moved back by the slots left before the values begin. With 4
                // ranges, b=1, offset 8, start 10 and a=12: d = 4+2 = 6 and k = 6-4+1 = 3, so the
                // result is values[3].
                int d = (c.ValueOffset() / 2) + (a - c.Start());
                int k = d - GetRanges().Count + b;
                if (k < 0 || k >= GetValues().Count)
                {
                    return 0;
                }

                return GetValues()[k];
            }
        }

        return 0;
    }
    public struct ClassRange
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly int start;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly int end;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly int delta;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly int valueOffset;

        public ClassRange(int a, int b, int c, int d)
        {
            start = a;
            end = b;
            delta = c;
            valueOffset = d;
        }

        public int Start()
        {
            return start;
        }

        public int End()
        {
            return end;
        }

        public int Delta()
        {
            return delta;
        }

        public int ValueOffset()
        {
            return valueOffset;
        }

        public override string ToString()
        {
            return string.Format(ResourceStrings.GetString(984709385), Start(), End(), Delta(), ValueOffset());
        }
    }

    public static ClassRangeTable Read(BigEndianReader a, EncodingFormat b, ushort c)
    {
        ushort u = a.ReadUInt16();
        int d, e;
        ushort[] f;
        ClassRange[] g;
        ushort i = a.ReadUInt16();
        // The stream stores the range count doubled; halving it gives the length of each per-range
        // array.
        e = a.ReadUInt16() / 2;
        a.ReadUInt16();
        a.ReadUInt16();
        a.ReadUInt16();
        // End codes come before start codes in the stream, with one skipped word between them; the
        // loop below pairs them back up as start j[d] and end f[d].
        f = a.ReadUInt16Array(e);
        a.ReadUInt16();
        ushort[] j = a.ReadUInt16Array(e);
        short[] l = a.ReadInt16Array(e);
        ushort[] m = a.ReadUInt16Array(e);
        // The values fill whatever length u leaves after subtracting 16 and 8 bytes per range. For
        // example, u=48 with 3 ranges gives (48-40)/2 = 4 values, and a shorter length clamps to
        // 0.
        int n = System.Math.Max(0, (u - (16 + (8 * e))) / 2);
        ushort[] p = a.ReadUInt16Array(n);
        g = new ClassRange[f.Length];
        for (d = 0; d < f.Length; d++)
        {
            ushort q = j[d];
            ushort r = f[d];
            short s = l[d];
            ushort t = m[d];
            g[d] = new ClassRange(q, r, s, t);
        }

        return new ClassRangeTable(b, c, i, g, p);
    }
}
