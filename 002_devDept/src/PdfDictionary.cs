/*
 * Immutable dictionary value, used as an Expression2, keyed by the string form of PdfName keys.
 * Lookups turn a PdfName into its string with GetItem. With and WithEntry return a new instance
 * with one entry added or replaced and leave this one untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

sealed class PdfDictionary : IEquatableLookup<IReadOnlyDictionary<string, Expression2>>, Expression2, IEquatable<Expression2>
{
    readonly IReadOnlyDictionary<string, Expression2> entries;

    #region Constructors

    /// <summary>
    /// Copies the entries under each name's string key. Two names with the same string collapse
    /// into one entry, and the later one in enumeration order wins.
    /// </summary>
    public PdfDictionary(IReadOnlyDictionary<PdfName, Expression2> value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        Dictionary<string, Expression2> dic = new Dictionary<string, Expression2>(value.Count);
        foreach (KeyValuePair<PdfName, Expression2> pair in value)
        {
            dic[pair.Key.GetItem()] = pair.Value;
        }
        this.entries = dic;
    }

    /// <summary>
    /// Wraps the given dictionary without copying it, so a FromDictionary caller that keeps
    /// changing its own dictionary will see those changes here.
    /// </summary>
    PdfDictionary(IReadOnlyDictionary<string, Expression2> value)
    {
        this.entries = value;
    }

    #endregion

    public IReadOnlyDictionary<string, Expression2> GetItem() => entries;

    public bool TryGetValue3(PdfName name, out Expression2 value)
    {
        if (name == null) throw new ArgumentNullException(nameof(name));
        return GetItem().TryGetValue(name.GetItem(), out value);
    }

    /// <summary>
    /// Returns false, with value left at its default, both when the name is missing and when the
    /// stored value is not a T.
    /// </summary>
    public bool TryGetValueAs<T>(PdfName name, out T value) where T : Expression2
    {
        value = default(T);
        if (TryGetValue3(name, out Expression2 raw) && raw is T typed)
        {
            value = typed;
            return true;
        }
        return false;
    }

    public bool ContainsKey2(PdfName name) => GetItem().ContainsKey(name.GetItem());

    public PdfDictionary With(PdfName name, Expression2 value) => this.WithEntry(name.GetItem(), value);

    public PdfDictionary WithEntry(string name, Expression2 value)
    {
        var ne = new Dictionary<string, Expression2>(this.GetItem().Count + 1);
        foreach (var pair in this.GetItem())
        {
            ne[pair.Key] = pair.Value;
        }
        ne[name] = value;

        return new PdfDictionary(ne);
    }

    public static PdfDictionary FromDictionary(IReadOnlyDictionary<string, Expression2> value) => new PdfDictionary(value ?? throw new ArgumentNullException(nameof(value)));

    #region Equals(Expression2 other)

    /// <summary>
    /// Two dictionaries are equal when the other is a PdfDictionary with the same count and each of
    /// its keys maps here to a value that Equals the other's value. Entry order does not matter.
    /// </summary>
    public bool Equals(Expression2 other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        PdfDictionary thatDict = other as PdfDictionary;
        if (thatDict == null)
        {
            return false;
        }

        if (this.GetItem().Count != thatDict.GetItem().Count)
        {
            return false;
        }

        foreach (var pair in thatDict.GetItem())
        {
            if (!this.GetItem().TryGetValue(pair.Key, out Expression2 thisValue)
                || !thisValue.Equals(pair.Value))
            {
                return false;
            }
        }

        return true;
    }

    #endregion

    #region override ToString()

    public override string ToString()
    {
        return String.Join(",", GetItem().Select(a => $"{a.Key}: {a.Value}"));
    }

    #endregion
}
