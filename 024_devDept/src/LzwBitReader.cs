/// <summary>
/// Reads fields most significant bit first from a byte list, keeping a byte index and a bit offset
/// within that byte between calls.
/// </summary>
internal sealed class LzwBitReader {
    private readonly System.Collections.Generic.IReadOnlyList<byte> data;
    private int bitOffset;
    private int position;

    public LzwBitReader(System.Collections.Generic.IReadOnlyList<byte> bytes) {
        data = bytes ?? throw new System.ArgumentNullException("eeprom");
    }

    public int ReadBits(int count) {
        // Finds how many bytes the field spans. From offset 0, 9 bits cover 2 bytes; the 16-bit
        // value shifts right by 7 and is masked to 9 bits, leaving bitOffset 1 with position still
        // on the second byte.
        int remainder = (count + bitOffset) % 8;
        int byteCount = (count + bitOffset) / 8;
        if (remainder != 0)
            byteCount++;

        int value = 0;
        for (int i = 0; i < byteCount; i++) {
            if (i > 0)
                position++;

            if (position >= data.Count)
                throw new System.InvalidOperationException(string.Format("Buffer outside ({0})", (object)i));

            value <<= 8;
            value |= data[position];
        }

        // The shift drops bits past the field's end; a field that ends on a byte boundary instead
        // advances past that byte.
        if (remainder > 0)
            value >>= 8 - remainder;
        else
            position++;

        int shift = 32 - count;
        value &= (int)(uint.MaxValue >> shift);
        bitOffset = remainder;
        return value;
    }
}
