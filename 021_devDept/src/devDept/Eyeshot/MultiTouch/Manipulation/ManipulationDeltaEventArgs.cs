using System;
using System.Drawing;

namespace devDept.Eyeshot.MultiTouch.Manipulation
{
	/// <summary>
	/// The change of a manipulation since the previous delta: translation of the contacts' centre
	/// in pixels, rotation about it in radians and the scale factor of their spread.
	/// </summary>
	public class ManipulationDeltaEventArgs : EventArgs
	{
		public ManipulationDeltaEventArgs(SizeF translationDelta, float rotationDelta, float scaleDelta)
		{
			TranslationDelta = translationDelta;
			RotationDelta = rotationDelta;
			ScaleDelta = scaleDelta;
		}

		public SizeF TranslationDelta { get; }

		public float RotationDelta { get; }

		public float ScaleDelta { get; }
	}
}
