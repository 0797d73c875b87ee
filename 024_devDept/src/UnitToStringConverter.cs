/*
 * Holds a fixed table of 229 strings fetched through StringTable.lha and exposes them through a
 * single shared StringTable2. Callers can reach a string by its position, by its original key, or
 * by searching for the string itself. During type initialization the names table is built first.
 * The instance then copies each names pair into entries under a running position counter, so every
 * entry carries both its position and the key it had in names. FormatSpec is an immutable value
 * that renders a label followed by optional suffix strings; Create supplies defaults and WithLabel
 * makes altered copies. ThreadNative exposes the Windows native thread identifier through a
 * Kernel32 import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Read-only singleton behind IResourceLookup2; the constructor is private, so callers reach it
/// only through GetInstance.
/// </summary>
internal sealed class StringTable2 : IResourceLookup2
{
	/// <summary>
	/// The outer key is the enumeration position in names (0, 1, 2, ...), and the inner pair keeps
	/// the names key as Key and the string as Value. GetName and GetSortOrder index by the outer
	/// key, while GetLabel searches by the inner Key.
	/// </summary>
	private readonly IReadOnlyDictionary<int, KeyValuePair<int, string>> entries;
	/// <summary>
	/// Set only as the last step of the constructor, so any instance a caller can obtain reports
	/// true.
	/// </summary>
	private readonly bool isLoaded;
	private StringTable2()
	{
		var map = new Dictionary<int, KeyValuePair<int, string>>();
		// The position comes from enumeration order, not from the names key, so the two lookups
		// keep position and key as separate values.
		var i = 0;
		foreach (var val in names)
		{
			// Indexer assignment is used, and i grows once per pair, so each position is written
			// exactly once and nothing is overwritten.
			map[i++] = val;
		}
		// Exposed as IReadOnlyDictionary so the lookup members can only read the table after
		// construction.
		entries = map;
		isLoaded = true;
	}

	/// <summary>
	/// Must stay declared above instance. Static field initializers run in textual order, so moving
	/// instance higher would run the constructor while names is still null. The foreach would then
	/// throw NullReferenceException, surfacing as TypeInitializationException.
	/// </summary>
	private static readonly IReadOnlyDictionary<int, string> names = new Dictionary<int, string>
		{
			{ 0, StringTable.lha(873862266) },
			{ 1, StringTable.lha(873862431) },
			{ 2, StringTable.lha(873857119) },
			{ 3, StringTable.lha(873857096) },
			{ 4, StringTable.lha(873857211) },
			{ 5, StringTable.lha(873857192) },
			{ 6, StringTable.lha(873857173) },
			{ 7, StringTable.lha(873857159) },
			{ 8, StringTable.lha(873857271) },
			{ 9, StringTable.lha(873857252) },
			{ 10, StringTable.lha(873857236) },
			{ 11, StringTable.lha(873857221) },
			{ 12, StringTable.lha(873857332) },
			{ 13, StringTable.lha(873859644) },
			{ 14, StringTable.lha(873859624) },
			{ 15, StringTable.lha(873859605) },
			{ 16, StringTable.lha(873857315) },
			{ 17, StringTable.lha(873857327) },
			{ 18, StringTable.lha(873857306) },
			{ 19, StringTable.lha(873857280) },
			{ 20, StringTable.lha(873857294) },
			{ 21, StringTable.lha(873857402) },
			{ 22, StringTable.lha(873857377) },
			{ 23, StringTable.lha(873857388) },
			{ 24, StringTable.lha(873857370) },
			{ 25, StringTable.lha(873857350) },
			{ 26, StringTable.lha(873857458) },
			{ 27, StringTable.lha(873859891) },
			{ 28, StringTable.lha(873859903) },
			{ 29, StringTable.lha(873857465) },
			{ 30, StringTable.lha(873857444) },
			{ 31, StringTable.lha(873857424) },
			{ 32, StringTable.lha(873857410) },
			{ 33, StringTable.lha(873857421) },
			{ 34, StringTable.lha(873857530) },
			{ 35, StringTable.lha(873857506) },
			{ 36, StringTable.lha(873857514) },
			{ 37, StringTable.lha(873919132) },
			{ 38, StringTable.lha(873857490) },
			{ 39, StringTable.lha(873857498) },
			{ 40, StringTable.lha(873913532) },
			{ 41, StringTable.lha(873857474) },
			{ 42, StringTable.lha(873913508) },
			{ 43, StringTable.lha(873857482) },
			{ 44, StringTable.lha(873858610) },
			{ 45, StringTable.lha(873858618) },
			{ 46, StringTable.lha(873858594) },
			{ 47, StringTable.lha(873862151) },
			{ 48, StringTable.lha(873858602) },
			{ 49, StringTable.lha(873919924) },
			{ 50, StringTable.lha(873858578) },
			{ 51, StringTable.lha(873858586) },
			{ 52, StringTable.lha(873858562) },
			{ 53, StringTable.lha(873858570) },
			{ 54, StringTable.lha(873858674) },
			{ 55, StringTable.lha(873858682) },
			{ 56, StringTable.lha(873858658) },
			{ 57, StringTable.lha(873858666) },
			{ 58, StringTable.lha(873858642) },
			{ 59, StringTable.lha(873858650) },
			{ 60, StringTable.lha(873858626) },
			{ 61, StringTable.lha(873858736) },
			{ 62, StringTable.lha(873858720) },
			{ 63, StringTable.lha(873858711) },
			{ 64, StringTable.lha(873858693) },
			{ 65, StringTable.lha(873858810) },
			{ 66, StringTable.lha(873858794) },
			{ 67, StringTable.lha(873858770) },
			{ 68, StringTable.lha(873918318) },
			{ 69, StringTable.lha(873858778) },
			{ 70, StringTable.lha(873858754) },
			{ 71, StringTable.lha(873858762) },
			{ 72, StringTable.lha(873893989) },
			{ 73, StringTable.lha(873858866) },
			{ 74, StringTable.lha(873858874) },
			{ 75, StringTable.lha(873858850) },
			{ 76, StringTable.lha(873858858) },
			{ 77, StringTable.lha(873918334) },
			{ 78, StringTable.lha(873858834) },
			{ 79, StringTable.lha(873858842) },
			{ 80, StringTable.lha(873858818) },
			{ 81, StringTable.lha(873858826) },
			{ 82, StringTable.lha(873858930) },
			{ 83, StringTable.lha(873918326) },
			{ 84, StringTable.lha(873858938) },
			{ 85, StringTable.lha(873858914) },
			{ 86, StringTable.lha(873858922) },
			{ 87, StringTable.lha(873858898) },
			{ 88, StringTable.lha(873918310) },
			{ 89, StringTable.lha(873920879) },
			{ 90, StringTable.lha(873858906) },
			{ 91, StringTable.lha(873858882) },
			{ 92, StringTable.lha(873858890) },
			{ 93, StringTable.lha(873859002) },
			{ 94, StringTable.lha(873858976) },
			{ 95, StringTable.lha(873858961) },
			{ 96, StringTable.lha(873858950) },
			{ 97, StringTable.lha(873859063) },
			{ 98, StringTable.lha(873859042) },
			{ 99, StringTable.lha(873859590) },
			{ 100, StringTable.lha(873859053) },
			{ 101, StringTable.lha(873859035) },
			{ 102, StringTable.lha(873859012) },
			{ 103, StringTable.lha(873858102) },
			{ 104, StringTable.lha(873858081) },
			{ 105, StringTable.lha(873858071) },
			{ 106, StringTable.lha(873858058) },
			{ 107, StringTable.lha(873858174) },
			{ 108, StringTable.lha(873858130) },
			{ 109, StringTable.lha(873859170) },
			{ 110, StringTable.lha(873859179) },
			{ 111, StringTable.lha(873858119) },
			{ 112, StringTable.lha(873858224) },
			{ 113, StringTable.lha(873858237) },
			{ 114, StringTable.lha(873858221) },
			{ 115, StringTable.lha(873858182) },
			{ 116, StringTable.lha(873858294) },
			{ 117, StringTable.lha(873858275) },
			{ 118, StringTable.lha(873858260) },
			{ 119, StringTable.lha(873858251) },
			{ 120, StringTable.lha(873858367) },
			{ 121, StringTable.lha(873858320) },
			{ 122, StringTable.lha(873858307) },
			{ 123, StringTable.lha(873858417) },
			{ 124, StringTable.lha(873858404) },
			{ 125, StringTable.lha(873858384) },
			{ 126, StringTable.lha(873858396) },
			{ 127, StringTable.lha(873858381) },
			{ 128, StringTable.lha(873858489) },
			{ 129, StringTable.lha(873858474) },
			{ 130, StringTable.lha(873858454) },
			{ 131, StringTable.lha(873858438) },
			{ 132, StringTable.lha(873858545) },
			{ 133, StringTable.lha(873858556) },
			{ 134, StringTable.lha(873858542) },
			{ 135, StringTable.lha(873858525) },
			{ 136, StringTable.lha(873858510) },
			{ 137, StringTable.lha(873871930) },
			{ 138, StringTable.lha(873871911) },
			{ 139, StringTable.lha(873871916) },
			{ 140, StringTable.lha(873871874) },
			{ 141, StringTable.lha(873871887) },
			{ 142, StringTable.lha(873871992) },
			{ 143, StringTable.lha(873871969) },
			{ 144, StringTable.lha(873871956) },
			{ 145, StringTable.lha(873871965) },
			{ 146, StringTable.lha(873871948) },
			{ 147, StringTable.lha(873872057) },
			{ 148, StringTable.lha(873872042) },
			{ 149, StringTable.lha(873872019) },
			{ 150, StringTable.lha(873860193) },
			{ 151, StringTable.lha(873872000) },
			{ 152, StringTable.lha(873872113) },
			{ 153, StringTable.lha(873872126) },
			{ 154, StringTable.lha(873872110) },
			{ 155, StringTable.lha(873861037) },
			{ 156, StringTable.lha(873872084) },
			{ 157, StringTable.lha(873872068) },
			{ 158, StringTable.lha(873861052) },
			{ 159, StringTable.lha(873872176) },
			{ 160, StringTable.lha(873872189) },
			{ 161, StringTable.lha(873872173) },
			{ 162, StringTable.lha(873872158) },
			{ 163, StringTable.lha(873861023) },
			{ 164, StringTable.lha(873860183) },
			{ 165, StringTable.lha(873872138) },
			{ 166, StringTable.lha(873872251) },
			{ 167, StringTable.lha(873872231) },
			{ 168, StringTable.lha(873872237) },
			{ 169, StringTable.lha(873860165) },
			{ 170, StringTable.lha(873872220) },
			{ 171, StringTable.lha(873872204) },
			{ 172, StringTable.lha(873872313) },
			{ 173, StringTable.lha(873872303) },
			{ 174, StringTable.lha(873872287) },
			{ 175, StringTable.lha(873872264) },
			{ 176, StringTable.lha(873872372) },
			{ 177, StringTable.lha(873872353) },
			{ 178, StringTable.lha(873872336) },
			{ 179, StringTable.lha(873872349) },
			{ 180, StringTable.lha(873871411) },
			{ 181, StringTable.lha(873871395) },
			{ 182, StringTable.lha(873871404) },
			{ 183, StringTable.lha(873871385) },
			{ 184, StringTable.lha(873871375) },
			{ 185, StringTable.lha(873871487) },
			{ 186, StringTable.lha(873871464) },
			{ 187, StringTable.lha(873871445) },
			{ 188, StringTable.lha(873871430) },
			{ 189, StringTable.lha(873871540) },
			{ 190, StringTable.lha(873871524) },
			{ 191, StringTable.lha(873871505) },
			{ 192, StringTable.lha(873871490) },
			{ 193, StringTable.lha(873871503) },
			{ 194, StringTable.lha(873871608) },
			{ 195, StringTable.lha(873871598) },
			{ 196, StringTable.lha(873871582) },
			{ 197, StringTable.lha(873871563) },
			{ 198, StringTable.lha(873871668) },
			{ 199, StringTable.lha(873871652) },
			{ 200, StringTable.lha(873871633) },
			{ 201, StringTable.lha(873871618) },
			{ 202, StringTable.lha(873871728) },
			{ 203, StringTable.lha(873871712) },
			{ 204, StringTable.lha(873871725) },
			{ 205, StringTable.lha(873871705) },
			{ 206, StringTable.lha(873871690) },
			{ 207, StringTable.lha(873871797) },
			{ 208, StringTable.lha(873871782) },
			{ 209, StringTable.lha(873871764) },
			{ 210, StringTable.lha(873871748) },
			{ 211, StringTable.lha(873871857) },
			{ 212, StringTable.lha(873871842) },
			{ 213, StringTable.lha(873871824) },
			{ 214, StringTable.lha(873871808) },
			{ 215, StringTable.lha(873871821) },
			{ 216, StringTable.lha(873872958) },
			{ 217, StringTable.lha(873872939) },
			{ 218, StringTable.lha(873872921) },
			{ 219, StringTable.lha(873872905) },
			{ 220, StringTable.lha(873873018) },
			{ 221, StringTable.lha(873872999) },
			{ 222, StringTable.lha(873872976) },
			{ 223, StringTable.lha(873872989) },
			{ 224, StringTable.lha(873873075) },
			{ 225, StringTable.lha(873873059) },
			{ 226, StringTable.lha(873873068) },
			{ 227, StringTable.lha(873873049) },
			{ 228, StringTable.lha(873873033) }
		};

	/// <summary>
	/// Created eagerly during type initialization, after names is filled. Because the class is
	/// sealed and the constructor is private, this is the only instance.
	/// </summary>
	private static readonly StringTable2 instance = new StringTable2();

	/// <summary>
	/// Returns the same object on every call; no lazy creation or locking is needed because static
	/// initialization has already built it.
	/// </summary>
	public static StringTable2 GetInstance()
	{
		return instance;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool IsLoaded()
	{
		return isLoaded;
	}

	public string GetName(int index)
	{
		// Looks up by position. A position outside 0 to 228 throws KeyNotFoundException rather
		// than returning null.
		return entries[index].Value;
	}

	public string GetLabel(int sortOrder)
	{
		// Linear scan over every entry for the one whose names key equals sortOrder. Single throws
		// InvalidOperationException when no entry has that key, and it cannot meet two matches
		// because dictionary keys in names are unique. Example: GetLabel(12) returns the string
		// stored under names key 12.
		return entries.Single(item => item.Value.Key == sortOrder).Value.Value;
	}

	public int GetSortOrder(int index)
	{
		// Mirror of GetLabel's search: returns the names key held at the given position, and
		// throws KeyNotFoundException when the position is absent.
		return entries[index].Key;
	}

	public int IndexOf(string name)
	{
		// Scans in entries enumeration order and returns the position of the first ordinal,
		// case-sensitive match, so "abc" does not match "ABC".
		foreach (var v in entries)
		{
			if (string.Equals(v.Value.Value, name, StringComparison.Ordinal))
			{
				return v.Key;
			}
		}

		// Fallback when nothing matches; it is the same value a match at position 0 returns.
		return 0;
	}
}

/// <summary>
/// Immutable, because every field is readonly and set once in the constructor. WithLabel therefore
/// returns a new object instead of changing this one.
/// </summary>
internal sealed class FormatSpec
{
	private readonly string label;
	private readonly bool isQuoted;
	/// <summary>
	/// Create sets this to 500, and WithLabel copies it unchanged into the new spec.
	/// </summary>
	private readonly int maxLength;
	private readonly bool isEscaped;

	public FormatSpec(string opString, bool opBoolean, int selProductIndex, bool messageValue)
	{
		// A null label becomes empty, so GetLabel never returns null.
		label = opString ?? string.Empty;
		isQuoted = opBoolean;
		maxLength = selProductIndex;
		isEscaped = messageValue;
	}

	public string GetLabel()
	{
		return label;
	}

	public bool IsQuoted()
	{
		return isQuoted;
	}

	public int GetMaxLength()
	{
		return maxLength;
	}

	public bool IsEscaped()
	{
		return isEscaped;
	}

	internal static FormatSpec Create(string opString)
	{
		// Defaults are not quoted, a maximum length of 500, and not escaped; a null label yields
		// the same empty label the constructor would give.
		return new FormatSpec(opString ?? string.Empty, false, 500, false);
	}

	internal FormatSpec WithLabel(string opString)
	{
		// A null label keeps the current spec rather than clearing its label, so WithLabel(null)
		// returns this unchanged.
		if (opString == null)
		{
			return this;
		}

		// Copies the other three settings through their accessors. Example: a spec created with
		// maxLength 500 still has 500 under the new label.
		return new FormatSpec(opString, this.IsQuoted(), this.GetMaxLength(), this.IsEscaped());
	}

	public override string ToString()
	{
		// Each set flag appends its own fixed suffix, and a clear flag appends nothing. The order
		// is the label, then the quoted suffix, then the escaped suffix. Example: a spec labelled
		// X with only IsEscaped true renders X followed by the escaped suffix alone.
		string opValue = this.IsQuoted() ? StringTable.lha(873970376) : string.Empty;
		string affinityOperation = this.IsEscaped() ? StringTable.lha(873970490) : string.Empty;
		return this.GetLabel() + opValue + affinityOperation;
	}
}


internal static partial class SequenceFactory
{
}


/// <summary>
/// Static-only wrapper around a native Windows call. On platforms without Kernel32 the first call
/// throws DllNotFoundException instead of returning a value.
/// </summary>
internal sealed class ThreadNative
{
	/// <summary>
	/// Returns the operating system thread ID. This differs from Thread.ManagedThreadId and is the
	/// number Windows APIs use to identify the thread.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GetCurrentThreadId")]
	public static extern uint GetCurrentThreadId();
}
