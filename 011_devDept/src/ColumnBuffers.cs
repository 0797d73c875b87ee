/*
 * Allocates per-row column arrays for a data block, one for each column its layout enables. Before
 * that it checks the layout and resets the layout's X, Y and Z bounds to the full float range.
 * Arrays for disabled columns stay null. All work happens in the constructor, in a fixed order:
 * validation, then layout changes, then allocation.
 */
using System;

internal sealed class ColumnBuffers
{
	/// <summary>
	/// Single entry placed in the primary, secondary and tertiary double and float columns when the
	/// block has no rows.
	/// </summary>
	private const double MissingDouble = -4.2201683186052844e+37;
	private const float MissingFloat = -4.2201683e+37f;

	public double[] PrimaryDoubles;
	public double[] SecondaryDoubles;
	public double[] TertiaryDoubles;
	public byte[] PrimaryBytes;
	public double[] ExtraDoubles;
	public byte[] ExtraBytes;
	public ushort[] PrimaryUShorts;
	public byte[] AuxBytes;
	public ushort[] SecondaryUShorts;
	public ushort[] TertiaryUShorts;
	public double[] MinorDoubles;
	public double[] MajorDoubles;
	public double[] WeightDoubles;
	public byte[] FlagBytes;
	public int[] PrimaryInts;
	public int[] SecondaryInts;
	public byte[] ModeBytes;
	public byte[] StateBytes;
	public double[] ScaleDoubles;
	public byte[] MaskBytes;
	public float[] PrimaryFloats;
	public float[] SecondaryFloats;
	public float[] TertiaryFloats;

	public ColumnBuffers(DataBlock2 block)
	{
		// Validation runs before any layout change, so a rejected block is left unmodified.
		ValidateLayout(block);
		// ±3.4028234663852886e+38 is float.MaxValue widened to double, so each axis range is reset
		// to the widest a float can hold.
		block.Layout.SetMinX(-3.4028234663852886e+38);
		block.Layout.SetMaxX(3.4028234663852886e+38);
		block.Layout.SetMinY(-3.4028234663852886e+38);
		block.Layout.SetMaxY(3.4028234663852886e+38);
		block.Layout.SetMinZ(-3.4028234663852886e+38);
		block.Layout.SetMaxZ(3.4028234663852886e+38);
		// After validation neither kind can be None, so each axis ends up either Explicit or
		// Automatic.
		if (block.Layout.GetXKind() != FrameKind.Explicit)
		{
			block.Layout.SetXKind(FrameKind.Automatic);
		}
		if (block.Layout.GetYKind() != FrameKind.Explicit)
		{
			block.Layout.SetYKind(FrameKind.Automatic);
		}

		// Every enabled column gets exactly RowCount entries, with one exception. The double and
		// float columns built through CreateDoubles and CreateFloats get a single sentinel entry
		// when RowCount is 0.
		long count = block.RowCount;
		if (block.Layout.HasPrimaryDoubles())
		{
			PrimaryDoubles = CreateDoubles(count);
		}
		if (block.Layout.HasSecondaryDoubles())
		{
			SecondaryDoubles = CreateDoubles(count);
		}
		if (block.Layout.HasTertiaryDoubles())
		{
			TertiaryDoubles = CreateDoubles(count);
		}
		if (block.Layout.HasPrimaryBytes())
		{
			PrimaryBytes = new byte[count];
		}
		if (block.Layout.HasExtraDoubles())
		{
			ExtraDoubles = new double[count];
		}
		if (block.Layout.HasExtraBytes())
		{
			ExtraBytes = new byte[count];
		}
		if (block.Layout.HasPrimaryUShorts())
		{
			PrimaryUShorts = new ushort[count];
		}
		if (block.Layout.HasSecondaryUShorts())
		{
			SecondaryUShorts = new ushort[count];
		}
		if (block.Layout.HasTertiaryUShorts())
		{
			TertiaryUShorts = new ushort[count];
		}
		if (block.Layout.HasAuxBytes())
		{
			AuxBytes = new byte[count];
		}
		if (block.Layout.HasMinorDoubles())
		{
			MinorDoubles = new double[count];
		}
		if (block.Layout.HasMajorDoubles())
		{
			MajorDoubles = new double[count];
		}
		if (block.Layout.HasWeightDoubles())
		{
			WeightDoubles = new double[count];
		}
		if (block.Layout.HasFlagBytes())
		{
			FlagBytes = new byte[count];
		}
		if (block.Layout.HasPrimaryInts())
		{
			PrimaryInts = new int[count];
		}
		if (block.Layout.HasSecondaryInts())
		{
			SecondaryInts = new int[count];
		}
		if (block.Layout.HasModeBytes())
		{
			ModeBytes = new byte[count];
		}
		if (block.Layout.HasStateBytes())
		{
			StateBytes = new byte[count];
		}
		if (block.Layout.HasScaleDoubles())
		{
			ScaleDoubles = new double[count];
		}
		if (block.Layout.HasMaskBytes())
		{
			MaskBytes = new byte[count];
		}
		if (block.Layout.HasPrimaryFloats())
		{
			PrimaryFloats = CreateFloats(count);
		}
		if (block.Layout.HasSecondaryFloats())
		{
			SecondaryFloats = CreateFloats(count);
		}
		if (block.Layout.HasTertiaryFloats())
		{
			TertiaryFloats = CreateFloats(count);
		}
	}

	/// <summary>
	/// Throws a plain Exception when either the X or Y kind is None; no other layout state is
	/// checked.
	/// </summary>
	public void ValidateLayout(DataBlock2 block)
	{
		if (block.Layout.GetXKind() == FrameKind.None)
		{
			throw new Exception();
		}
		if (block.Layout.GetYKind() == FrameKind.None)
		{
			throw new Exception();
		}
	}

	/// <summary>
	/// For count 0, returns a one-element array holding MissingDouble rather than an empty array;
	/// otherwise returns a zero-filled array of count entries.
	/// </summary>
	private static double[] CreateDoubles(long count)
	{
		if (count == 0L)
		{
			return new double[] { MissingDouble };
		}
		return new double[count];
	}

	private static float[] CreateFloats(long count)
	{
		if (count == 0L)
		{
			return new float[] { MissingFloat };
		}
		return new float[count];
	}
}
