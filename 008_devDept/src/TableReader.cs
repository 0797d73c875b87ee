/// <summary>
/// Builds a MetricsEntry from one record. It seeks to the record's offset and reads metricCount
/// pairs of an unsigned and a signed 16-bit value. It then reads signed 16-bit values for the
/// remaining glyphs, counting bytes so that the second run stops at the record's length.
/// </summary>
internal sealed class TableReader : INodeBuilder<MetricsEntry> {
	public TableReader() {
	}
	public MetricsEntry Build(GlyphTableRecord record, BigEndianReader reader, ReadContext context) {
		int bytesRead, metricIndex, bearingIndex;
		ushort metricCount;
		int bearingCount;
		short[] bearings;
		int glyphCount = context.GetMaximumProfile().GetGlyphCount();
		metricCount = context.GetHorizontalHeader().GetMetricCount();
		reader.Seek(record.GetOffset());
		bytesRead = 0;
		KeyOffset[] metrics = new KeyOffset[(int)metricCount];
		for (metricIndex = 0; metricIndex < metricCount; metricIndex++) {
			ushort advance = reader.ReadUInt16();
			short bearing = reader.ReadInt16();
			metrics[metricIndex] = new KeyOffset(advance, bearing);
			bytesRead += 4;
		}
		// With 10 glyphs and 4 pairs, 6 values are due. If the record holds only 20 bytes, the
		// loop stops after reading 2 values and the other 4 stay 0.
		bearingCount = glyphCount - metricCount;
		if (bearingCount < 0) {
			bearingCount = glyphCount;
		}
		bearings = new short[bearingCount];
		for (bearingIndex = 0; bearingIndex < bearings.Length; bearingIndex++) {
			if (bytesRead >= (long)(ulong)record.GetLength()) {
				break;
			}
			bearings[bearingIndex] = reader.ReadInt16();
			bytesRead += 2;
		}
		return new MetricsEntry(record, metrics, bearings);
	}
}
