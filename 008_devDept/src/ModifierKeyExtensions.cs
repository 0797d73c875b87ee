internal static class ModifierKeyExtensions
{
    /// <summary>
    /// Single modifiers score 10 to 30, pairs 100 to 120 and all three 200, so combinations that
    /// include more keys always rank higher.
    /// </summary>
    public static int ToPriority(this devDept.Eyeshot.Control.modifierKeys a)
    {
        switch (a)
        {
            case devDept.Eyeshot.Control.modifierKeys.None: return 0;
            case devDept.Eyeshot.Control.modifierKeys.Ctrl: return 10;
            case devDept.Eyeshot.Control.modifierKeys.Alt: return 20;
            case devDept.Eyeshot.Control.modifierKeys.Shift: return 30;
            case devDept.Eyeshot.Control.modifierKeys.CtrlAlt: return 100;
            case devDept.Eyeshot.Control.modifierKeys.CtrlShift: return 110;
            case devDept.Eyeshot.Control.modifierKeys.ShiftAlt: return 120;
            case devDept.Eyeshot.Control.modifierKeys.CtrlShiftAlt: return 200;
            // Any unlisted value ranks the same as no modifier.
            default: return 0;
        }
    }
}
