/*
 * Stores filter parameters (minimum, maximum, tolerance, an enabled flag, an integer priority and
 * a predicate over a FaceInput and a double) in private fields behind plain get and set methods
 * with no checks, so keeping minimum below maximum and supplying a non-null predicate is up to
 * callers.
 */
using System;

#pragma warning disable 1591

internal sealed class FilterSettings
{
	private double minimum;
	private double maximum;
	private double tolerance;
	private Func<FaceInput, double, bool> predicate;
	private bool enabled;
	private int priority;

	public double GetMinimum()
	{
		return minimum;
	}

	public void SetMinimum(double value)
	{
		minimum = value;
	}

	public double GetMaximum()
	{
		return maximum;
	}

	public void SetMaximum(double value)
	{
		maximum = value;
	}

	public double GetTolerance()
	{
		return tolerance;
	}

	public void SetTolerance(double value)
	{
		tolerance = value;
	}

	public Func<FaceInput, double, bool> GetPredicate()
	{
		return predicate;
	}

	public void SetPredicate(Func<FaceInput, double, bool> value)
	{
		predicate = value;
	}

	public bool GetEnabled()
	{
		return enabled;
	}

	public void SetEnabled(bool value)
	{
		enabled = value;
	}

	public int GetPriority()
	{
		return priority;
	}

	public void SetPriority(int value)
	{
		priority = value;
	}
}
