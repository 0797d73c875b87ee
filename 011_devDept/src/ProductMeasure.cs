/// <summary>
/// Combines two measures into one by multiplying their scores, while passing every prepare, apply,
/// start and finish call on to both measures, the first before the second.
/// </summary>
internal class ProductMeasure : SolverBase2
{
	private SolverBase2 first;
	private SolverBase2 second;

	public ProductMeasure(SolverBase2 a, SolverBase2 b)
	{
		this.first = a;
		this.second = b;
	}

	public override double Evaluate(PixelGrid a, PixelGrid b)
	{
		// A zero from either measure gives zero, and two negative scores give a positive product.
		return this.first.Evaluate(a, b) * this.second.Evaluate(a, b);
	}

	public override void Prepare(PixelGrid a)
	{
		this.first.Prepare(a);
		this.second.Prepare(a);
	}

	public override double Evaluate(PixelGrid a)
	{
		return this.first.Evaluate(a) * this.second.Evaluate(a);
	}

	public override void Apply(PixelGrid a, PixelGrid b)
	{
		this.first.Apply(a, b);
		this.second.Apply(a, b);
	}

	public override void OnStarted(uint a)
	{
		this.first.OnStarted(a);
		this.second.OnStarted(a);
	}

	public override void OnFinished(uint a)
	{
		this.first.OnFinished(a);
		this.second.OnFinished(a);
	}
}
