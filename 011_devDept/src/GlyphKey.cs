/*
 * Stores glyph and shortcut characters, four vectors and flags, with its ChannelData key behind
 * GetKey and SetKey.
 */
using System;

internal sealed class GlyphKey : ICurveKeyAccessor
{
	private ChannelData key;

	public char Glyph;

	public char Shortcut;

	public Vector33 Anchor;

	public Vector33 Pivot;

	public Vector33 Offset;

	public Vector33 Scale;

	public ushort Flags;

	public ChannelData GetKey()
	{
		return key;
	}

	public void SetKey(ChannelData value)
	{
		key = value;
	}

	public GlyphKey()
	{
	}
}
