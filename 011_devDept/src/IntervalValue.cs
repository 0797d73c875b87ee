/*
 * Archive node holding a long value with inclusive bounds. Each getter calls RequireArchive before
 * returning its field.
 */
using System;

internal sealed class IntervalValue: ArchiveNode
{
	private long value;

	private long minimum;

	private long maximum;

	public IntervalValue(ArchiveReader reader, long value, long minimum, long maximum)
		: base(reader)
	{
		this.value = value;
		this.minimum = minimum;
		this.maximum = maximum;
	}

	public override bool MatchesNode(ArchiveNode node)
	{
		// Only kind and bounds are compared; value itself is ignored, so two intervals with the
		// same range match.
		if (node.GetKind() != ValueKind.Interval)
		{
			return false;
		}
		IntervalValue other = node as IntervalValue;
		if (minimum != other.minimum)
		{
			return false;
		}
		if (maximum != other.maximum)
		{
			return false;
		}
		return true;
	}

	public override ValueKind GetKind()
	{
		return ValueKind.Interval;
	}

	public void Validate()
	{
		// The bounds are inclusive: with minimum 0 and maximum 10, both 0 and 10 pass, while 11
		// throws.
		if (value < minimum || value > maximum)
		{
			throw new System.Exception();
		}
	}

	public long GetValue()
	{
		RequireArchive(StringResources.GetString(922955770), 57, StringResources.GetString(923162681));
		return value;
	}

	public long GetMinimum()
	{
		RequireArchive(StringResources.GetString(922955770), 63, StringResources.GetString(922956371));
		return minimum;
	}

	public long GetMaximum()
	{
		RequireArchive(StringResources.GetString(922955770), 68, StringResources.GetString(922956357));
		return maximum;
	}
}
