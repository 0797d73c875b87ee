namespace devDept.Eyeshot
{
    /// <summary>
    /// A mouse button together with the modifier key that must be held with it.
    /// </summary>
    public class MouseButton
    {
        public MouseButton(mouseButtonsZPR button, modifierKeys modifierKey)
        {
            Button = button;
            ModifierKey = modifierKey;
        }

        public mouseButtonsZPR Button { get; set; }

        public modifierKeys ModifierKey { get; set; }
    }

    /// <summary>
    /// The mouse buttons that zoom, pan and rotate can be bound to, with the values the
    /// Windows Forms mouse buttons have, so the two compare as integers.
    /// </summary>
    public enum mouseButtonsZPR
    {
        None = 0,
        Left = 0x100000,
        Right = 0x200000,
        Middle = 0x400000,
        XButton1 = 0x800000,
        XButton2 = 0x1000000
    }
}
