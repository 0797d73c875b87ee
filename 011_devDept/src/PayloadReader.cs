using System;
using System.IO;
using System.Runtime.InteropServices;

sealed class PayloadReader {
    /// <summary>
    /// Header and payload together fill one chunk of Limits.MaxChunkSize bytes. This value depends
    /// on the marshalled size of ControlBlock, so changing that struct's layout shifts every
    /// payload boundary.
    /// </summary>
    public static int PayloadSize = Limits.MaxChunkSize - Marshal.SizeOf(typeof(ControlBlock));
    public ControlBlock header;
    public byte[] payload = new byte[PayloadSize];
    public PayloadReader() {
    }

    public PayloadReader(byte[] data) {
        header = new ControlBlock();
        using Stream stream = new MemoryStream(data);
        using BinaryReader reader = new BinaryReader(stream);
        // The header fields are read in a fixed order, byte, byte, UInt16, UInt16, little-endian.
        // This order must match the writer.
        header.Format = reader.ReadByte();
        header.Status = reader.ReadByte();
        header.dje_zPPZG7EAPRDAFWH8YKT8BX_ejd = reader.ReadUInt16();
        header.Limit2 = reader.ReadUInt16();
        // ReadBytes returns fewer bytes than PayloadSize when data is short, and it does not
        // throw. The payload can then be smaller than the default array, and ExtractEntry uses
        // payload.Length, not PayloadSize.
        payload = reader.ReadBytes(PayloadSize);
    }

    /// <summary>
    /// This extracts the whole entry just to report its length, so it costs the same as
    /// ExtractEntry and fails on the same inputs.
    /// </summary>
    public long GetEntryLength(int index) {
        ExtractEntry(index, out long length);
        return length;
    }

    public byte[] ExtractEntry(int index, out long length) {
        using var stream = new MemoryStream(payload);
        using var reader = new BinaryReader(stream);
        // The payload opens with Limit2 little-endian UInt16 lengths, one per entry. If 2 * Limit2
        // exceeds the payload size, ReadUInt16 throws EndOfStreamException. With Limit2 = 0 there
        // are no entries and any index fails.
        var lengths = new ushort[(int)header.Limit2];
        for (var i = 0; i < lengths.Length; i++) {
            lengths[i] = reader.ReadUInt16();
        }

        // Entry bytes start right after the length table, which takes two bytes per entry. Limit2
        // = 3 puts the data at offset 6.
        var dataStart = (int)header.Limit2 * 2;
        stream.Seek(dataStart, SeekOrigin.Begin);
        var data = reader.ReadBytes(payload.Length - dataStart);
        var offset = 0;
        for (var i = 0; i < index; i++) {
            offset += lengths[i];
        }

        // Only entry lengths before index are summed into offset. The copy length runs to the end
        // of the data block, not to lengths[index], so entry holds the requested entry followed by
        // every later entry. Callers must trim it to the returned length.
        length = lengths[index];
        // The buffer has one spare byte beyond the data region. With a 100-byte payload and Limit2
        // = 3, dataStart is 6, data is 94 bytes and entry is 95 bytes.
        var entry = new byte[payload.Length - dataStart + 1];
        // When lengths sum past the data region, offset exceeds payload.Length - dataStart, the
        // count goes negative and Array.Copy throws. An index at or above Limit2 has already
        // thrown an IndexOutOfRangeException at the lengths lookup.
        Array.Copy(data, offset, entry, 0, payload.Length - dataStart - offset);
        return entry;
    }
}
