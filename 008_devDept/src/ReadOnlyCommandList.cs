/// <summary>
/// Immutable expression list that is itself an Expression2. The constructor copies the input,
/// folding each run of numeric, numeric, KnownIdentifier14 into one FontCollection keyed by the two
/// numbers. Equality compares the lists element by element.
/// </summary>
internal sealed class ReadOnlyCommandList : IValueProvider<System.Collections.Generic.IReadOnlyList<Expression2>>, Expression2, System.IEquatable<Expression2>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly System.Collections.Generic.IReadOnlyList<Expression2> items;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int count;

    public ReadOnlyCommandList(System.Collections.Generic.IReadOnlyList<Expression2> a)
    {
        if (a == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984650183));
        }

        // Folding looks back at the input rather than the output. This works because numerics just
        // before the identifier were copied unchanged, so the last two output entries are those
        // same numbers. For example, [5, 0, KnownIdentifier14] becomes [FontCollection(NodeKey(5,
        // 0))], while [x, 0, KnownIdentifier14] with x not numeric is copied as it is.
        System.Collections.Generic.List<Expression2> b = new System.Collections.Generic.List<Expression2>(a.Count);
        for (int c = 0; c < a.Count; c++)
        {
            Expression2 d = a[c];
            if (c >= 2 && d == Identifier2.KnownIdentifier14)
            {
                NumericObject e = a[c - 1] as NumericObject;
                if (e != null)
                {
                    NumericObject f = a[c - 2] as NumericObject;
                    if (f != null)
                    {
                        b.RemoveRange(b.Count - 2, 2);
                        b.Add(new FontCollection(new NodeKey(f.ToLong(), e.ToInt())));
                        continue;
                    }
                }
            }

            b.Add(d);
        }

        items = b;
        // Cached after folding, so it holds the folded length, not the input's length.
        count = GetValue().Count;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public System.Collections.Generic.IReadOnlyList<Expression2> GetValue()
    {
        return items;
    }

    public int GetCount()
    {
        return count;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never), System.Runtime.CompilerServices.IndexerName("Item")]
    public Expression2 this[int a]
    {
        get
        {
            return GetValue()[a];
        }
    }

    public override string ToString()
    {
        // Each element is followed by a comma unless it is last, and then by a space, so elements
        // A and B give the prefix plus "A, B ]".
        System.Text.StringBuilder a = new System.Text.StringBuilder(ResourceStrings.GetString(984650232));
        for (int b = 0; b < GetValue().Count; b++)
        {
            Expression2 c = GetValue()[b];
            _ = a.Append(c);
            if (b < GetValue().Count - 1)
            {
                _ = a.Append(',');
            }

            _ = a.Append(' ');
        }

        _ = a.Append(']');
        return a.ToString();
    }

    public bool Equals(Expression2 a)
    {
        // Checks reference equality first, then type, count and per-element Equals in order; any
        // other Expression2 type is never equal.
        if (this == a)
        {
            return true;
        }

        ReadOnlyCommandList b = a as ReadOnlyCommandList;
        if (b == null)
        {
            return false;
        }

        if (b.GetCount() != GetCount())
        {
            return false;
        }

        for (int c = 0; c < GetCount(); c++)
        {
            if (!GetValue()[c].Equals(b[c]))
            {
                return false;
            }
        }

        return true;
    }
}
