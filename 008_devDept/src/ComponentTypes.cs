#pragma warning disable
using System;
using System.Collections.Concurrent;

/// <summary>
/// Sealed, so the as ComponentTypes casts in the Equals overloads match only this exact type, and
/// no subclass can change how equality or hashing behave. GetValue implements
/// IValueProvider&lt;string&gt;, and Equals(Expression2) implements IEquatable&lt;Expression2&gt;.
/// The constructor is private, so instances come only from the static fields below and from
/// FromString.
/// </summary>
internal sealed class ComponentTypes : IValueProvider<string>, Expression2, IEquatable<Expression2>
{
	/// <summary>
	/// The wrapped text, set once in the constructor and never changed afterwards. It is never null
	/// in a constructed instance. The constructor first uses the same argument as a
	/// ConcurrentDictionary key, and that indexer throws ArgumentNullException on a null key before
	/// this field is assigned. GetHashCode relies on this, because it calls GetHashCode on the
	/// value without a null check. The attribute only hides the field from debugger variable
	/// windows.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly string value;
	/// <summary>
	/// Builds display text as a fixed prefix followed by the wrapped value. The prefix comes from
	/// ResourceStrings.GetString on every call; nothing caches it. The result differs from GetValue
	/// and the implicit string conversion, which both return the bare value. Code that needs the
	/// raw text for comparison, storage or FromString should therefore use those and not ToString.
	/// For the member built from string.Empty the result is the prefix alone.
	/// </summary>
	public override string ToString()
	{
		return ResourceStrings.GetString(984698909) + GetValue();
	}

	/// <summary>
	/// Private, so outside code cannot make a second object for a string directly; only the static
	/// fields and FromString call it. Registration overwrites: the dictionary indexer replaces any
	/// existing entry with an equal key. If two constructions carry equal text, the dictionary
	/// keeps the later object. The earlier object still exists, and it still compares equal to the
	/// later one by value.
	/// </summary>
	private ComponentTypes(string value)
	{
		// The key is the constructor argument, not the field, so the order of these two statements
		// does not change which key is stored. A null argument makes the indexer throw
		// ArgumentNullException at this point, which ends construction before the value field is
		// ever assigned. The dictionary stores a reference to the same string object the field
		// receives, so no second copy of the text is kept.
		instances[value] = this;
		this.value = value;
	}

	/// <summary>
	/// Shared registry from text to instance, filled by every constructor call and read by
	/// FromString. Static field initializers run in textual order, so this declaration must stay
	/// above Type1. If it were moved below any field, it would still be null when that field's
	/// constructor ran. The indexer call would then throw NullReferenceException, the type would
	/// fail to initialize, and every later use of the class would throw
	/// TypeInitializationException. The dictionary uses the default string comparer, which is
	/// ordinal and case-sensitive, the same comparison Equals uses.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static readonly ConcurrentDictionary<string, ComponentTypes> instances = new ConcurrentDictionary<string, ComponentTypes>();

	/// <summary>
	/// The first predeclared member. Each of these fields is built once, during type
	/// initialization: its argument goes to ResourceStrings.GetString, and the result goes to the
	/// constructor, which registers the new object under that text. The resolved text is stored, so
	/// GetValue never calls GetString again for this field. The type has no static constructor. The
	/// runtime therefore runs all of these initializers before the first access to any static
	/// field, including the registry that FromString reads.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type1 = new ComponentTypes(ResourceStrings.GetString(984692103));

	/// <summary>
	/// If ResourceStrings.GetString throws for this or any other field, the exception escapes the
	/// type initializer. The runtime then reports TypeInitializationException on that access and on
	/// every later one for the rest of the process, and the fields declared after the failing one
	/// are never built. All fields share one initializer, so a single failing lookup makes the
	/// whole type unusable, not just one member.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type2 = new ComponentTypes(ResourceStrings.GetString(984650314));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type3 = new ComponentTypes(ResourceStrings.GetString(984650365));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type4 = new ComponentTypes(ResourceStrings.GetString(984650354));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type5 = new ComponentTypes(ResourceStrings.GetString(984650269));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type6 = new ComponentTypes(ResourceStrings.GetString(984650247));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type7 = new ComponentTypes(ResourceStrings.GetString(984650285));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type8 = new ComponentTypes(ResourceStrings.GetString(984650452));

	/// <summary>
	/// If GetString returns null for this argument, the constructor's dictionary write throws
	/// ArgumentNullException. That fails type initialization in the same way as an exception from
	/// GetString itself. Every field therefore needs text that is not null, though the text may be
	/// empty, as one member shows further down.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type9 = new ComponentTypes(ResourceStrings.GetString(984650432));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type10 = new ComponentTypes(ResourceStrings.GetString(984650484));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type11 = new ComponentTypes(ResourceStrings.GetString(984650472));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type12 = new ComponentTypes(ResourceStrings.GetString(984650396));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type13 = new ComponentTypes(ResourceStrings.GetString(984650390));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type14 = new ComponentTypes(ResourceStrings.GetString(984684552));

	/// <summary>
	/// Because ComponentTypes is a class, default(ComponentTypes) is null, not any of these
	/// members. An uninitialized variable, a fresh array element or a missing dictionary value of
	/// this type is null. It does not silently stand for this or any other member.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type15 = new ComponentTypes(ResourceStrings.GetString(984650376));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type16 = new ComponentTypes(ResourceStrings.GetString(984650424));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type17 = new ComponentTypes(ResourceStrings.GetString(984650419));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type18 = new ComponentTypes(ResourceStrings.GetString(984650407));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type19 = new ComponentTypes(ResourceStrings.GetString(984650586));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type20 = new ComponentTypes(ResourceStrings.GetString(984650570));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type21 = new ComponentTypes(ResourceStrings.GetString(984650621));

	/// <summary>
	/// A member's place in the registry depends only on its resolved text. If two of these fields
	/// resolve to equal strings, the later field overwrites the registry entry, and FromString on
	/// that text returns the later object. Both fields still compare equal with == and Equals.
	/// ReferenceEquals between a parsed value and the earlier field would be false, though.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type22 = new ComponentTypes(ResourceStrings.GetString(984650609));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type23 = new ComponentTypes(ResourceStrings.GetString(984650603));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type24 = new ComponentTypes(ResourceStrings.GetString(984650526));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type25 = new ComponentTypes(ResourceStrings.GetString(984650511));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type26 = new ComponentTypes(ResourceStrings.GetString(984650502));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type27 = new ComponentTypes(ResourceStrings.GetString(984650549));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type28 = new ComponentTypes(ResourceStrings.GetString(984650528));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type29 = new ComponentTypes(ResourceStrings.GetString(984650714));

	/// <summary>
	/// Static readonly fields are not compile-time constants. So these members cannot be default
	/// values for optional parameters, nor arguments to attributes. Code that needs a default
	/// member has to take a null or overload and supply the field inside the method body.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type30 = new ComponentTypes(ResourceStrings.GetString(984650694));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type31 = new ComponentTypes(ResourceStrings.GetString(984650744));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type32 = new ComponentTypes(ResourceStrings.GetString(984650729));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type33 = new ComponentTypes(ResourceStrings.GetString(984741583));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type34 = new ComponentTypes(ResourceStrings.GetString(984650649));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type35 = new ComponentTypes(ResourceStrings.GetString(984692159));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type36 = new ComponentTypes(ResourceStrings.GetString(984650638));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type37 = new ComponentTypes(ResourceStrings.GetString(984650681));

