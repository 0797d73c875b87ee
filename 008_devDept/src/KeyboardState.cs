using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Control;

/// <summary>
/// Tracks key state for WinForms Keys codes 0-255 plus three extra slots (256 Control, 257 Shift,
/// 258 Alt) for modifiers, so both arrays hold 259 entries; _previous keeps the value each slot had
/// before its last change.
/// </summary>
internal sealed class KeyboardState
{
    public int Tag;
    private bool[] _current;
    private bool[] _previous;

    #region Constructors and Destructors

    public KeyboardState()
    {
        _current = new bool[259];
        _previous = new bool[259];
    }

    #endregion

    #region Methods

    public bool IsDown(Keys key)
    {
        if (IsOutOfRange(key: key))
        {
            return false;
        }

        // Keys.None is value 0, inside the range, and always counts as down.
        if (key == Keys.None)
        {
            return true;
        }

        return _current[(int)key];
    }

    public void PressKey(Keys key, Keys modifiers)
    {
        if (IsOutOfRange(key: key))
        {
            return;
        }

        // A key that is already down with all requested modifiers already down is a repeat, so it
        // is ignored and _previous is left as it was.
        if (_current[(int)key] && AreModifiersDown(modifiers: modifiers))
        {
            return;
        }

        // Copy the old state before overwriting so _previous reflects the value just before this
        // press.
        _previous[(int)key] = _current[(int)key];
        _current[(int)key] = true;
        // Only modifiers present in the mask are set down; modifiers absent from the mask keep
        // their current state.
        SetModifiers(
             modifiers: modifiers, 
             down: true);
    }

    private void SetModifiers(Keys modifiers, bool down)
    {
        if (down)
        {
            SetModifierIfPresent(
                 modifiers: modifiers, 
                 modifier: Keys.Alt);

            SetModifierIfPresent(
                 modifiers: modifiers, 
                 modifier: Keys.Shift);

            SetModifierIfPresent(
                 modifiers: modifiers, 
                 modifier: Keys.Control);
        }
        else
        {
            SetModifierState(
                 modifier: Keys.Alt, 
                 down: false);

            SetModifierState(
                 modifier: Keys.Shift, 
                 down: false);

            SetModifierState(
                 modifier: Keys.Control, 
                 down: false);
        }
    }

    private void SetModifierIfPresent(Keys modifiers, Keys modifier)
    {
        if ((modifiers & modifier) == modifier)
        {
            SetModifierState(
                 modifier: modifier, 
                 down: true);
        }
    }

    private void SetModifierState(Keys modifier, bool down)
    {
        var slot = GetModifierSlot(modifier: modifier);
        _previous[slot] = _current[slot];
        _current[slot] = down;
    }

    /// <summary>
    /// A modifier not requested by the mask counts as satisfied, so an empty mask returns true;
    /// this is why IsDown(modifierKeys.None) checks each modifier on its own.
    /// </summary>
    private bool AreModifiersDown(Keys modifiers)
    {
        if (!IsModifierSatisfied(modifiers: modifiers, modifier: Keys.Control))
        {
            return false;
        }

        if (!IsModifierSatisfied(modifiers: modifiers, modifier: Keys.Shift))
        {
            return false;
        }

        if (!IsModifierSatisfied(modifiers: modifiers, modifier: Keys.Alt))
        {
            return false;
        }

        return true;
    }

    private bool IsModifierSatisfied(Keys modifiers, Keys modifier)
    {
        // True when the modifier is not part of the mask, or when its slot is currently down.
        return (modifiers & modifier) != modifier || _current[GetModifierSlot(modifier: modifier)];
    }

    public void ReleaseKey(Keys key, Keys modifiers)
    {
        if (IsOutOfRange(key: key))
        {
            return;
        }

        // Returns early only when the key is up and the requested modifiers are not all down;
        // otherwise the key is cleared.
        if (!_current[(int)key] && !AreModifiersDown(modifiers: modifiers))
        {
            return;
        }

        _previous[(int)key] = _current[(int)key];
        _current[(int)key] = false;
        // Releasing clears all three modifier slots, whatever modifiers were passed.
        SetModifiers(
             modifiers: modifiers, 
             down: false);
    }

    private int GetModifierSlot(Keys modifier)
    {
        switch (modifier)
        {
        case Keys.Control: return 256;
        case Keys.Shift: return 257;
        case Keys.Alt: return 258;
        // -1 is returned for any non-modifier value; callers pass only Alt, Shift or Control, so
        // that index is never reached.
        default: return -1;
        }
    }

    private bool IsOutOfRange(Keys key)
    {
        // Values of 256 and above, including any Keys value carrying modifier bits, fall outside
        // the key slots and are rejected.
        if ((int)key < 0 || (int)key >= 256)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Out-of-range keys report false for both IsDown and IsUp.
    /// </summary>
    public bool IsUp(Keys key)
    {
        if (IsOutOfRange(key: key))
        {
            return false;
        }

        return !IsDown(key: key);
    }

    internal bool IsDown(modifierKeys modifiers)
    {
        return modifiers switch
        {
            modifierKeys.Alt => AreModifiersDown(modifiers: Keys.Alt), 
            modifierKeys.Shift => AreModifiersDown(modifiers: Keys.Shift), 
            modifierKeys.Ctrl => AreModifiersDown(modifiers: Keys.Control), 
            modifierKeys.CtrlAlt => AreModifiersDown(modifiers: Keys.Control | Keys.Alt), 
            modifierKeys.CtrlShift => AreModifiersDown(modifiers: Keys.Shift | Keys.Control), 
            modifierKeys.ShiftAlt => AreModifiersDown(modifiers: Keys.Shift | Keys.Alt), 
            modifierKeys.CtrlShiftAlt => AreModifiersDown(modifiers: Keys.Shift | Keys.Control | Keys.Alt), 
            modifierKeys.None => !AreModifiersDown(modifiers: Keys.Control) && !AreModifiersDown(modifiers: Keys.Shift) && !AreModifiersDown(modifiers: Keys.Alt), 
            _ => true,
        };
    }

    internal bool IsUp(modifierKeys modifiers)
    {
        return !IsDown(modifiers: modifiers);
    }

    /// <summary>
    /// Moves the current state into _previous and then clears every slot, including the modifier
    /// slots.
    /// </summary>
    internal void ResetPrevious()
    {
        for (var i = 0; i < _previous.Length; i++)
        {
            _previous[i] = _current[i];
            _current[i] = false;
        }
    }

    #endregion
}
