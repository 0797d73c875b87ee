/// <summary>
/// Tracks the current and previous pressed state for key codes 0–255, plus three extra slots for
/// Control, Shift and Alt. KeyDown and KeyUp update the key's slot and the modifier slots and
/// ignore repeated events. IsDown and IsUp answer queries for a single key or for a modifierKeys
/// combination. ResetPressed copies every slot into previous and clears it.
/// </summary>
internal sealed class KeyState
{
    public int version;

    private bool[] pressed;

    private bool[] previous;

    public KeyState()
    {
        // There are 259 slots: 256 key codes, then indices 256, 257 and 258 for Control, Shift and
        // Alt, as GetModifierIndex returns.
        this.pressed = new bool[259];
        this.previous = new bool[259];
    }

    public bool IsDown(System.Windows.Forms.Keys key)
    {
        // Keys.None counts as down, so a binding with no key always matches. Out-of-range keys
        // count as not down.
        return !this.IsOutOfRange(key) && ((key == System.Windows.Forms.Keys.None) || this.pressed[(int)key]);
    }

    public void KeyDown(System.Windows.Forms.Keys key, System.Windows.Forms.Keys modifier)
    {
        if (this.IsOutOfRange(key))
        {
            return;
        }
        // An auto-repeated KeyDown is ignored so that previous keeps the up-to-down transition.
        // For example, after the first KeyDown(A, Control), pressed[A] and pressed[256] are both
        // true, so later repeats return here.
        if (this.pressed[(int)key] && this.AreModifiersDown(modifier))
        {
            return;
        }
        // previous records the slot's state before this event.
        this.previous[(int)key] = this.pressed[(int)key];
        this.pressed[(int)key] = true;
        // Only modifiers present in the mask are set to down. Modifiers absent from the mask keep
        // their current state.
        this.SetModifiers(modifier, true);
    }

    private void SetModifiers(System.Windows.Forms.Keys modifier, bool value)
    {
        if (value)
        {
            this.SetModifierIfPresent(modifier, System.Windows.Forms.Keys.Alt);
            this.SetModifierIfPresent(modifier, System.Windows.Forms.Keys.Control);
            this.SetModifierIfPresent(modifier, System.Windows.Forms.Keys.Shift);
            return;
        }
        // Releasing clears all three modifier slots, whichever modifiers were in the mask.
        this.SetModifierState(System.Windows.Forms.Keys.Alt, false);
        this.SetModifierState(System.Windows.Forms.Keys.Control, false);
        this.SetModifierState(System.Windows.Forms.Keys.Shift, false);
    }

    private void SetModifierIfPresent(System.Windows.Forms.Keys modifier, System.Windows.Forms.Keys key)
    {
        // Every bit of key must be in the mask. Alt, Control and Shift are single flag bits.
        if ((modifier & key) == key)
        {
            this.SetModifierState(key, true);
        }
    }

    private void SetModifierState(System.Windows.Forms.Keys key, bool value)
    {
        // This is only reached with Alt, Control or Shift. Any other key maps to -1, which is not
        // a valid index.
        int num = this.GetModifierIndex(key);
        this.previous[num] = this.pressed[num];
        this.pressed[num] = value;
    }

    private bool AreModifiersDown(System.Windows.Forms.Keys modifier)
    {
        // True when every modifier in the mask is down. Modifiers not in the mask are ignored, so
        // Keys.None always gives true.
        return this.IsModifierSatisfied(modifier, System.Windows.Forms.Keys.Control) && this.IsModifierSatisfied(modifier, System.Windows.Forms.Keys.Shift) && this.IsModifierSatisfied(modifier, System.Windows.Forms.Keys.Alt);
    }

    private bool IsModifierSatisfied(System.Windows.Forms.Keys modifier, System.Windows.Forms.Keys key)
    {
        return (modifier & key) != key || this.pressed[this.GetModifierIndex(key)];
    }

    public void KeyUp(System.Windows.Forms.Keys key, System.Windows.Forms.Keys modifier)
    {
        if (this.IsOutOfRange(key))
        {
            return;
        }
        // The event is ignored only when the key is already up and the requested modifiers are not
        // all down. With KeyUp(A, Keys.None) the modifier check is true, so the key and all
        // modifier slots are cleared even if A was already up.
        if (!this.pressed[(int)key] && !this.AreModifiersDown(modifier))
        {
            return;
        }
        this.previous[(int)key] = this.pressed[(int)key];
        this.pressed[(int)key] = false;
        // All three modifier slots are cleared, even when only some were in the mask.
        this.SetModifiers(modifier, false);
    }

    private int GetModifierIndex(System.Windows.Forms.Keys modifier)
    {
        switch (modifier)
        {
            case System.Windows.Forms.Keys.Control:
                return 256;
            case System.Windows.Forms.Keys.Shift:
                return 257;
            case System.Windows.Forms.Keys.Alt:
                return 258;
            default:
                return -1;
        }
    }

    private bool IsOutOfRange(System.Windows.Forms.Keys key)
    {
        // Values that carry modifier bits, such as Control|A, are 256 or more and are rejected.
        // Callers pass the key code and the modifiers separately.
        return (int)key < 0 || (int)key >= 256;
    }

    public bool IsUp(System.Windows.Forms.Keys key)
    {
        // An out-of-range key is neither down nor up.
        return !this.IsOutOfRange(key) && !this.IsDown(key);
    }

    internal bool IsDown(devDept.Eyeshot.modifierKeys mk)
    {
        switch (mk)
        {
            case devDept.Eyeshot.modifierKeys.None:
                // None means none of Control, Shift or Alt is down.
                return !this.AreModifiersDown(System.Windows.Forms.Keys.Control) && !this.AreModifiersDown(System.Windows.Forms.Keys.Shift) && !this.AreModifiersDown(System.Windows.Forms.Keys.Alt);
            case devDept.Eyeshot.modifierKeys.Alt:
                return this.AreModifiersDown(System.Windows.Forms.Keys.Alt);
            case devDept.Eyeshot.modifierKeys.Shift:
                return this.AreModifiersDown(System.Windows.Forms.Keys.Shift);
            case devDept.Eyeshot.modifierKeys.Ctrl:
                return this.AreModifiersDown(System.Windows.Forms.Keys.Control);
            case devDept.Eyeshot.modifierKeys.CtrlAlt:
                // Every listed modifier must be down, and others may be down too. For example,
                // CtrlAlt is true while Shift is also held.
                return this.AreModifiersDown(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Control);
            case devDept.Eyeshot.modifierKeys.CtrlShift:
                return this.AreModifiersDown(System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control);
            case devDept.Eyeshot.modifierKeys.ShiftAlt:
                return this.AreModifiersDown(System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Alt);
            case devDept.Eyeshot.modifierKeys.CtrlShiftAlt:
                return this.AreModifiersDown(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
            default:
                // Any other modifierKeys value counts as down.
                return true;
        }
    }

    internal bool IsUp(devDept.Eyeshot.modifierKeys mk)
    {
        return !this.IsDown(mk);
    }

    internal void ResetPressed()
    {
        // previous.Length is 259, so the modifier slots are cleared as well.
        for (int i = 0; i < this.previous.Length; i++)
        {
            this.previous[i] = this.pressed[i];
            this.pressed[i] = false;
        }
    }
}
