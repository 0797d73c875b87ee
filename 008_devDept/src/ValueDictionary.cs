/*
 * A string-keyed map of Expression2 values that is never changed after construction. WithEntry and
 * WithoutKey each build and return a new instance and leave the original untouched. The public
 * constructor copies its ComponentTypes-keyed source into a string-keyed map. FromDictionary wraps
 * the given map without copying. Equality compares contents key by key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
internal sealed class ValueDictionary : IValueProvider<IReadOnlyDictionary<string, Expression2>>, Expression2, System.IEquatable<ValueDictionary>, IEquatable<Expression2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly IReadOnlyDictionary<string, Expression2> entries;

    public ValueDictionary(IReadOnlyDictionary<ComponentTypes, Expression2> source)
    {
        if (source == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984650210));
        }

        Dictionary<string, Expression2> copy = new Dictionary<string, Expression2>(source.Count);
        // Keys are stored as their GetValue strings. If two ComponentTypes keys yield the same
        // string, the later one in enumeration order overwrites the earlier one rather than
        // throwing.
        foreach (KeyValuePair<ComponentTypes, Expression2> entry in source)
        {
            copy[entry.Key.GetValue()] = entry.Value;
        }

        this.entries = copy;
    }

    private ValueDictionary(IReadOnlyDictionary<string, Expression2> entries)
    {
        this.entries = entries;
    }

    public IReadOnlyDictionary<string, Expression2> GetValue()
    {
        return entries;
    }

    public bool TryGetEntry(ComponentTypes key, out Expression2 value)
    {
        if (key == (ComponentTypes)null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984650135));
        }

        // Looks up by the key's string form. A null key throws ArgumentNullException instead of
        // returning false.
        return GetValue().TryGetValue(key.GetValue(), out value);
    }

    public bool TryGetEntryAs<T>(ComponentTypes key, out T value) where T : Expression2
    {
        value = default(T);
        Expression2 entry;
        // An entry that is present but of another type also returns false, with value left as
        // default.
        if (this.TryGetEntry(key, out entry) && entry is T typed)
        {
            value = typed;
            return true;
        }
        return false;
    }

    public bool HasKey(ComponentTypes key)
    {
        return GetValue().ContainsKey(key.GetValue());
    }

    public ValueDictionary WithEntry(ComponentTypes key, Expression2 value)
    {
        return this.WithEntry(key.GetValue(), value);
    }

    public ValueDictionary WithEntry(string key, Expression2 value)
    {
        if (key == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984650120));
        }

        if (value == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984650173));
        }

        // The capacity leaves room for one new key. Assigning through the indexer replaces an
        // existing value for the same key rather than throwing.
        Dictionary<string, Expression2> copy = new Dictionary<string, Expression2>(GetValue().Count + 1);
        foreach (KeyValuePair<string, Expression2> entry in GetValue())
        {
            copy[entry.Key] = entry.Value;
        }

        copy[key] = value;
        return new ValueDictionary(copy);
    }

    public ValueDictionary WithoutKey(ComponentTypes key)
    {
        return this.WithoutKey(key.GetValue());
    }

    public ValueDictionary WithoutKey(string key)
    {
        if (key == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984650166));
        }

        // The capacity is one smaller only when the key is present. For example, removing "a" from
        // {a, b} gives capacity 1 and leaves {b}, while removing an absent key copies every entry.
        Dictionary<string, Expression2> copy = new Dictionary<string, Expression2>(
            GetValue().ContainsKey(key)
                ? GetValue().Count - 1
                : GetValue().Count
        );
        foreach (KeyValuePair<string, Expression2> entry in GetValue().Where(item => !item.Key.Equals(key)))
        {
            copy[entry.Key] = entry.Value;
        }

        return new ValueDictionary(copy);
    }

    public static ValueDictionary FromDictionary(IReadOnlyDictionary<string, Expression2> entries)
    {
        // The map is used as given, so later changes the caller makes to it show through this
        // instance.
        return new ValueDictionary(entries ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984650155)));
    }

    public bool Equals(Expression2 other)
    {
        return this.Equals(other as ValueDictionary);
    }

    public bool Equals(ValueDictionary other)
    {
        if (other == null)
        {
            return false;
        }

        if ((object)this == other)
        {
            return true;
        }

        // Equal counts plus every key of other being found here with an equal value together imply
        // both maps hold the same key set.
        if (GetValue().Count != other.GetValue().Count)
        {
            return false;
        }

        foreach (KeyValuePair<string, Expression2> entry in other.GetValue())
        {
            Expression2 value;
            if (!GetValue().TryGetValue(entry.Key, out value) || !value.Equals(entry.Value))
            {
                return false;
            }
        }

        return true;
    }

    public override string ToString()
    {
        // Formats each entry as key and value, then joins the pieces with a separator in the map's
        // enumeration order.
        return string.Join(ResourceStrings.GetString(984722603),
            GetValue().Select(entry => string.Format(ResourceStrings.GetString(984650227), entry.Key, entry.Value)));
    }
}
