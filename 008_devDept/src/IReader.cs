using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;

internal interface IReader
{
	ComponentTypes ReadHeader();

	bool ReadFlag();

	decimal ReadDecimal();

	BlockData ReadBlock();

	/// <summary>
	/// Returns an index and reports the consumed length through the out parameter.
	/// </summary>
	int ReadIndex(ByteReader reader, out int length);

	bool TryReadName(int index, out string name);

	WeightedItem ReadEntry(int index);

	Catalog ReadTable();

	bool TryReadList(int index, out IReadOnlyList<ContentElement> items);

	bool TryReadRange(int index, out IReadOnlyList<ContentElement> items);
}
