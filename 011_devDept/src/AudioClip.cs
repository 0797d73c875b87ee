#nullable disable

internal sealed class AudioClip
{
    public double Alpha;
    public ushort Mode;
    public Frame2 Brush;
    public double Scale;
    public double OffsetX;
    public double OffsetY;
    public double Width;
    public ushort Flags;
    public string Label;
    /// <summary>
    /// Options starts non-null; the other reference fields start null.
    /// </summary>
    public WaveData Options = new WaveData();

    public AudioClip()
    {
    }
}
