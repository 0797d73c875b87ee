/*
 * Holds two pieces: StateBlock, a managed copy of a sequential interop struct, and MouseKeyTable,
 * static tables that turn 3D mouse virtual keys into text. StateBlock.Load pulls every field out
 * of a StateData and Save pushes every field back, converting the header through HeaderCodec in
 * each direction. Read touches the header alone. MouseKeyTable keeps a key list, a display-text
 * table and a short-label table in one shared key order. GetLabel tries a direct index before
 * scanning, while GetBindingText always scans.
 */
using System;
using System.Runtime.InteropServices;
using devDept.Eyeshot.Control;

/// <summary>
/// A managed counterpart of StateData. Mode, Handle and Extra are copied as they are, and only the
/// header needs conversion, through its own HeaderCodec calls.
/// </summary>
internal struct StateBlock
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public HeaderCodec Header;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueBox Mode;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public IntPtr Handle;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public NativeBool Extra;

	/// <summary>
	/// Only the header is passed on. Mode, Handle and Extra are left as they were, so this is not a
	/// full load.
	/// </summary>
	internal void Read(ref StateData zp) {
		this.Header.lge(ref zp.Header);
	}

	/// <summary>
	/// Overwrites all four fields from zp. The header goes through lgf and the other three are
	/// assigned.
	/// </summary>
	internal void Load(ref StateData zp) {
		this.Header.lgf(ref zp.Header);
		this.Mode = zp.Mode;
		this.Handle = zp.Handle;
		this.Extra = zp.Extra;
	}

	/// <summary>
	/// The mirror of Load: writes all four fields into zp, with the header going through lgg.
	/// </summary>
	internal void Save(ref StateData zp) {
		this.Header.lgg(ref zp.Header);
		zp.Mode = this.Mode;
		zp.Handle = this.Handle;
		zp.Extra = this.Extra;
	}

	/// <summary>
	/// Sequential layout keeps the fields in declared order for native interop. Reordering or
	/// adding fields changes the memory layout the native side reads.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct StateData
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public HeaderCodec.HeaderData Header;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public ValueBox Mode;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public IntPtr Handle;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public NativeBool Extra;
	}
}


internal static class MouseKeyTable
{
	/// <summary>
	/// One display string for a key, used by GetBindingText.
	/// </summary>
	public sealed class KeyBinding
	{
		public Mouse3D.virtualKey Key;
		public string Text;
	}

	/// <summary>
	/// One short label for a key, used by GetLabel.
	/// </summary>
	public sealed class KeyLabel
	{
		public Mouse3D.virtualKey Key;
		public string Label;
	}

	public static class KeyLookup
	{

		// Constant table defining the translation for virtual keys.
		internal static Mouse3D.virtualKey[] Keys = {
		Mouse3D.virtualKey.V3DkMenu, Mouse3D.virtualKey.V3DkFit, Mouse3D.virtualKey.V3DkTop, Mouse3D.virtualKey.V3DkLeft,
		Mouse3D.virtualKey.V3DkRight, Mouse3D.virtualKey.V3DkFront, Mouse3D.virtualKey.V3DkBottom, Mouse3D.virtualKey.V3DkBack,
		Mouse3D.virtualKey.V3DkRollCw, Mouse3D.virtualKey.V3DkRollCcw, Mouse3D.virtualKey.V3DkIso1, Mouse3D.virtualKey.V3DkIso2,
		Mouse3D.virtualKey.V3Dk1, Mouse3D.virtualKey.V3Dk2, Mouse3D.virtualKey.V3Dk3, Mouse3D.virtualKey.V3Dk4, Mouse3D.virtualKey.V3Dk5,
		Mouse3D.virtualKey.V3Dk6, Mouse3D.virtualKey.V3Dk7, Mouse3D.virtualKey.V3Dk8, Mouse3D.virtualKey.V3Dk9, Mouse3D.virtualKey.V3Dk10,
		Mouse3D.virtualKey.V3DkEsc, Mouse3D.virtualKey.V3DkAlt, Mouse3D.virtualKey.V3DkShift, Mouse3D.virtualKey.V3DkCtrl,
		Mouse3D.virtualKey.V3DkRotate, Mouse3D.virtualKey.V3DkPanzoom, Mouse3D.virtualKey.V3DkDominant, Mouse3D.virtualKey.V3DkPlus,
		Mouse3D.virtualKey.V3DkMinus, Mouse3D.virtualKey.V3DkSpinCw, Mouse3D.virtualKey.V3DkSpinCcw, Mouse3D.virtualKey.V3DkTiltCw,
		Mouse3D.virtualKey.V3DkTiltCcw
		};

		// Number of virtual keys
		internal static uint KeyCount = (uint)Keys.Length;


