/*
 * Mutable pair of doubles whose equality compares both values exactly and whose hash is built from
 * their bit patterns.
 */
using System;

internal sealed class Coordinate
{
	private double x;

	private double y;

	public Coordinate()
	{
	}

	public Coordinate(double x, double y)
	{
		SetX(x);
		SetY(y);
	}

	public double GetX()
	{
		return x;
	}

	public void SetX(double value)
	{
		x = value;
	}

	public double GetY()
	{
		return y;
	}

	public void SetY(double value)
	{
		y = value;
	}

	public override bool Equals(object obj)
	{
		if (!(obj is Coordinate other))
		{
			return false;
		}
		return GetX() == other.GetX() && GetY() == other.GetY();
	}

	public override int GetHashCode()
	{
		// 527 equals 17 × 31. Each component's raw 64-bit pattern is hashed and folded in with a
		// multiplier of 31.
		return (527 + BitConverter.DoubleToInt64Bits(GetX()).GetHashCode()) * 31 + BitConverter.DoubleToInt64Bits(GetY()).GetHashCode();
	}
}
