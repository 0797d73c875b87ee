/*
 * Immutable value holding a left and top position as 16-bit numbers, plus visibility and enabled
 * flags, all set in the constructor. ToString formats the four values, in that order, through a
 * resource format string.
 */
using System.Diagnostics;

internal struct WindowPlacement
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly short left;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly short top;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly bool isVisible;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly bool isEnabled;

	public WindowPlacement(short left, short top, bool isVisible, bool isEnabled)
	{
		this.left = left;
		this.top = top;
		this.isVisible = isVisible;
		this.isEnabled = isEnabled;
	}

	public short GetLeft()
	{
		return left;
	}

	public short GetTop()
	{
		return top;
	}

	public bool GetIsVisible()
	{
		return isVisible;
	}

	public bool GetIsEnabled()
	{
		return isEnabled;
	}

	public override string ToString()
	{
		return string.Format(ResourceStrings.GetString(984704078), GetLeft(), GetTop(), GetIsVisible(), GetIsEnabled());
	}
}
