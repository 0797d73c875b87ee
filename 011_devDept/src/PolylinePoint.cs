/*
 * Value type holding a text string with its size, placement and attribute fields, all hidden from
 * debugger views.
 */
using System;
using System.Diagnostics;
using devDept.Geometry;

internal struct PolylinePoint
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int TextLength;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Width;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Height;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Layer;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Rotation;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Tilt;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Flags;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Anchor;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Point3D Position;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Text;
	public PolylinePoint(string text, double width, double height)
	{
		Width = width;
		Height = height;
		Text = text;
		Position = Point3D.Origin;
		// text must not be null because its Length is read; rotation starts at π/2 (90 degrees),
		// layer at 1, position at the origin and the other fields at zero.
		TextLength = text.Length;
		Tilt = 0.0;
		Anchor = 0;
		Flags = 0;
		Rotation = Math.PI / 2.0;
		Layer = 1;
	}
}
