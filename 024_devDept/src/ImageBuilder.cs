/*
 * Copies a chosen set of glyph records from a source byte buffer into one new, compact buffer.
 * ReadRegions first measures every record in the source. Build then copies the records for the
 * requested entries in order and appends any component that a composite record names but that is
 * not yet included. It also overwrites each component's 16-bit glyph index with that component's
 * new position. Each record is padded to a 4-byte boundary, and the result carries the data, the
 * record start offsets and the matching items from the glyph table.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal static partial class ImageBuilder
{
	/// <summary>
	/// Throws ArgumentNullException for any null argument, and DataFormatException when the table
	/// yields no glyph table. The returned offsets hold one more element than there are records:
	/// each record's start plus the final length. Padded record lengths of 16 and 8 give offsets 0,
	/// 16 and 24.
	/// </summary>
	public static CompiledResult Build(DataTable table, byte[] data, PackageSerializer.CharMapEntry[] entries)
	{
		if (table == null)
		{
			throw new ArgumentNullException(StringTable.lha(873879419));
		}
		if (data == null)
		{
			throw new ArgumentNullException(StringTable.lha(873879398));
		}
		if (entries == null)
		{
			throw new ArgumentNullException(StringTable.lha(873879405));
		}

		ByteReader reader = new ByteReader(data);
		GlyphTable glyphTable = table.aahm().jue();
		if (glyphTable == null)
		{
			throw new DataFormatException(string.Format(StringTable.lha(873879384), table));
		}

		RegionDescriptor[] regions = ReadRegions(table, reader);
		// selected and indices grow in step: output position i holds the region and the source
		// glyph id found at index i of both lists.
		List<RegionDescriptor> selected = new List<RegionDescriptor>(entries.Length);
		List<int> indices = new List<int>(entries.Length);
		foreach (PackageSerializer.CharMapEntry entry in entries)
		{
			int glyphId = (int)entry.GetGlyphId();
			selected.Add(GetRegion(regions, glyphId));
			indices.Add(glyphId);
		}

		List<uint> offsets = new List<uint>();
		List<GlyphEntry2> glyphs = new List<GlyphEntry2>();
		List<(uint Offset, ushort Index)> patches = new List<(uint Offset, ushort Index)>();
		using (MemoryStream stream = new MemoryStream())
		{
			// selected.Count is reread on each pass because components found below are appended to
			// selected. They are then copied in later passes, and their own components are handled
			// the same way.
			for (int i = 0; i < selected.Count; i++)
			{
				// Patches belong to the current record only, so they are cleared before its
				// references are gathered.
				patches.Clear();
				RegionDescriptor region = selected[i];
				if (region.GetKind() == EntryKind.Composite)
				{
					IReadOnlyList<ReferenceEntry> references = region.GetRelocations();
					for (int k = 0; k < references.Count; k++)
					{
						ReferenceEntry reference = references[k];
						// A component that is already present, whether requested or appended
						// earlier, reuses its first position; otherwise it is appended and takes
						// the next free position.
						int? newIndex = FindIndex(reference, indices);
						if (!newIndex.HasValue)
						{
							newIndex = selected.Count;
							int componentId = (int)reference.GetOffset();
							selected.Add(GetRegion(regions, componentId));
							indices.Add(componentId);
						}
						// GetSize holds the reader position where the component's glyph index was
						// read, so subtracting the record start gives that index's offset inside
						// the copied bytes. GetOffset holds the glyph index itself.
						long relative = reference.GetSize() - region.GetStart();
						patches.Add(((uint)relative, (ushort)newIndex.Value));
					}
				}

				// Empty records still get an offset, equal to the next record's start, so they end
				// up with zero length.
				offsets.Add((uint)stream.Position);
				glyphs.Add(glyphTable.GetItems()[indices[i]]);

				if (region.GetKind() != EntryKind.Empty)
				{
					reader.uyq(region.GetStart());
					byte[] bytes = reader.uyt(region.GetByteLength());
					foreach ((uint offset, ushort index) in patches)
					{
						// The big-endian index needs two bytes: in a 20-byte record, offset 18 is
						// patched and offset 19 throws.
						if (offset > (long)bytes.Length - 2)
						{
							throw new DataFormatException("Glyph component reference lies outside the glyph data.");
						}
						bytes[(int)offset] = (byte)(index >> 8);
						bytes[(int)offset + 1] = (byte)index;
					}
					stream.Write(bytes, 0, bytes.Length);

					// A 13-byte record leaves remainder 1 and gets 3 zero bytes; a length that is
					// a multiple of 4 gets none.
					int remainder = bytes.Length % 4;
					int padding = remainder == 0 ? 0 : 4 - remainder;
					for (int p = 0; p < padding; p++)
					{
						stream.WriteByte(0);
					}
				}
			}

			byte[] result = stream.ToArray();
			offsets.Add((uint)result.Length);
			return new CompiledResult(result, offsets.ToArray(), glyphs.ToArray());
		}
	}

	/// <summary>
	/// Returns one descriptor per location entry except the last, because a record's extent depends
	/// on the next entry. Every start is absolute: the chunk's second value plus the location.
	/// </summary>
	private static RegionDescriptor[] ReadRegions(DataTable table, ByteReader reader)
	{
		OffsetTable locations = table.aahm().juf();
		int count = locations.yff().Count - 1;
		FourCcChunk chunk = table.aahm().juc().GetChannels();
		reader.uyq(chunk.GetSecondValue());

		RegionDescriptor[] regions = new RegionDescriptor[count];
		for (int i = 0; i < count; i++)
		{
			int start = (int)(chunk.GetSecondValue() + locations.yff()[i]);
			// When the next location is not past this one, for example 100 followed by 100, the
			// record is empty and nothing is read.
			if (locations.yff()[i + 1] <= locations.yff()[i])
			{
				regions[i] = new RegionDescriptor(start);
				continue;
			}

			reader.uyq(start);
			// A start at or beyond the chunk's second value plus its third value lies outside the
			// data and throws.
			if (start >= (long)(chunk.GetSecondValue() + chunk.GetThirdValue()))
			{
				throw new InvalidOperationException(string.Format(StringTable.lha(873879431), count, i));
			}

			// A negative contour count marks a composite record; the four 16-bit values that
			// follow are read only to move past them.
			short contourCount = reader.uyh();
			EntryKind kind = contourCount >= 0 ? EntryKind.Simple : EntryKind.Composite;
			reader.uyh();
			reader.uyh();
			reader.uyh();
			reader.uyh();

			if (kind == EntryKind.Simple)
			{
				// Simple records are parsed through to their end, so their length is wherever the
				// reader stops.
				SkipSimple(reader, contourCount);
				regions[i] = new RegionDescriptor(start, kind, (int)(reader.uye() - start), null);
			}
			else
			{
				IReadOnlyList<ReferenceEntry> references = ReadReferences(reader);
				uint next = locations.yff()[i + 1];
				// A composite's length is taken from the next location rather than where parsing
				// stopped.
				reader.uyq(chunk.GetSecondValue() + next);
				regions[i] = new RegionDescriptor(start, kind, (int)(reader.uye() - start), references);
			}
		}
		return regions;
	}

	private static RegionDescriptor GetRegion(RegionDescriptor[] regions, int glyphId)
	{
		if (glyphId < 0 || glyphId >= regions.Length)
		{
			throw new DataFormatException("Glyph index is out of range.");
		}
		return regions[glyphId];
	}

	private static int? FindIndex(ReferenceEntry reference, IReadOnlyList<int> indices)
	{
		for (int i = 0; i < indices.Count; i++)
		{
			if (indices[i] == reference.GetOffset())
			{
				return i;
			}
		}
		return null;
	}

	/// <summary>
	/// Reads a simple record's end points, instructions, flags and coordinates only to advance the
	/// reader; nothing is kept. A zero contour count stops right after the header.
	/// </summary>
	private static void SkipSimple(ByteReader reader, int contourCount)
	{
		if (contourCount == 0)
		{
			return;
		}

		ushort[] endPoints = new ushort[contourCount];
		for (int i = 0; i < contourCount; i++)
		{
			endPoints[i] = reader.uyi();
		}

		ushort instructionLength = reader.uyi();
		byte[] instructions = new byte[instructionLength];
		for (int i = 0; i < instructionLength; i++)
		{
			instructions[i] = reader.uyj();
		}

		// The last end point index plus one gives the point count: end points 3 and 7 give 8
		// points.
		int pointCount = endPoints[contourCount - 1] + 1;
		ValueFlags[] flags = new ValueFlags[pointCount];
		for (int i = 0; i < pointCount; i++)
		{
			ValueFlags flag = (ValueFlags)reader.uyj();
			flags[i] = flag;
			if (HasRepeatFlag(flag, ValueFlags.Repeat))
			{
				byte repeat = reader.uyj();
				// A repeat may fill only the remaining slots: with 8 points and i = 5, it may be
				// at most 2.
				if (repeat > pointCount - 1 - i)
				{
					throw new DataFormatException("Glyph flag repeat count exceeds the number of points.");
				}
				for (int r = 0; r < repeat; r++)
				{
					i++;
					flags[i] = flag;
				}
			}
		}

		// All X values come before all Y values, so these two calls must stay in this order.
		ReadCoordinates(flags, reader, ValueFlags.XShortVector, ValueFlags.XIsSameOrPositive);
		ReadCoordinates(flags, reader, ValueFlags.YShortVector, ValueFlags.YIsSameOrPositive);
	}

	/// <summary>
	/// Accumulates deltas into absolute values. With the short flag set, one unsigned byte is added
	/// when the sign flag is set and subtracted when it is clear. Without the short flag, a set
	/// sign flag repeats the previous value and a clear one reads a signed 16-bit delta. Deltas of
	/// +10 then -3 give 10 and 7.
	/// </summary>
	private static short[] ReadCoordinates(ValueFlags[] flags, ByteReader reader, ValueFlags shortFlag, ValueFlags sameOrPositiveFlag)
	{
		short[] coordinates = new short[flags.Length];
		int value = 0;
		for (int i = 0; i < flags.Length; i++)
		{
			ValueFlags flag = flags[i];
			if (HasDeltaFlag(flag, shortFlag))
			{
				byte delta = reader.uyj();
				if (HasDeltaFlag(flag, sameOrPositiveFlag))
				{
					value += delta;
				}
				else
				{
					value -= delta;
				}
			}
			else
			{
				short delta;
				if (HasDeltaFlag(flag, sameOrPositiveFlag))
				{
					delta = 0;
				}
				else
				{
					delta = reader.uyh();
				}
				value += delta;
			}
			coordinates[i] = (short)value;
		}
		return coordinates;
	}

	/// <summary>
	/// Reads component entries until one lacks MoreComponents. For each, it records the glyph index
	/// and the reader position where that index was read; arguments and transform values are read
	/// only to skip them.
	/// </summary>
	private static IReadOnlyList<ReferenceEntry> ReadReferences(ByteReader reader)
	{
		List<ReferenceEntry> references = new List<ReferenceEntry>();
		ControlFlags flags;
		do
		{
			flags = (ControlFlags)reader.uyi();
			long position = reader.uye();
			ushort glyphIndex = reader.uyi();
			references.Add(new ReferenceEntry(glyphIndex, (uint)position));

			if (HasControlFlag(flags, ControlFlags.ArgsAreWords))
			{
				reader.uyh();
				reader.uyh();
			}
			else
			{
				reader.uyj();
				reader.uyj();
			}

			// Only the first scale form found, checked in this order, is skipped, so the flags are
			// treated as mutually exclusive.
			if (HasControlFlag(flags, ControlFlags.HasScale))
			{
				reader.uyh();
			}
			else if (HasControlFlag(flags, ControlFlags.HasXYScale))
			{
				reader.uyh();
				reader.uyh();
			}
			else if (HasControlFlag(flags, ControlFlags.HasTwoByTwo))
			{
				reader.uyh();
				reader.uyh();
				reader.uyh();
				reader.uyh();
			}
		}
		while (HasControlFlag(flags, ControlFlags.MoreComponents));
		return references;
	}

	/// <summary>
	/// These three helpers return true when any bit of flag is also set in value.
	/// </summary>
	internal static bool HasRepeatFlag(ValueFlags value, ValueFlags flag)
	{
		return (value & flag) != 0;
	}

	internal static bool HasDeltaFlag(ValueFlags value, ValueFlags flag)
	{
		return (value & flag) != 0;
	}

	internal static bool HasControlFlag(ControlFlags value, ControlFlags flag)
	{
		return (value & flag) != 0;
	}

	/// <summary>
	/// Whatever the member names say, the first field holds a component's glyph index and the
	/// second the reader position of that index.
	/// </summary>
	private struct ReferenceEntry
	{
		private readonly uint offset;
		private readonly uint size;

		public ReferenceEntry(uint offset, uint size)
		{
			this.offset = offset;
			this.size = size;
		}

		public readonly uint GetOffset()
		{
			return offset;
		}

		public readonly uint GetSize()
		{
			return size;
		}
	}

	/// <summary>
	/// Describes one source record: its absolute start, kind, byte length and component references.
	/// The references are never null, because a missing list defaults to an empty array.
	/// </summary>
	private sealed class RegionDescriptor
	{
		private readonly int start;
		private readonly EntryKind kind;
		private readonly int byteLength;
		private readonly IReadOnlyList<ReferenceEntry> relocations;

		public RegionDescriptor(int start, EntryKind kind, int byteLength, IReadOnlyList<ReferenceEntry> relocations = null)
		{
			this.start = start;
			this.kind = kind;
			this.byteLength = byteLength;
			this.relocations = relocations ?? EmptyArray<ReferenceEntry>.Get();
		}

		/// <summary>
		/// Marks an empty record, with zero length and no references.
		/// </summary>
		public RegionDescriptor(int start)
		{
			this.start = start;
			kind = EntryKind.Empty;
			byteLength = 0;
			relocations = EmptyArray<ReferenceEntry>.Get();
		}

		public int GetStart()
		{
			return start;
		}

		public EntryKind GetKind()
		{
			return kind;
		}

		public int GetByteLength()
		{
			return byteLength;
		}

		public IReadOnlyList<ReferenceEntry> GetRelocations()
		{
			return relocations;
		}
	}
}
