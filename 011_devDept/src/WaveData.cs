internal sealed class WaveData : MarkerBase
{
    public double Duration;

    public char Quality;

    public char Format;

    public AudioClip[] Clips;

    public double[] Envelope2;

    public char Channels;

    /// <summary>
    /// Both strings start empty rather than null, so code that reads them needs no null check
    /// unless something later assigns null.
    /// </summary>
    public string Name = string.Empty;

    public string Description = string.Empty;

    public WaveData()
    {
    }
}
