using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

internal static class WordGapThreshold
{

	public static double GetScaledWidth(LineAnnotation annotation)
	{
		return annotation.GetOpacity() * 0.27;
	}


	public static bool IsWithinThreshold(double x, LineAnnotation annotation)
	{
		// The limit is 0.22 of the opacity: 0.27 minus 0.05. With opacity 10, x must exceed 2.2.
		return x > WordGapThreshold.GetScaledWidth(annotation) - annotation.GetOpacity() * 0.05;
	}
}
