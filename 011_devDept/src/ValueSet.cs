/*
 * Reads a block whose first byte selects its layout, and exposes gain and offset pairs from three
 * sample headers. Layout 1 reads four byte values, layout 0 reads four headers in order, and any
 * other byte throws with the value appended. The constructor keeps only the first three headers.
 */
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

	/// <summary>
	/// Each getter returns gain then offset. Under layout 1 the headers are null, so these getters
	/// apply only to layout 0 sets.
	/// </summary>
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
		int layout = value.ReadAlignedByte();
		if (layout != 0 && layout != 1)
		{
			throw new ArgumentException(StringResources.GetString(923152429) + layout.ToString());
		}
		int? c0 = null;
		int? c1 = null;
		int? c2 = null;
		int? c3 = null;
		SampleHeader first = null;
		SampleHeader second = null;
		SampleHeader third = null;
		SampleHeader fourth = null;
		if (layout == 1)
		{
			c0 = value.ReadAlignedByte();
			c1 = value.ReadAlignedByte();
			c2 = value.ReadAlignedByte();
			c3 = value.ReadAlignedByte();
		}
		else
		{
			first = SampleHeader.ReadHeader(execReader);
			second = SampleHeader.ReadHeader(execReader);
			third = SampleHeader.ReadHeader(execReader);
			fourth = SampleHeader.ReadHeader(execReader);
		}
		return new ValueSet(c0, c1, c2, c3, first, second, third, fourth);
	}
}
