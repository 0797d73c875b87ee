namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Share of a surface's control box diagonal used as the tolerance when offsetting it
		/// (the STEP reader's offset surfaces).
		/// </summary>
		internal const double OffsetTolerance = 1e-3;
	}
}
