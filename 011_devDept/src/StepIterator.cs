/*
 * Computes an estimate by reverse communication. The caller starts with kase = 0. Each call either
 * fills x and sets kase to 1 or 2, asking the caller to transform x as that kase indicates and
 * call again, or sets kase back to 0. At that point estimate holds the result and v the vector
 * that produced it. Progress between calls lives in the state, pivot and iteration fields, and the
 * arrays are addressed 1-based through offset − 1 shifts.
 */
using System;

internal sealed class StepIterator
{
	private PivotFinder pivotFinder;

	private AbsoluteSumCalculator sumCalculator;

	private WorkspaceBuffer workspace;

	private int index;

	private int iteration;

	private int pivot;

	private int previousPivot;

	private int state;

	private double alternatingSign;

	private double previousEstimate;

	private double alternativeEstimate;

	public StepIterator(PivotFinder pivotFinder, AbsoluteSumCalculator sumCalculator, WorkspaceBuffer workspace)
	{
		this.pivotFinder = pivotFinder;
		this.sumCalculator = sumCalculator;
		this.workspace = workspace;
	}

	public StepIterator()
	{
		PivotFinder finder = new PivotFinder();
		AbsoluteSumCalculator calculator = new AbsoluteSumCalculator();
		WorkspaceBuffer buffer = new WorkspaceBuffer();
		pivotFinder = finder;
		sumCalculator = calculator;
		workspace = buffer;
	}

	public void Step(int n, ref double[] v, int vOffset, ref double[] x, int xOffset, ref int[] signs, int signsOffset, ref double estimate, ref int kase)
	{
		int vShift = vOffset - 1;
		int xShift = xOffset - 1;
		int signsShift = signsOffset - 1;
		// On the first call, x becomes the uniform vector 1/n, and the next call runs the default
		// branch.
		if (kase == 0)
		{
			index = 1;
			while (index <= n)
			{
				x[index + xShift] = 1.0 / Convert.ToDouble(n);
				index++;
			}
			kase = 1;
			state = 1;
			return;
		}
		switch (state)
		{
		case 2:
			pivot = pivotFinder.FindPivotIndex(n, x, xOffset, 1);
			iteration = 2;
			SetUnitVector(n, x, xShift, ref kase);
			return;
		case 3:
			workspace.CopyVector(n, x, xOffset, 1, ref v, vOffset, 1);
			previousEstimate = estimate;
			estimate = sumCalculator.ComputeAbsoluteSum(n, v, vOffset, 1);
			index = 1;
			while (index <= n)
			{
				// If every sign matches the stored ones, the sign pattern has settled. A changed
				// pattern continues the search only while the estimate grows; otherwise control
				// falls through to the final test vector.
				if (Math.Round(MathUtil.CopySign(1.0, x[index + xShift])) != signs[index + signsShift])
				{
					if (estimate > previousEstimate)
					{
						SetSigns(n, x, xShift, signs, signsShift);
						kase = 2;
						state = 4;
						return;
					}
					break;
				}
				index++;
			}
			SetAlternatingVector(n, x, xShift, ref kase);
			return;
		case 4:
			previousPivot = pivot;
			pivot = pivotFinder.FindPivotIndex(n, x, xOffset, 1);
			// Another unit-vector round runs while the old pivot's entry differs from the
			// magnitude at the new pivot, for at most iterations 2 through 5.
			if (x[previousPivot + xShift] != Math.Abs(x[pivot + xShift]) && iteration < 5)
			{
				iteration++;
				SetUnitVector(n, x, xShift, ref kase);
				return;
			}
			SetAlternatingVector(n, x, xShift, ref kase);
			return;
		case 5:
			// For n = 3 this is 2·sum/9. It replaces estimate only when larger, and in that case x
			// is also copied into v.
			alternativeEstimate = 2.0 * (sumCalculator.ComputeAbsoluteSum(n, x, xOffset, 1) / Convert.ToDouble(3 * n));
			if (alternativeEstimate > estimate)
			{
				workspace.CopyVector(n, x, xOffset, 1, ref v, vOffset, 1);
				estimate = alternativeEstimate;
			}
			kase = 0;
			return;
		default:
			// n = 1 finishes here, so SetAlternatingVector, which divides by n − 1, only runs with
			// n ≥ 2.
			if (n == 1)
			{
				v[1 + vShift] = x[1 + xShift];
				estimate = Math.Abs(v[1 + vShift]);
				kase = 0;
				return;
			}
			estimate = sumCalculator.ComputeAbsoluteSum(n, x, xOffset, 1);
			SetSigns(n, x, xShift, signs, signsShift);
			kase = 2;
			state = 2;
			return;
		}
	}

	private void SetSigns(int n, double[] x, int xShift, int[] signs, int signsShift)
	{
		index = 1;
		while (index <= n)
		{
			x[index + xShift] = MathUtil.CopySign(1.0, x[index + xShift]);
			signs[index + signsShift] = (int)Math.Round(x[index + xShift]);
			index++;
		}
	}

	private void SetUnitVector(int n, double[] x, int xShift, ref int kase)
	{
		index = 1;
		while (index <= n)
		{
			x[index + xShift] = 0.0;
			index++;
		}
		x[pivot + xShift] = 1.0;
		kase = 1;
		state = 3;
	}

	/// <summary>
	/// Entries alternate in sign while their size grows linearly from 1 to 2; for n = 3, x = (1,
	/// −1.5, 2).
	/// </summary>
	private void SetAlternatingVector(int n, double[] x, int xShift, ref int kase)
	{
		alternatingSign = 1.0;
		index = 1;
		while (index <= n)
		{
			x[index + xShift] = alternatingSign * (1.0 + Convert.ToDouble(index - 1) / Convert.ToDouble(n - 1));
			alternatingSign = 0.0 - alternatingSign;
			index++;
		}
		kase = 1;
		state = 5;
	}
}
