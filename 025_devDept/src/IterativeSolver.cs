/*
 * Multiplies a strided vector by the reciprocal of value in one or more passes, so that no single
 * factor leaves the range set by the small and big thresholds. The thresholds come from Evaluator2
 * and MeshBuffer, and each pass goes through ArrayScaler with the same count, offset and
 * increment. The default constructor wires the collaborators around one SettingsStore.
 */
using System;

internal sealed class IterativeSolver
{
	private Evaluator2 evaluator;

	private ArrayScaler scaler;

	private MeshBuffer buffer;

	public IterativeSolver(Evaluator2 evaluator, ArrayScaler scaler, MeshBuffer buffer)
	{
		this.evaluator = evaluator;
		this.scaler = scaler;
		this.buffer = buffer;
	}

	public IterativeSolver()
	{
		FirstLetterComparer comparer = new FirstLetterComparer();
		SettingsStore store = new SettingsStore();
		ArrayScaler arrayScaler = new ArrayScaler();
		MeshBuffer meshBuffer = new MeshBuffer();
		EdgeTable edgeTable = new EdgeTable(store);
		SeriesSolver seriesSolver = new SeriesSolver(store);
		VertexTable vertexTable = new VertexTable(store);
		TopologyContext topology = new TopologyContext(store, edgeTable, seriesSolver, vertexTable);
		Evaluator2 evaluator2 = new Evaluator2(comparer, topology);
		evaluator = evaluator2;
		scaler = arrayScaler;
		buffer = meshBuffer;
	}

	public void Solve(int count, double value, ref double[] values, int offset, int increment)
	{
		bool done = false;
		double bigNumber = 0.0;
		double denominator = 0.0;
		double scaledDenominator = 0.0;
		double numerator = 0.0;
		double scaledNumerator = 0.0;
		double multiplier = 0.0;
		double smallNumber = 0.0;
		// A count of zero or less returns without touching values.
		if (count <= 0)
		{
			return;
		}
		// smallNumber and bigNumber start as reciprocals; SafeMinMax receives both by reference
		// and may change them.
		smallNumber = evaluator.EpsilonThreshold(StringLookup.GetString(1159766172));
		bigNumber = 1.0 / smallNumber;
		buffer.SafeMinMax(ref smallNumber, ref bigNumber);
		denominator = value;
		numerator = 1.0;
		// Invariant: the product of the multipliers applied so far, times numerator / denominator,
		// equals 1 / value. A pass scales by smallNumber or bigNumber while the direct quotient
		// would leave range, and the last pass applies the quotient itself.
		do
		{
			scaledDenominator = denominator * smallNumber;
			scaledNumerator = numerator / bigNumber;
			if (Math.Abs(scaledDenominator) > Math.Abs(numerator) && numerator != 0.0)
			{
				multiplier = smallNumber;
				done = false;
				denominator = scaledDenominator;
			}
			else if (Math.Abs(scaledNumerator) > Math.Abs(denominator))
			{
				multiplier = bigNumber;
				done = false;
				numerator = scaledNumerator;
			}
			else
			{
				multiplier = numerator / denominator;
				done = true;
			}
			scaler.ScaleValues(count, multiplier, ref values, offset, increment);
		}
		while (!done);
	}
}
