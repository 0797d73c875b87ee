/*
 * Fills each of fourteen channel table entries from the font's vertical data. Every entry gets its
 * index, and each present channel also gets its size from the buffer width, a name from the
 * resource table and up to eight leading bytes. The bytes come from writing the channel buffer's
 * stamp, high byte first, into a new eight-byte context through WriteSizedValue, which splits the
 * value down through WriteUInt64, WriteUInt32 and WriteUInt16.
 */
using System;

internal sealed partial class ChannelTableBuilder {

	#region Fields

	/// <summary>
	/// Kept in step with the channel array: both hold fourteen items, so position k names channel
	/// k.
	/// </summary>
	private static readonly int[] ChannelNameIds = new int[] {
		922891492, 922942075, 922942048, 922942021, 922941994, 922941967, 922941941,
		922941916, 922941889, 922941862, 922941832, 922941808, 922941778, 922941745
	};

	#endregion

	#region Methods

	/// <summary>
	/// Fills the channel table with the size, name and leading bytes of each channel that is present.
	/// </summary>
	public static int BuildChannelTable(FontFile font, FontFile.ChannelTable table)
	{
		var data = font.VerticalData;

		Frame2[] channels = new Frame2[] {
			data.Channel0, data.Channel1, data.Channel2, data.Channel3, data.Channel4,
			data.Channel5, data.Channel6, data.Channel7, data.Channel8, data.Channel9,
			data.Channel10, data.Channel11, data.Channel12, data.Channel13
		};

		for (int index = 0; index < channels.Length; index++) {
			Frame2 channel = channels[index];

			// Set before the null check, so an absent channel's entry still records its position.
			table.Entries[index].Index = (char)index;

			// The size is changed only for a present channel whose width differs from it. It is
			// then set to the width, so a width of 3 stores 3.
			if (channel != null && table.Entries[index].Size != channel.Buffer.Shift)
				table.Entries[index].Size = (char)channel.Buffer.Shift;

			// An absent channel keeps its earlier size, name and data.
			if (channel == null)
				continue;

			// A new context per channel, so each channel writes from position zero.
			WriteContext context = CreateContext();
			WriteSizedValue(ref context, ref channel.Buffer);
			table.Entries[index].Name = StringResources.GetString(ChannelNameIds[index]).ToCharArray();

			// The copy is capped at eight bytes, the context's capacity: a size of 3 copies bytes
			// 0 to 2, and a size of 12 copies only 8.
			int count = Math.Min((int)table.Entries[index].Size, 8);
			for (int k = 0; k < count; k++)
				table.Entries[index].Data[k] = (char)context.Bytes[k];
		}

		return 0;
	}

	private static WriteContext CreateContext()
	{
		return new WriteContext {
			Bytes = new byte[8],
			Capacity = 8L,
			Position = 0L,
			PendingByte = '\0',
			PendingBits = '\0',
			SourceVersion = FormatVersion.R_INVALID,
			TargetVersion = FormatVersion.R_INVALID,
			Owner = null,
			Depth = 30
		};
	}

	/// <summary>
	/// Writes the value with as many bytes as its width, most significant byte first.
	/// </summary>
	private static void WriteSizedValue(ref WriteContext context, ref TaggedValue value)
	{
		// A width of 2 with stamp 0x1234 writes 0x12, then 0x34.
		if (value.Shift == 1) {
			PrimitiveReader.WriteChar(context, (char)value.Stamp);
			return;
		}
		if (value.Shift == 2) {
			WriteUInt16(context, (ushort)value.Stamp);
			return;
		}
		if (value.Shift == 4) {
			WriteUInt32(context, (uint)value.Stamp);
			return;
		}
		if (value.Shift == 8) {
			WriteUInt64(context, (ulong)value.Stamp);
			return;
		}
		// A width of 3 with stamp 0x0A0B0C writes 0A, 0B and 0C. A width of 0 or less writes
		// nothing.
		if (value.Shift < 8) {
			for (int k = value.Shift - 1; k >= 0; k--)
				PrimitiveReader.WriteChar(context, (char)(((ulong)value.Stamp >> (8 * k)) & 255));
			return;
		}
		// Widths above 8 write only the low 32 bits, as four bytes.
		WriteUInt32(context, (uint)value.Stamp);
	}

	private static void WriteUInt64(WriteContext context, ulong value)
	{
		// The high half goes first, which keeps the big-endian order.
		WriteUInt32(context, (uint)(value >> 32));
		WriteUInt32(context, (uint)(value & 4294967295ul));
	}

	private static void WriteUInt32(WriteContext context, uint value)
	{
		WriteUInt16(context, (ushort)(value >> 16));
		WriteUInt16(context, (ushort)value);
	}

	public static void WriteUInt16(WriteContext context, ushort value)
	{
		PrimitiveReader.WriteChar(context, (char)(value >> 8));
		PrimitiveReader.WriteChar(context, (char)(value & 255));
	}

	public static void WriteEntries(WriteContext context, FontFile font, ChannelSequence sequence, Frame2[] entries, uint entryCount, int first, int second)
	{
		// Logs frames from index 0 up to entryCount with one resource string; font and sequence go
		// unused here.
		for (int i = 0; i < entryCount; i++)
			LogFormattedValue(context, entries[i], StringResources.GetString(922924389), first, second);
	}

	#endregion

}
