using System;

internal sealed class ValueSet
{
	private SampleHeader uv0;

	private SampleHeader uv1;

	private SampleHeader Uv2;

	public ValueSet(int? c0, int? c1, int? c2, int? c3, SampleHeader uv0, SampleHeader uv1, SampleHeader uv2, SampleHeader tangent)
	{
		this.uv0 = uv0;
		this.uv1 = uv1;
		Uv2 = uv2;
	}

	public float[] GetFirstCoords()
	{
		return new float[2]
		{
			uv0.GetGain(),
			uv0.GetOffset()
		};
	}

	public float[] GetSecondCoords()
	{
		return new float[2]
		{
			uv1.GetGain(),
			uv1.GetOffset()
		};
	}

	public float[] GetThirdCoords()
	{
		return new float[2]
		{
			Uv2.GetGain(),
			Uv2.GetOffset()
		};
	}

	public static ValueSet Read(ParameterBlock execReader)
	{
		ByteBuffer value = execReader.GetSource();
		int num = value.ReadAlignedByte();
		if (num != 0 && num != 1)
		{
			throw new ArgumentException(StringResources.GetString(923152429) + num.ToString());
		}
		int? num2 = null;
		int? num3 = null;
		int? num4 = null;
		int? num5 = null;
		SampleHeader first = null;
		SampleHeader second = null;
		SampleHeader third = null;
		SampleHeader fourth = null;
		if (num == 1)
		{
			num2 = value.ReadAlignedByte();
			num3 = value.ReadAlignedByte();
			num4 = value.ReadAlignedByte();
			num5 = value.ReadAlignedByte();
		}
		else
		{
			first = SampleHeader.ReadHeader(execReader);
			second = SampleHeader.ReadHeader(execReader);
			third = SampleHeader.ReadHeader(execReader);
			fourth = SampleHeader.ReadHeader(execReader);
		}
		return new ValueSet(num2, num3, num4, num5, first, second, third, fourth);
	}
}
