/*
 * A behaviourless, sequential-layout data record for a glyph outline entry, holding header fields,
 * a point array, four single points, a scale and state flags.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal sealed class GlyphOutlineRecord
{
	public PageRecord Page;
	public char Type;
	public uint Length;
	public ushort Format;
	public uint Offset;
	public uint Size;
	public Vec3Store[] Points;
	public char Code;
	public Vec3Store First;
	public Vec3Store Second;
	public Vec3Store Third;
	public Vec3Store Fourth;
	public double Scale;
	public char Mode;
	public char Style;
	public char State;

	public GlyphOutlineRecord()
	{
	}
}
