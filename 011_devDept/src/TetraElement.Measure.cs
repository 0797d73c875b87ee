/// <summary>
/// The volume measure of a tetrahedron over points held in a Geometry2, as Measure(Matrix2) does
/// over a Matrix2.
/// </summary>
internal sealed partial class TetraElement
{
	public double Measure(Geometry2 c0)
	{
		return Measure(c0, 0, Nodes);
	}

	/// <summary>
	/// Determinant of the edge vectors.
	/// </summary>
	public static double Measure(Geometry2 np, uint indexBase, uint[] c)
	{
		Matrix2 coordinates = new Matrix2(3, 3);
		Coordinates(np, indexBase, c, coordinates);
		return K(coordinates);
	}
}
