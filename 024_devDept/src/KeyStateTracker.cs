/*
 * Tracks which keys are held, keeping a current and a previous state for each one. Slots 0 to 255
 * hold ordinary key codes, and slots 256, 257 and 258 hold Control, Shift and Alt. KeyDown and
 * KeyUp copy a slot's current state into its previous state before changing it, and the modifier
 * flags passed with each event update the three extra slots. The modifierKeys overloads answer
 * combination queries from those three slots only.
 */
using System.Windows.Forms;
using devDept.Eyeshot.Control;

internal sealed class KeyStateTracker
{
    public int HeldCount;
    /// <summary>
    /// Indexed by key code; there are 259 entries so that the three modifier slots sit after the
    /// 256 ordinary codes.
    /// </summary>
    private bool[] _isDown;
    private bool[] _wasDown;

    public KeyStateTracker()
    {
        _isDown = new bool[259];
        _wasDown = new bool[259];
    }

    /// <summary>
    /// Codes outside 0 to 255, including the Control, Shift and Alt flag values themselves, report
    /// false; Keys.None always reports true.
    /// </summary>
    public bool IsDown(Keys key)
    {
        if (IsOutOfRange(key))
        {
            return false;
        }
        if (key == Keys.None)
        {
            return true;
        }
        return _isDown[(int)key];
    }

    public void KeyDown(Keys key, Keys modifiers)
    {
        if (IsOutOfRange(key))
        {
            return;
        }
        // A repeated press of a key that is already down, with all requested modifiers already
        // down, changes nothing, so the repeat does not overwrite the previous state.
        if (_isDown[(int)key] && AreModifiersDown(modifiers))
        {
            return;
        }
        _wasDown[(int)key] = _isDown[(int)key];
        _isDown[(int)key] = true;
        UpdateModifiers(modifiers, true);
    }

    /// <summary>
    /// On a press only the modifiers present in the flags are set; on a release all three modifier
    /// slots are cleared, whichever flags were passed.
    /// </summary>
    private void UpdateModifiers(Keys modifiers, bool down)
    {
        if (down)
        {
            SetModifierIfPresent(modifiers, Keys.Alt);
            SetModifierIfPresent(modifiers, Keys.Shift);
            SetModifierIfPresent(modifiers, Keys.Control);
            return;
        }
        SetKey(Keys.Alt, false);
        SetKey(Keys.Shift, false);
        SetKey(Keys.Control, false);
    }

    private void SetModifierIfPresent(Keys modifiers, Keys modifier)
    {
        if ((modifiers & modifier) == modifier)
        {
            SetKey(modifier, true);
        }
    }

    private void SetKey(Keys modifier, bool down)
    {
        int index = GetModifierIndex(modifier);
        _wasDown[index] = _isDown[index];
        _isDown[index] = down;
    }

    private bool AreModifiersDown(Keys modifiers)
    {
        if (!IsModifierSatisfied(modifiers, Keys.Control))
        {
            return false;
        }
        if (!IsModifierSatisfied(modifiers, Keys.Shift))
        {
            return false;
        }
        if (!IsModifierSatisfied(modifiers, Keys.Alt))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True when the modifier is not requested or its slot is down. So AreModifiersDown(Keys.None)
    /// is true, and AreModifiersDown(Keys.Control | Keys.Shift) needs slots 256 and 257 both set.
    /// </summary>
    private bool IsModifierSatisfied(Keys modifiers, Keys modifier)
    {
        return (modifiers & modifier) != modifier || _isDown[GetModifierIndex(modifier)];
    }

    public void KeyUp(Keys key, Keys modifiers)
    {
        if (IsOutOfRange(key))
        {
            return;
        }
        // Returns without a change only when the key is already up and the requested modifiers are
        // not all down.
        if (!_isDown[(int)key] && !AreModifiersDown(modifiers))
        {
            return;
        }
        _wasDown[(int)key] = _isDown[(int)key];
        _isDown[(int)key] = false;
        UpdateModifiers(modifiers, false);
    }

    /// <summary>
    /// Callers in this class pass only Control, Shift and Alt.
    /// </summary>
    private int GetModifierIndex(Keys modifier)
    {
        switch (modifier)
        {
            case Keys.Control:
                return 256;
            case Keys.Shift:
                return 257;
            case Keys.Alt:
                return 258;
            default:
                return -1;
        }
    }

    private bool IsOutOfRange(Keys key)
    {
        return (int)key < 0 || (int)key >= 256;
    }

    public bool IsUp(Keys key)
    {
        if (IsOutOfRange(key))
        {
            return false;
        }
        return !IsDown(key);
    }

    /// <summary>
    /// Checks only the modifier slots. Each combination needs all of its modifiers down but does
    /// not require the others to be up. None is true only when Control, Shift and Alt are all up,
    /// and any other value returns true.
    /// </summary>
    internal bool IsDown(modifierKeys modifiers)
    {
        switch (modifiers)
        {
            case modifierKeys.Alt:
                return AreModifiersDown(Keys.Alt);
            case modifierKeys.Shift:
                return AreModifiersDown(Keys.Shift);
            case modifierKeys.Ctrl:
                return AreModifiersDown(Keys.Control);
            case modifierKeys.CtrlAlt:
                return AreModifiersDown(Keys.Control | Keys.Alt);
            case modifierKeys.CtrlShift:
                return AreModifiersDown(Keys.Control | Keys.Shift);
            case modifierKeys.ShiftAlt:
                return AreModifiersDown(Keys.Shift | Keys.Alt);
            case modifierKeys.CtrlShiftAlt:
                return AreModifiersDown(Keys.Control | Keys.Shift | Keys.Alt);
            case modifierKeys.None:
                return !AreModifiersDown(Keys.Control) && !AreModifiersDown(Keys.Shift) && !AreModifiersDown(Keys.Alt);
            default:
                return true;
        }
    }

    internal bool IsUp(modifierKeys modifiers)
    {
        return !IsDown(modifiers);
    }

    /// <summary>
    /// Copies every slot, modifiers included, into the previous state and then marks all keys up.
    /// </summary>
    internal void ResetAll()
    {
        for (int i = 0; i < _wasDown.Length; i++)
        {
            _wasDown[i] = _isDown[i];
            _isDown[i] = false;
        }
    }
}
