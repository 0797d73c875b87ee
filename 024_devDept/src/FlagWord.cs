/*
 * Packs an enabled bit (bit 0), a visible bit (bit 1) and a 30-bit level (bits 2 to 31) into one
 * int; the three fields share offset 0 and are the same storage.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
internal struct FlagWord
{
	[FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int flagsWord;

	[FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int visibleWord;

	[FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int levelWord;

	public bool Enabled()
	{
		return (flagsWord & 1) != 0;
	}

	public void SetEnabled(bool value)
	{
		flagsWord = flagsWord & -2 | (value ? 1 : 0) & 1;
	}

	public bool Visible()
	{
		return (visibleWord >> 1 & 1) != 0;
	}

	public void SetVisible(bool value)
	{
		visibleWord = visibleWord & -3 | ((value ? 1 : 0) & 1) << 1;
	}

	public int Level()
	{
		return levelWord >> 2 & 1073741823;
	}

	public void SetLevel(int value)
	{
		// Bits above the low 30 of value are dropped; SetLevel(5) stores 5 shifted left by 2, that
		// is 20, and leaves bits 0 and 1 as they were.
		levelWord = levelWord & 3 | (value & 1073741823) << 2;
	}
}
