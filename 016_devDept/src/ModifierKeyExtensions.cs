/// <summary>
/// Maps each modifierKeys value to an integer code: Ctrl, Alt and Shift give 10, 20 and 30;
/// CtrlAlt, CtrlShift and ShiftAlt give 100, 110 and 120; CtrlShiftAlt gives 200; None and any
/// unlisted value give 0.
/// </summary>
internal static class ModifierKeyExtensions {
    public static int ToCode(this devDept.Eyeshot.Control.modifierKeys modifierKeys) {
        switch (modifierKeys) {
            case devDept.Eyeshot.Control.modifierKeys.None:
                return 0;
            case devDept.Eyeshot.Control.modifierKeys.Ctrl:
                return 10;
            case devDept.Eyeshot.Control.modifierKeys.Alt:
                return 20;
            case devDept.Eyeshot.Control.modifierKeys.Shift:
                return 30;
            case devDept.Eyeshot.Control.modifierKeys.CtrlAlt:
                return 100;
            case devDept.Eyeshot.Control.modifierKeys.CtrlShift:
                return 110;
            case devDept.Eyeshot.Control.modifierKeys.ShiftAlt:
                return 120;
            case devDept.Eyeshot.Control.modifierKeys.CtrlShiftAlt:
                return 200;
            default:
                return 0;
        }
    }
}
