using System;

/// <summary>
/// Small dense kernels of the tetra and frame code: appending a point as a matrix column, matrix
/// times vector accumulation and the cross-product matrix. Matrices are column-major.
/// </summary>
static class ArrayMath
{
	/// <summary>
	/// Appends values as a new column of target. An empty target takes the length of values as its
	/// row count. Returns false when the matrix could not grow.
	/// </summary>
	public static bool TrySetVector(double[] values, Geometry2 target)
	{
		uint rows = target.IsEmpty() ? (uint)values.Length : target.GetRows();
		uint column = target.IsEmpty() ? 0u : target.GetColumns();
		if (!target.TryReshapeFast(rows, column + 1u, 2u) || !target.Reshape(rows, column + 1u))
			return false;
		if (target.GetColumns() != column + 1u)
			return false;
		for (uint row = 0u; row < rows; row++)
			target.SetValue(row, column, values[row]);
		return true;
	}

	/// <summary>
	/// Appends values as a new row of target. An empty target takes the length of values as its
	/// width. Returns false when the grid could not grow.
	/// </summary>
	public static bool TrySetIndexVector(uint[] values, PixelGrid target)
	{
		uint width = target.IsEmpty() ? (uint)values.Length : target.GetWidth();
		uint row = target.IsEmpty() ? 0u : target.GetHeight();
		if (!target.Resize(width, row + 1u) || target.GetHeight() != row + 1u)
			return false;
		for (uint column = 0u; column < width; column++)
			target.SetElement(column, row, values[column]);
		return true;
	}

	/// <summary>
	/// result += sign · matrix · vector.
	/// </summary>
	public static void AccumulateUnitProduct(Matrix2 matrix, double[] vector, double[] result, int sign)
	{
		uint rows = matrix.RowCount();
		uint columns = matrix.ColumnCount();
		for (uint column = 0u; column < columns; column++)
		{
			double factor = sign * vector[column];
			for (uint row = 0u; row < rows; row++)
				result[row] += matrix.Get(row, column) * factor;
		}
	}

	/// <summary>
	/// result += sign · matrixᵀ · vector: entry j gains the dot product of column j with vector.
	/// </summary>
	public static void AccumulateUnit(Geometry2 matrix, double[] vector, IDoubleVector result, int sign)
	{
		uint rows = matrix.GetRows();
		uint columns = matrix.GetColumns();
		uint position = result.GetStartIndex();
		for (uint column = 0u; column < columns; column++)
		{
			double sum = 0.0;
			for (uint row = 0u; row < rows; row++)
				sum += matrix.GetValue(row, column) * vector[row];
			result[position + column] += sign * sum;
		}
	}

	/// <summary>
	/// Writes the cross-product matrix of vector into result, so that result · x = vector × x.
	/// The diagonal is left as it is.
	/// </summary>
	public static void ApplySkewSymmetric(double[] vector, Matrix2 result)
	{
		result.Set(0u, 1u, -vector[2]);
		result.Set(0u, 2u, vector[1]);
		result.Set(1u, 0u, vector[2]);
		result.Set(1u, 2u, -vector[0]);
		result.Set(2u, 0u, -vector[1]);
		result.Set(2u, 1u, vector[0]);
	}
}
