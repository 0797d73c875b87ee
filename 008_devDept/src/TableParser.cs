/*
 * Parses a code-to-name table from a byte token source. The first byte's low 7 bits choose format
 * 0 or 1, and its high bit says whether a supplement list follows. Both formats produce (code,
 * identifier, name) entries, taking identifiers from the provider by a running index that starts
 * at 1. Names come from ResolveName.
 */
using System;
using System.Collections.Generic;

internal static class TableParser
{
	public static FontMap Parse(ITokenSource source, DataProvider provider, IReadOnlyList<string> names)
	{
		if (source == null)
			throw new ArgumentNullException(ResourceStrings.GetString(984678472));

		byte format = source.ReadByte();
		// Masking with 127 drops the supplement flag: format byte 0x81 selects format 1 with
		// supplements. Any other low value throws.
		switch (format & 127)
		{
			case 0:
				return ParseFormat0(source, provider, names, format);
			case 1:
				return ParseFormat1(source, provider, names, format);
			default:
				throw new DateRangeException(string.Format(ResourceStrings.GetString(984678525), format));
		}
	}

	private static NamedRangeTable ParseFormat0(ITokenSource source, DataProvider provider, IReadOnlyList<string> names, byte format)
	{
		byte count = source.ReadByte();
		var entries = new List<ValueTuple<int, int, string>>();
		// Entry i (1-based) pairs the i-th code byte with the provider's identifier for index i.
		for (int i = 1; i <= count; i++)
		{
			byte code = source.ReadByte();
			int id = provider.GetIdentifier(i);
			string name = ResolveName(id, names);
			entries.Add(new ValueTuple<int, int, string>(code, id, name));
		}

		IReadOnlyList<TableColumn> supplements = new List<TableColumn>();
		if (HasSupplements(format))
			supplements = ReadSupplements(source, names);

		return new NamedRangeTable(entries, supplements);
	}

	private static SequenceBuilder ParseFormat1(ITokenSource source, DataProvider provider, IReadOnlyList<string> names, byte format)
	{
		byte rangeCount = source.ReadByte();
		var entries = new List<ValueTuple<int, int, string>>();
		int index = 1;
		for (int range = 0; range < rangeCount; range++)
		{
			int first = source.ReadByte();
			int left = source.ReadByte();
			// Each range covers 1 + left consecutive codes: first 32 and left 2 give codes 32, 33
			// and 34. The index keeps counting across ranges.
			for (int offset = 0; offset < 1 + left; offset++)
			{
				int id = provider.GetIdentifier(index);
				int code = first + offset;
				string name = ResolveName(id, names);
				entries.Add(new ValueTuple<int, int, string>(code, id, name));
				index++;
			}
		}

		IReadOnlyList<TableColumn> supplements = new List<TableColumn>();
		if (HasSupplements(format))
			supplements = ReadSupplements(source, names);

		return new SequenceBuilder(rangeCount, entries, supplements);
	}

	private static IReadOnlyList<TableColumn> ReadSupplements(ITokenSource source, IReadOnlyList<string> names)
	{
		// A count byte comes first, then each supplement is a code byte and a 16-bit identifier
		// read straight from the source.
		var supplements = new TableColumn[source.ReadByte()];
		for (int i = 0; i < supplements.Length; i++)
		{
			byte code = source.ReadByte();
			int id = source.ReadInt16();
			string name = ResolveName(id, names);
			supplements[i] = new TableColumn(code, id, name);
		}
		return supplements;
	}

	private static string ResolveName(int id, IReadOnlyList<string> names)
	{
		// Identifiers 0 to 390 come from the standard string set. 391 and above index the supplied
		// names, so 391 maps to names[0]. Ids past the end of names get a resource prefix followed
		// by the number.
		if (id >= 0 && id <= 390)
			return StandardStrings.Get(id);
		if (id - 391 < names.Count)
			return names[id - 391];
		return ResourceStrings.GetString(984678444) + id.ToString();
	}

	private static bool HasSupplements(byte format)
	{
		return (format & 128) != 0;
	}
}
