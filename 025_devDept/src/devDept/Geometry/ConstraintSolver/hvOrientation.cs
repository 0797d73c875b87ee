namespace devDept.Geometry.ConstraintSolver
{
	/// <summary>
	/// The sketch axis a distance is measured along.
	/// </summary>
	public enum hvOrientation : byte
	{
		Horizontal,
		Vertical
	}
}