	/// <summary>
	/// For the same reason, these members cannot be constant case labels in a switch statement or
	/// constant patterns. Comparisons against them go through == or Equals, or a pattern with a
	/// when clause that uses them. Both compare the wrapped text, so a value from FromString
	/// matches this field whether or not it is the same object.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type38 = new ComponentTypes(ResourceStrings.GetString(984650666));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type39 = new ComponentTypes(ResourceStrings.GetString(984650843));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type40 = new ComponentTypes(ResourceStrings.GetString(984650827));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type41 = new ComponentTypes(ResourceStrings.GetString(984650876));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type42 = new ComponentTypes(ResourceStrings.GetString(984650871));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type43 = new ComponentTypes(ResourceStrings.GetString(984650862));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type44 = new ComponentTypes(ResourceStrings.GetString(984650781));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type45 = new ComponentTypes(ResourceStrings.GetString(984650772));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type46 = new ComponentTypes(ResourceStrings.GetString(984650813));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type47 = new ComponentTypes(ResourceStrings.GetString(984650789));

	/// <summary>
	/// Comparison is ordinal, so the current culture has no effect on whether a value equals this
	/// field. The same text compares the same way on every machine and thread, whatever culture
	/// settings are in force.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type48 = new ComponentTypes(ResourceStrings.GetString(984650967));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type49 = new ComponentTypes(ResourceStrings.GetString(984650947));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type50 = new ComponentTypes(ResourceStrings.GetString(984650992));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type51 = new ComponentTypes(ResourceStrings.GetString(984650979));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type52 = new ComponentTypes(ResourceStrings.GetString(984650896));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type53 = new ComponentTypes(ResourceStrings.GetString(984650891));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type54 = new ComponentTypes(ResourceStrings.GetString(984650942));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type55 = new ComponentTypes(ResourceStrings.GetString(984650925));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type56 = new ComponentTypes(ResourceStrings.GetString(984650912));

	/// <summary>
	/// The implicit conversion to string lets this field be passed wherever a string is expected,
	/// and what arrives is the bare resolved text from GetValue. String interpolation instead
	/// formats the object itself and so goes through ToString, which adds the prefix. The two ways
	/// of turning a member into text give different results.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type57 = new ComponentTypes(ResourceStrings.GetString(984651098));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type58 = new ComponentTypes(ResourceStrings.GetString(984651085));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type59 = new ComponentTypes(ResourceStrings.GetString(984651079));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type60 = new ComponentTypes(ResourceStrings.GetString(984692151));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type61 = new ComponentTypes(ResourceStrings.GetString(984651127));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type62 = new ComponentTypes(ResourceStrings.GetString(984651118));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type63 = new ComponentTypes(ResourceStrings.GetString(984651105));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type64 = new ComponentTypes(ResourceStrings.GetString(984651032));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type65 = new ComponentTypes(ResourceStrings.GetString(984651027));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type66 = new ComponentTypes(ResourceStrings.GetString(984651009));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type67 = new ComponentTypes(ResourceStrings.GetString(984651060));

	/// <summary>
	/// The == operator returns true at once when both operands are the same object, without reading
	/// either text. That is the usual case for a member taken from this field or returned by
	/// FromString for this field's text. Distinct objects fall through to the ordinal string
	/// comparison.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type68 = new ComponentTypes(ResourceStrings.GetString(984687232));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type69 = new ComponentTypes(ResourceStrings.GetString(984651054));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type70 = new ComponentTypes(ResourceStrings.GetString(984651042));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type71 = new ComponentTypes(ResourceStrings.GetString(984651216));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type72 = new ComponentTypes(ResourceStrings.GetString(984651263));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type73 = new ComponentTypes(ResourceStrings.GetString(984651249));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type74 = new ComponentTypes(ResourceStrings.GetString(984651234));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type75 = new ComponentTypes(ResourceStrings.GetString(984651157));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type76 = new ComponentTypes(ResourceStrings.GetString(984651151));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type77 = new ComponentTypes(ResourceStrings.GetString(984651142));

	/// <summary>
	/// Equality is ordinal and case-sensitive, with no trimming or normalization. FromString
	/// returns this field only for text that matches its resolved string character for character.
	/// Text that differs only in letter case or surrounding spaces yields a separate, unequal
	/// instance, which is then registered on its own.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type78 = new ComponentTypes(ResourceStrings.GetString(984651190));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type79 = new ComponentTypes(ResourceStrings.GetString(984651172));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type80 = new ComponentTypes(ResourceStrings.GetString(984651350));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type81 = new ComponentTypes(ResourceStrings.GetString(984651331));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type82 = new ComponentTypes(ResourceStrings.GetString(984651375));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type83 = new ComponentTypes(ResourceStrings.GetString(984651288));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type84 = new ComponentTypes(ResourceStrings.GetString(984651278));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type85 = new ComponentTypes(ResourceStrings.GetString(984651320));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type86 = new ComponentTypes(ResourceStrings.GetString(984651944));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type87 = new ComponentTypes(ResourceStrings.GetString(984651311));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type88 = new ComponentTypes(ResourceStrings.GetString(984651298));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type89 = new ComponentTypes(ResourceStrings.GetString(984651477));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type90 = new ComponentTypes(ResourceStrings.GetString(984651470));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type91 = new ComponentTypes(ResourceStrings.GetString(984651458));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type92 = new ComponentTypes(ResourceStrings.GetString(984651979));

	/// <summary>
	/// Hash codes come from the resolved text, so this field and any other instance with the same
	/// text hash alike. Members can be keys in a Dictionary or HashSet alongside values from
	/// FromString. Such a set holds at most one entry per distinct text, whichever object was added
	/// first.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type93 = new ComponentTypes(ResourceStrings.GetString(984652024));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type94 = new ComponentTypes(ResourceStrings.GetString(984696630));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type95 = new ComponentTypes(ResourceStrings.GetString(984651511));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type96 = new ComponentTypes(ResourceStrings.GetString(984651502));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type97 = new ComponentTypes(ResourceStrings.GetString(984651422));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type98 = new ComponentTypes(ResourceStrings.GetString(984651401));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type99 = new ComponentTypes(ResourceStrings.GetString(984651449));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type100 = new ComponentTypes(ResourceStrings.GetString(984651436));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type101 = new ComponentTypes(ResourceStrings.GetString(984651615));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type102 = new ComponentTypes(ResourceStrings.GetString(984651597));

