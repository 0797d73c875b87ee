/*
 * Holds three FloatPairSeries and exposes each one's x and y as a two-element float array.
 * GetCommonCount requires all three to report the same count.
 */
using System;

internal sealed class BqnTriple
{
	public BqnTriple(FloatPairSeries first, FloatPairSeries second, FloatPairSeries third)
	{
		this.first = first;
		this.second = second;
		this.third = third;
	}

	public float[] ToFirstFloats()
	{
		return new float[]
		{
			this.first.GetX(),
			this.first.GetY()
		};
	}

	public float[] ToSecondFloats()
	{
		return new float[]
		{
			this.second.GetX(),
			this.second.GetY()
		};
	}

	public float[] ToThirdFloats()
	{
		return new float[]
		{
			this.third.GetX(),
			this.third.GetY()
		};
	}

	public int GetCommonCount()
	{
		int firstCount = this.first.GetCount();
		int secondCount = this.second.GetCount();
		int thirdCount = this.third.GetCount();
		// Any mismatch throws. For example, counts 4, 4 and 5 raise an ArgumentException instead
		// of returning a count.
		if (firstCount != secondCount || firstCount != thirdCount)
		{
			throw new ArgumentException(StringLookup.GetString(1159823620));
		}
		return firstCount;
	}

	public static BqnTriple Read(Reader reader)
	{
		// C# evaluates arguments left to right, so the stream must hold the first, second and
		// third series in that order.
		return new BqnTriple(FloatPairSeries.Read(reader), FloatPairSeries.Read(reader), FloatPairSeries.Read(reader));
	}

	private FloatPairSeries first;

	private FloatPairSeries second;

	private FloatPairSeries third;
}
