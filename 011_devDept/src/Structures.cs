/*
 * Plain value-type records with public mutable fields and no methods, holding index groups, grid
 * cells, table entries and header data. Being structs, they copy on assignment, and a default
 * instance holds zero numbers and null strings, arrays and lists.
 */
using System.Collections.Generic;

internal struct IndexTriple3
{
	public int FirstIndex;
	public int SecondIndex;
	public int ThirdIndex;
}

internal struct SlotQuintet
{
	public int Slot0;
	public int Slot1;
	public int Slot2;
	public int Slot3;
	public int Slot4;
}

/// <summary>
/// Title, Description and Author are reference fields, so a default record has them null while the
/// char markers are '\0'.
/// </summary>
internal struct DocumentHeaderRecord
{
	public uint Version;
	public string Title;
	public char MarkerA;
	public char MarkerB;
	public char MarkerC;
	public char MarkerD;
	public string Description;
	public string Author;
	public uint Revision;
	public char Status;
}

internal struct SampledRange
{
	public int StartIndex;
	public int EndIndex;
	public double StartValue;
	public double EndValue;
	public int Count;
}

internal struct GridCell
{
	public int Column;
	public int Row;
}


internal struct CountTriple
{
	public int FirstCount;
	public int SecondCount;
	public int ThirdCount;
}

internal struct MixedNumericRecord
{
	public short Min;
	public short Max;
	public ushort Flags;
	public short Top;
	public short Bottom;
	public short Front;
	public short Back;
	public long Ticks;
	public long SizeBytes;
	public long Offset;
	public long Timestamp;
}

internal struct TaggedHandle
{
	public short Kind;
	public Frame2 Key;
}

internal struct QuadIndex
{
	public int Left;
	public int Top;
	public int Right;
	public int Bottom;
}

/// <summary>
/// Copying this struct copies only the Indices and Owner references, so every copy shares the same
/// list.
/// </summary>
internal struct IndexedSelection
{
	public IList<int> Indices;
	public HiddenLineWireData Owner;
}

internal struct SectionTableEntry
{
	public string Name;
	public uint Size;
	public uint Offset;
	public uint Flags;
}

internal struct FrameTable
{
	public uint Start;
	public uint End;
	public uint Step;
	public uint Stride;
	public Frame2[] Items;
	public uint Capacity;
	public uint ExtraCount;
	public Frame2[] Extras;
	public string Label;
}

