/*
 * Adapts a Calculator to ModelBase. The transform is always linear, the tolerance comes from the
 * calculator, and CreateMatrix wraps calculator.Evaluate(value) in a Coord3.
 */
using System.Diagnostics;

internal sealed class NumericAdapter : ModelBase
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Calculator calculator = new Calculator();

	public NumericAdapter(Calculator source)
	{
		calculator = new Calculator(source);
	}

	public override Transform2 GetTransform()
	{
		return Transform2.Linear;
	}

	public override double GetTolerance()
	{
		double tolerance = calculator.GetTolerance();
		return tolerance;
	}

	public override Coord3 CreateMatrix(double value)
	{
		Coord3 result = new Coord3(calculator.Evaluate(value));
		return result;
	}
}
