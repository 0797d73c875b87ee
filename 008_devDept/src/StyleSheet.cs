using System.Diagnostics;

/// <summary>
/// Fourteen handles, one for each style role, including the interaction states hover, pressed,
/// disabled, selected and focused.
/// </summary>
internal struct StyleSheet
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Primary;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Secondary;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Tertiary;

	/// <summary>
	/// Accent, background, foreground and border follow the three base handles.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Accent;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Background;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Foreground;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Border;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Highlight;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Shadow;

	/// <summary>
	/// Hover through Focused are the per-state handles.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Hover;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Pressed;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Disabled;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Selected;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Handle Focused;
}