	/// <summary>
	/// The registry entry for this field and the field itself refer to the same object. A
	/// FromString call with this text returns a reference that can be compared with ReferenceEquals
	/// as well as ==, unless a later field with equal text has taken the entry over.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type103 = new ComponentTypes(ResourceStrings.GetString(984651644));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type104 = new ComponentTypes(ResourceStrings.GetString(984651631));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type105 = new ComponentTypes(ResourceStrings.GetString(984651545));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type106 = new ComponentTypes(ResourceStrings.GetString(984651534));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type107 = new ComponentTypes(ResourceStrings.GetString(984651581));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type108 = new ComponentTypes(ResourceStrings.GetString(984651569));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type109 = new ComponentTypes(ResourceStrings.GetString(984741508));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type110 = new ComponentTypes(ResourceStrings.GetString(984741601));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type111 = new ComponentTypes(ResourceStrings.GetString(984651560));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type112 = new ComponentTypes(ResourceStrings.GetString(984651742));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type113 = new ComponentTypes(ResourceStrings.GetString(984651730));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type114 = new ComponentTypes(ResourceStrings.GetString(984651769));

	/// <summary>
	/// The class exposes no member that lists these fields, and the registry that holds them is
	/// private. Anything that needs every predeclared member has to name the fields itself. The
	/// registry would in any case also hold instances added later by FromString, so its contents
	/// are not limited to this list.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type115 = new ComponentTypes(ResourceStrings.GetString(984699612));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type116 = new ComponentTypes(ResourceStrings.GetString(984728211));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type117 = new ComponentTypes(ResourceStrings.GetString(984651755));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type118 = new ComponentTypes(ResourceStrings.GetString(984651746));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type119 = new ComponentTypes(ResourceStrings.GetString(984651665));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type120 = new ComponentTypes(ResourceStrings.GetString(984651658));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type121 = new ComponentTypes(ResourceStrings.GetString(984651706));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type122 = new ComponentTypes(ResourceStrings.GetString(984651692));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type123 = new ComponentTypes(ResourceStrings.GetString(984651683));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type124 = new ComponentTypes(ResourceStrings.GetString(984672333));

	/// <summary>
	/// Equality is symmetric and transitive. a.Equals(b) and b.Equals(a) both reduce to
	/// string.Equals on the same two texts. For non-null members, == gives the same answer in
	/// either operand order, so code may put this field on either side of a comparison.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type125 = new ComponentTypes(ResourceStrings.GetString(984672323));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type126 = new ComponentTypes(ResourceStrings.GetString(984672365));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type127 = new ComponentTypes(ResourceStrings.GetString(984672287));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type128 = new ComponentTypes(ResourceStrings.GetString(984672270));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type129 = new ComponentTypes(ResourceStrings.GetString(984672259));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type130 = new ComponentTypes(ResourceStrings.GetString(984672297));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type131 = new ComponentTypes(ResourceStrings.GetString(984672479));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type132 = new ComponentTypes(ResourceStrings.GetString(984672464));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type133 = new ComponentTypes(ResourceStrings.GetString(984672504));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type134 = new ComponentTypes(ResourceStrings.GetString(984672492));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type135 = new ComponentTypes(ResourceStrings.GetString(984672415));

	/// <summary>
	/// To add a member, add another field of this shape anywhere below the registry declaration.
	/// Its position among the other fields matters only when its text equals another field's text,
	/// because the later declaration then owns the registry entry that FromString returns.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type136 = new ComponentTypes(ResourceStrings.GetString(984672398));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type137 = new ComponentTypes(ResourceStrings.GetString(984672444));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type138 = new ComponentTypes(ResourceStrings.GetString(984672428));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type139 = new ComponentTypes(ResourceStrings.GetString(984672423));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type140 = new ComponentTypes(ResourceStrings.GetString(984672598));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type141 = new ComponentTypes(ResourceStrings.GetString(984672576));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type142 = new ComponentTypes(ResourceStrings.GetString(984672621));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type143 = new ComponentTypes(ResourceStrings.GetString(984672541));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type144 = new ComponentTypes(ResourceStrings.GetString(984672534));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type145 = new ComponentTypes(ResourceStrings.GetString(984672517));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type146 = new ComponentTypes(ResourceStrings.GetString(984672568));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type147 = new ComponentTypes(ResourceStrings.GetString(984672559));

	/// <summary>
	/// The wrapped text may contain any characters, and nothing here normalizes it. Two strings
	/// that look the same but use different Unicode code points, such as a precomposed letter and a
	/// letter followed by a combining mark, become different, unequal members.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type148 = new ComponentTypes(ResourceStrings.GetString(984672735));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type149 = new ComponentTypes(ResourceStrings.GetString(984672709));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type150 = new ComponentTypes(ResourceStrings.GetString(984672764));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type151 = new ComponentTypes(ResourceStrings.GetString(984672759));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type152 = new ComponentTypes(ResourceStrings.GetString(984672745));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type153 = new ComponentTypes(ResourceStrings.GetString(984672671));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type154 = new ComponentTypes(ResourceStrings.GetString(984672649));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type155 = new ComponentTypes(ResourceStrings.GetString(984672698));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type156 = new ComponentTypes(ResourceStrings.GetString(984672681));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type157 = new ComponentTypes(ResourceStrings.GetString(984672860));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type158 = new ComponentTypes(ResourceStrings.GetString(984699175));

	/// <summary>
	/// Field names carry no weight in the code: nothing reads them, and equality, hashing and
	/// lookup use only the resolved text. Renaming a field changes the callers that refer to it by
	/// name, but not how any value compares or which object FromString returns.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type159 = new ComponentTypes(ResourceStrings.GetString(984672854));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type160 = new ComponentTypes(ResourceStrings.GetString(984672841));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type161 = new ComponentTypes(ResourceStrings.GetString(984672832));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type162 = new ComponentTypes(ResourceStrings.GetString(984672887));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type163 = new ComponentTypes(ResourceStrings.GetString(984672873));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type164 = new ComponentTypes(ResourceStrings.GetString(984672864));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type165 = new ComponentTypes(ResourceStrings.GetString(984672795));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type166 = new ComponentTypes(ResourceStrings.GetString(984692143));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type167 = new ComponentTypes(ResourceStrings.GetString(984672781));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type168 = new ComponentTypes(ResourceStrings.GetString(984672831));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type169 = new ComponentTypes(ResourceStrings.GetString(984672822));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type170 = new ComponentTypes(ResourceStrings.GetString(984672805));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type171 = new ComponentTypes(ResourceStrings.GetString(984672982));

	/// <summary>
	/// The only member built from string.Empty; no resource lookup is involved. FromString with an
	/// empty string returns whichever instance owns the empty key in the registry. GetValue and the
	/// implicit conversion return an empty string, and ToString returns only the prefix. A null
	/// reference is a different case: == treats null as unequal to this member.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type172 = new ComponentTypes(string.Empty);

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type173 = new ComponentTypes(ResourceStrings.GetString(984672962));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type174 = new ComponentTypes(ResourceStrings.GetString(984673009));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type175 = new ComponentTypes(ResourceStrings.GetString(984672926));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type176 = new ComponentTypes(ResourceStrings.GetString(984672911));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type177 = new ComponentTypes(ResourceStrings.GetString(984672953));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type178 = new ComponentTypes(ResourceStrings.GetString(984672939));