		/// <summary>
		/// Holds 35 entries in the same key order as Keys, and the initializer size must match. The
		/// texts are for display and include spaces, such as "Roll CW".
		/// </summary>
		internal static KeyBinding[] Bindings = new KeyBinding[35] {
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkMenu, Text = "Menu" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkFit, Text = "Fit" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkTop, Text = "Top" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkLeft, Text = "Left" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkRight, Text = "Right" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkFront, Text = "Front" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkBottom, Text = "Bottom" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkBack, Text = "Back" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkRollCw, Text = "Roll CW" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkRollCcw, Text = "Roll CCW" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkIso1, Text = "Iso1" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkIso2, Text = "Iso2" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3Dk1, Text = "1" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3Dk2, Text = "2" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3Dk3, Text = "3" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3Dk4, Text = "4" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3Dk5, Text = "5" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3Dk6, Text = "6" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3Dk7, Text = "7" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3Dk8, Text = "8" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3Dk9, Text = "9" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3Dk10, Text = "10" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkEsc, Text = "Esc" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkAlt, Text = "Alt" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkShift, Text = "Shift" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkCtrl, Text = "Ctrl" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkRotate, Text = "Rotate" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkPanzoom, Text = "Pan/Zoom" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkDominant, Text = "Dominant" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkPlus, Text = "Plus" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkMinus, Text = "Minus" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkSpinCw, Text = "Spin CW" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkSpinCcw, Text = "Spin CCW" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkTiltCw, Text = "Tilt CW" },
			new KeyBinding() { Key = Mouse3D.virtualKey.V3DkTiltCcw, Text = "Tilt CCW" }
		};

		/// <summary>
		/// Holds 36 entries: an Invalid entry first, then the same 35 keys in Keys order. Labels
		/// are compact forms with no spaces, such as "RollCW" or "K1".
		/// </summary>
		internal static KeyLabel[] Labels = {
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkInvalid, Label = "Invalid"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkMenu, Label = "Menu"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkFit, Label = "Fit"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkTop, Label = "Top"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkLeft, Label = "Left"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkRight, Label = "Right"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkFront, Label = "Front"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkBottom, Label = "Bottom"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkBack, Label = "Back"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkRollCw, Label = "RollCW"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkRollCcw, Label = "RollCCW"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkIso1, Label = "Iso1"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkIso2, Label = "Iso2"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3Dk1, Label = "K1"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3Dk2, Label = "K2"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3Dk3, Label = "K3"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3Dk4, Label = "K4"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3Dk5, Label = "K5"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3Dk6, Label = "K6"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3Dk7, Label = "K7"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3Dk8, Label = "K8"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3Dk9, Label = "K9"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3Dk10, Label = "K10"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkEsc, Label = "Esc"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkAlt, Label = "Alt"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkShift, Label = "Shift"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkCtrl, Label = "Ctrl"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkRotate, Label = "Rotate"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkPanzoom, Label = "PanZoom"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkDominant, Label = "Dominant"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkPlus, Label = "Plus"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkMinus, Label = "Minus"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkSpinCw, Label = "SpinCW"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkSpinCcw, Label = "SpinCCW"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkTiltCw, Label = "TiltCW"},
		new KeyLabel(){ Key = Mouse3D.virtualKey.V3DkTiltCcw, Label = "TiltCCW"}};

		/// <summary>
		/// Returns the label for a key. An unknown key yields an empty string, unlike the "-" that
		/// GetBindingText returns.
		/// </summary>
		public static string GetLabel(Mouse3D.virtualKey hashKey) {
			// The range test keeps value - 1 a valid index. The key comparison confirms that the
			// entry really belongs to this key. For a key whose numeric value is 3, Labels[2] is
			// checked first, and if its Key differs the loop below is used.
			if (0 < (int)hashKey && (int)hashKey <= Labels.Length && hashKey == Labels[(int)hashKey - 1].Key) {
				return Labels[(int)hashKey - 1].Label;
			}

			// The fallback linear scan finds the key wherever it sits in the table, including the
			// Invalid entry at index 0.
			for (uint i = 0; i < (uint)Labels.Length; i++) {
				if (Labels[i].Key == hashKey) {
					return Labels[i].Label;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns the display text for a key by a linear scan of Bindings, with no direct-index
		/// shortcut.
		/// </summary>
		public static string GetBindingText(Mouse3D.virtualKey hashKey) {
			for (uint i = 0; i < (uint)Bindings.Length; i++) {
				if (Bindings[i].Key == hashKey) {
					return Bindings[i].Text;
				}
			}
			// An unknown key, including V3DkInvalid, which has no entry in Bindings, returns "-"
			// rather than an empty string.
			return "-";
		}

	}
}
