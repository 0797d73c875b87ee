/*
 * Wraps a string as an expression value that compares by its text. Each construction records the
 * text in a static, lock-guarded dictionary and keeps the first string instance seen for it, so
 * equal texts share one string object. Intern returns one of 21 preset static instances when the
 * text matches its resource string, and otherwise builds a new wrapper. Equality and hashing both
 * go by the wrapped text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Identifier2 : IValueProvider<string>, Expression2, IEquatable<Expression2>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly object syncRoot = new();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly Dictionary<string, string> internedValues = new();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier1 = new(ResourceStrings.GetString(984699762));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier2 = new(ResourceStrings.GetString(984708351));
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier3 = new(ResourceStrings.GetString(984708298));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier4 = new(ResourceStrings.GetString(984688520));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier5 = new(ResourceStrings.GetString(984677302));
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier6 = new(ResourceStrings.GetString(984658661));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier7 = new(ResourceStrings.GetString(984677290));
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier8 = new(ResourceStrings.GetString(984699749));
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier9 = new(ResourceStrings.GetString(984697345));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier10 = new(ResourceStrings.GetString(984692503));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier11 = new(ResourceStrings.GetString(984688591));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier12 = new(ResourceStrings.GetString(984692255));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier13 = new(ResourceStrings.GetString(984692543));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier14 = new(ResourceStrings.GetString(984692247));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier15 = new(ResourceStrings.GetString(984699320));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier16 = new(ResourceStrings.GetString(984677466));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier17 = new(ResourceStrings.GetString(984722959));
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier18 = new(ResourceStrings.GetString(984721575));
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier19 = new(ResourceStrings.GetString(984699912));
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier20 = new(ResourceStrings.GetString(984698956));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Identifier2 KnownIdentifier21 = new(ResourceStrings.GetString(984655334));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly string value;

	/// <summary>
	/// Looks s up under the lock. The first call for a given text stores s itself. Later calls with
	/// an equal but separate string object take the stored one, so value refers to the first
	/// instance seen.
	/// </summary>
	private Identifier2(string s)
	{
		string interned;
		lock (syncRoot)
		{
			if (!internedValues.TryGetValue(key: s, value: out interned))
			{
				interned = s;

				internedValues.Add(key: s, value: interned);
			}
		}

		value = interned;
	}

	public string GetValue()
	{
		return this.value;
	}

	/// <summary>
	/// Compares text ordinally against the preset texts in order 1 to 21 and returns the first
	/// match. Any other text gets a new instance, so interning the same unknown text twice yields
	/// two objects that are equal but not the same reference.
	/// </summary>
	public static Identifier2 Intern(string text)
	{
		if (text == null)
			throw new ArgumentNullException(ResourceStrings.GetString(984677451));

		if (text == ResourceStrings.GetString(984699762))
			return KnownIdentifier1;
		if (text == ResourceStrings.GetString(984708351))
			return KnownIdentifier2;
		if (text == ResourceStrings.GetString(984708298))
			return KnownIdentifier3;
		if (text == ResourceStrings.GetString(984688520))
			return KnownIdentifier4;
		if (text == ResourceStrings.GetString(984677302))
			return KnownIdentifier5;
		if (text == ResourceStrings.GetString(984658661))
			return KnownIdentifier6;
		if (text == ResourceStrings.GetString(984677290))
			return KnownIdentifier7;
		if (text == ResourceStrings.GetString(984699749))
			return KnownIdentifier8;
		if (text == ResourceStrings.GetString(984697345))
			return KnownIdentifier9;
		if (text == ResourceStrings.GetString(984692503))
			return KnownIdentifier10;
		if (text == ResourceStrings.GetString(984688591))
			return KnownIdentifier11;
		if (text == ResourceStrings.GetString(984692255))
			return KnownIdentifier12;
		if (text == ResourceStrings.GetString(984692543))
			return KnownIdentifier13;
		if (text == ResourceStrings.GetString(984692247))
			return KnownIdentifier14;
		if (text == ResourceStrings.GetString(984699320))
			return KnownIdentifier15;
		if (text == ResourceStrings.GetString(984677466))
			return KnownIdentifier16;
		if (text == ResourceStrings.GetString(984722959))
			return KnownIdentifier17;
		if (text == ResourceStrings.GetString(984721575))
			return KnownIdentifier18;
		if (text == ResourceStrings.GetString(984699912))
			return KnownIdentifier19;
		if (text == ResourceStrings.GetString(984698956))
			return KnownIdentifier20;
		if (text == ResourceStrings.GetString(984655334))
			return KnownIdentifier21;

		return new Identifier2(text);
	}

	public bool Equals(Expression2 other)
	{
		// The casts force a reference comparison, so an instance compared with itself returns true
		// without reading its text.
		if ((object)this == (object)other)
		{
			return true;
		}

		// Null and any other Expression2 type compare unequal.
		if (other is not Identifier2 identifier)
		{
			return false;
		}

		// This ordinal text comparison matches GetHashCode below, so equal instances hash alike.
		return GetValue() == identifier.GetValue();
	}

	public override bool Equals(object obj)
	{
		// An obj that is not an Expression2 becomes null through the as cast and so compares
		// unequal.
		return Equals(obj as Expression2);
	}

	public override int GetHashCode()
	{
		return GetValue().GetHashCode();
	}

	public override string ToString()
	{
		return GetValue();
	}
}
