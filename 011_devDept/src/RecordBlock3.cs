using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

/// <summary>
/// Plain data holder; it has no behaviour, so every field stays at its default until a caller
/// assigns it.
/// </summary>
internal sealed class RecordBlock3
{
	public Sequence primary;
	public string title;
	public char marker;
	public double scale;
	public Vector33 bounds;
	public ushort count;
	public Frame2[] items;
	public ushort sideCount;
	public uint serial;
	public ushort tagCount;
	public string[] names;
	public char separator;
	public Frame2 fallback;
	public ushort level;
}