	/// <summary>
	/// Type initialization runs once, and the runtime blocks other threads until it finishes. So
	/// the registry writes made while these fields are built never interleave with each other. Only
	/// writes made later through FromString can happen on several threads at once.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type179 = new ComponentTypes(ResourceStrings.GetString(984673115));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type180 = new ComponentTypes(ResourceStrings.GetString(984673099));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type181 = new ComponentTypes(ResourceStrings.GetString(984673145));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type182 = new ComponentTypes(ResourceStrings.GetString(984673127));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type183 = new ComponentTypes(ResourceStrings.GetString(984673047));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type184 = new ComponentTypes(ResourceStrings.GetString(984673027));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type185 = new ComponentTypes(ResourceStrings.GetString(984673075));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type186 = new ComponentTypes(ResourceStrings.GetString(984673059));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type187 = new ComponentTypes(ResourceStrings.GetString(984673238));

	/// <summary>
	/// Each predeclared field and its registry entry are created by the same constructor call. Once
	/// initialization has finished, no field exists without its entry, and the registry never holds
	/// a predeclared text without the object built for it.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type188 = new ComponentTypes(ResourceStrings.GetString(984692135));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type189 = new ComponentTypes(ResourceStrings.GetString(984673220));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type190 = new ComponentTypes(ResourceStrings.GetString(984673265));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type191 = new ComponentTypes(ResourceStrings.GetString(984673255));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type192 = new ComponentTypes(ResourceStrings.GetString(984673182));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type193 = new ComponentTypes(ResourceStrings.GetString(984673168));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type194 = new ComponentTypes(ResourceStrings.GetString(984673163));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type195 = new ComponentTypes(ResourceStrings.GetString(984673214));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type196 = new ComponentTypes(ResourceStrings.GetString(984673189));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type197 = new ComponentTypes(ResourceStrings.GetString(984673370));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type198 = new ComponentTypes(ResourceStrings.GetString(984673353));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type199 = new ComponentTypes(ResourceStrings.GetString(984673405));

	/// <summary>
	/// Each predeclared member stays reachable for the life of the process, through this static
	/// field and through its registry entry. The same holds for every instance FromString creates:
	/// nothing in the class removes registry entries, so every distinct text ever parsed keeps one
	/// object alive.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type200 = new ComponentTypes(ResourceStrings.GetString(984673389));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type201 = new ComponentTypes(ResourceStrings.GetString(984673383));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type202 = new ComponentTypes(ResourceStrings.GetString(984673304));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type203 = new ComponentTypes(ResourceStrings.GetString(984673292));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type204 = new ComponentTypes(ResourceStrings.GetString(984673280));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type205 = new ComponentTypes(ResourceStrings.GetString(984673333));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type206 = new ComponentTypes(ResourceStrings.GetString(984673326));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type207 = new ComponentTypes(ResourceStrings.GetString(984673315));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type208 = new ComponentTypes(ResourceStrings.GetString(984673491));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type209 = new ComponentTypes(ResourceStrings.GetString(984673482));

	/// <summary>
	/// ToString output is not text that FromString maps back to this field. Passing it in produces
	/// a different member whose text starts with the prefix. Round trips through text must use
	/// GetValue or the implicit conversion on the way out.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type210 = new ComponentTypes(ResourceStrings.GetString(984673534));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type211 = new ComponentTypes(ResourceStrings.GetString(984673512));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type212 = new ComponentTypes(ResourceStrings.GetString(984673507));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type213 = new ComponentTypes(ResourceStrings.GetString(984687091));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type214 = new ComponentTypes(ResourceStrings.GetString(984673428));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type215 = new ComponentTypes(ResourceStrings.GetString(984673411));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type216 = new ComponentTypes(ResourceStrings.GetString(984673458));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type217 = new ComponentTypes(ResourceStrings.GetString(984673443));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type218 = new ComponentTypes(ResourceStrings.GetString(984673619));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type219 = new ComponentTypes(ResourceStrings.GetString(984673603));

	/// <summary>
	/// Assigning this field to another variable copies only the reference. The text is private and
	/// readonly, and the class offers no setters, so every holder of the reference sees the same
	/// unchanging value.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type220 = new ComponentTypes(ResourceStrings.GetString(984687042));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type221 = new ComponentTypes(ResourceStrings.GetString(984673650));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type222 = new ComponentTypes(ResourceStrings.GetString(984673564));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type223 = new ComponentTypes(ResourceStrings.GetString(984673551));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type224 = new ComponentTypes(ResourceStrings.GetString(984673536));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type225 = new ComponentTypes(ResourceStrings.GetString(984673585));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type226 = new ComponentTypes(ResourceStrings.GetString(984673579));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type227 = new ComponentTypes(ResourceStrings.GetString(984673752));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type228 = new ComponentTypes(ResourceStrings.GetString(984673747));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type229 = new ComponentTypes(ResourceStrings.GetString(984673728));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type230 = new ComponentTypes(ResourceStrings.GetString(984673773));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type231 = new ComponentTypes(ResourceStrings.GetString(984692319));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type232 = new ComponentTypes(ResourceStrings.GetString(984684755));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type233 = new ComponentTypes(ResourceStrings.GetString(984673693));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type234 = new ComponentTypes(ResourceStrings.GetString(984673686));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type235 = new ComponentTypes(ResourceStrings.GetString(984673674));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type236 = new ComponentTypes(ResourceStrings.GetString(984673726));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type237 = new ComponentTypes(ResourceStrings.GetString(984673714));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type238 = new ComponentTypes(ResourceStrings.GetString(984692311));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type239 = new ComponentTypes(ResourceStrings.GetString(984673698));

	/// <summary>
	/// Storing this member in a variable typed as Expression2 or IValueProvider&lt;string&gt; keeps
	/// the same object. Casting back with as or a type pattern recovers it, and GetValue through
	/// either interface returns the same text as on the field.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type240 = new ComponentTypes(ResourceStrings.GetString(984673874));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type241 = new ComponentTypes(ResourceStrings.GetString(984673857));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type242 = new ComponentTypes(ResourceStrings.GetString(984673907));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type243 = new ComponentTypes(ResourceStrings.GetString(984673821));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type244 = new ComponentTypes(ResourceStrings.GetString(984673806));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type245 = new ComponentTypes(ResourceStrings.GetString(984692303));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type246 = new ComponentTypes(ResourceStrings.GetString(984673854));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type247 = new ComponentTypes(ResourceStrings.GetString(984673841));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type248 = new ComponentTypes(ResourceStrings.GetString(984699260));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type249 = new ComponentTypes(ResourceStrings.GetString(984673830));

	/// <summary>
	/// The class defines no ordering: it implements no comparison interface and no relational
	/// operators. Sorting a list of members needs an explicit comparer or key selector, typically
	/// one over GetValue, such as an ordinal string comparer.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type250 = new ComponentTypes(ResourceStrings.GetString(984674005));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type251 = new ComponentTypes(ResourceStrings.GetString(984673994));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type252 = new ComponentTypes(ResourceStrings.GetString(984674037));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type253 = new ComponentTypes(ResourceStrings.GetString(984674020));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type254 = new ComponentTypes(ResourceStrings.GetString(984673951));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type255 = new ComponentTypes(ResourceStrings.GetString(984673942));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type256 = new ComponentTypes(ResourceStrings.GetString(984673930));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type257 = new ComponentTypes(ResourceStrings.GetString(984673977));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type258 = new ComponentTypes(ResourceStrings.GetString(984673964));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type259 = new ComponentTypes(ResourceStrings.GetString(984673955));

