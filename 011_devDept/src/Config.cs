/// <summary>
/// How two circles meet, as QuadraticSolver.IntersectCircles reports it in SolverState.Model.
/// </summary>
internal enum Config
{
	None,
	Tangent,
	TwoPoints,
	Coincident
}
