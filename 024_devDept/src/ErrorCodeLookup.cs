/*
 * Serves a fixed table of integer codes and texts taken from StringTable, through one shared
 * instance. The constructor renumbers the static entries into map, giving each entry a gapless
 * position index as well as its code. GetName and GetSortOrder look up by position, GetLabel by
 * code and IndexOf by text. Positions follow the order in which _collection enumerates its
 * entries.
 */
using System.Collections.Generic;

internal sealed class ErrorCodeLookup : IResourceLookup2
{
	/// <summary>
	/// Maps a position to its (code, text) pair; positions run from 0 up to one less than the entry
	/// count.
	/// </summary>
	private readonly IReadOnlyDictionary<int, KeyValuePair<int, string>> map;

	private readonly bool loaded;

	/// <summary>
	/// Numbers the entries of _collection from 0 in a single pass. With insertion-order
	/// enumeration, code 229 gets position 2 and code 13 gets position 12.
	/// </summary>
	private ErrorCodeLookup()
	{
		Dictionary<int, KeyValuePair<int, string>> dictionary = new Dictionary<int, KeyValuePair<int, string>>();
		int num = 0;
		foreach (KeyValuePair<int, string> item in _collection)
		{
			dictionary[num++] = item;
		}
		map = dictionary;
		loaded = true;
	}