	/// <summary>
	/// The constructor is private, and FromString reuses registered objects. While this field owns
	/// its registry entry, text matching its string never produces a second object. Reference
	/// comparison then agrees with == for values parsed from this text, though == does not depend
	/// on that.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type260 = new ComponentTypes(ResourceStrings.GetString(984674131));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type261 = new ComponentTypes(ResourceStrings.GetString(984674119));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type262 = new ComponentTypes(ResourceStrings.GetString(984674165));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type263 = new ComponentTypes(ResourceStrings.GetString(984674158));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type264 = new ComponentTypes(ResourceStrings.GetString(984674144));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type265 = new ComponentTypes(ResourceStrings.GetString(984674070));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type266 = new ComponentTypes(ResourceStrings.GetString(984674053));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type267 = new ComponentTypes(ResourceStrings.GetString(984674103));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type268 = new ComponentTypes(ResourceStrings.GetString(984674089));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type269 = new ComponentTypes(ResourceStrings.GetString(984687210));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type270 = new ComponentTypes(ResourceStrings.GetString(984674080));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type271 = new ComponentTypes(ResourceStrings.GetString(984674259));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type272 = new ComponentTypes(ResourceStrings.GetString(984674301));

	/// <summary>
	/// GetValue is the only way the class exposes the text, and the field behind it is private and
	/// readonly. No code outside this class can change this member's text after initialization, so
	/// every comparison with it gives the same answer for the life of the process.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type273 = new ComponentTypes(ResourceStrings.GetString(984674286));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type274 = new ComponentTypes(ResourceStrings.GetString(984674206));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type275 = new ComponentTypes(ResourceStrings.GetString(984692351));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type276 = new ComponentTypes(ResourceStrings.GetString(984741616));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type277 = new ComponentTypes(ResourceStrings.GetString(984674193));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type278 = new ComponentTypes(ResourceStrings.GetString(984692343));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type279 = new ComponentTypes(ResourceStrings.GetString(984674186));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type280 = new ComponentTypes(ResourceStrings.GetString(984674236));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type281 = new ComponentTypes(ResourceStrings.GetString(984674225));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type282 = new ComponentTypes(ResourceStrings.GetString(984674218));

	/// <summary>
	/// FromString does not check that its argument is one of the predeclared texts. Any non-null
	/// text, including text that matches no field, produces a member. Testing whether a value is
	/// one of the predeclared members therefore means comparing it against the fields themselves.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type283 = new ComponentTypes(ResourceStrings.GetString(984670299));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type284 = new ComponentTypes(ResourceStrings.GetString(984670276));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type285 = new ComponentTypes(ResourceStrings.GetString(984670335));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type286 = new ComponentTypes(ResourceStrings.GetString(984670326));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type287 = new ComponentTypes(ResourceStrings.GetString(984670308));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type288 = new ComponentTypes(ResourceStrings.GetString(984670233));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type289 = new ComponentTypes(ResourceStrings.GetString(984653782));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type290 = new ComponentTypes(ResourceStrings.GetString(984670214));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type291 = new ComponentTypes(ResourceStrings.GetString(984670260));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type292 = new ComponentTypes(ResourceStrings.GetString(984670250));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type293 = new ComponentTypes(ResourceStrings.GetString(984670424));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type294 = new ComponentTypes(ResourceStrings.GetString(984670415));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type295 = new ComponentTypes(ResourceStrings.GetString(984670400));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type296 = new ComponentTypes(ResourceStrings.GetString(984670453));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type297 = new ComponentTypes(ResourceStrings.GetString(984670444));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type298 = new ComponentTypes(ResourceStrings.GetString(984670439));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type299 = new ComponentTypes(ResourceStrings.GetString(984670361));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type300 = new ComponentTypes(ResourceStrings.GetString(984670355));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type301 = new ComponentTypes(ResourceStrings.GetString(984670336));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type302 = new ComponentTypes(ResourceStrings.GetString(984670387));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type303 = new ComponentTypes(ResourceStrings.GetString(984670378));

	/// <summary>
	/// The attribute on each of these fields hides it from debugger variable windows, so inspecting
	/// the type in a debugger does not list every predeclared member. It has no effect on how the
	/// program runs.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type304 = new ComponentTypes(ResourceStrings.GetString(984670554));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type305 = new ComponentTypes(ResourceStrings.GetString(984692335));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type306 = new ComponentTypes(ResourceStrings.GetString(984670540));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type307 = new ComponentTypes(ResourceStrings.GetString(984680308));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type308 = new ComponentTypes(ResourceStrings.GetString(984684666));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type309 = new ComponentTypes(ResourceStrings.GetString(984670534));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type310 = new ComponentTypes(ResourceStrings.GetString(984670581));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type311 = new ComponentTypes(ResourceStrings.GetString(984670570));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type312 = new ComponentTypes(ResourceStrings.GetString(984670495));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type313 = new ComponentTypes(ResourceStrings.GetString(984670482));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type314 = new ComponentTypes(ResourceStrings.GetString(984670470));

	/// <summary>
	/// Members created by FromString and predeclared members look the same through the public
	/// surface. Both wrap non-null text, and nothing marks an instance as predeclared. The only
	/// difference is that a predeclared member also has a named static field.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type315 = new ComponentTypes(ResourceStrings.GetString(984670517));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type316 = new ComponentTypes(ResourceStrings.GetString(984670506));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type317 = new ComponentTypes(ResourceStrings.GetString(984670687));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type318 = new ComponentTypes(ResourceStrings.GetString(984670673));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type319 = new ComponentTypes(ResourceStrings.GetString(984670663));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type320 = new ComponentTypes(ResourceStrings.GetString(984654938));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type321 = new ComponentTypes(ResourceStrings.GetString(984670708));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type322 = new ComponentTypes(ResourceStrings.GetString(984670689));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type323 = new ComponentTypes(ResourceStrings.GetString(984670619));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type324 = new ComponentTypes(ResourceStrings.GetString(984670597));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type325 = new ComponentTypes(ResourceStrings.GetString(984670652));

	/// <summary>
	/// GetValue on this field returns exactly the string GetString produced during initialization;
	/// this class does not copy or trim it. A caller that stores that text and later passes it to
	/// FromString gets this same field back, as long as the text is unchanged and no later field
	/// repeats it.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type326 = new ComponentTypes(ResourceStrings.GetString(984670647));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type327 = new ComponentTypes(ResourceStrings.GetString(984670629));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type328 = new ComponentTypes(ResourceStrings.GetString(984670811));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type329 = new ComponentTypes(ResourceStrings.GetString(984670799));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type330 = new ComponentTypes(ResourceStrings.GetString(984692762));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type331 = new ComponentTypes(ResourceStrings.GetString(984670844));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type332 = new ComponentTypes(ResourceStrings.GetString(984670833));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type333 = new ComponentTypes(ResourceStrings.GetString(984670821));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type334 = new ComponentTypes(ResourceStrings.GetString(984670739));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type335 = new ComponentTypes(ResourceStrings.GetString(984670724));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type336 = new ComponentTypes(ResourceStrings.GetString(984670783));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type337 = new ComponentTypes(ResourceStrings.GetString(984670762));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type338 = new ComponentTypes(ResourceStrings.GetString(984670926));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type339 = new ComponentTypes(ResourceStrings.GetString(984648780));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type340 = new ComponentTypes(ResourceStrings.GetString(984670915));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type341 = new ComponentTypes(ResourceStrings.GetString(984692327));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type342 = new ComponentTypes(ResourceStrings.GetString(984670964));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type343 = new ComponentTypes(ResourceStrings.GetString(984670958));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type344 = new ComponentTypes(ResourceStrings.GetString(984730101));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type345 = new ComponentTypes(ResourceStrings.GetString(984729747));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type346 = new ComponentTypes(ResourceStrings.GetString(984670877));

