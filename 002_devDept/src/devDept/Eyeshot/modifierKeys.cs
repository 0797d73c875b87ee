namespace devDept.Eyeshot
{
    /// <summary>
    /// Modifier keys held with a mouse button for a navigation or selection action: none, one of
    /// Ctrl, Alt and Shift, or a combination of them. Settings name the values by their names.
    /// </summary>
    public enum modifierKeys
    {
        None,
        Ctrl,
        Alt,
        Shift,
        CtrlAlt,
        CtrlShift,
        ShiftAlt,
        CtrlShiftAlt
    }
}
