using System;
using devDept.Eyeshot.v2025;

internal sealed class Block2
{
	private MeshPayload payload;

	private int modeA;

	private int modeB;

	private int modeC;

	private QuadrupleInt quad;

	public Block2(MeshPayload data, int first, int second, int third, QuadrupleInt extra)
	{
		payload = data;
		modeA = first;
		modeB = second;
		modeC = third;
		quad = extra;
	}

	public Block2(MeshPayload data, int kind, long offset, QuadrupleInt extra, long length)
	{
		payload = data;
		quad = extra;
	}

	public int Count()
	{
		return payload.ItemCount();
	}

	public int[] Indices()
	{
		return payload.NoIndices();
	}

	public int[] Offsets()
	{
		return payload.Indices();
	}

	public Block2 Clone()
	{
		return new Block2(payload.Clone(), modeA, modeB, modeC, (quad != null) ? quad.Clone() : null);
	}

	public static Block2 Read(ParameterBlock parameters, bool skipModes)
	{
		ByteBuffer source = parameters.GetSource();
		MeshPayload data = MeshPayload.Read(parameters);
		// Scale 9 and above uses a kind, offset and length layout; length is read only when kind
		// is not 1, and the three mode values stay unset.
		if (parameters.GetScale() >= 9.0)
		{
			int kind = source.ReadAlignedShort();
			if (kind < 0 || kind > 2)
			{
				throw new ArgumentException(StringResources.GetString(923153188) + kind);
			}

			long offset = source.ReadAlignedLongLow();
			QuadrupleInt extra = QuadrupleInt.ReadFrom(parameters);
			long length = -1L;
			if (kind != 1)
			{
				length = source.ReadAlignedLongLow();
			}

			return new Block2(data, kind, offset, extra, length);
		}

		int first = -1;
		int second = -1;
		int third = -1;
		QuadrupleInt quadruple = null;
		// Each mode value must be between 0 and 3; when modes are skipped they stay -1 and the
		// quadruple stays null.
		if (!skipModes)
		{
			first = source.ReadAlignedInt();
			if (first < 0 || first > 3)
			{
				throw new ArgumentException(StringResources.GetString(923152551) + first);
			}

			second = source.ReadAlignedInt();
			if (second < 0 || second > 3)
			{
				throw new ArgumentException(StringResources.GetString(923152514) + second);
			}

			third = source.ReadAlignedInt();
			if (third < 0 || third > 3)
			{
				throw new ArgumentException(StringResources.GetString(923152465) + third);
			}

			quadruple = QuadrupleInt.ReadFrom(parameters);
		}

		return new Block2(data, first, second, third, quadruple);
	}
}