	/// <summary>
	/// Calling Equals on a null variable throws NullReferenceException before any method of this
	/// class runs, unlike the == operator, which handles null on either side. Put this field, which
	/// is never null, on the left when calling Equals, or use ==.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type347 = new ComponentTypes(ResourceStrings.GetString(984670870));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type348 = new ComponentTypes(ResourceStrings.GetString(984681009));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type349 = new ComponentTypes(ResourceStrings.GetString(984670851));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type350 = new ComponentTypes(ResourceStrings.GetString(984670901));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type351 = new ComponentTypes(ResourceStrings.GetString(984670895));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type352 = new ComponentTypes(ResourceStrings.GetString(984670886));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type353 = new ComponentTypes(ResourceStrings.GetString(984671065));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type354 = new ComponentTypes(ResourceStrings.GetString(984671056));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type355 = new ComponentTypes(ResourceStrings.GetString(984671043));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type356 = new ComponentTypes(ResourceStrings.GetString(984671088));

	/// <summary>
	/// Object identity does not carry over between runs of the process; only the text does.
	/// Anything that persists or transmits a member should store GetValue and rebuild the member
	/// with FromString, which returns this field again whenever the stored text matches its
	/// resolved string.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type357 = new ComponentTypes(ResourceStrings.GetString(984671082));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type358 = new ComponentTypes(ResourceStrings.GetString(984671004));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type359 = new ComponentTypes(ResourceStrings.GetString(984651934));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type360 = new ComponentTypes(ResourceStrings.GetString(984670992));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type361 = new ComponentTypes(ResourceStrings.GetString(984670987));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type362 = new ComponentTypes(ResourceStrings.GetString(984671032));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type363 = new ComponentTypes(ResourceStrings.GetString(984671014));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type364 = new ComponentTypes(ResourceStrings.GetString(984671174));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type365 = new ComponentTypes(ResourceStrings.GetString(984671219));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type366 = new ComponentTypes(ResourceStrings.GetString(984671135));

	/// <summary>
	/// Registry lookups use the same ordinal comparison as Equals. A string that finds this field
	/// through FromString is exactly one for which == with this field is true; lookup and equality
	/// cannot disagree about which texts match.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type367 = new ComponentTypes(ResourceStrings.GetString(984734149));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type368 = new ComponentTypes(ResourceStrings.GetString(984671117));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type369 = new ComponentTypes(ResourceStrings.GetString(984671110));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type370 = new ComponentTypes(ResourceStrings.GetString(984671153));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type371 = new ComponentTypes(ResourceStrings.GetString(984671136));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type372 = new ComponentTypes(ResourceStrings.GetString(984671313));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type373 = new ComponentTypes(ResourceStrings.GetString(984671301));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type374 = new ComponentTypes(ResourceStrings.GetString(984671349));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type375 = new ComponentTypes(ResourceStrings.GetString(984671336));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type376 = new ComponentTypes(ResourceStrings.GetString(984671263));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type377 = new ComponentTypes(ResourceStrings.GetString(984671250));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type378 = new ComponentTypes(ResourceStrings.GetString(984671293));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type379 = new ComponentTypes(ResourceStrings.GetString(984671269));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type380 = new ComponentTypes(ResourceStrings.GetString(984671451));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type381 = new ComponentTypes(ResourceStrings.GetString(984671429));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type382 = new ComponentTypes(ResourceStrings.GetString(984671472));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type383 = new ComponentTypes(ResourceStrings.GetString(984671460));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type384 = new ComponentTypes(ResourceStrings.GetString(984671391));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type385 = new ComponentTypes(ResourceStrings.GetString(984671373));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type386 = new ComponentTypes(ResourceStrings.GetString(984671362));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type387 = new ComponentTypes(ResourceStrings.GetString(984671414));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type388 = new ComponentTypes(ResourceStrings.GetString(984671393));

	/// <summary>
	/// Initialization cost grows with the number of fields. The first time the class is touched,
	/// each field performs a resource lookup, an allocation and a registry write. This happens even
	/// when the caller needs only one member or only calls FromString.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type389 = new ComponentTypes(ResourceStrings.GetString(984671569));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type390 = new ComponentTypes(ResourceStrings.GetString(984671562));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type391 = new ComponentTypes(ResourceStrings.GetString(984671610));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type392 = new ComponentTypes(ResourceStrings.GetString(984671594));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type393 = new ComponentTypes(ResourceStrings.GetString(984671511));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type394 = new ComponentTypes(ResourceStrings.GetString(984671489));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type395 = new ComponentTypes(ResourceStrings.GetString(984671543));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type396 = new ComponentTypes(ResourceStrings.GetString(984741527));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type397 = new ComponentTypes(ResourceStrings.GetString(984671525));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type398 = new ComponentTypes(ResourceStrings.GetString(984729824));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type399 = new ComponentTypes(ResourceStrings.GetString(984671700));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type400 = new ComponentTypes(ResourceStrings.GetString(984671695));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type401 = new ComponentTypes(ResourceStrings.GetString(984692255));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type402 = new ComponentTypes(ResourceStrings.GetString(984671682));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type403 = new ComponentTypes(ResourceStrings.GetString(984692247));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type404 = new ComponentTypes(ResourceStrings.GetString(984671725));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type405 = new ComponentTypes(ResourceStrings.GetString(984671713));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type406 = new ComponentTypes(ResourceStrings.GetString(984708325));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type407 = new ComponentTypes(ResourceStrings.GetString(984671640));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type408 = new ComponentTypes(ResourceStrings.GetString(984671631));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type409 = new ComponentTypes(ResourceStrings.GetString(984671677));

	/// <summary>
	/// A variable of this type can be null, but the members themselves never are, so null checks
	/// belong on the variable. The implicit conversion turns a null variable into a null string
	/// instead of throwing, which lets null flow on into string-handling code.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type410 = new ComponentTypes(ResourceStrings.GetString(984671664));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type411 = new ComponentTypes(ResourceStrings.GetString(984671651));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type412 = new ComponentTypes(ResourceStrings.GetString(984652009));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type413 = new ComponentTypes(ResourceStrings.GetString(984671828));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type414 = new ComponentTypes(ResourceStrings.GetString(984671809));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type415 = new ComponentTypes(ResourceStrings.GetString(984671860));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type416 = new ComponentTypes(ResourceStrings.GetString(984696636));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type417 = new ComponentTypes(ResourceStrings.GetString(984671844));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type418 = new ComponentTypes(ResourceStrings.GetString(984671775));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type419 = new ComponentTypes(ResourceStrings.GetString(984671763));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type420 = new ComponentTypes(ResourceStrings.GetString(984671745));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type421 = new ComponentTypes(ResourceStrings.GetString(984671802));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type422 = new ComponentTypes(ResourceStrings.GetString(984671785));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type423 = new ComponentTypes(ResourceStrings.GetString(984671778));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type424 = new ComponentTypes(ResourceStrings.GetString(984671944));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type425 = new ComponentTypes(ResourceStrings.GetString(984671939));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type426 = new ComponentTypes(ResourceStrings.GetString(984692239));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type427 = new ComponentTypes(ResourceStrings.GetString(984671994));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type428 = new ComponentTypes(ResourceStrings.GetString(984671981));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type429 = new ComponentTypes(ResourceStrings.GetString(984671968));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type430 = new ComponentTypes(ResourceStrings.GetString(984671899));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type431 = new ComponentTypes(ResourceStrings.GetString(984671882));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type432 = new ComponentTypes(ResourceStrings.GetString(984671935));

