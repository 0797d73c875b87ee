/// <summary>
/// Holds two Catalog values in mutable slots that are read and replaced through paired getters and
/// setters. Both are null until set.
/// </summary>
internal sealed class MatrixPair
{
	private Catalog firstMatrix;

	private Catalog secondMatrix;

	public Catalog GetFirstMatrix()
	{
		return firstMatrix;
	}

	public void SetFirstMatrix(Catalog matrix)
	{
		firstMatrix = matrix;
	}

	public Catalog GetSecondMatrix()
	{
		return secondMatrix;
	}

	public void SetSecondMatrix(Catalog matrix)
	{
		secondMatrix = matrix;
	}
}
