/*
 * Packs two flags and a 30-bit value into one int. The three fields share offset 0, so bit 0 holds
 * flag one, bit 1 flag two and bits 2 to 31 the packed value. Each setter clears only its own bits
 * before setting them.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal struct FlagUnion
{
	[field: FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int flagsLow;

	[field: FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int flagsMid;

	[field: FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int flagsHigh;

	public bool IsFlagOne()
	{
		return (1 & (this.flagsLow >> 0)) != 0;
	}

	public void SetFlagOne(bool value)
	{
		this.flagsLow = this.flagsLow & -2 | ((value ? 1 : 0) & 1) << 0;
	}

	public bool IsFlagTwo()
	{
		return (1 & (this.flagsMid >> 1)) != 0;
	}

	public void SetFlagTwo(bool value)
	{
		this.flagsMid = this.flagsMid & -3 | ((value ? 1 : 0) & 1) << 1;
	}

	public int GetPackedValue()
	{
		return (0x3FFFFFFF & (this.flagsHigh >> 2)) >> 0;
	}

	public void SetPackedValue(int value)
	{
		// Values wider than 30 bits lose their top bits; SetPackedValue(5) puts 20 into the upper
		// bits, and GetPackedValue then returns 5.
		this.flagsHigh = this.flagsHigh & 3 | (value & 0x3FFFFFFF) << 2;
	}
}
