/*
 * Builds a map from character codes to glyph indices out of a cmap subtable laid out as a
 * 256-entry high-byte key table followed by segment descriptors, as in TrueType format 2, and
 * answers lookups from that map. Parse does all the reading and hands the finished dictionary to
 * the private constructor, while the encoding format and flags are only stored and returned. Codes
 * absent from the map resolve to glyph 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

internal sealed class CmapSubtable : IRecordSource {
	private readonly IReadOnlyDictionary<int, int> glyphMap;
	private readonly EncodingFormat format;
	private readonly ushort flags;

	private CmapSubtable(EncodingFormat format, ushort flags, IReadOnlyDictionary<int, int> map) {
		glyphMap = map ?? throw new ArgumentNullException(ResourceStrings.GetString(984709571));
		this.format = format;
		this.flags = flags;
	}

	public EncodingFormat GetSource() {
		return format;
	}

	public ushort GetFlags() {
		return flags;
	}

	public int GetCode(int code) {
		return glyphMap.TryGetValue(code, out int glyph) ? glyph : 0;
	}

	public static CmapSubtable Parse(BigEndianReader reader, int glyphCount, EncodingFormat format, ushort flags) {
		// Two 16-bit fields are skipped so the reader sits on the key table.
		reader.ReadUInt16();
		reader.ReadUInt16();
		var index_sub_table_offsets = new int[256];
		int glyph_index_max = 0;
		for (var i = 0; i < 256; i++) {
			ushort index_sub_table_offset = reader.ReadUInt16();
			// Each key is a byte offset into the 8-byte descriptors, so key / 8 is a descriptor
			// index; a largest key of 16 gives three descriptors.
			glyph_index_max = Math.Max(glyph_index_max, index_sub_table_offset / 8);
			index_sub_table_offsets[i] = index_sub_table_offset;
		}

		var descriptors = new CmapSubtable.CmapSegment[glyph_index_max + 1];
		for (var i = 0; i < descriptors.Length; i++) {
			var first_glyph_index = reader.ReadUInt16();
			var glyph_count = reader.ReadUInt16();
			var id_delta = reader.ReadInt16();
			// The stored offset counts from the offset field itself; subtracting the bytes from
			// there to the end of the descriptor array rebases it onto offset2. With three
			// descriptors, index 0 subtracts 2 * 8 + 2 = 18.
			var offset = reader.ReadUInt16() - ((descriptors.Length - i - 1) * 8) - 2;
			descriptors[i] = new CmapSubtable.CmapSegment(first_glyph_index, glyph_count, id_delta, offset);
		}

		var map = new Dictionary<int, int>();
		var offset2 = reader.Position();
		for (var i = 0; i < descriptors.Length; i++) {
			var descriptor = descriptors[i];
			for (var high = 0; high < 256; high++) {
				// Descriptor 0 serves only high byte 0; every other descriptor serves the high
				// bytes whose key selects it.
				if (i == 0 ? high != 0 : index_sub_table_offsets[high] / 8 != i) {
					continue;
				}

				reader.Seek(offset2 + descriptor.IdRangeOffset());
				// EndCode holds the descriptor's second field, used here as a count of consecutive
				// codes starting at StartCode.
				for (var j = 0; j < descriptor.EndCode(); j++) {
					// Each high byte keyed to this segment becomes the high byte of the code. Example:
					// high byte 1 and code 0x41 give 0x141.
					var character_code = (high << 8) + (descriptor.StartCode() + j);
					int glyph_index = reader.ReadUInt16();
					// Glyph 0 stays 0; any other index gets IdDelta added modulo 65536, so raw 10
					// with delta 4 gives 14.
					if (glyph_index > 0) {
						glyph_index = (glyph_index + descriptor.IdDelta()) % 65536;
					}

					// The maximal index will be `num_glyphs`.
					// Only keep glyphs whose indices are less than `num_glyphs` because only these glyphs can be rendered.
					if (glyph_index < glyphCount) {
						// A later descriptor or high byte writes over an earlier entry for the
						// same code.
						map[character_code] = glyph_index;
					}
				}
			}
		}

		return new CmapSubtable(format, flags, map);
	}

	public struct CmapSegment {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly int startCode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly int endCode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly short idDelta;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly int idRangeOffset;

		public CmapSegment(int startCode, int endCode, short idDelta, int idRangeOffset) {
			this.startCode = startCode;
			this.endCode = endCode;
			this.idDelta = idDelta;
			this.idRangeOffset = idRangeOffset;
		}

		public int StartCode() {
			return startCode;
		}

		public int EndCode() {
			return endCode;
		}

		public short IdDelta() {
			return idDelta;
		}

		public int IdRangeOffset() {
			return idRangeOffset;
		}
	}
}