	/// <summary>
	/// Codes are dictionary keys, so each appears once. They are not in numeric order: codes such
	/// as 13 and 99 sit between runs of consecutive ones.
	/// </summary>
	private static readonly IReadOnlyDictionary<int, string> _collection = new Dictionary<int, string>
	{
		{ 0, StringTable.Get(873862266) },
		{ 1, StringTable.Get(873862431) },
		{ 229, StringTable.Get(873862411) },
		{ 230, StringTable.Get(873862521) },
		{ 231, StringTable.Get(873862481) },
		{ 232, StringTable.Get(873862474) },
		{ 233, StringTable.Get(873862591) },
		{ 234, StringTable.Get(873862544) },
		{ 235, StringTable.Get(873862529) },
		{ 236, StringTable.Get(873862649) },
		{ 237, StringTable.Get(873862614) },
		{ 238, StringTable.Get(873862603) },
		{ 13, StringTable.Get(873859644) },
		{ 14, StringTable.Get(873859624) },
		{ 15, StringTable.Get(873859605) },
		{ 99, StringTable.Get(873859590) },
		{ 239, StringTable.Get(873859697) },
		{ 240, StringTable.Get(873859684) },
		{ 241, StringTable.Get(873859674) },
		{ 242, StringTable.Get(873859656) },
		{ 243, StringTable.Get(873859772) },
		{ 244, StringTable.Get(873859731) },
		{ 245, StringTable.Get(873859718) },
		{ 246, StringTable.Get(873859828) },
		{ 247, StringTable.Get(873859816) },
		{ 248, StringTable.Get(873859804) },
		{ 27, StringTable.Get(873859891) },
		{ 28, StringTable.Get(873859903) },
		{ 249, StringTable.Get(873859887) },
		{ 250, StringTable.Get(873859843) },
		{ 251, StringTable.Get(873859961) },
		{ 252, StringTable.Get(873859922) },
		{ 253, StringTable.Get(873859910) },
		{ 254, StringTable.Get(873860022) },
		{ 255, StringTable.Get(873860006) },
		{ 256, StringTable.Get(873859989) },
		{ 257, StringTable.Get(873859973) },
		{ 258, StringTable.Get(873860085) },
		{ 259, StringTable.Get(873860069) },
		{ 260, StringTable.Get(873860053) },
		{ 261, StringTable.Get(873860037) },
		{ 262, StringTable.Get(873859125) },
		{ 263, StringTable.Get(873859109) },
		{ 264, StringTable.Get(873859093) },
		{ 265, StringTable.Get(873859077) },
		{ 266, StringTable.Get(873859189) },
		{ 109, StringTable.Get(873859170) },
		{ 110, StringTable.Get(873859179) },
		{ 267, StringTable.Get(873859152) },
		{ 268, StringTable.Get(873859166) },
		{ 269, StringTable.Get(873859140) },
		{ 270, StringTable.Get(873859260) },
		{ 271, StringTable.Get(873859221) },
		{ 272, StringTable.Get(873859215) },
		{ 273, StringTable.Get(873859296) },
		{ 274, StringTable.Get(873859281) },
		{ 275, StringTable.Get(873859266) },
		{ 276, StringTable.Get(873859279) },
		{ 277, StringTable.Get(873859384) },
		{ 278, StringTable.Get(873859365) },
		{ 279, StringTable.Get(873859350) },
		{ 280, StringTable.Get(873859331) },
		{ 281, StringTable.Get(873859340) },
		{ 282, StringTable.Get(873859449) },
		{ 283, StringTable.Get(873859434) },
		{ 284, StringTable.Get(873859415) },
		{ 285, StringTable.Get(873859392) },
		{ 286, StringTable.Get(873859405) },
		{ 287, StringTable.Get(873859518) },
		{ 288, StringTable.Get(873859499) },
		{ 289, StringTable.Get(873859476) },
		{ 290, StringTable.Get(873859457) },
		{ 291, StringTable.Get(873859570) },
		{ 292, StringTable.Get(873859583) },
		{ 293, StringTable.Get(873859560) },
		{ 294, StringTable.Get(873859541) },
		{ 295, StringTable.Get(873859526) },
		{ 296, StringTable.Get(873860659) },
		{ 297, StringTable.Get(873860668) },
		{ 298, StringTable.Get(873860649) },
		{ 299, StringTable.Get(873860634) },
		{ 300, StringTable.Get(873860615) },
		{ 301, StringTable.Get(873860731) },
		{ 302, StringTable.Get(873860715) },
		{ 303, StringTable.Get(873860692) },
		{ 304, StringTable.Get(873860677) },
		{ 305, StringTable.Get(873860799) },
		{ 306, StringTable.Get(873860754) },
		{ 307, StringTable.Get(873860736) },
		{ 308, StringTable.Get(873860854) },
		{ 309, StringTable.Get(873860836) },
		{ 310, StringTable.Get(873860824) },
		{ 311, StringTable.Get(873860809) },
		{ 312, StringTable.Get(873860926) },
		{ 313, StringTable.Get(873860883) },
		{ 314, StringTable.Get(873860865) },
		{ 315, StringTable.Get(873860982) },
		{ 316, StringTable.Get(873860971) },
		{ 317, StringTable.Get(873860953) },
		{ 318, StringTable.Get(873860937) },
		{ 158, StringTable.Get(873861052) },
		{ 155, StringTable.Get(873861037) },
		{ 163, StringTable.Get(873861023) },
		{ 319, StringTable.Get(873861107) },
		{ 320, StringTable.Get(873861099) },
		{ 321, StringTable.Get(873861083) },
		{ 322, StringTable.Get(873861070) },
		{ 323, StringTable.Get(873860156) },
		{ 324, StringTable.Get(873860115) },
		{ 325, StringTable.Get(873860098) },
		{ 326, StringTable.Get(873860210) },
		{ 150, StringTable.Get(873860193) },
		{ 164, StringTable.Get(873860183) },
		{ 169, StringTable.Get(873860165) },
		{ 327, StringTable.Get(873860281) },
		{ 328, StringTable.Get(873860268) },
		{ 329, StringTable.Get(873860227) },
		{ 330, StringTable.Get(873860337) },
		{ 331, StringTable.Get(873860325) },
		{ 332, StringTable.Get(873860313) },
		{ 333, StringTable.Get(873860300) },
		{ 334, StringTable.Get(873860387) },
		{ 335, StringTable.Get(873860369) },
		{ 336, StringTable.Get(873860359) },
		{ 337, StringTable.Get(873860475) },
		{ 338, StringTable.Get(873860462) },
		{ 339, StringTable.Get(873860445) },
		{ 340, StringTable.Get(873860531) },
		{ 341, StringTable.Get(873860519) },
		{ 342, StringTable.Get(873860507) },
		{ 343, StringTable.Get(873860494) },
		{ 344, StringTable.Get(873860605) },
		{ 345, StringTable.Get(873860566) },
		{ 346, StringTable.Get(873860555) },
		{ 347, StringTable.Get(873857599) },
		{ 348, StringTable.Get(873857581) },
		{ 349, StringTable.Get(873857539) },
		{ 350, StringTable.Get(873857658) },
		{ 351, StringTable.Get(873857640) },
		{ 352, StringTable.Get(873857629) },
		{ 353, StringTable.Get(873857714) },
		{ 354, StringTable.Get(873857724) },
		{ 355, StringTable.Get(873857680) },
		{ 356, StringTable.Get(873857670) },
		{ 357, StringTable.Get(873857780) },
		{ 358, StringTable.Get(873857775) },
		{ 359, StringTable.Get(873857728) },
		{ 360, StringTable.Get(873857846) },
		{ 361, StringTable.Get(873857828) },
		{ 362, StringTable.Get(873857823) },
		{ 363, StringTable.Get(873857904) },
		{ 364, StringTable.Get(873857891) },
		{ 365, StringTable.Get(873857873) },
		{ 366, StringTable.Get(873857863) },
		{ 367, StringTable.Get(873857973) },
		{ 368, StringTable.Get(873857964) },
		{ 369, StringTable.Get(873857922) },
		{ 370, StringTable.Get(873858039) },
		{ 371, StringTable.Get(873858017) },
		{ 372, StringTable.Get(873858007) },
		{ 373, StringTable.Get(873857989) },
		{ 374, StringTable.Get(873857083) },
		{ 375, StringTable.Get(873857042) },
		{ 376, StringTable.Get(873857031) },
		{ 377, StringTable.Get(873857141) },
		{ 378, StringTable.Get(873857130) }
	};

