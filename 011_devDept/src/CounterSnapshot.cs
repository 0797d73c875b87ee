/// <summary>
/// Plain holder of counter values; the empty constructor leaves every field zero.
/// </summary>
internal sealed class CounterSnapshot
{
    public ulong Total;
    public ulong Peak;
    public long Delta;
    public ulong Hits;
    public ulong Misses;
    public ulong Retries;
    public ulong Failures;
    public CounterSnapshot()
    {
    }
}
