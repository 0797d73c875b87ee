/// <summary>
/// A weight paired with a value buffer; the parameterless constructor allocates its own buffer.
/// </summary>
internal sealed class ParameterSample
{
	public double Weight;
	public ByteBuffer2 Values = new ByteBuffer2(2);

	public ParameterSample() { }

	public ParameterSample(double weight, ByteBuffer2 values)
	{
		Weight = weight;
		Values = values;
	}
}