	/// <summary>
	/// This field must stay below _collection. Static initializers run in textual order, and the
	/// constructor reads _collection, which would still be null if this line came first.
	/// </summary>
	private static readonly ErrorCodeLookup _singleton = new ErrorCodeLookup();

	public static ErrorCodeLookup GetInstance()
	{
		return _singleton;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool IsLoaded()
	{
		return loaded;
	}

	/// <summary>
	/// Looks up by position, not by code; a position outside the map throws KeyNotFoundException.
	/// </summary>
	public string GetName(int index)
	{
		return map[index].Value;
	}

	/// <summary>
	/// Finds the entry by code through Single, which throws InvalidOperationException when no entry
	/// has that code. Codes are unique, so two matches cannot occur.
	/// </summary>
	public string GetLabel(int code)
	{
		ErrorCodeLookup.CodeFilter filter = new ErrorCodeLookup.CodeFilter();
		filter.Code = code;
		return System.Linq.Enumerable.Single(map, filter.Matches).Value.Value;
	}

	/// <summary>
	/// Holds the code being searched for, so that Matches can serve as the predicate for Single.
	/// </summary>
	private sealed class CodeFilter
	{
		public int Code;

		public CodeFilter()
		{
		}

		internal bool Matches(KeyValuePair<int, KeyValuePair<int, string>> entry)
		{
			return entry.Value.Key == Code;
		}
	}

	/// <summary>
	/// Returns the code stored at a position, so GetSortOrder(2) gives 229 when code 229 was
	/// numbered third.
	/// </summary>
	public int GetSortOrder(int index)
	{
		return map[index].Key;
	}

	/// <summary>
	/// Compares texts ordinally and returns the first matching position. An unknown text also
	/// yields 0, which cannot be told apart from a match at position 0.
	/// </summary>
	public int IndexOf(string name)
	{
		foreach (KeyValuePair<int, KeyValuePair<int, string>> item in map)
		{
			if (string.Equals(item.Value.Value, name, System.StringComparison.Ordinal))
			{
				return item.Key;
			}
		}
		return 0;
	}
}
