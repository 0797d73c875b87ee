namespace devDept.Geometry.ConstraintSolver
{
	/// <exclude />
	public enum solveFailureType
	{
		/// <exclude />
		Success,
		/// <exclude />
		DidntConverge,
		/// <exclude />
		Redundant,
		/// <exclude />
		Failure
	}
}
