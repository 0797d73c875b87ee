using System.Collections.Generic;
using System.Windows.Forms;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The keys held down on a control and the modifier keys held with the last of them.
    /// </summary>
    internal sealed class PressedKeys
    {
        private readonly HashSet<Keys> keys = new HashSet<Keys>();

        private Keys modifiers = Keys.None;

        /// <summary>Whether <paramref name="key"/> is held down.</summary>
        internal bool IsPressed(Keys key)
        {
            return keys.Contains(key);
        }

        /// <summary>Whether the modifier keys <paramref name="modifier"/> names are all held down (for None: no modifier key).</summary>
        internal bool IsPressed(modifierKeys modifier)
        {
            Keys mask;
            switch (modifier)
            {
                case modifierKeys.Ctrl: mask = Keys.Control; break;
                case modifierKeys.Alt: mask = Keys.Alt; break;
                case modifierKeys.Shift: mask = Keys.Shift; break;
                case modifierKeys.CtrlAlt: mask = Keys.Control | Keys.Alt; break;
                case modifierKeys.CtrlShift: mask = Keys.Control | Keys.Shift; break;
                case modifierKeys.ShiftAlt: mask = Keys.Shift | Keys.Alt; break;
                case modifierKeys.CtrlShiftAlt: mask = Keys.Control | Keys.Shift | Keys.Alt; break;
                default: return modifiers == Keys.None;
            }

            return (modifiers & mask) == mask;
        }

        internal void Press(Keys key, Keys modifiers)
        {
            keys.Add(key);
            this.modifiers = modifiers;
        }

        internal void Release(Keys key, Keys modifiers)
        {
            keys.Remove(key);
            this.modifiers = modifiers;
        }
    }
}
