/*
 * Fourteen RawBool fields, from Primary to Focused, stored in declaration order. Each RawBool
 * takes 4 bytes, so the struct holds 56 bytes with no padding. A default instance has all fourteen
 * set to false.
 */
using SharpDX.Mathematics.Interop;
using System.Diagnostics;

internal struct StyleSheet
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Primary;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Secondary;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Tertiary;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Accent;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Background;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Foreground;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Border;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Highlight;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Shadow;

	/// <summary>
	/// Hover, Pressed, Disabled, Selected and Focused are independent flags; nothing in the struct
	/// stops several from being true at once.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Hover;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Pressed;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Disabled;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Selected;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Focused;
}
