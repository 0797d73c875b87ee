/// <summary>
/// Euclidean norm of n elements of x (from offset, stepping by increment), as IntegerScaler
/// computes it.
/// </summary>
internal sealed class EuclideanNorm
{
	public double Compute(int n, double[] x, int offset, int increment)
	{
		return new IntegerScaler().Norm(n, x, offset, increment);
	}
}