	/// <summary>
	/// Mixing members and raw strings in one collection does not merge entries. A string and a
	/// member with the same text are different keys, because Equals(object) on a member rejects a
	/// string, and string equality rejects a member.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type433 = new ComponentTypes(ResourceStrings.GetString(984727675));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type434 = new ComponentTypes(ResourceStrings.GetString(984671923));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type435 = new ComponentTypes(ResourceStrings.GetString(984672093));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type436 = new ComponentTypes(ResourceStrings.GetString(984672087));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type437 = new ComponentTypes(ResourceStrings.GetString(984729399));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type438 = new ComponentTypes(ResourceStrings.GetString(984672068));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type439 = new ComponentTypes(ResourceStrings.GetString(984672127));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type440 = new ComponentTypes(ResourceStrings.GetString(984672115));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type441 = new ComponentTypes(ResourceStrings.GetString(984672099));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type442 = new ComponentTypes(ResourceStrings.GetString(984672023));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type443 = new ComponentTypes(ResourceStrings.GetString(984672010));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type444 = new ComponentTypes(ResourceStrings.GetString(984672059));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type445 = new ComponentTypes(ResourceStrings.GetString(984672050));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type446 = new ComponentTypes(ResourceStrings.GetString(984672037));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type447 = new ComponentTypes(ResourceStrings.GetString(984684643));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type448 = new ComponentTypes(ResourceStrings.GetString(984672217));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type449 = new ComponentTypes(ResourceStrings.GetString(984672205));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type450 = new ComponentTypes(ResourceStrings.GetString(984672252));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type451 = new ComponentTypes(ResourceStrings.GetString(984672243));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type452 = new ComponentTypes(ResourceStrings.GetString(984672231));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type453 = new ComponentTypes(ResourceStrings.GetString(984672155));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type454 = new ComponentTypes(ResourceStrings.GetString(984672143));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type455 = new ComponentTypes(ResourceStrings.GetString(984672128));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type456 = new ComponentTypes(ResourceStrings.GetString(984672181));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type457 = new ComponentTypes(ResourceStrings.GetString(984672165));

	/// <summary>
	/// Deleting a field does not stop its text from being used. FromString on that text then
	/// creates and registers a fresh instance on first request. That instance compares equal by
	/// value to anything else holding the same text.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type458 = new ComponentTypes(ResourceStrings.GetString(984676438));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type459 = new ComponentTypes(ResourceStrings.GetString(984676418));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type460 = new ComponentTypes(ResourceStrings.GetString(984676457));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type461 = new ComponentTypes(ResourceStrings.GetString(984676381));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type462 = new ComponentTypes(ResourceStrings.GetString(984676365));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type463 = new ComponentTypes(ResourceStrings.GetString(984741570));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type464 = new ComponentTypes(ResourceStrings.GetString(984676358));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type465 = new ComponentTypes(ResourceStrings.GetString(984651961));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type466 = new ComponentTypes(ResourceStrings.GetString(984676404));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type467 = new ComponentTypes(ResourceStrings.GetString(984676399));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type468 = new ComponentTypes(ResourceStrings.GetString(984676390));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type469 = new ComponentTypes(ResourceStrings.GetString(984676569));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type470 = new ComponentTypes(ResourceStrings.GetString(984692231));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type471 = new ComponentTypes(ResourceStrings.GetString(984676555));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type472 = new ComponentTypes(ResourceStrings.GetString(984676606));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type473 = new ComponentTypes(ResourceStrings.GetString(984676590));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type474 = new ComponentTypes(ResourceStrings.GetString(984676579));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type475 = new ComponentTypes(ResourceStrings.GetString(984676497));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type476 = new ComponentTypes(ResourceStrings.GetString(984676485));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type477 = new ComponentTypes(ResourceStrings.GetString(984676540));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type478 = new ComponentTypes(ResourceStrings.GetString(984676527));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type479 = new ComponentTypes(ResourceStrings.GetString(984741595));

	/// <summary>
	/// For text matching this field, concurrent FromString calls on many threads all return this
	/// object. They only read the registry entry written during initialization, and they never
	/// construct anything; concurrent creation happens only for text not yet registered.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type480 = new ComponentTypes(ResourceStrings.GetString(984676703));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type481 = new ComponentTypes(ResourceStrings.GetString(984676694));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type482 = new ComponentTypes(ResourceStrings.GetString(984676681));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type483 = new ComponentTypes(ResourceStrings.GetString(984676675));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type484 = new ComponentTypes(ResourceStrings.GetString(984676723));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type485 = new ComponentTypes(ResourceStrings.GetString(984676714));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type486 = new ComponentTypes(ResourceStrings.GetString(984676636));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type487 = new ComponentTypes(ResourceStrings.GetString(984676626));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type488 = new ComponentTypes(ResourceStrings.GetString(984676614));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type489 = new ComponentTypes(ResourceStrings.GetString(984676659));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type490 = new ComponentTypes(ResourceStrings.GetString(984676641));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type491 = new ComponentTypes(ResourceStrings.GetString(984676826));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type492 = new ComponentTypes(ResourceStrings.GetString(984676808));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type493 = new ComponentTypes(ResourceStrings.GetString(984676857));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type494 = new ComponentTypes(ResourceStrings.GetString(984676843));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type495 = new ComponentTypes(ResourceStrings.GetString(984676834));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type496 = new ComponentTypes(ResourceStrings.GetString(984730077));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type497 = new ComponentTypes(ResourceStrings.GetString(984676757));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type498 = new ComponentTypes(ResourceStrings.GetString(984676745));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type499 = new ComponentTypes(ResourceStrings.GetString(984676797));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type500 = new ComponentTypes(ResourceStrings.GetString(984676784));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type501 = new ComponentTypes(ResourceStrings.GetString(984692287));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type502 = new ComponentTypes(ResourceStrings.GetString(984676772));

