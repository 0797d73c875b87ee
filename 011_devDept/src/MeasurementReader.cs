/*
 * Read-only view over a ScaledRange taken from an ItemWrapper, exposing its three indices as longs
 * and its scale, offset and scaled value as doubles.
 */
using System;

internal sealed class MeasurementReader
{
	public MeasurementReader()
	{
	}

	public MeasurementReader(ItemWrapper wrapper)
	{
		// Any handle other than Range throws. The parameterless constructor leaves range null, so
		// the getters only work after this constructor.
		if (wrapper.GetHandle() != ValueKind.Range)
		{
			throw new Exception();
		}
		ScaledRange scaledRange = wrapper.Inner as ScaledRange;
		this.range = scaledRange;
	}

	public long FirstInt64()
	{
		return this.range.GetIndex();
	}

	public long SecondInt64()
	{
		return this.range.GetMinIndex();
	}

	public long ThirdInt64()
	{
		return this.range.GetMaxIndex();
	}

	public double FirstDouble()
	{
		return this.range.GetScale();
	}

	public double SecondDouble()
	{
		return this.range.GetOffset();
	}

	public double ThirdDouble()
	{
		return this.range.GetScaledValue();
	}

	private ScaledRange range;
}
