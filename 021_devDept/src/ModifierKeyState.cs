/*
 * Tracks which keys are down in two parallel 259-slot arrays: slots 0 to 255 hold key codes, and
 * 256, 257 and 258 hold Control, Shift and Alt. PressKey and ReleaseKey update the key's slot and
 * the modifier slots together, saving each slot's old value into previousState first.
 * IsModifierDown maps Eyeshot modifier combinations onto those three slots, and ResetState clears
 * everything.
 */
using System.Windows.Forms;

internal sealed class ModifierKeyState
{
	public int Revision;

	private bool[] currentState;

	private bool[] previousState;

	public ModifierKeyState()
	{
		this.currentState = new bool[259];
		this.previousState = new bool[259];
	}

	public bool IsKeyDown(Keys key)
	{
		if (this.IsOutOfRange(key))
		{
			return false;
		}
		// Keys.None, value 0, is reported as down.
		if (key == Keys.None)
		{
			return true;
		}
		return this.currentState[(int)key];
	}

	public void PressKey(Keys key, Keys modifiers)
	{
		if (this.IsOutOfRange(key))
		{
			return;
		}
		// A repeat press, with the key and every requested modifier already down, changes nothing
		// and leaves previousState intact.
		if (this.currentState[(int)key] && this.AreModifiersDown(modifiers))
		{
			return;
		}
		this.previousState[(int)key] = this.currentState[(int)key];
		this.currentState[(int)key] = true;
		this.UpdateModifiers(modifiers, true);
	}

	private void UpdateModifiers(Keys modifiers, bool pressed)
	{
		if (pressed)
		{
			this.MarkModifierIfSet(modifiers, Keys.Alt);
			this.MarkModifierIfSet(modifiers, Keys.Shift);
			this.MarkModifierIfSet(modifiers, Keys.Control);
			return;
		}
		// A release clears all three modifier slots, whatever modifiers were passed.
		this.SetModifier(Keys.Alt, false);
		this.SetModifier(Keys.Shift, false);
		this.SetModifier(Keys.Control, false);
	}

	private void MarkModifierIfSet(Keys modifiers, Keys modifier)
	{
		if ((modifiers & modifier) == modifier)
		{
			this.SetModifier(modifier, true);
		}
	}

	private void SetModifier(Keys modifier, bool down)
	{
		int index = this.GetModifierIndex(modifier);
		this.previousState[index] = this.currentState[index];
		this.currentState[index] = down;
	}

	private bool AreModifiersDown(Keys modifiers)
	{
		if (!this.IsModifierMatched(modifiers, Keys.Control))
		{
			return false;
		}
		if (!this.IsModifierMatched(modifiers, Keys.Shift))
		{
			return false;
		}
		if (!this.IsModifierMatched(modifiers, Keys.Alt))
		{
			return false;
		}
		return true;
	}

	private bool IsModifierMatched(Keys modifiers, Keys modifier)
	{
		// A modifier that is not requested always matches, while a requested one must be down.
		// Example: Control|Alt with only Control down fails on Alt.
		return (modifiers & modifier) != modifier || this.currentState[this.GetModifierIndex(modifier)];
	}

	public void ReleaseKey(Keys key, Keys modifiers)
	{
		if (this.IsOutOfRange(key))
		{
			return;
		}
		// The release is skipped only when the key is already up and the requested modifiers do
		// not all match.
		if (!this.currentState[(int)key] && !this.AreModifiersDown(modifiers))
		{
			return;
		}
		this.previousState[(int)key] = this.currentState[(int)key];
		this.currentState[(int)key] = false;
		this.UpdateModifiers(modifiers, false);
	}

	private int GetModifierIndex(Keys modifier)
	{
		switch (modifier)
		{
			case Keys.Control:
				{
					return 256;
				}
			case Keys.Shift:
				{
					return 257;
				}
			case Keys.Alt:
				{
					return 258;
				}
		}
		return -1;
	}

	private bool IsOutOfRange(Keys key)
	{
		// Only codes 0 to 255 are tracked, so values carrying modifier bits, such as Keys.Control,
		// are rejected here.
		if ((int)key >= 0 && (int)key < 256)
		{
			return false;
		}
		return true;
	}

	public bool IsKeyUp(Keys key)
	{
		if (this.IsOutOfRange(key))
		{
			return false;
		}
		return !this.IsKeyDown(key);
	}

	internal bool IsModifierDown(devDept.Eyeshot.modifierKeys modifiers)
	{
		switch (modifiers)
		{
			case devDept.Eyeshot.modifierKeys.None:
				{
					// None returns false if any modifier slot is down.
					if (this.AreModifiersDown(Keys.Control) ||
						this.AreModifiersDown(Keys.Shift) ||
						this.AreModifiersDown(Keys.Alt))
					{
						return false;
					}
					break;
				}
			case devDept.Eyeshot.modifierKeys.Alt:
				{
					return this.AreModifiersDown(Keys.Alt);
				}
			case devDept.Eyeshot.modifierKeys.Ctrl:
				{
					return this.AreModifiersDown(Keys.Control);
				}
			case devDept.Eyeshot.modifierKeys.Shift:
				{
					return this.AreModifiersDown(Keys.Shift);
				}
			case devDept.Eyeshot.modifierKeys.CtrlAlt:
				{
					return this.AreModifiersDown(Keys.Control | Keys.Alt);
				}
			case devDept.Eyeshot.modifierKeys.ShiftAlt:
				{
					return this.AreModifiersDown(Keys.Shift | Keys.Alt);
				}
			case devDept.Eyeshot.modifierKeys.CtrlShift:
				{
					return this.AreModifiersDown(Keys.Shift | Keys.Control);
				}
			case devDept.Eyeshot.modifierKeys.CtrlShiftAlt:
				{
					return this.AreModifiersDown(Keys.Shift | Keys.Control | Keys.Alt);
				}
		}
		// None with no modifier down, and any value not listed above, return true here.
		return true;
	}

	internal bool IsModifierUp(devDept.Eyeshot.modifierKeys modifiers)
	{
		return !this.IsModifierDown(modifiers);
	}

	internal void ResetState()
	{
		for (int i = 0; i < this.previousState.Length; i++)
		{
			// Every slot's current value is saved into previousState before it is cleared.
			this.previousState[i] = this.currentState[i];
			this.currentState[i] = false;
		}
	}
}
