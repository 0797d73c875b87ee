/*
 * Solves 2-by-2 and 3-by-3 linear systems with the adjugate scaled by the inverse determinant,
 * then refines the answer. Each pass computes the residual b - A x, solves for a correction with
 * the same adjugate and adds it. Refinement stops after iterations passes, or once every
 * correction is at most 1e-12 of its component.
 */
using System;

internal sealed class LinearSolver
{
	public LinearSolver()
	{
	}

	public static void SolveNewton(double a00, double a10, double a01, double a11, double inverseDeterminant, double b0, double b1, ref double x0, ref double x1, uint iterations)
	{
		// Direct solve with the caller's inverse determinant: A = [[2,1],[1,1]], b = (3,2) and
		// inverseDeterminant = 1 give x = (1,1).
		x0 = (a11 * b0 - a01 * b1) * inverseDeterminant;
		x1 = (a00 * b1 - a10 * b0) * inverseDeterminant;
		// The test happens before the decrement, so 0 means no refinement and n means at most n
		// passes.
		while (iterations-- != 0)
		{
			double residual0 = b0 - (a00 * x0 + a01 * x1);
			double residual1 = b1 - (a10 * x0 + a11 * x1);
			double delta0 = (a11 * residual0 - a01 * residual1) * inverseDeterminant;
			double delta1 = (a00 * residual1 - a10 * residual0) * inverseDeterminant;
			x0 += delta0;
			x1 += delta1;
			if (Math.Abs(delta0) <= 1E-12 * Math.Abs(x0) && Math.Abs(delta1) <= 1E-12 * Math.Abs(x1))
			{
				break;
			}
		}
	}

	public static double SolveNewton(double a00, double a10, double a20, double a01, double a11, double a21, double a02, double a12, double a22, double b0, double b1, double b2, ref double x0, ref double x1, ref double x2, uint iterations)
	{
		double adj00 = a11 * a22 - a21 * a12;
		double adj10 = a20 * a12 - a10 * a22;
		double adj20 = a10 * a21 - a20 * a11;
		double adj01 = a21 * a02 - a01 * a22;
		double adj11 = a00 * a22 - a20 * a02;
		double adj21 = a20 * a01 - a00 * a21;
		double adj02 = a01 * a12 - a11 * a02;
		double adj12 = a10 * a02 - a00 * a12;
		double adj22 = a00 * a11 - a10 * a01;
		double inverse = 0.0;
		double determinant = a00 * adj00 + a01 * adj10 + a02 * adj20;
		determinant += a10 * adj01 + a11 * adj11 + a12 * adj21;
		determinant += a20 * adj02 + a21 * adj12 + a22 * adj22;
		// Each of the three lines expands along a different row, so dividing by 3 averages three
		// values of the same determinant.
		determinant *= 0.3333333333333333;
		// A zero determinant leaves inverse at 0, so the solution and every correction come out as
		// zero, and 0 is returned.
		if (determinant != 0.0)
		{
			inverse = 1.0 / determinant;
		}
		x0 = (adj00 * b0 + adj01 * b1 + adj02 * b2) * inverse;
		x1 = (adj10 * b0 + adj11 * b1 + adj12 * b2) * inverse;
		x2 = (adj20 * b0 + adj21 * b1 + adj22 * b2) * inverse;
		while (iterations-- != 0)
		{
			double residual0 = b0 - (a00 * x0 + a01 * x1 + a02 * x2);
			double residual1 = b1 - (a10 * x0 + a11 * x1 + a12 * x2);
			double residual2 = b2 - (a20 * x0 + a21 * x1 + a22 * x2);
			double delta0 = (adj00 * residual0 + adj01 * residual1 + adj02 * residual2) * inverse;
			double delta1 = (adj10 * residual0 + adj11 * residual1 + adj12 * residual2) * inverse;
			double delta2 = (adj20 * residual0 + adj21 * residual1 + adj22 * residual2) * inverse;
			x0 += delta0;
			x1 += delta1;
			x2 += delta2;
			if (Math.Abs(delta0) <= 1E-12 * Math.Abs(x0) && Math.Abs(delta1) <= 1E-12 * Math.Abs(x1) && Math.Abs(delta2) <= 1E-12 * Math.Abs(x2))
			{
				break;
			}
		}
		return determinant;
	}

	public static double SolveFromBuffer(Matrix2 matrix, double[] vector, uint iterations)
	{
		uint start = 0u;
		double x0 = vector[0];
		double x1 = vector[1];
		double x2 = vector[2];
		double b0 = x0;
		double b1 = x1;
		double b2 = x2;
		// Entries 0 to 8 are passed as a00, a10, a20, a01 and so on, so the matrix is read column
		// by column. The vector supplies the right-hand side and receives the solution.
		double determinant = SolveNewton(matrix[start], matrix[start + 1], matrix[start + 2], matrix[start + 3], matrix[start + 4], matrix[start + 5], matrix[start + 6], matrix[start + 7], matrix[start + 8], b0, b1, b2, ref x0, ref x1, ref x2, iterations);
		vector[0] = x0;
		vector[1] = x1;
		vector[2] = x2;
		return determinant;
	}
}
