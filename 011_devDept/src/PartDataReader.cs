/*
 * Reads from a parameter block in a fixed order: dimensions, an aligned short version and a sparse
 * system. Only the system is kept.
 */
using System;

internal sealed class PartDataReader
{
	private SparseSystem data;

	public PartDataReader(Dimensions header, int version, SparseSystem data)
	{
		this.data = data;
	}

	public SparseSystem GetData()
	{
		return data;
	}

	public static PartDataReader Load(ParameterBlock block, bool flag)
	{
		ByteBuffer buffer = block.GetSource();
		Dimensions header = Dimensions.ReadDimensions(block);
		int version = buffer.ReadAlignedShort();
		// Any version other than 1 or 2 throws, with the number appended, before the system is
		// read.
		if (version != 1 && version != 2)
			throw new ArgumentException(StringResources.Resolve(923153188) + version.ToString());
		SparseSystem system = SparseSystem.ReadFrom(block);
		return new PartDataReader(header, version, system);
	}
}
