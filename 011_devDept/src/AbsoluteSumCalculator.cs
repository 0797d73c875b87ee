/*
 * Sums the absolute values of count doubles taken from values, starting at index start and moving
 * by stride. A count or stride of zero or less gives 0. A stride of 1 takes its own path, which
 * adds six terms per pass after the leftover terms.
 */
using System; 



internal sealed class AbsoluteSumCalculator
{
	public AbsoluteSumCalculator()
	{
	}
	
	public double ComputeAbsoluteSum(int count, double[] values, int start, int stride)
	{
	    int index;
	    double sum;
	    int shift;
	    double result = 0;
	    sum = 0.0;
	    index = 0;
	    int remainder = 0;
	    int limit = 0;
	    // The loops count positions from 1, so this shift puts position 1 at values[start].
	    shift = -1 + start;
	    result = 0;
	    sum = 0.0;
	    if ((count <= 0 || stride <= 0))
	    {
	        return result;
	    }
	    if (stride != 1)
	    {
	        // Strided walk: count 3, stride 2 and start 0 read values[0], values[2] and values[4].
	        limit = count * stride;
	        index = 1;
	        while (stride >= 0 ? index <= limit : index >= limit)
	        {
	            sum = sum + Math.Abs(values[index + shift]);
	            index = index + stride;
	        }
	        result = sum;
	        return result;
	    }
	    // The leftover terms are added first. For count 14 and a remainder of 2, positions 1 and 2
	    // are summed here, and the six-term passes then begin at positions 3 and 9.
	    remainder = MathUtil.Modulo(count, 6);
	    if (remainder != 0)
	    {
	        index = 1;
	        for (; index <= remainder; index++)
	        {
	            sum = sum + Math.Abs(values[index + shift]);
	        }
	        if (count < 6)
	        {
	            result = sum;
	            return result;
	        }
	    }
	    index = remainder + 1;
	    for (; index <= count; index = index + 6)
	    {
	        sum = sum + Math.Abs(values[index + shift]) + Math.Abs(values[index + 1 + shift]) + Math.Abs(values[index + 2 + shift]) + Math.Abs(values[index + 3 + shift]) + Math.Abs(values[index + 4 + shift]) + Math.Abs(values[index + 5 + shift]);
	    }
	    result = sum;
	    return result;
	}
}
