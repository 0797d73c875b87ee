/*
 * String helpers for reading and writing entity record text. The Append methods build list text
 * from numbers or entity ids with separator and wrapper strings taken from StringResources. The
 * Split and Read methods consume text from the front through ref parameters, putting the piece in
 * token or head and leaving the rest in text, so repeated calls walk a record field by field.
 * Commas inside single quotes do not split a field. A static symbol table, built once, serves
 * TryMapSymbol.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

internal static class StepValueHelper
{
	/// <summary>
	/// Built once when the type initializes; TryMapSymbol only reads it.
	/// </summary>
	private static Hashtable symbolMap = BuildSymbolMap();

	/// <summary>
	/// Appends to text rather than overwriting it: first the leading resource string, then each
	/// value in step number text, with every value except the last passed through a separator
	/// format, then the trailing resource string. An empty list adds just the two resource strings,
	/// and a single value is written bare.
	/// </summary>
	internal static void AppendDoubleList(List<double> values, ref string text)
	{
		text += StringResources.GetString(923163388);
		for (int i = 0; i < values.Count; i++)
		{
			string value = ((values.Count != 1 && i != values.Count - 1) ? string.Format(StringResources.GetString(923141637), StepTranslator.ExtensionMethodsStep.ToStringStep(values[i])) : StepTranslator.ExtensionMethodsStep.ToStringStep(values[i]));
			text += value;
		}
		text += StringResources.GetString(923163380);
	}

	/// <summary>
	/// Same layout as AppendDoubleList for ints, with plain ToString for the last or only value;
	/// for example, with three values the first two go through the separator format and the third
	/// is appended bare.
	/// </summary>
	internal static void AppendIntList(List<int> values, ref string text)
	{
		text += StringResources.GetString(923163388);
		for (int i = 0; i < values.Count; i++)
		{
			string value = ((values.Count != 1 && i != values.Count - 1) ? string.Format(StringResources.GetString(923141637), values[i]) : values[i].ToString());
			text += value;
		}
		text += StringResources.GetString(923163380);
	}

	/// <summary>
	/// Like AppendIntList, but every value goes through a format: one format for all but the last
	/// value, another for the last or only one.
	/// </summary>
	internal static void AppendIntSequence(IList<int> values, ref string text)
	{
		text += StringResources.GetString(923163388);
		for (int i = 0; i < values.Count; i++)
		{
			string value = ((values.Count != 1 && i != values.Count - 1) ? string.Format(StringResources.GetString(923141626), values[i]) : string.Format(StringResources.GetString(923167049), values[i]));
			text += value;
		}
		text += StringResources.GetString(923163380);
	}

	/// <summary>
	/// Overwrites text. In each inner list the first value uses one format, middle values a second
	/// and the last value a third, while a single-value inner list uses only the first. A ','
	/// follows the last value of each inner list except the final one, and an empty inner list adds
	/// nothing, not even a comma. For [[1,2],[3]] the pieces are first(1), last(2), ',', first(3),
	/// then ')'.
	/// </summary>
	internal static void AppendNestedIntLists(List<List<int>> values, ref string text)
	{
		StringBuilder stringBuilder = new StringBuilder(StringResources.GetString(923163388));
		for (int i = 0; i < values.Count; i++)
		{
			for (int j = 0; j < values[i].Count; j++)
			{
				string value = ((j == 0) ? string.Format(StringResources.GetString(923141614), values[i][j]) : ((j != values[i].Count - 1) ? string.Format(StringResources.GetString(923141626), values[i][j]) : string.Format(StringResources.GetString(923167011), values[i][j])));
				stringBuilder.Append(value);
				if (j == values[i].Count - 1 && i != values.Count - 1)
				{
					stringBuilder.Append(',');
				}
			}
		}
		stringBuilder.Append(')');
		text = stringBuilder.ToString();
	}

	/// <summary>
	/// Overwrites text rather than appending. Each id gets the prefix resource string, and every id
	/// but the last is followed by the separator string, all between the same leading and trailing
	/// strings used by the other list methods; for example, ids 4 and 7 give lead, prefix 4,
	/// separator, prefix 7, trail.
	/// </summary>
	internal static void AppendEntityReferences(List<int> ids, ref string text)
	{
		text = StringResources.GetString(923163388);
		for (int i = 0; i < ids.Count; i++)
		{
			string value = ((ids.Count != 1 && i != ids.Count - 1) ? (StringResources.GetString(923148023) + Convert.ToString(ids[i]) + StringResources.GetString(923167762)) : (StringResources.GetString(923148023) + Convert.ToString(ids[i])));
			text += value;
		}
		text += StringResources.GetString(923163380);
	}

	/// <summary>
	/// Cuts the first field off text at a comma outside single quotes: token gets what precedes the
	/// comma and text keeps what follows. With no such comma, token takes all of text and text
	/// becomes empty, and empty text leaves both unchanged. For example, "'a,b',#3" gives token
	/// "'a,b'" and text "#3", and a second call gives token "#3" and empty text.
	/// </summary>
	internal static void SplitTopLevelComma(ref string text, ref string token)
	{
		int start = 0;
		bool inQuotes = false;
		for (int i = 0; i < text.Length; i++)
		{
			// The quote state flips on every apostrophe, so a doubled apostrophe inside quoted
			// text leaves the state as it was after the pair.
			if (text[i] == '\'')
			{
				inQuotes = !inQuotes;
			}
			// The end check runs before the comma check, so a comma as the final character stays
			// in token.
			if (i == text.Length - 1)
			{
				token = text.Substring(start);
				text = string.Empty;
				break;
			}
			if (text[i] == ',' && !inQuotes)
			{
				// start is always 0, so the length i takes exactly the characters before the
				// comma.
				token = text.Substring(start, i);
				text = text.Substring(i + 1, text.Length - 1 - i);
				break;
			}
		}
	}

	/// <summary>
	/// Splits at the first apostrophe: head gets what precedes it and text what follows, and the
	/// apostrophe itself is dropped. Without one, head takes all of text and text becomes empty.
	/// </summary>
	internal static void SplitAtQuote(ref string text, ref string head)
	{
		int index = text.IndexOf('\'');
		if (index > -1)
		{
			head = text.Substring(0, index);
			text = text.Remove(0, index + 1);
		}
		else
		{
			head = text;
			text = string.Empty;
		}
	}

	/// <summary>
	/// Reads one value from the front of text into token, appending to token rather than resetting
	/// it. After trimming, the first character is skipped, spaces right after an apostrophe are
	/// skipped, and an apostrophe followed, possibly after such spaces, by a comma ends the value,
	/// with that apostrophe removed and the comma left in text. For example, "'abc' ,x" gives token
	/// "abc" and text ",x". Without that pattern the whole text is consumed and text ends empty.
	/// </summary>
	internal static void ReadToken(ref string text, ref string token)
	{
		// Null or empty text returns at once and leaves token untouched.
		if (text == null || text.Length <= 0)
		{
			return;
		}
		text = text.Trim();
		char previous = '\0';
		int consumed = 0;
		string source = text;
		foreach (char current in source)
		{
			if (consumed != 0 && (previous != '\'' || current != ' '))
			{
				if (previous == '\'' && current == ',')
				{
					token = token.Remove(token.Length - 1);
					break;
				}
				token += current;
				previous = current;
			}
			consumed++;
		}
		// A token equal to one resource string counts as empty, and every occurrence of a second
		// resource string is then replaced with that first one.
		if (token.Trim() == StringResources.GetString(923163797))
		{
			token = string.Empty;
		}
		while (token.Contains(StringResources.GetString(923141601)))
		{
			token = token.Replace(StringResources.GetString(923141601), StringResources.GetString(923163797));
		}
		// consumed does not count the comma that ended the value, so text keeps it.
		text = text.Remove(0, consumed);
		text = text.TrimStart();
		token = token.Trim();
	}

	/// <summary>
	/// Reads one value and then removes the first occurrence of the separator string from the
	/// trimmed text. A leading '$' gives an empty value and consumes only that character. text must
	/// be non-empty on entry and must still contain the separator after the value, or text[0] or
	/// Remove(-1, 1) throws.
	/// </summary>
	internal static void ReadOptionalValue(ref string text, ref string value)
	{
		if (text[0] == '$')
		{
			value = string.Empty;
			text = text.Remove(0, 1);
		}
		else
		{
			ReadToken(ref text, ref value);
		}
		text = text.Trim();
		int index = text.IndexOf(StringResources.GetString(923167762));
		text = text.Remove(index, 1);
	}

	/// <summary>
	/// Keeps what lies between the first '(' and the last ')'; for example, "P((1,2))" returns
	/// "(1,2)". With no '(' nothing is cut from the front, and a missing ')' makes Remove(-1)
	/// throw.
	/// </summary>
	internal static string StripOuterParentheses(string text)
	{
		int open = text.IndexOf('(');
		text = text.Remove(0, open + 1);
		int close = text.LastIndexOf(')');
		return text.Remove(close);
	}

	/// <summary>
	/// Same contract as SplitAtQuote, but it splits at the first '('.
	/// </summary>
	internal static void SplitAtOpenParen(ref string text, ref string head)
	{
		int index = text.IndexOf('(');
		if (index > -1)
		{
			head = text.Substring(0, index);
			text = text.Remove(0, index + 1);
		}
		else
		{
			head = text;
			text = string.Empty;
		}
	}

	/// <summary>
	/// Same contract as SplitAtQuote, but it splits at the first ')'.
	/// </summary>
	internal static void SplitAtCloseParen(ref string text, ref string head)
	{
		int index = text.IndexOf(')');
		if (index > -1)
		{
			head = text.Substring(0, index);
			text = text.Remove(0, index + 1);
		}
		else
		{
			head = text;
			text = string.Empty;
		}
	}

	/// <summary>
	/// Keys and values are resource strings, and several entries use the same resource id for key
	/// and value. The indexer initializer assigns, so a repeated key would keep its last value
	/// instead of throwing.
	/// </summary>
	private static Hashtable BuildSymbolMap()
	{
		return new Hashtable
		{
			[StringResources.GetString(923141592)] = StringResources.GetString(923170915),
			[StringResources.GetString(923141581)] = StringResources.GetString(923171319),
			[StringResources.GetString(923141569)] = StringResources.GetString(923171829),
			[StringResources.GetString(923141557)] = StringResources.GetString(923171809),
			[StringResources.GetString(923141544)] = StringResources.GetString(923171501),
			[StringResources.GetString(923141531)] = StringResources.GetString(923171526),
			[StringResources.GetString(923141518)] = StringResources.GetString(923171551),
			[StringResources.GetString(923168457)] = StringResources.GetString(923168534),
			[StringResources.GetString(923168432)] = StringResources.GetString(923171421),
			[StringResources.GetString(923167642)] = StringResources.GetString(923167733),
			[StringResources.GetString(923167630)] = StringResources.GetString(923171389),
			[StringResources.GetString(923141505)] = StringResources.GetString(923169656),
			[StringResources.GetString(923168573)] = StringResources.GetString(923171958),
			[StringResources.GetString(923168560)] = StringResources.GetString(923171938),
			[StringResources.GetString(923141493)] = StringResources.GetString(923170848),
			[StringResources.GetString(923141480)] = StringResources.GetString(923171716),
			[StringResources.GetString(923141468)] = StringResources.GetString(923171613),
			[StringResources.GetString(923141455)] = StringResources.GetString(923141444),
			[StringResources.GetString(923171479)] = StringResources.GetString(923171479),
			[StringResources.GetString(923141401)] = StringResources.GetString(923170722),
			[StringResources.GetString(923141388)] = StringResources.GetString(923170114),
			[StringResources.GetString(923141375)] = StringResources.GetString(923170033),
			[StringResources.GetString(923141362)] = StringResources.GetString(923171018),
			[StringResources.GetString(923141349)] = StringResources.GetString(923170646),
			[StringResources.GetString(923141338)] = StringResources.GetString(923169097),
			[StringResources.GetString(923141325)] = StringResources.GetString(923171696),
			[StringResources.GetString(923168383)] = StringResources.GetString(923168383),
			[StringResources.GetString(923141314)] = StringResources.GetString(923169711),
			[StringResources.GetString(923141301)] = StringResources.GetString(923171044),
			[StringResources.GetString(923141288)] = StringResources.GetString(923171882),
			[StringResources.GetString(923141275)] = StringResources.GetString(923169870),
			[StringResources.GetString(923141262)] = StringResources.GetString(923170949),
			[StringResources.GetString(923141249)] = StringResources.GetString(923169069),
			[StringResources.GetString(923141236)] = StringResources.GetString(923171591),
			[StringResources.GetString(923141224)] = StringResources.GetString(923171355),
			[StringResources.GetString(923141211)] = StringResources.GetString(923171259),
			[StringResources.GetString(923141199)] = StringResources.GetString(923171466),
			[StringResources.GetString(923141187)] = StringResources.GetString(923171299),
			[StringResources.GetString(923141175)] = StringResources.GetString(923171282),
			[StringResources.GetString(923141162)] = StringResources.GetString(923171212),
			[StringResources.GetString(923141150)] = StringResources.GetString(923171155),
			[StringResources.GetString(923141138)] = StringResources.GetString(923171136),
			[StringResources.GetString(923141127)] = StringResources.GetString(923171639),
			[StringResources.GetString(923141114)] = StringResources.GetString(923168959),
			[StringResources.GetString(923167618)] = StringResources.GetString(923167710),
			[StringResources.GetString(923141101)] = StringResources.GetString(923170134),
			[StringResources.GetString(923141089)] = StringResources.GetString(923169635),
			[StringResources.GetString(923141077)] = StringResources.GetString(923170092),
			[StringResources.GetString(923141065)] = StringResources.GetString(923169241),
			[StringResources.GetString(923141056)] = StringResources.GetString(923169199),
			[StringResources.GetString(923141045)] = StringResources.GetString(923169908),
			[StringResources.GetString(923141032)] = StringResources.GetString(923170590),
			[StringResources.GetString(923141019)] = StringResources.GetString(923169128),
			[StringResources.GetString(923141008)] = StringResources.GetString(923169273),
			[StringResources.GetString(923171562)] = StringResources.GetString(923171562),
			[StringResources.GetString(923140995)] = StringResources.GetString(923171656),
			[StringResources.GetString(923140983)] = StringResources.GetString(923170874),
			[StringResources.GetString(923140970)] = StringResources.GetString(923170798),
			[StringResources.GetString(923140959)] = StringResources.GetString(923169754),
			[StringResources.GetString(923140946)] = StringResources.GetString(923166434),
			[StringResources.GetString(923140933)] = StringResources.GetString(923169429),
			[StringResources.GetString(923140920)] = StringResources.GetString(923170435),
			[StringResources.GetString(923140909)] = StringResources.GetString(923171193),
			[StringResources.GetString(923140896)] = StringResources.GetString(923170703),
			[StringResources.GetString(923140883)] = StringResources.GetString(923171848),
			[StringResources.GetString(923140870)] = StringResources.GetString(923170826),
			[StringResources.GetString(923140857)] = StringResources.GetString(923171096),
			[StringResources.GetString(923140844)] = StringResources.GetString(923169683),
			[StringResources.GetString(923140831)] = StringResources.GetString(923171452),
			[StringResources.GetString(923169883)] = StringResources.GetString(923169883),
			[StringResources.GetString(923171861)] = StringResources.GetString(923171861),
			[StringResources.GetString(923140820)] = StringResources.GetString(923171787),
			[StringResources.GetString(923171056)] = StringResources.GetString(923171056),
			[StringResources.GetString(923140809)] = StringResources.GetString(923169018),
			[StringResources.GetString(923140797)] = StringResources.GetString(923169041),
			[StringResources.GetString(923140784)] = StringResources.GetString(923140784),
			[StringResources.GetString(923140772)] = StringResources.GetString(923171228),
			[StringResources.GetString(923140760)] = StringResources.GetString(923171243),
			[StringResources.GetString(923140748)] = StringResources.GetString(923170148),
			[StringResources.GetString(923140736)] = StringResources.GetString(923170460),
			[StringResources.GetString(923140723)] = StringResources.GetString(923170341),
			[StringResources.GetString(923140710)] = StringResources.GetString(923170398),
			[StringResources.GetString(923140697)] = StringResources.GetString(923170518),
			[StringResources.GetString(923140684)] = StringResources.GetString(923170280),
			[StringResources.GetString(923140672)] = StringResources.GetString(923170306),
			[StringResources.GetString(923140659)] = StringResources.GetString(923170229),
			[StringResources.GetString(923168396)] = StringResources.GetString(923170003),
			[StringResources.GetString(923167594)] = StringResources.GetString(923169977),
			[StringResources.GetString(923168420)] = StringResources.GetString(923168513),
			[StringResources.GetString(923167605)] = StringResources.GetString(923167674),
			[StringResources.GetString(923140646)] = StringResources.GetString(923170188),
			[StringResources.GetString(923140633)] = StringResources.GetString(923169400),
			[StringResources.GetString(923168409)] = StringResources.GetString(923168483),
			[StringResources.GetString(923140620)] = StringResources.GetString(923140607),
			[StringResources.GetString(923140568)] = StringResources.GetString(923169736),
			[StringResources.GetString(923168547)] = StringResources.GetString(923171916),
			[StringResources.GetString(923143971)] = StringResources.GetString(923144025),
			[StringResources.GetString(923140556)] = StringResources.GetString(923171172),
			[StringResources.GetString(923140544)] = StringResources.GetString(923171752),
			[StringResources.GetString(923140531)] = StringResources.GetString(923170167),
			[StringResources.GetString(923140518)] = StringResources.GetString(923170556),
			[StringResources.GetString(923140505)] = StringResources.GetString(923170487),
			[StringResources.GetString(923140492)] = StringResources.GetString(923170686),
			[StringResources.GetString(923140479)] = StringResources.GetString(923170754),
			[StringResources.GetString(923140468)] = StringResources.GetString(923169255),
			[StringResources.GetString(923140457)] = StringResources.GetString(923168982),
			[StringResources.GetString(923140444)] = StringResources.GetString(923170996),
			[StringResources.GetString(923168445)] = StringResources.GetString(923169928),
			[StringResources.GetString(923140431)] = StringResources.GetString(923169836),
			[StringResources.GetString(923140422)] = StringResources.GetString(923169802),
			[StringResources.GetString(923140409)] = StringResources.GetString(923170972),
			[StringResources.GetString(923140396)] = StringResources.GetString(923169774),
			[StringResources.GetString(923140383)] = StringResources.GetString(923169164),
			[StringResources.GetString(923171575)] = StringResources.GetString(923171575),
			[StringResources.GetString(923140372)] = StringResources.GetString(923140372),
			[StringResources.GetString(923140359)] = StringResources.GetString(923171338),
			[StringResources.GetString(923140346)] = StringResources.GetString(923140333),
			[StringResources.GetString(923140300)] = StringResources.GetString(923140289),
			[StringResources.GetString(923140250)] = StringResources.GetString(923140237),
			[StringResources.GetString(923140215)] = StringResources.GetString(923140202),
			[StringResources.GetString(923140164)] = StringResources.GetString(923140151),
			[StringResources.GetString(923140124)] = StringResources.GetString(923168867),
			[StringResources.GetString(923140113)] = StringResources.GetString(923168645),
			[StringResources.GetString(923140102)] = StringResources.GetString(923169309),
			[StringResources.GetString(923156473)] = StringResources.GetString(923168663),
			[StringResources.GetString(923156460)] = StringResources.GetString(923168699),
			[StringResources.GetString(923156447)] = StringResources.GetString(923168725),
			[StringResources.GetString(923156434)] = StringResources.GetString(923168750),
			[StringResources.GetString(923156421)] = StringResources.GetString(923168780),
			[StringResources.GetString(923156410)] = StringResources.GetString(923168802),
			[StringResources.GetString(923156397)] = StringResources.GetString(923168831),
			[StringResources.GetString(923156386)] = StringResources.GetString(923168920),
			[StringResources.GetString(923156373)] = StringResources.GetString(923169371)
		};
	}

	/// <summary>
	/// Replaces symbol with its mapped value only when symbol is not already among the map's values
	/// and is a key, and sets mapped true. If symbol is already a value, it stays as it is and
	/// mapped becomes false. If it is neither, both are left unchanged. So an entry whose key and
	/// value share a resource id always reports false. ContainsValue scans every entry.
	/// </summary>
	public static void TryMapSymbol(ref string symbol, ref bool mapped)
	{
		if (!symbolMap.ContainsValue(symbol))
		{
			if (symbolMap.ContainsKey(symbol))
			{
				symbol = symbolMap[symbol].ToString();
				mapped = true;
			}
		}
		else
		{
			mapped = false;
		}
	}
}
