/// <summary>
/// Maps each char to one byte by keeping only its low seven bits, and does the same in reverse.
/// Byte and char counts therefore always equal the input count. Anything outside seven-bit ASCII is
/// altered rather than rejected.
/// </summary>
internal sealed class SevenBitEncoding : EncodingBase	{

	public SevenBitEncoding() {
	}

	public override int GetByteCount(char[] chars, int index, int count) {
		return count;
	}

	public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex) {
		for (int loop = 0; loop < charCount; loop++) {
			// Masking drops the high bits. For example, 'é' (0xE9) becomes 0x69 ('i'), and 0x20AC
			// becomes 0x2C (','). The caller must size the destination array for charCount bytes.
			bytes[byteIndex + loop] = (byte)((int)chars[charIndex + loop] & 0x7F);
		}
		return charCount;
	}

	public override int GetCharCount(byte[] bytes, int index, int count) {
		return count;
	}

	public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex) {
		for (int loop = 0; loop < byteCount; loop++) {
			chars[charIndex + loop] = (char)((int)bytes[byteIndex + loop] & 0x7F);
		}
		return byteCount;
	}

	public override int GetMaxByteCount(int charCount) {
		return charCount;
	}

	public override int GetMaxCharCount(int byteCount) {
		return byteCount;
	}

	/// <summary>
	/// A null array throws on bytes.Length.
	/// </summary>
	public string DecodeBytes(byte[] bytes) {
		return GetString(bytes, 0, bytes.Length);
	}

}
