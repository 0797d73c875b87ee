/*
 * Wraps a string-keyed dictionary of Expression2 values: the public constructor copies entries
 * from InternedString keys into a fresh dictionary, while FromDictionary wraps an existing one.
 * With and Without leave the current map unchanged; each copies the entries into a new dictionary,
 * applies one insertion or removal and returns a new PropertyMap. Lookups turn an InternedString
 * key into its string through GetValue before searching. Equality compares keys and values
 * regardless of order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal sealed class PropertyMap : 
  IValueProvider<IReadOnlyDictionary<string, Expression2>>,
  Expression2,
  IEquatable<Expression2>,
  IEquatable<PropertyMap>
{
  [DebuggerBrowsable (DebuggerBrowsableState.Never)]
  private readonly IReadOnlyDictionary<string, Expression2> entries;

  /// <summary>
  /// If two InternedString keys give the same string, the indexer assignment keeps the value
  /// enumerated last instead of throwing; an empty source yields an empty map.
  /// </summary>
  public PropertyMap (IReadOnlyDictionary<InternedString, Expression2> source)
  {
    if (source == null)
      throw new ArgumentNullException (StringTable.lha (873967015));
    Dictionary<string, Expression2> dictionary = new Dictionary<string, Expression2> (source.Count);
    foreach (KeyValuePair<InternedString, Expression2> keyValuePair in (IEnumerable<KeyValuePair<InternedString, Expression2>>) source)
      dictionary[keyValuePair.Key.GetValue()] = keyValuePair.Value;
    this.entries = (IReadOnlyDictionary<string, Expression2>) dictionary;
  }

  /// <summary>
  /// Stores the given dictionary itself with no copy, so a FromDictionary caller that later changes
  /// its dictionary changes this map too.
  /// </summary>
  private PropertyMap (IReadOnlyDictionary<string, Expression2> values) => this.entries = values;

  [SpecialName]
  public IReadOnlyDictionary<string, Expression2> GetValue() => this.entries;

  public bool TryGet (InternedString key, out Expression2 value)
  {
    if (key == null)
      throw new ArgumentNullException (StringTable.lha (873966994));
    return this.GetValue().TryGetValue (key.GetValue(), out value);
  }

  /// <summary>
  /// Returns false with value left at default(T) both when the key is absent and when the stored
  /// value is not a T.
  /// </summary>
  public bool TryGetAs<T> (InternedString key, out T value) where T : Expression2
  {
    value = default (T);
    Expression2 found;
    T obj;
    if (this.TryGet (key, out found) && (object) found is T)
      obj = (T) (object) found;
    else
      return false;
    value = obj;
    return true;
  }

  public bool ContainsKey2 (InternedString key) => this.GetValue().ContainsKey (key.GetValue());

  public PropertyMap With (InternedString key, Expression2 value) => this.With (key.GetValue(), value);

  /// <summary>
  /// Example: on {a: x}, With("a", y) builds {a: y} of count 1 and With("b", y) builds {a: x, b:
  /// y}; the original keeps {a: x} because entries are copied before the assignment.
  /// </summary>
  public PropertyMap With (string key, Expression2 value)
  {
    if (key == null)
      throw new ArgumentNullException (StringTable.lha (873967001));
    if (value == null)
      throw new ArgumentNullException (StringTable.lha (873966980));
    Dictionary<string, Expression2> dictionary = new Dictionary<string, Expression2> (this.GetValue().Count + 1);
    foreach (KeyValuePair<string, Expression2> keyValuePair in (IEnumerable<KeyValuePair<string, Expression2>>) this.GetValue())
      dictionary[keyValuePair.Key] = keyValuePair.Value;
    dictionary[key] = value;
    return new PropertyMap ((IReadOnlyDictionary<string, Expression2>) dictionary);
  }

  public PropertyMap Without (InternedString key) => this.Without (key.GetValue());

  public PropertyMap Without (string key)
  {
    PropertyMap.KeyFilter keyFilter = new PropertyMap.KeyFilter ();
    keyFilter.Key = key;
    if (keyFilter.Key == null)
      throw new ArgumentNullException (StringTable.lha (873967091));
    // Capacity is one less than the count only when the key is present, so removing an absent key
    // copies every entry into a same-sized map.
    Dictionary<string, Expression2> dictionary = new Dictionary<string, Expression2> (this.GetValue().ContainsKey (keyFilter.Key) ? this.GetValue().Count - 1 : this.GetValue().Count);
    // A new KeyFilter captures the key on each call, and its delegate is created on first use;
    // IsNotKey compares with ordinal, case-sensitive string equality.
    using (IEnumerator<KeyValuePair<string, Expression2>> enumerator = System.Linq.Enumerable.Where<KeyValuePair<string, Expression2>> ((IEnumerable<KeyValuePair<string, Expression2>>) this.GetValue(), keyFilter.Filter ?? (keyFilter.Filter = new Func<KeyValuePair<string, Expression2>, bool> (keyFilter.IsNotKey))).GetEnumerator ())
    {
      while (enumerator.MoveNext ())
      {
        KeyValuePair<string, Expression2> current = enumerator.Current;
        dictionary[current.Key] = current.Value;
      }
    }
    return new PropertyMap ((IReadOnlyDictionary<string, Expression2>) dictionary);
  }

  public static PropertyMap FromDictionary (IReadOnlyDictionary<string, Expression2> values) => new PropertyMap (values ?? throw new ArgumentNullException (StringTable.lha (873967102)));

  public bool Equals (Expression2 other) => this.Equals (other as PropertyMap);

  /// <summary>
  /// Each of other's keys is looked up here and this map's value's Equals is called, so order does
  /// not matter; with equal counts, finding every key of other shows both key sets match.
  /// </summary>
  public bool Equals (PropertyMap other)
  {
    if (other == null)
      return false;
    if (this == other)
      return true;
    if (this.GetValue().Count != other.GetValue().Count)
      return false;
    foreach (KeyValuePair<string, Expression2> keyValuePair in (IEnumerable<KeyValuePair<string, Expression2>>) other.GetValue())
    {
      Expression2 value;
      if (!this.GetValue().TryGetValue (keyValuePair.Key, out value) || !value.Equals (keyValuePair.Value))
        return false;
    }
    return true;
  }

  /// <summary>
  /// Pairs appear in dictionary enumeration order, each formatted by FormatPair; the delegate is
  /// built on first call and reused from a static field.
  /// </summary>
  public override string ToString () => string.Join (StringTable.lha (873895944), System.Linq.Enumerable.Select<KeyValuePair<string, Expression2>, string> ((IEnumerable<KeyValuePair<string, Expression2>>) this.GetValue(), PropertyMap.PairFormatter.CachedFormat ?? (PropertyMap.PairFormatter.CachedFormat = new Func<KeyValuePair<string, Expression2>, string> (PropertyMap.PairFormatter.Instance.FormatPair))));

  [Serializable]
  private sealed class PairFormatter
  {
    public static Func<KeyValuePair<string, Expression2>, string> CachedFormat;
    public static readonly PropertyMap.PairFormatter Instance = new PropertyMap.PairFormatter ();

    public PairFormatter ()
    {
    }

    internal string FormatPair (KeyValuePair<string, Expression2> pair) => string.Format (StringTable.lha (873967030), (object) pair.Key, (object) pair.Value);
  }

  private sealed class KeyFilter
  {
    public string Key;
    public Func<KeyValuePair<string, Expression2>, bool> Filter;

    public KeyFilter ()
    {
    }

    internal bool IsNotKey (KeyValuePair<string, Expression2> pair) => !pair.Key.Equals (this.Key);
  }
}
