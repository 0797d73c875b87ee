/// <summary>
/// Runs a fixed chain of arithmetic checks on one and small, returning 1 only if each holds and 0
/// at the first that fails. When checkSpecialValues is nonzero it further requires six derived
/// values to all be NaN.
/// </summary>
internal sealed class FloatingPointProbe
{
	// constructors
	public FloatingPointProbe()
	{
	}

	// methods
	public int ProbeMachineEpsilon(int checkSpecialValues, double one, double small)
	{
		int result = 0;
		double quotient;
		double negativeQuotient;
		double ratio;
		double quotientOfProducts = 0.0;
		double selfQuotient = 0.0;
		double scaled = 0.0;
		double product = 0.0;
		double zeroProduct = 0.0;
		double sum = 0.0;
		quotient = 0.0;
		negativeQuotient = 0.0;
		ratio = 0.0;
		result = 1;
		quotient = small / one;
		// With one = 1.0 the quotient equals small, so 0 is returned at once; one = 0.5 with small
		// = 2 gives 4 and passes.
		if (quotient <= small)
		{
			result = 0;
			return result;
		}
		negativeQuotient = (0.0 - small) / one;
		if (negativeQuotient >= one)
		{
			result = 0;
			return result;
		}
		ratio = small / (negativeQuotient + small);
		if (ratio != one)
		{
			result = 0;
			return result;
		}
		negativeQuotient = small / ratio;
		if (negativeQuotient >= one)
		{
			result = 0;
			return result;
		}
		sum = ratio + one;
		if (sum != one)
		{
			result = 0;
			return result;
		}
		quotient = small / sum;
		if (quotient <= small)
		{
			result = 0;
			return result;
		}
		negativeQuotient *= quotient;
		if (negativeQuotient >= one)
		{
			result = 0;
			return result;
		}
		quotient *= quotient;
		if (quotient <= small)
		{
			result = 0;
			return result;
		}
		// Zero skips the NaN tests and returns the 1 already set.
		if (checkSpecialValues == 0)
		{
			return result;
		}
		double total = quotient + negativeQuotient;
		quotientOfProducts = quotient / negativeQuotient;
		selfQuotient = quotient / quotient;
		scaled = quotient * one;
		product = negativeQuotient * ratio;
		zeroProduct = product * 0.0;
		// x == x is false only for NaN, so each of these six tests passes only on NaN; any finite
		// value or infinity returns 0.
		if (total == total)
		{
			result = 0;
			return result;
		}
		if (quotientOfProducts == quotientOfProducts)
		{
			result = 0;
			return result;
		}
		if (selfQuotient == selfQuotient)
		{
			result = 0;
			return result;
		}
		if (scaled == scaled)
		{
			result = 0;
			return result;
		}
		if (product == product)
		{
			result = 0;
			return result;
		}
		if (zeroProduct == zeroProduct)
		{
			result = 0;
			return result;
		}
		return result;
	}
}
