/*
 * Reads a fixed header at a record's offset into an immutable object, followed by a list of names
 * whose form depends on the first Fixed value read. ReadHeader reads the nine numeric fields in
 * order and then hands the reader, now positioned after them, to ReadNames. That value selects one
 * of four outcomes: a standard name list, indexed names from the stream, per-glyph signed offsets
 * into the standard list, or no names. The constructor rejects a null name array, and GetContent
 * returns the source record.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

sealed class FontFileHeader : INamedNode
{
	readonly GlyphTableRecord record;
	readonly float ascent;
	readonly float descent;
	readonly short weight;
	readonly short stretch;
	readonly uint offset;
	readonly uint length;
	readonly uint checksum;
	readonly uint reserved;
	readonly uint count;
	readonly IReadOnlyList<string> names;

	public FontFileHeader(GlyphTableRecord record, float ascent, float descent, short weight, short stretch, uint offset, uint length, uint checksum, uint reserved, uint count, string[] names)
	{
		this.record = record;
		this.ascent = ascent;
		this.descent = descent;
		this.weight = weight;
		this.stretch = stretch;
		this.offset = offset;
		this.length = length;
		this.checksum = checksum;
		this.reserved = reserved;
		this.count = count;
		this.names = names ?? throw new ArgumentNullException(ResourceStrings.GetString(984710444));
	}

	[SpecialName]
	public string Name()
	{
		return ResourceStrings.GetString(984704714);
	}

	[SpecialName]
	public GlyphTableRecord GetContent()
	{
		return record;
	}

	public float GetAscent()
	{
		return ascent;
	}

	public float GetDescent()
	{
		return descent;
	}

	public short GetWeight()
	{
		return weight;
	}

	public short GetStretch()
	{
		return stretch;
	}

	public uint GetOffset()
	{
		return offset;
	}

	public uint GetLength()
	{
		return length;
	}

	public uint GetChecksum()
	{
		return checksum;
	}

	public uint GetReserved()
	{
		return reserved;
	}

	public uint GetCount()
	{
		return count;
	}

	public IReadOnlyList<string> GetNames()
	{
		return names;
	}

	internal static FontFileHeader ReadHeader(BigEndianReader reader, GlyphTableRecord record, SizedItem glyphs)
	{
		reader.Seek(record.sll());
		float ascent = reader.ReadFixed();
		float descent = reader.ReadFixed();
		short weight = reader.ReadInt16();
		short stretch = reader.ReadInt16();
		uint offset = reader.ReadUInt32();
		uint length = reader.ReadUInt32();
		uint checksum = reader.ReadUInt32();
		uint reserved = reader.ReadUInt32();
		uint count = reader.ReadUInt32();
		string[] names = ReadNames(reader, glyphs, ascent);
		return new FontFileHeader(record, ascent, descent, weight, stretch, offset, length, checksum, reserved, count, names);
	}

	static string[] ReadNames(BigEndianReader reader, SizedItem glyphs, float version)
	{
		string[] names;

		// These comparisons act as exact matches. 1.0 copies the standard list into an array of
		// TableSize entries, and any slots beyond Names.Count stay null.
		if (Math.Abs(version - 1f) < float.Epsilon)
		{
			names = new string[NameIndexTable.TableSize];

			for (int index = 0; index < NameIndexTable.Names.Count; index++)
			{
				names[index] = NameIndexTable.Names[index];
			}
		}
		else if (Math.Abs(version - 2f) < float.Epsilon)
		{
			names = ReadIndexedNames(reader);
		}
		else if (Math.Abs(version - 2.5) < float.Epsilon)
		{
			// The entry count comes from glyphs, or is zero when glyphs is null, which yields an
			// empty array without reading.
			int[] indices = new int[glyphs?.GetIndex() ?? 0];

			for (int index = 0; index < indices.Length; index++)
			{
				int delta = reader.ReadSByte();
				// Each signed byte is an offset from the position plus one, so position 3 with
				// delta -1 maps to standard index 3.
				indices[index] = index + 1 + delta;
			}

			names = new string[indices.Length];

			for (int index = 0; index < names.Length; index++)
			{
				string name = NameIndexTable.Names[indices[index]];

				if (name != null)
				{
					names[index] = name;
				}
			}
		}
		else if (Math.Abs(version - 3f) < float.Epsilon)
		{
			names = EmptyCollections<string>.GetEmpty();
		}
		else
		{
			// Any unrecognized value gives an empty list rather than an error.
			names = EmptyCollections<string>.GetEmpty();
		}

		return names;
	}

	static string[] ReadIndexedNames(BigEndianReader reader)
	{
		// Reads a count, then that many 16-bit indices, then as many length-prefixed UTF-8 strings
		// as the largest index below 32768 needs beyond the standard table.
		ushort glyphCount = reader.ReadUInt16();
		int[] indices = new int[glyphCount];
		string[] names = new string[glyphCount];
		int maxIndex = int.MinValue;

		for (int index = 0; index < glyphCount; index++)
		{
			ushort nameIndex = reader.ReadUInt16();
			indices[index] = nameIndex;

			if (nameIndex < 32768)
			{
				maxIndex = Math.Max(maxIndex, nameIndex);
			}
		}

		string[] customNames = null;

		// With TableSize N and a largest index of N+2, three custom strings are read. A zero count
		// leaves maxIndex at int.MinValue, so none are read.
		if (maxIndex >= NameIndexTable.TableSize)
		{
			int customCount = maxIndex - NameIndexTable.TableSize + 1;
			customNames = new string[customCount];

			for (int index = 0; index < customCount; index++)
			{
				byte nameLength = reader.ReadByte();

				// A string that fails to read leaves a null entry in customNames.
				if (reader.TryReadString(nameLength, Encoding.UTF8, out string text))
				{
					customNames[index] = text;
				}
			}
		}

		for (int index = 0; index < glyphCount; index++)
		{
			int nameIndex = indices[index];

			if (nameIndex < NameIndexTable.TableSize)
			{
				names[index] = NameIndexTable.Names[nameIndex];
			}
			else if (nameIndex >= NameIndexTable.TableSize && nameIndex < 32768)
			{
				if (customNames == null)
				{
					throw new InvalidOperationException(ResourceStrings.GetString(984710433));
				}

				// For example, index N+1 maps to customNames[1].
				names[index] = customNames[nameIndex - NameIndexTable.TableSize];
			}
			else
			{
				// Indices of 32768 and above all get the same fixed resource string.
				names[index] = ResourceStrings.GetString(984710532);
			}
		}

		return names;
	}
}
