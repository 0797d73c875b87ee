/*
 * Ranks each modifier combination: single keys 10, 20 and 30, two-key combinations 100 to 120, all
 * three keys 200, and None or any other value 0.
 */
using devDept.Eyeshot;

internal static class ModifierKeyExtensions
{
	public static int GetPriority(this modifierKeys keys)
	{
		switch (keys)
		{
		case modifierKeys.None:
			return 0;
		case modifierKeys.Ctrl:
			return 10;
		case modifierKeys.Alt:
			return 20;
		case modifierKeys.Shift:
			return 30;
		case modifierKeys.CtrlAlt:
			return 100;
		case modifierKeys.CtrlShift:
			return 110;
		case modifierKeys.ShiftAlt:
			return 120;
		case modifierKeys.CtrlShiftAlt:
			return 200;
		default:
			return 0;
		}
	}
}
