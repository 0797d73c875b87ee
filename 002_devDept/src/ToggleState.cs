/*
 * Holds three independent boolean toggles and an integer level, each behind a public getter and
 * setter. Nothing validates or links them, so any combination can be stored. A new instance starts
 * with all toggles false and a level of 0.
 */
using System.Diagnostics;

internal sealed class ToggleState
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool firstToggle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool secondToggle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool thirdToggle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int level;

	public bool GetFirstToggle()
	{
		return firstToggle;
	}

	public void SetFirstToggle(bool value)
	{
		firstToggle = value;
	}

	public bool GetSecondToggle()
	{
		return secondToggle;
	}

	public void SetSecondToggle(bool value)
	{
		secondToggle = value;
	}

	public bool GetThirdToggle()
	{
		return thirdToggle;
	}

	public void SetThirdToggle(bool value)
	{
		thirdToggle = value;
	}

	public int GetLevel()
	{
		return level;
	}

	public void SetLevel(int value)
	{
		level = value;
	}
}
