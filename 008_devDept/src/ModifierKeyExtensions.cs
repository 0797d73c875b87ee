/// <summary>
/// Ranks modifier-key combinations: single keys score 10 to 30, two-key combinations 100 to 120 and
/// all three keys 200, so more keys always outrank fewer. None and any unlisted value score 0.
/// </summary>
internal static class ModifierKeyExtensions
{
    public static int ToPriority(this devDept.Eyeshot.modifierKeys a)
    {
        switch (a)
        {
            case devDept.Eyeshot.modifierKeys.None: return 0;
            case devDept.Eyeshot.modifierKeys.Ctrl: return 10;
            case devDept.Eyeshot.modifierKeys.Alt: return 20;
            case devDept.Eyeshot.modifierKeys.Shift: return 30;
            case devDept.Eyeshot.modifierKeys.CtrlAlt: return 100;
            case devDept.Eyeshot.modifierKeys.CtrlShift: return 110;
            case devDept.Eyeshot.modifierKeys.ShiftAlt: return 120;
            case devDept.Eyeshot.modifierKeys.CtrlShiftAlt: return 200;
            default: return 0;
        }
    }
}
