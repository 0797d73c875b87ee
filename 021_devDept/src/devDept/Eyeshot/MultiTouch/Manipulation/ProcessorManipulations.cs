using System;

namespace devDept.Eyeshot.MultiTouch.Manipulation
{
	/// <summary>
	/// The manipulations a ManipulationProcessor reports.
	/// </summary>
	[Flags]
	public enum ProcessorManipulations
	{
		NONE = 0,
		TRANSLATE_X = 1,
		TRANSLATE_Y = 2,
		SCALE = 4,
		ROTATE = 8,
		ALL = TRANSLATE_X | TRANSLATE_Y | SCALE | ROTATE
	}
}