	/// <summary>
	/// The == and != overloads are chosen from the compile-time types of the operands. Compare this
	/// field against a variable typed as object or Expression2 and the language uses reference
	/// equality instead. Two objects with the same text can then compare unequal, while Equals
	/// would still report them equal.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type503 = new ComponentTypes(ResourceStrings.GetString(984676959));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type504 = new ComponentTypes(ResourceStrings.GetString(984676950));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type505 = new ComponentTypes(ResourceStrings.GetString(984676934));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type506 = new ComponentTypes(ResourceStrings.GetString(984676982));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type507 = new ComponentTypes(ResourceStrings.GetString(984676971));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type508 = new ComponentTypes(ResourceStrings.GetString(984676893));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type509 = new ComponentTypes(ResourceStrings.GetString(984676887));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type510 = new ComponentTypes(ResourceStrings.GetString(984676875));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type511 = new ComponentTypes(ResourceStrings.GetString(984692279));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type512 = new ComponentTypes(ResourceStrings.GetString(984676920));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type513 = new ComponentTypes(ResourceStrings.GetString(984676915));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type514 = new ComponentTypes(ResourceStrings.GetString(984676906));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type515 = new ComponentTypes(ResourceStrings.GetString(984686906));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type516 = new ComponentTypes(ResourceStrings.GetString(984677073));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type517 = new ComponentTypes(ResourceStrings.GetString(984677062));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type518 = new ComponentTypes(ResourceStrings.GetString(984677101));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type519 = new ComponentTypes(ResourceStrings.GetString(984677090));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type520 = new ComponentTypes(ResourceStrings.GetString(984677011));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type521 = new ComponentTypes(ResourceStrings.GetString(984677051));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type522 = new ComponentTypes(ResourceStrings.GetString(984677038));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type523 = new ComponentTypes(ResourceStrings.GetString(984692271));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type524 = new ComponentTypes(ResourceStrings.GetString(984677025));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type525 = new ComponentTypes(ResourceStrings.GetString(984677208));

	/// <summary>
	/// The wrapped text never changes, so this member's hash code stays the same for the life of
	/// the process. It therefore stays findable in any hash-based collection it was added to.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type526 = new ComponentTypes(ResourceStrings.GetString(984677192));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type527 = new ComponentTypes(ResourceStrings.GetString(984677243));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type528 = new ComponentTypes(ResourceStrings.GetString(984677230));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type529 = new ComponentTypes(ResourceStrings.GetString(984677218));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type530 = new ComponentTypes(ResourceStrings.GetString(984682568));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type531 = new ComponentTypes(ResourceStrings.GetString(984677137));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type532 = new ComponentTypes(ResourceStrings.GetString(984687070));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type533 = new ComponentTypes(ResourceStrings.GetString(984654872));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type534 = new ComponentTypes(ResourceStrings.GetString(984677131));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type535 = new ComponentTypes(ResourceStrings.GetString(984677177));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type536 = new ComponentTypes(ResourceStrings.GetString(984677170));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type537 = new ComponentTypes(ResourceStrings.GetString(984677152));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type538 = new ComponentTypes(ResourceStrings.GetString(984677332));

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type539 = new ComponentTypes(ResourceStrings.GetString(984677326));

	/// <summary>
	/// The last predeclared member. When this initializer finishes, type initialization is complete
	/// and the registry holds one entry for every distinct text among the fields. From then on,
	/// FromString finds any predeclared text without creating anything.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly ComponentTypes Type540 = new ComponentTypes(ResourceStrings.GetString(984677314));


	/// <summary>
	/// Returns the wrapped text stored at construction, which is never null. It implements
	/// IValueProvider&lt;string&gt; and is the single source for Equals, GetHashCode, ToString and
	/// the implicit conversion. Nothing is looked up or formatted here, so it is the direct way to
	/// get the raw text.
	/// </summary>
	public string GetValue()
	{
		return value;
	}

	/// <summary>
	/// Turns text into a member, reusing the registered instance when one exists. Registered text
	/// returns the object that owns its registry entry, which for predeclared text is the field
	/// declared last with that text. Unknown text constructs a new instance, and the constructor
	/// registers it, so a second call with the same text returns that same object. The result is
	/// never null; a null argument throws instead.
	/// </summary>
	public static ComponentTypes FromString(string value)
	{
		// Rejects null before touching the registry. The parameter name reported in the
		// ArgumentNullException comes from ResourceStrings.GetString.
		if (value == null) throw new ArgumentNullException(ResourceStrings.GetString(984677364));
		// The lookup and the constructor's registration are two separate steps. Two threads asking
		// for the same unknown text at the same moment can each create an instance. The last
		// registration owns the entry and is returned by later calls, and both returned objects
		// still compare equal by value.
		if (!instances.TryGetValue(value, out var instance))
			return new ComponentTypes(value);
		// Found: returns the registered object without allocating, so repeated parsing of known
		// text creates no garbage.
		return instance;
	}

	/// <summary>
	/// Overrides object equality by casting to this type and handing over to the typed overload. An
	/// argument that is not a ComponentTypes, including a string with the same text, becomes null
	/// there and compares false. For example, Type1.Equals((object)Type1.GetValue()) is false.
	/// </summary>
	public override bool Equals(object obj)
	{
		return Equals(obj as ComponentTypes);
	}

	/// <summary>
	/// Compares the wrapped texts with string.Equals(string, string), which is ordinal and
	/// case-sensitive and returns true when both sides are null. A constructed instance never has
	/// null text, so a null argument gives false. Instances wrapping abc and ABC are unequal, while
	/// two separate instances that both wrap abc are equal.
	/// </summary>
	public bool Equals(ComponentTypes obj)
	{
		return string.Equals(GetValue(), obj?.GetValue());
	}

	/// <summary>
	/// Implements IEquatable&lt;Expression2&gt;. The cast sends ComponentTypes arguments to the
	/// typed comparison. Any other Expression2 implementation, or null, yields false, even if that
	/// object exposes the same text through some other member.
	/// </summary>
	public bool Equals(Expression2 obj)
	{
		return Equals(obj as ComponentTypes);
	}

	/// <summary>
	/// Hands over to the wrapped string's hash, so instances that are equal under Equals always
	/// share a hash code, as hash-based collections require. The value is never null, so this call
	/// does not throw.
	/// </summary>
	public override int GetHashCode()
	{
		return GetValue().GetHashCode();
	}

	/// <summary>
	/// Lets a member be used where a string is expected, yielding the bare text; a null reference
	/// converts to null instead of throwing. No conversion exists in the other direction, so text
	/// becomes a member only through FromString.
	/// </summary>
	public static implicit operator string(ComponentTypes obj)
	{
		return obj?.GetValue();
	}

	/// <summary>
	/// Gives value equality for two operands typed as ComponentTypes. Equals uses string.Equals and
	/// never this operator, so the call below does not recurse back into ==.
	/// </summary>
	public static bool operator ==(ComponentTypes objA, ComponentTypes objB)
	{
		// Covers the same object and also both operands being null. For example, null == null is
		// true here, before any method runs.
		if (ReferenceEquals(objA, objB)) return true;
		// Trace with one null operand. In null == Type1, objA?.Equals yields null, and ?? turns it
		// into false. In Type1 == null, Equals(null) runs string.Equals(text, null), which is
		// false.
		return objA?.Equals(objB) ?? false;
	}

	/// <summary>
	/// Defined as the negation of ==, so the two operators never give the same answer for the same
	/// pair of operands, including null ones: null != null is false, and Type1 != null is true.
	/// </summary>
	public static bool operator !=(ComponentTypes objA, ComponentTypes objB)
	{
		return !(objA == objB);
	}
}
