/*
 * Holds either a MeshRange or a SymbolicShape read from a ParameterBlock, leaving the other null.
 * Create reads the dimensions first, then a short that picks the variant: 1 gives a MeshRange,
 * above 1 a SymbolicShape, and anything else throws. The dimensions are not stored.
 */
using System;

internal sealed class MeshSet
{
	private MeshRange primary;

	private SymbolicShape secondary;

	public MeshSet(Dimensions aDimensions, MeshRange aDisk, SymbolicShape aFarfield)
	{
		primary = aDisk;
		secondary = aFarfield;
	}

	public MeshRange GetPrimary()
	{
		return primary;
	}

	public SymbolicShape GetSecondary()
	{
		return secondary;
	}

	public static MeshSet Create(ParameterBlock json, bool carryStreamsAlong)
	{
		ByteBuffer buffer = json.GetSource();
		Dimensions aPath = Dimensions.ReadDimensions(json);
		int num = buffer.ReadAlignedShort();
		return num switch
		{
			1 => new MeshSet(aPath, MeshRange.ReadRecord(json, carryStreamsAlong), null), 
			> 1 => new MeshSet(aPath, null, SymbolicShape.Read(json, carryStreamsAlong)), 
			_ => throw new ArgumentException(StringResources.GetString(923153188) + num), 
		};
	}
}
