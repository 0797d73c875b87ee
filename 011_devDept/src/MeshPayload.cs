/*
 * Holds a vector record together with float matrices, int arrays and scalars read from a parameter
 * block. Read consumes from the block's buffer, in a fixed order, the record, an optional version,
 * two float matrices, a float, three int arrays, an int and a float. Clone builds a new payload
 * from record.Clone and from Codec.Copy of each array.
 */
using System;

internal sealed class MeshPayload
{
	private VectorRecord record;
	private float[][] helpPts;
	private float[][] helpPtsPrj;
	private float rotAng;
	private int[] arrowInt;
	private int[] textMasks;
	private int[] flags;
	private int dimType;
	private float elev;

	public MeshPayload(VectorRecord record, float[][] helpPts, float[][] helpPtsPrj, float rotAng, int[] arrowInt, int[] textMasks, int[] flags, int dimType, float elev)
	{
		this.record = record;
		this.helpPts = helpPts;
		this.helpPtsPrj = helpPtsPrj;
		this.rotAng = rotAng;
		this.arrowInt = arrowInt;
		this.textMasks = textMasks;
		this.flags = flags;
		this.dimType = dimType;
		this.elev = elev;
	}

	public int ItemCount()
	{
		return record.GetSize();
	}

	public int[] NoIndices()
	{
		return [];
	}

	public int[] Indices()
	{
		return record.GetValues();
	}

	public MeshPayload Clone()
	{
		return new MeshPayload(record.Clone(), Codec.Copy(helpPts), Codec.Copy(helpPtsPrj), rotAng, Codec.Copy(arrowInt), Codec.Copy(textMasks), Codec.Copy(flags), dimType, elev);
	}

	public static MeshPayload Read(ParameterBlock block)
	{
		ByteBuffer br = block.GetSource();
		VectorRecord record = VectorRecord.Read(block);
		int version = -1;
		// The version short is present only when the block's scale is at least 9.0, and it must be
		// 1; otherwise an ArgumentException reports the value. Blocks with a lower scale keep -1
		// and go straight to the matrices.
		if (block.GetScale() >= 9.0)
		{
			version = br.ReadAlignedShort();
			if (version != 1)
				throw new ArgumentException(StringResources.GetString(923153188) + version.ToString());
		}

		float[][] helpPts = br.ReadFloatMatrix();
		float[][] helpPtsPrj = br.ReadFloatMatrix();
		float rotAng = br.ReadAlignedFloat();

		int[] arrowInt = br.ReadIntPair();
		int[] textMasks = br.ReadIntPair();
		int[] flags = br.ReadIntPair();

		int dimType = br.ReadAlignedInt();
		float elev = br.ReadAlignedFloat();
		// elev must lie within 0 to 1 inclusive, so a value of 1.5 or -0.1 throws.
		if (elev < 0f || elev > 1f)
			throw new ArgumentException(StringResources.GetString(923152612) + elev.ToString());

		return new MeshPayload(record, helpPts, helpPtsPrj, rotAng, arrowInt, textMasks, flags, dimType, elev);
	}
}
