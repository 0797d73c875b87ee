/*
 * Holds one font cmap subtable of the OpenType format 4 kind and maps character codes to glyph ids
 * with it. Read takes the subtable's words in that layout, builds one CmapSegment for each start,
 * end, delta and range-offset set, and keeps the trailing glyph id array. GetIndex then searches
 * those segments for a code; nothing changes after construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class CmapSegmentTable : IScaleHost
{
	public struct CmapSegment
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly int start;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly int end;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly int idDelta;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly int rangeOffset;

		public CmapSegment(int start, int end, int idDelta, int rangeOffset)
		{
			this.start = start;
			this.end = end;
			this.idDelta = idDelta;
			this.rangeOffset = rangeOffset;
		}

		public int GetStart()
		{
			return start;
		}

		public int GetEnd()
		{
			return end;
		}

		public int GetIdDelta()
		{
			return idDelta;
		}

		public int GetRangeOffset()
		{
			return rangeOffset;
		}

		public override string ToString()
		{
			return $"{GetStart()}..{GetEnd()}, delta: {GetIdDelta()}, rangeOffset: {GetRangeOffset()}";
		}
	}

	private readonly FormatKind formatKind;

	private readonly ushort flags;

	private readonly ushort version;

	private readonly IReadOnlyList<CmapSegment> segments;

	private readonly IReadOnlyList<ushort> glyphIdArray;

	public FormatKind GetFormatKind()
	{
		return formatKind;
	}

	public ushort GetFlags()
	{
		return flags;
	}

	public ushort GetVersion()
	{
		return version;
	}

	public IReadOnlyList<CmapSegment> GetSegments()
	{
		return segments;
	}

	public IReadOnlyList<ushort> GetGlyphIdArray()
	{
		return glyphIdArray;
	}

	public CmapSegmentTable(FormatKind dataBlock, ushort strOffset, ushort index, IReadOnlyList<CmapSegment> rule, IReadOnlyList<ushort> glyphIndeces)
	{
		formatKind = dataBlock;
		flags = strOffset;
		version = index;
		segments = rule ?? throw new ArgumentNullException("rule");
		glyphIdArray = glyphIndeces ?? throw new ArgumentNullException("glyphIndeces");
	}

	/// <summary>
	/// Uses the first segment whose inclusive range holds code, and returns 0 if none does. With a
	/// zero range offset the glyph is (code + delta) &amp; 0xFFFF, so 65 with delta -29 gives 36.
	/// Otherwise the byte offset becomes a glyph array index: 4 segments, i = 1, offset 8, start
	/// 100 and code 102 give 8/2 + 2 - 4 + 1 = 3. A stored 0 stays 0; other ids get the delta
	/// modulo 65536.
	/// </summary>
	public int GetIndex(int code)
	{
		for (int i = 0; i < GetSegments().Count; i++)
		{
			CmapSegment segment = GetSegments()[i];
			if (segment.GetEnd() >= code && segment.GetStart() <= code)
			{
				if (segment.GetRangeOffset() == 0)
				{
					return code + segment.GetIdDelta() & 0xFFFF;
				}
				int offset = segment.GetRangeOffset() / 2 + (code - segment.GetStart());
				int glyph = GetGlyphIdArray()[offset - GetSegments().Count + i];
				return glyph == 0 ? 0 : glyph + segment.GetIdDelta() & 0xFFFF;
			}
		}
		return 0;
	}

	public static CmapSegmentTable Read(BitReader reader, FormatKind kind, ushort flags)
	{
		ushort length = reader.hti();
		ushort version = reader.hti();
		// The stored value is twice the segment count, so 8 means 4 segments.
		int segmentCount = reader.hti() / 2;
		reader.hti();
		reader.hti();
		reader.hti();
		ushort[] endCodes = reader.hts(segmentCount);
		// Skips the word between the end codes and the start codes.
		reader.hti();
		ushort[] startCodes = reader.hts(segmentCount);
		short[] deltas = reader.htv(segmentCount);
		ushort[] rangeOffsets = reader.hts(segmentCount);
		// Glyph ids fill what remains of length after 16 bytes of fixed words and four 2-byte
		// arrays per segment: length 56 with 4 segments gives (56 - 48) / 2 = 4 ids.
		int glyphCount = (length - (16 + 8 * segmentCount)) / 2;
		ushort[] glyphIds = reader.hts(glyphCount);
		CmapSegment[] segments = new CmapSegment[endCodes.Length];
		for (int i = 0; i < endCodes.Length; i++)
		{
			ushort start = startCodes[i];
			ushort end = endCodes[i];
			short delta = deltas[i];
			ushort rangeOffset = rangeOffsets[i];
			segments[i] = new CmapSegment(start, end, delta, rangeOffset);
		}
		return new CmapSegmentTable(kind, flags, version, segments, glyphIds);
	}
}
