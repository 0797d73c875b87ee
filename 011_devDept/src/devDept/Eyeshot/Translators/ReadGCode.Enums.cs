namespace devDept.Eyeshot.Translators
{
	// The kinds the G-code parser of ReadGCode works with.
	public partial class ReadGCode
	{
		/// <summary>
		/// Kind of a motion block. The order counts: the arcs follow FEED, the drilling cycles follow
		/// ARC_CCW, DRILL_R follows DRILL by one (DRILL + retract mode, GO or FEED). The active plane is
		/// kept in the same values: GO for XY, FEED for XZ, ARC_CW for YZ.
		/// </summary>
		private enum eMoveCommand
		{
			GO,
			FEED,
			ARC_CW,
			ARC_CCW,
			DRILL,
			DRILL_R
		}

		/// <summary>
		/// How a machine reads its coordinates: a mill, or a lathe whose X is a diameter.
		/// </summary>
		private enum eMachineType
		{
			MILL,
			LATHE_DIAMETER
		}

		/// <summary>
		/// Direction of the arcs of a dialect.
		/// </summary>
		private enum eArcDirection
		{
			CLOCKWISE
		}

		/// <summary>
		/// The axis a rotary motion turns about.
		/// </summary>
		private enum eRotaryAxis
		{
			A,
			B,
			C
		}

		/// <summary>
		/// How rotary angles are read: modulo a turn, or unwrapped (linear).
		/// </summary>
		private enum eArcAngleMode
		{
			MODULO,
			LINEAR
		}
	}
}
