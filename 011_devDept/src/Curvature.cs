using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Geometry;
internal sealed class Curvature
{
	private double tolerance;
	public Curvature(double tolerance)
	{
		this.tolerance = tolerance;
	}
	public double GetTolerance()
	{
		return tolerance;
	}
	public bool IsWithinTolerance(BoundedSearcher searcher, double[] first, double[] second, Sample firstSample, Sample secondSample)
	{
		uint firstIndex;
		uint secondIndex = firstIndex = uint.MaxValue;
		return !searcher.ExceedsThreshold(first, firstIndex, firstSample, second, secondIndex, secondSample, tolerance);
	}
}
