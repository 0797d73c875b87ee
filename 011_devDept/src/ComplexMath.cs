/*
 * Divides one complex number by another by first dividing through by the larger part of the
 * divisor, which keeps the intermediate products small.
 */
using System;

internal sealed class ComplexMath
{
	public void ComplexDivide(double real1, double imag1, double real2, double imag2, ref double resultReal, ref double resultImag)
	{
		double ratio = 0.0;
		double denominator = 0.0;
		// Example: for the divisor 4+2i, ratio is 0.5 and denominator is 4+2*0.5=5.
		if (Math.Abs(imag2) < Math.Abs(real2))
		{
			ratio = imag2 / real2;
			denominator = real2 + imag2 * ratio;
			resultReal = (real1 + imag1 * ratio) / denominator;
			resultImag = (imag1 - real1 * ratio) / denominator;
		}
		else
		{
			ratio = real2 / imag2;
			denominator = imag2 + real2 * ratio;
			resultReal = (imag1 + real1 * ratio) / denominator;
			resultImag = (-real1 + imag1 * ratio) / denominator;
		}
	}
}
