/*
 * Adds a 'C' mask character to a masked-text format; 'C' accepts only characters listed in the
 * Mask string, and under forced upper casing it also upper-cases the typed character.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

[Serializable()]
internal sealed class CharacterSetMask : MaskedTextFormat
{
    public string Mask() { return _mask; }
    /// <summary>
    /// Clearing the cached upper-case copy makes IsAllowedCharacter rebuild it from the new mask.
    /// </summary>
    public void Mask(string value) { _mask = value; _upperMask = null; }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string _mask;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string _upperMask;

    internal override MaskedTextFormat.CharacterFilter CreateFilter( char character, int arg)
		{
			if (character == 'C')
			{
				return new MaskedTextFormat.CharacterFilter(IsAllowedCharacter);
			}
			return base.CreateFilter( character, arg);
		}

    bool IsAllowedCharacter(ref char character, CharacterCasing forced)
		{
      // With no mask set, every character is rejected.
      if (_mask == null) { return false; }
      if (forced == CharacterCasing.Upper) { var upper = Char.ToUpper(character);
        if (_upperMask == null) { _upperMask = _mask.ToUpper(); }
        // A character matches if it or its upper-case form is in the upper-cased mask. For
        // example, mask "ab" accepts a typed 'a' and hands back 'A'.
        if (_upperMask.IndexOf(character) != -1 || _upperMask.IndexOf(upper) != -1) { character = upper; return true; } return false; }
      return _mask.IndexOf(character) != -1;
		}


}
