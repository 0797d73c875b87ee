using System;
using DW = devDept.Eyeshot;

internal static class ModifierKeysExtensions
{
  /// <summary>
  /// Returns the rank of the given modifier key combination.
  /// </summary>
  /// <param name="modifierKeys"></param>
  /// <remarks>
  /// | Modifier Key | Rank | 
  /// | ----------   | -----:|
  /// | None         |     0 |
  /// | Ctrl         |    10 |
  /// | Alt          |    20 |
  /// | Shift        |    30 |
  /// | Ctrl+Alt     |   100 |
  /// | Ctrl+Shift   |   110 |
  /// | Alt+Shift    |   120 |
  /// | Ctrl+Alt+Shift | 200 |
  /// </remarks> 
  /// <returns>The rank of the modifier key combination</returns>
  public static Int32 ToRank(this DW.modifierKeys modifierKeys)
  {
    // Single keys rank below pairs and pairs below all three, so a larger rank means a more
    // specific combination.
    switch (modifierKeys)
    {
      case DW.modifierKeys.None:
        return 0;
      case DW.modifierKeys.Ctrl:
        return 10;
      case DW.modifierKeys.Alt:
        return 20;
      case DW.modifierKeys.Shift:
        return 30;
      case DW.modifierKeys.CtrlAlt:
        return 100;
      case DW.modifierKeys.CtrlShift:
        return 110;
      case DW.modifierKeys.ShiftAlt:
        return 120;
      case DW.modifierKeys.CtrlShiftAlt:
        return 200;
      default:
        // Any value not listed ranks like None.
        return 0;
    }
  }
}
