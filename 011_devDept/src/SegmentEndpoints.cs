/// <summary>
/// Wraps sample headers read in order from a parameter block. The coordinate getters return the
/// gain and offset of the first and second header, so at least two headers are needed.
/// </summary>
internal sealed class SegmentEndpoints
{
    private SampleHeader[] ret;

    public SegmentEndpoints(SampleHeader[] ret)
    {
        this.ret = ret;
    }

    public float[] GetFirstCoords()
    {
        return new float[] { ret[0].GetGain(), ret[0].GetOffset() };
    }

    public float[] GetSecondCoords()
    {
        return new float[] { ret[1].GetGain(), ret[1].GetOffset() };
    }

    public static SegmentEndpoints CreateFromSource(ParameterBlock source, int numPoints)
    {
        SampleHeader[] returnValue = new SampleHeader[numPoints];
        for (int p = 0; p < numPoints; p++)
        {
            returnValue[p] = SampleHeader.ReadHeader(source);
        }
        return new SegmentEndpoints(returnValue);
    }
}
