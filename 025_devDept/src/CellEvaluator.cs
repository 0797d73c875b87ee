/// <summary>
/// Forwards evaluation to the CellTemplate that is passed in, with either a context or a matrix.
/// The vector and samples arguments are not read.
/// </summary>
internal sealed class CellEvaluator
{
	public CellEvaluator()
	{
	}

	public double Evaluate(Context2 context, NodalVector vector, CellTemplate cell)
	{
		return cell.Compute(context);
	}

	public double Evaluate(Matrix matrix, Sample[] samples, CellTemplate cell)
	{
		return cell.Compute(matrix);
	}

	private CellTemplate template = new CellTemplate();
}
