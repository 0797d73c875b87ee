using System;
internal sealed class NormCalculator
{
	private FirstLetterComparer comparer;
	private ScaledNormCalculator scaledNorm;
	public NormCalculator(FirstLetterComparer comparer, ScaledNormCalculator scaledNorm)
	{
		this.comparer = comparer;
		this.scaledNorm = scaledNorm;
	}
	public NormCalculator()
	{
		FirstLetterComparer firstLetterComparer = new FirstLetterComparer();
		ScaledNormCalculator scaledNormCalculator = new ScaledNormCalculator();
		comparer = firstLetterComparer;
		scaledNorm = scaledNormCalculator;
	}
	/// <summary>
	/// Norm of a symmetric tridiagonal matrix. Only the first letter of normType counts. size &lt;=
	/// 0 and an unmatched letter both give 0.
	/// </summary>
	public double ComputeNorm(string normType, int size, double[] diagonal, int diagonalOffset, double[] offDiagonal, int offDiagonalOffset)
	{
		int i = 0;
		double norm = 0.0;
		int diagonalBase = -1 + diagonalOffset;
		int offDiagonalBase = -1 + offDiagonalOffset;
		double scale = 0.0;
		double sum = 0.0;
		normType = normType.Substring(0, 1);
		if (size <= 0)
		{
			norm = 0.0;
		}
		else if (comparer.CompareFirstLetter(normType, StringLookup.GetString(1159766041)))
		{
			norm = System.Math.Abs(diagonal[size + diagonalBase]);
			i = 1;
			while (i <= size - 1)
			{
				norm = System.Math.Max(norm, System.Math.Abs(diagonal[i + diagonalBase]));
				norm = System.Math.Max(norm, System.Math.Abs(offDiagonal[i + offDiagonalBase]));
				i++;
			}
		}
		else if (comparer.CompareFirstLetter(normType, StringLookup.GetString(1159766148)) || normType == StringLookup.GetString(1159773215) || comparer.CompareFirstLetter(normType, StringLookup.GetString(1159766524)))
		{
			if (size == 1)
			{
				norm = System.Math.Abs(diagonal[1 + diagonalBase]);
			}
			else
			{
				// Max row sum: diagonal [1, 2] with off-diagonal [3] gives max(1 + 3, 3 + 2) = 5.
				// Symmetry makes column sums equal.
				norm = System.Math.Max(System.Math.Abs(diagonal[1 + diagonalBase]) + System.Math.Abs(offDiagonal[1 + offDiagonalBase]), System.Math.Abs(offDiagonal[size - 1 + offDiagonalBase]) + System.Math.Abs(diagonal[size + diagonalBase]));
				i = 2;
				while (i <= size - 1)
				{
					norm = System.Math.Max(norm, System.Math.Abs(diagonal[i + diagonalBase]) + System.Math.Abs(offDiagonal[i + offDiagonalBase]) + System.Math.Abs(offDiagonal[i - 1 + offDiagonalBase]));
					i++;
				}
			}
		}
		else if (comparer.CompareFirstLetter(normType, StringLookup.GetString(1159766119)) || comparer.CompareFirstLetter(normType, StringLookup.GetString(1159766143)))
		{
			scale = 0.0;
			// Scale 0 and sum 1 start an empty scaled sum of squares. Off-diagonal squares are
			// doubled for their two positions, so [1, 2] and [3] give sqrt(1 + 4 + 2 * 9) =
			// sqrt(23).
			sum = 1.0;
			if (size > 1)
			{
				scaledNorm.ComputeNorm(size - 1, offDiagonal, offDiagonalOffset, 1, ref scale, ref sum);
				sum *= 2.0;
			}
			scaledNorm.ComputeNorm(size, diagonal, diagonalOffset, 1, ref scale, ref sum);
			norm = scale * System.Math.Sqrt(sum);
		}
		return norm;
	}
}
