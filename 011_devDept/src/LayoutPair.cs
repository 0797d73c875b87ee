/*
 * Pairs a PresetRecord with a DataHeader under sequential field layout.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal sealed class LayoutPair
{
	public PresetRecord First;

	public DataHeader Second;
}
