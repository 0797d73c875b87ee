/// <summary>
/// Splits each word from source.tbk() into several values of bitsPerValue bits and draws a new word
/// only when the current one is used up. A masked value at or above modulus has modulus subtracted
/// once.
/// </summary>
sealed class BoundaryBuffer {
	readonly uint mask;
	readonly uint bitsPerValue;
	readonly uint valuesPerDraw;
	uint remainingValues;
	uint bits;
	readonly uint modulus;
	UnsignedValue source = new UnsignedValue(1u);
	public BoundaryBuffer(UnsignedValue seed, uint range) {
		modulus = range;
		mask = MomentMath.jlu(range - 1u);
		bitsPerValue = MomentMath.jlv(mask) + 1u;
		valuesPerDraw = (MomentMath.jlv(UnsignedValue.tbi()) + 1u) / bitsPerValue;
		remainingValues = 0u;
		bits = 0u;
		source = new UnsignedValue(seed);
	}
	/// <summary>
	/// Clearing remainingValues forces a fresh word on the next call.
	/// </summary>
	public void Reseed(UnsignedValue seed) {
		remainingValues = 0u;
		source = new UnsignedValue(seed);
	}
	public uint NextValue() {
		if (remainingValues == 0) {
			remainingValues = valuesPerDraw;
			bits = source.tbk();
		}
		remainingValues -= 1;
		uint value = bits & mask;
		bits >>= System.Convert.ToInt32(bitsPerValue);
		if (value >= modulus) {
			return value - modulus;
		}
		return value;
	}
}
