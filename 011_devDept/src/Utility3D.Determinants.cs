/// <summary>
/// Determinants of small matrices, moved out of GeometryHelpers.cs (Determinant3 unchanged) so that
/// the conic classification can use them while the rest of Utility3D stays out.
/// </summary>
internal sealed partial class Utility3D
{
	public static double Determinant3(double[,] mat)
	{
		double result = mat[0, 0] * ((mat[1, 1] * mat[2, 2]) - (mat[2, 1] * mat[1, 2])) - mat[0, 1] * ((mat[1, 0] * mat[2, 2]) - (mat[2, 0] * mat[1, 2])) + mat[0, 2] * ((mat[1, 0] * mat[2, 1]) - (mat[2, 0] * mat[1, 1]));

		return result;
	}

	public static double Determinant2(double[,] mat)
	{
		return mat[0, 0] * mat[1, 1] - mat[0, 1] * mat[1, 0];
	}
}
