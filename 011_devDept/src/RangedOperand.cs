/*
 * Stores a double value with a clamp mode and inclusive bounds. Each accessor calls RequireArchive
 * before returning its field, and Validate throws when the value lies outside the bounds.
 */
using System;

internal sealed class RangedOperand : ArchiveNode
{
	private double value;

	private ClampMode clampMode;

	private double minimum;

	private double maximum;

	public RangedOperand(ArchiveReader archive, double value, ClampMode clampMode, double minimum, double maximum)
		: base(archive)
	{
		this.value = value;
		this.clampMode = clampMode;
		this.minimum = minimum;
		this.maximum = maximum;
		// In SinglePrecision mode the bounds are narrowed to the float range, so a minimum of
		// -1e300 becomes -float.MaxValue (about -3.4e38). The value itself is left unchanged.
		if (this.clampMode == ClampMode.SinglePrecision)
		{
			if (this.minimum < -float.MaxValue)
			{
				this.minimum = -float.MaxValue;
			}
			if (this.maximum > float.MaxValue)
			{
				this.maximum = float.MaxValue;
			}
		}
	}

	public override ValueKind GetKind()
	{
		return ValueKind.Ranged;
	}

	public void Validate()
	{
		// A value equal to either bound passes.
		if (value < minimum || value > maximum)
		{
			throw new Exception();
		}
	}

	public double ReadValue()
	{
		RequireArchive(StringResources.GetString(922956081), 54, StringResources.GetString(923162681));
		return value;
	}

	public double ReadMinimum()
	{
		RequireArchive(StringResources.GetString(922956081), 59, StringResources.GetString(922956371));
		return minimum;
	}

	public double ReadMaximum()
	{
		RequireArchive(StringResources.GetString(922956081), 64, StringResources.GetString(922956357));
		return maximum;
	}

	public ClampMode ReadClampMode()
	{
		RequireArchive(StringResources.GetString(922956081), 70, StringResources.GetString(922956185));
		return clampMode;
	}
}
