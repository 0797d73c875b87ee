/*
 * ToCode maps each modifier key combination to a fixed integer code.
 */
using devDept.Eyeshot;

namespace devDept.Eyeshot
{
	#pragma warning disable 1591

	internal static class ModifierKeyExtensions
	{
		/// <summary>
		/// Single keys map to 10, 20 and 30, two-key combinations to 100 through 120, and all three
		/// keys to 200. None and any unlisted value give 0.
		/// </summary>
		public static int ToCode(this modifierKeys keys)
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

	#pragma warning restore 1591
}
