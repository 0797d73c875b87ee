using System.Diagnostics;

internal struct SegmentRecord3
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Ix;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Iy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Iz;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsNegative;

    public SegmentRecord3(int ix, int iy, int iz, bool isNegative)
    {
        Ix = ix;
        Iy = iy;
        Iz = iz;
        IsNegative = isNegative;
    }

    public override string ToString()
    {
        return $"{StringResources.GetString(923234338)}{Iz}";
    }
}
