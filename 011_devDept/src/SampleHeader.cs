/// <summary>
/// Holds a gain, an offset and a bit count read from a ParameterBlock. ReadHeader reads two floats
/// and then one byte, in that order. A bit count outside 0 to 32 adds a message to the buffer's
/// owner, but the header is still built with that value.
/// </summary>
internal sealed class SampleHeader
{

    private float gain;
    private float offset;
    private int bitCount;

    public SampleHeader(float gain, float offset, int bitCount)
    {
        this.gain = gain;
        this.offset = offset;
        this.bitCount = bitCount;
    }

    public float GetGain()
    {
        return gain;
    }

    public float GetOffset()
    {
        return offset;
    }

    public int GetBitCount()
    {
        return bitCount;
    }

    public static SampleHeader ReadHeader(ParameterBlock block)
    {
        ByteBuffer buffer = block.GetSource();
        float gain = buffer.ReadAlignedFloat();
        float offset = buffer.ReadAlignedFloat();
        int bitCount = buffer.ReadAlignedByte();
        if (bitCount < 0 || bitCount > 32)
        {
            buffer.owner.AddMessage(StringResources.GetString(923154606), StringResources.GetString(923152260) + bitCount.ToString());
        }

        return new SampleHeader(gain, offset, bitCount);
    }

}
