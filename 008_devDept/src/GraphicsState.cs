/*
 * Bundles ten public fields: two RawBool flags, four BlendOption values, two BlendOperation
 * values, an asr transform and a ColorChannels value. Nothing here checks how they combine;
 * callers fill and read the fields directly.
 */
using SharpDX.Mathematics.Interop;
using System.Diagnostics;

internal struct GraphicsState
{
	/// <summary>
	/// The two RawBool fields are SharpDX interop booleans stored as 4-byte integers, not .NET
	/// bool.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool FillColour;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool StrokeColour;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlendOption FillPaint;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlendOption StrokePaint;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlendOperation Dash;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlendOption ShadowPaint;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlendOption GlowPaint;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlendOperation Effect;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public asr Transform;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorChannels Font;
}
